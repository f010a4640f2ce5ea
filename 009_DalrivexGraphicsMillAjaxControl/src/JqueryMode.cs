/*
 * Defines a two-member enum of jQuery modes.
 */
using System.Web.UI;
using System.Web;

namespace Dalrivex.GraphicsMill.AjaxControl
{
    public enum JqueryMode
    {
        /// <summary>
        /// Value 0, so an unassigned JqueryMode defaults to this member.
        /// </summary>
        BuiltInJquery,
        ExternalJquery
    }
}
