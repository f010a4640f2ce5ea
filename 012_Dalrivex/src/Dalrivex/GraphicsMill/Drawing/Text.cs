using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;

using Dalrivex.GraphicsMill.AdvancedDrawing.Effects;
using Dalrivex.Graphics.Internal;
using Dalrivex.Pinvokes;

namespace Dalrivex.GraphicsMill.AdvancedDrawing {
    /// <summary>
    /// Stores a text and provides methods, which make it possible to draw the text in a drawing surface.
    /// </summary>
    public partial class Text: IDisposable {
        private string _string = String.Empty;
        private RectangleF _lastBlackBox;
        private int _lastBlackBoxHash;
        /// <summary>
        /// Owned by this object and disposed in Cleanup, so a matrix passed to the Transform setter
        /// is disposed with the text.
        /// </summary>
        private Matrix _transform = new Matrix();
        private ParagraphStyle _paragraphStyle = new ParagraphStyle();
        private CharStyle _charStyle = new CharStyle();
        private Collection<Path> _wrappingPaths = new Collection<Path>();
        private Effect _effect;
        private Collection<TextFrame> _frames = new Collection<TextFrame>();
        /// <summary>
        /// Null means no per-character kerning; the length is not checked against the string.
        /// </summary>
        private float[] _kernings;

        private Brush _brush;
        private Pen _pen;

        /// <summary>
        /// Initializes a new instance of the <see cref="Text"/> class.
        /// </summary>
        public Text() {
            // A new text draws with a black solid brush and no pen.
            _brush = new SolidBrush(RgbColor.Black);
        }

        private void Cleanup() {
            CleanupInternal();
        }

        private void CleanupInternal() {
            // The null check and reset make a repeated Dispose do nothing.
            if (_transform != null) {
                _transform.Dispose();
                _transform = null;
            }
        }

        /// <summary>
        /// Effect to apply to the text.
        /// </summary>
        public Effect Effect {
            get {
                return _effect;
            }
            set {
                _effect = value;
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="Matrix"/> object that defines a transformation for the text.
        /// </summary>
        /// <remarks>
        /// The order of transformations is defined by the order of matrix transformations (first
        /// applies the first transformation in the matrix, the second transformation second and
        /// so on). 
        /// </remarks>
        /// <exception cref="System.ArgumentNullException">
        /// It is thrown when set null value.
        /// </exception>
        public Matrix Transform {
            get {
                return _transform;
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("transform");
                } else {
                    // The previous matrix is replaced without being disposed.
                    _transform = value;
                }
            }
        }

        /// <summary>
        /// Gets or set the current paragraph style.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// Setting value to null will result in the exception.
        /// </exception>
        public ParagraphStyle ParagraphStyle {
            get {
                return _paragraphStyle;
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("paragraphStyle");
                }
                _paragraphStyle = value;
            }
        }

        /// <summary>
        /// Gets or sets the current character style.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// Setting value to null will result in the exception.
        /// </exception>
        public CharStyle CharStyle {
            get {
                return _charStyle;
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("charStyle");
                }
                _charStyle = value;
            }
        }

        /// <summary>
        /// Gets or sets text string.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// Setting value to null will result in the exception.
        /// </exception>
        public string String {
            get {
                return _string;
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("string");
                }
                _string = value;
            }
        }

        /// <summary>
        /// Array of char kerning values. If set to null kernings will be set to zero.
        /// Number of elements must be equal to the number of characters in the _string.
        /// </summary>
        public float[] Kernings {
            get {
                return _kernings;
            }
            set {
                _kernings = value;
            }
        }

        /// <summary>
        /// Returns a collection of <see cref="Path"/> objects that define the outline text wrapping of the text.
        /// </summary>
        public virtual Collection<Path> WrappingPaths {
            get {
                return _wrappingPaths;
            }
        }

        /// <summary>
        /// Returns a collection of text frames of different types.
        /// </summary>
        public virtual Collection<TextFrame> Frames {
            get {
                return _frames;
            }
        }


        /// <summary>
        /// Gets or sets <see cref="Brush"/> object.
        /// </summary>
        public Brush Brush {
            get { return _brush; }
            set { _brush = value; }
        }

        /// <summary>
        /// Gets or sets <see cref="Pen"/> object.
        /// </summary>
        public Pen Pen {
            get { return _pen; }
            set { _pen = value; }
        }

        /// <summary>
        /// Fits the current image of text to the specified rectangle.
        /// </summary>
        /// 
        /// <param name="rect">
        /// Rectangle to which the image of text will fit.
        /// </param>
        /// <param name="fontRegistry">
        /// A <see cref="FontRegistry"/> object that contains an information about fonts.
        /// </param>
        /// <param name="dpiX">
        /// The horizontal resolution, in dots per inch, of the display device associated with fontRegistry.
        /// </param>
        /// <param name="dpiY">
        /// The vertical resolution, in dots per inch, of the display device associated with fontRegistry.
        /// </param>
        public void FitTo(RectangleF rect, FontRegistry fontRegistry, float dpiX, float dpiY) {
            // Empty target and empty measured box both leave the transform unchanged, which also
            // avoids dividing by a zero width or height.
            if (rect.IsEmpty) {
                return;
            }

            RectangleF blackBox = GetBlackBox(fontRegistry, dpiX, dpiY);

            if (blackBox.IsEmpty) {
                return;
            }

            // Width and height are scaled separately, so the aspect ratio is not kept; for
            // example, a 50x10 box fitted into 100x40 is scaled by 2 and 4.
            float scaleX = (float)(rect.Width / blackBox.Width);
            float scaleY = (float)(rect.Height / blackBox.Height);

            // Translate is applied before Scale so the scaled box lands at rect's corner; for
            // example, box left 5, scale 2 and rect left 20 give a shift of 20 - 10 = 10.
            _transform.Translate((float)(rect.Left - blackBox.Left * scaleX), (float)(rect.Top - blackBox.Top * scaleY));
            // The matrix is changed in place and added to the existing transform, so calling FitTo
            // twice stacks two fits.
            _transform.Scale(scaleX, scaleY);
        }

        /// <include file='$DocTemplatesPath/include.xml' path='docs/doc/members/getHashCode[@languages="cs,vb,vjs,cpp"]/*'/>
        public override int GetHashCode() {
            return Hash.CombineHash(base.GetHashCode(), GetTextHashCode());
        }

        private int GetTextHashCode() {
            int result = 17;

            result = Hash.CombineHash(result, _string.GetHashCode());
            result = Hash.CombineHash(result, _charStyle.GetHashCode());
            result = Hash.CombineHash(result, _paragraphStyle.GetHashCode());
            if (_pen != null) {
                result = Hash.CombineHash(result, this._pen.GetHashCode());
            }
            if (_brush != null) {
                result = Hash.CombineHash(result, this._brush.GetHashCode());
            }

            // Only the sum of the matrix elements is hashed, truncated to int, so different
            // matrices with the same sum hash alike.
            float elemSum = 0.0F;
            float[] elements = _transform.Elements;

            for (int i = 0, count = elements.Length; i < count; ++i) {
                float elem = elements[i];
                elemSum += elem;
            }
            // The sum is truncated before hashing, so sums of 1.2 and 1.9 give the same value.
            result = Hash.CombineHash(result, (int)elemSum);

            foreach (TextFrame frame in this.GetTextFrames()) {
                result = Hash.CombineHash(result, frame.GetHashCode());
            }

            foreach (Path path in WrappingPaths) {
                result = Hash.CombineHash(result, path.GetHashCode());
            }

            return result;
        }
        
        /// <summary>
        /// Sets the members of <see cref="OpenTypeFeatures"/> to the FeaturesOld array.
        /// </summary>
        /// 
        /// <remarks>
        /// <p>The members of <see cref="CharStyle.OpenTypeFeatures"/> object initialized with set of features thatforce 
        /// engine to return a text which render the same way withconsequent versions of engine.</p>
        /// 
        /// <p>Be aware! Uses of OpenType features can cause upgrade problems:</p>
        /// <p>Some OpenType features can be removed from one version to another. 
        /// Also if you use a lot of custom OpenType features default features 
        /// (such as ccmp, locl, mark, mkmk, rlig, calt, clig, curs, kern, liga, rclt) 
        /// which were applied to your thext automatically will not be applied to 
        /// renring.
        /// </p>
        /// 
        /// <p>If you upgrade your version and you will find that your text looks different, 
        /// you need to set <see cref="CharStyle.OpenTypeFeatures"/> 
        /// to the values listed above or to features you really need.</p>
        /// 
        /// <p>Do not change project file version manualy - <strong>its wrong</strong>.</p>
        /// </remarks>
        private protected void TurnOnOldDefaultOpenTypeFeatures() {
            OpenTypeFeatureTag[] featuresOldList = { OpenTypeFeatureTag.Ccmp, OpenTypeFeatureTag.Locl, OpenTypeFeatureTag.Mark, OpenTypeFeatureTag.Mkmk, OpenTypeFeatureTag.Rlig, OpenTypeFeatureTag.Calt, OpenTypeFeatureTag.Clig, OpenTypeFeatureTag.Curs, OpenTypeFeatureTag.Kern, OpenTypeFeatureTag.Liga, OpenTypeFeatureTag.Rclt };

            // Appended without checking for duplicates, so calling this twice adds every feature
            // twice.
            for (int i = 0; i < featuresOldList.Length; i++)
            {
                _charStyle.OpenTypeFeatures.Add(new OpenTypeFeature(featuresOldList[i], 1));
            }
                
        }

        #region Internal members
        internal virtual void ValidateProperties() {
        }
        
        internal virtual IEnumerable<TextFrame> GetTextFrames() {
            return _frames;
        }
        #endregion

        #region Implementations of IDisposable.Dispose
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <remarks>
        /// The Dispose method must be called by the user. Take a look at the
        /// C# 'using' keyword or Visual Basic.NET 'Using' keyword for an easy to use Dispose() pattern.
        /// </remarks>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <param name="disposing">
        /// True if called by IDisposable.Dispose and false if called by Object.Finalize.
        /// </param>
        /// <remarks>
        /// IDisposable.Dispose is an explicit method for deterministic release of unmanaged resources implemented 
        /// by calling the protected Dispose
        /// method with true during a call to Dispose. 
        /// Object.Finalize is an implicit method for garbage collection of unmanaged resources implemented by 
        /// calling the protected Dispose method with false during a call to Finalize. 
        /// </remarks>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                Cleanup();
            } else {
                Debug.Fail("Object must be disposed. Use dispose disposable objects.");
                try {
                    CleanupInternal();
                } finally {
                    Dispose(true);
                }
            }
        }

        #endregion
    }
}
