namespace Dalrivex.DesignEditor.Resources.SPEditor.Pages.Master
{
    public partial class IframeMaster
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder HeadBegin;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder StylesBegin;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder StylesEnd;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder ScriptsBegin;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder ScriptsEnd;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder Content;
    }
}
