<%@ Application Codebehind="global.asax.cs" Inherits="Dalrivex.DesignEditor.Global" Language="C#" %>
