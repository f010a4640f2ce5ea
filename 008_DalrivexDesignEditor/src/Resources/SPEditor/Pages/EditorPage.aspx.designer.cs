namespace Dalrivex.DesignEditor.Resources.SPEditor.Pages
{
    public partial class EditorPage
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink CustomStyle;

        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.LiteralControl AddScript;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl editorRoot;

        protected global::System.Web.UI.LiteralControl WidgetTemplates;
    }
}
