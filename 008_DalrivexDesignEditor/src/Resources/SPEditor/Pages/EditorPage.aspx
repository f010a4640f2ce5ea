<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="EditorPage.aspx.cs" Inherits="Dalrivex.DesignEditor.Resources.SPEditor.Pages.EditorPage" MasterPageFile="~/Resources/SPEditor/Pages/Master/Standalone.Master" %>
<%@ Register TagPrefix="ui" Namespace="System.Web.UI" Assembly="System.Web" %>
<%@ Register TagPrefix="html" Namespace="System.Web.UI.HtmlControls" Assembly="System.Web" %>

<asp:Content ContentPlaceHolderID="HeadBegin" runat="server">
    <title><%= HttpUtility.HtmlEncode(HtmlTitle) %></title>
</asp:Content>

<asp:Content ContentPlaceHolderID="StylesEnd" runat="server">
    <html:HtmlLink ID="CustomStyle" runat="server" rel="stylesheet" type="text/css" />
</asp:Content>

<asp:Content ContentPlaceHolderID="ScriptsBegin" runat="server">
    <script>
        window.editorApplicationInsights = {
            instrumentationKey: <%= ToJsString(ApplicationInsightsKey ?? "") %>,
            roleName: <%= ToJsString(ApplicationInsightsRoleName ?? "") %>,
            roleInstance: <%= ToJsString(ApplicationInsightsRoleInstanceName ?? "") %>
        };
    </script>
</asp:Content>

<asp:Content ContentPlaceHolderID="Content" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <div id="editorRoot" runat="server" class="editor-root"></div>
    <ui:LiteralControl ID="WidgetTemplates" runat="server" />
</asp:Content>

<asp:Content ContentPlaceHolderID="ScriptsEnd" runat="server">
    <script src="<%= CoreJsResourceAddress %>"></script>
    <script src="<%= BaseJsResourceAddress %>"></script>
    <ui:LiteralControl ID="AddScript" runat="server" />
    <script>
        window.editorTheme = <%= ToJsString(EditorTheme) %>;
        window.editorBootstrapConfig = JSON.parse(<%= ToJsString(BootstrapConfigJson) %>);
    </script>
</asp:Content>
