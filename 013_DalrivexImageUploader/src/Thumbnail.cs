/*
 * Server control for a thumbnail element on the client, serialized through BaseControl.GetJson
 * into the object its ThumbnailRenderer script creates. OnPreRender registers the uploader script,
 * debug or minified, and then the startup script used during async postbacks; BaseControl.Render
 * writes the placeholder div and inline script otherwise. Nested ActiveXControl and JavaControl
 * settings and the client event list become nested literals in the same object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

namespace Dalrivex.ImageUploader
{
    [ToolboxData("<{0}:Thumbnail runat=server width=200 height=200></{0}:Thumbnail>"), PersistChildren(false), ParseChildren(true)]
    public class Thumbnail : BaseControl
    {
        #region JS includes
        /// <summary>
        /// Manifest resource names handed to RegisterClientScriptResource; the debug one is chosen
        /// when DebugScriptLevel is above zero.
        /// </summary>
        internal const string UploaderScriptDbg = "Dalrivex.ImageUploader.Resources.dalrivex.uploader.js";
        internal const string UploaderScript = "Dalrivex.ImageUploader.Resources.dalrivex.uploader.min.js";
#endregion

        #region Constants
        /// <summary>
        /// Returned as ClientType, the factory name that embedScript calls to build the thumbnail's
        /// HTML.
        /// </summary>
        private const string clientType = "Dalrivex.ImageUploader.thumbnail";
        private const string _controlWrapper = "aspnetcontrol_wrapper";
        #endregion

        #region Fields
        private BaseRenderer _renderer = null;
        #endregion

        #region Constructors
        /// <summary>
        /// Field initializers run before this body, so both nested objects already exist and get
        /// this control as their parent.
        /// </summary>
        public Thumbnail()
        {
            JavaControl.ParentControl = ActiveXControl.ParentControl = this;
        }

        private Dictionary<string, Uploader> _targetControls = new Dictionary<string, Uploader>();
        #endregion

        #region Renderer implementation
        /// <summary>
        /// Created on first use and then reused, giving one renderer per control instance.
        /// </summary>
        internal override BaseRenderer Renderer
        {
            get 
            {             
                if(_renderer == null)
                    _renderer = new ThumbnailRenderer(this);

                return _renderer; 
            }
        }
        #endregion

        #region ClientScriptSupport
        protected override string ClientType
        {
            get { return clientType; }
        }

        /// <summary>
        /// Skipped in the designer. Resources are registered before the startup script, and both
        /// calls run LoadScriptManager, whose async flag Render later reads.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!DesignMode)
            {
                List<string> scriptResources = new List<string>();
                scriptResources.Add(DebugScriptLevel > 0 ? UploaderScriptDbg : UploaderScript);
             
                this.RegisterClientScriptResource(scriptResources);
                this.RegisterStartupScript();
            }
        }
        #endregion

        #region Object model        
        private ActiveXControl _ActiveXControl = new ActiveXControl();
        
        /// <summary>
        /// Getter-only: the nested object is fixed at construction and filled from inner markup;
        /// JsObject makes GetJson write it as a nested literal.
        /// </summary>
        [ClientMethod("activeXControl", ClientMethodTypes.JsObject), Browsable(true), PersistenceMode(PersistenceMode.InnerProperty), NotifyParentProperty(true)]
        public ActiveXControl ActiveXControl
        {
            get
            {
                return _ActiveXControl;
            }
        }

        /// <summary>
        /// Parsed from the same text as its DefaultValue, so an unchanged color compares equal in
        /// GetJson and is left out; a changed color goes out as '#RRGGBB'.
        /// </summary>
        private Color _BackgroundColor = (Color)new ColorConverter().ConvertFromInvariantString("#ffffff");
        
        [ClientMethod("backgroundColor", ClientMethodTypes.JsString), DefaultValue(typeof(Color), "#ffffff"), Browsable(true), NotifyParentProperty(true)]
        public Color BackgroundColor
        {
            get
            {
                return _BackgroundColor;
            }
            set
            {
                _BackgroundColor = value;
            }
        }

        private ThumbnailClientEventCollection _ClientEvents = new ThumbnailClientEventCollection();
        
        /// <summary>
        /// The events client name routes this list to WriteEvents, which groups handlers per event
        /// instead of writing an array.
        /// </summary>
        [ClientMethod("events", ClientMethodTypes.JsObject), PersistenceMode(PersistenceMode.InnerProperty), Browsable(true), NotifyParentProperty(true)]
        public ThumbnailClientEventCollection ClientEvents
        {
            get
            {
                return _ClientEvents;
            }
        }

        private string _Guid = "";
        
        /// <summary>
        /// Empty by default and then omitted from the client object.
        /// </summary>
        [ClientMethod("guid", ClientMethodTypes.JsString), DefaultValue(""), Browsable(true), NotifyParentProperty(true)]
        public string Guid
        {
            get
            {
                return _Guid;
            }
            set
            {
                _Guid = value;
            }
        }

        /// <summary>
        /// Unit text such as 100px is compared with the default and, when different, written as a
        /// quoted string like '200px'.
        /// </summary>
        private Unit _Height = new Unit("100px");
        
        [ClientMethod("height", ClientMethodTypes.JsString), DefaultValue(typeof(Unit), "100px"), Browsable(true), NotifyParentProperty(true)]
        public Unit Height
        {
            get
            {
                return _Height;
            }
            set
            {
                _Height = value;
            }
        }

        private JavaControl _JavaControl = new JavaControl();
        
        [ClientMethod("javaControl", ClientMethodTypes.JsObject), PersistenceMode(PersistenceMode.InnerProperty), Browsable(true), NotifyParentProperty(true)]
        public JavaControl JavaControl
        {
            get
            {
                return _JavaControl;
            }
        }


        
        /// <summary>
        /// Carries no ClientMethodAttribute, so it is not written to the client object; the
        /// designer limits choices to Uploader controls.
        /// </summary>
        [IDReferenceProperty(typeof(Uploader)), Browsable(true), NotifyParentProperty(true)]
        public string ParentControlName
        {
            get;
            set;
        }

        private Unit _Width = new Unit("100px");
        
        [ClientMethod("width", ClientMethodTypes.JsString), DefaultValue(typeof(Unit), "100px"), Browsable(true), NotifyParentProperty(true)]
        public Unit Width
        {
            get
            {
                return _Width;
            }
            set
            {
                _Width = value;
            }
        }
        #endregion

    }
}
