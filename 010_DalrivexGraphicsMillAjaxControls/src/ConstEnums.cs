/*
 * Declares a delegate type for any parameterless method that returns an IConfiguration, so code
 * can take a configuration source as a factory.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AjaxControls;
using System.Web.Caching;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.AjaxControls.VectorObjects.State;
#region Resources
using Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Resources;
#endregion

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    public delegate IConfiguration ConfigFactoryMethod();
}
