/*
 * Base server control for extenders that attach to another control named by TargetControlID.
 */
using System.ComponentModel;
using System.Web.UI;

namespace Dalrivex.ImageUploader {
    public abstract class BaseExtender : Control {
        [Browsable(true)]
        [IDReferenceProperty]
        public virtual string TargetControlID {
            get;
            set;
        }
    }
}
