/*
 * Code-behind for the standalone master page; it exposes the assembly version and a false Debug
 * constant.
 */
using System;

namespace Dalrivex.DesignEditor.Resources.SPEditor.Pages.Master
{
    public partial class Demo : System.Web.UI.MasterPage
    {
        public const bool Debug = false;
        protected String Version => DesignAtoms.Common.AssemblyUtils.GetVersion(null);

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
