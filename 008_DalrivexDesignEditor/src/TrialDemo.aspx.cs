/*
 * Checks the DesignAtoms license twice, a second apart. On a LicenseException the page keeps its
 * message in Message and renders; otherwise it redirects to Index.html.
 */
using System;
using System.Threading;
using System.Web.UI;
using Dalrivex.DesignAtoms.Licensing;
using Dalrivex.GraphicsMill.Licensing;

namespace Dalrivex.DesignEditor
{
    public partial class TrialDemo : Page
    {
        public string Message;

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                DesignAtoms.Licensing.License.Check();

                // If either check throws, control goes straight to the catch.
                Thread.Sleep(1000);
                DesignAtoms.Licensing.License.Check();
            }
            catch (LicenseException le)
            {
                //show trial message.
                Message = le.Message;
                return;
            }

            // already licensed, forward to the editor main page.
            Response.Redirect("~/Index.html");
        }
    }
}
