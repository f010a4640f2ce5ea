<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TrialDemo.aspx.cs" Inherits="Dalrivex.DesignEditor.TrialDemo" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Design Editor: trial</title>
</head>
<body>
    <h1>Design Editor</h1>
    <p><%= HttpUtility.HtmlEncode(Message) %></p>
</body>
</html>
