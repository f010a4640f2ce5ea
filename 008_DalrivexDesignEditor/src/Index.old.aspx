<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Index.old.aspx.cs" Inherits="Dalrivex.DesignEditor.OldIndex" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Design Editor</title>
</head>
<body>
    <h1>Design Editor</h1>
    <p><a href="<%= ResolveUrl("~/Pages/standalone") %>">Open the editor</a></p>
    <script>
        window.editorApiToken = '<%= HttpUtility.JavaScriptStringEncode(_token) %>';
    </script>
</body>
</html>
