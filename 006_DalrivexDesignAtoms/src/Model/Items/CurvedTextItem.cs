/*
 * Models text drawn along a path and always limited to a single line. It holds the path, a
 * fit-to-path flag with a step that cannot drop below 0.1, a stretch flag, Start and End values
 * that default to 0 and 1, and an original font size. The constructor sets these defaults through
 * the setters and turns off arbitrary corner and edge resize grips. ApplyPermissionsConstrain
 * switches them off again after the base constraints run. The source bounds come from the path,
 * and MaxLineCount rejects any value other than 1.
 */
using System;
using System.Drawing;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.GraphicsMill;
using Newtonsoft.Json;
using Dalrivex.DesignAtoms.Model.Utils;

// ReSharper disable InconsistentNaming

namespace Dalrivex.DesignAtoms.Model.Items
{
    using Utils = Dalrivex.DesignAtoms.Model.Math.Utils;

    /// <summary>
    /// Defines a curved annotation.
    /// </summary>
    public class CurvedTextItem : BaseTextItem
    {
        private bool _fitToPath = false;
        /// <summary>
        /// Lower bound enforced by the FitToPathStep setter.
        /// </summary>
        private const float _fitToPathMinStep = 0.1f;
        private float _fitToPathStep;
        private Path _textPath;
        /// <summary>
        /// Zero until a caller assigns an original font size.
        /// </summary>
        private float _originalFontSize = 0;
        private bool _stretch;
        private float _start;
        private float _end;

        public CurvedTextItem(): this("", null, null, 10)
        {
        }

        /// <summary>
        /// Readonly and initialised to 1, so MaxLineCount always reports 1.
        /// </summary>
        private readonly int? _maxLineCount = 1;
        /// <summary>
        /// Initializes instance of <see cref="CurvedTextItem"/> using specified text, path and font.
        /// </summary>
        /// <param name="text">Annotation text.</param>
        /// <param name="path">Annotation path used while annotation rendering.</param>
        /// <param name="fontPostScriptName">PostScript name of font</param>
        /// <param name="fontSize">The font size of text.</param>
        [JsonConstructor]
        public CurvedTextItem(string text = "", Path path = null, string fontPostScriptName = null, float fontSize = 10) : base(text, fontPostScriptName, fontSize)
        {
            // A null path is replaced by an empty Path, so TextPath and SourceRectangle always
            // have an object to read.
            TextPath = path ?? new Path();
            FitToPath = false;
            Stretch = false;
            // The backing field starts at 0, so assigning 1 passes the equality check and stores
            // 1.
            FitToPathStep = 1f;
            Start = 0;
            End = 1;
            // The flag is raised only while the two grip permissions are switched off.
            _ignorePermissionsChange = true;
            ManipulationPermissions.ResizeGrips.CornerArbitrary = false;
            ManipulationPermissions.ResizeGrips.Edge = false;
            _ignorePermissionsChange = false;
            // Applies the base constraints and then turns the same grips off again.
            ApplyPermissionsConstrain();
        }

        public bool FitToPath
        {
            get
            {
                return _fitToPath;
            }
            set
            {
                if (_fitToPath == value)
                    return;
                _fitToPath = value;
                OnPropertyChanged(nameof(FitToPath));
            }
        }

        public bool Stretch
        {
            get
            {
                return _stretch;
            }
            set
            {
                if (_stretch == value)
                    return;
                _stretch = value;
                OnPropertyChanged(nameof(Stretch));
            }
        }

        public float Start
        {
            get
            {
                return _start;
            }
            set
            {
                if (Model.Math.Utils.EqualsOfFloatNumbers(_start,value))
                    return;
                _start = value;
                OnPropertyChanged(nameof(Start));
            }
        }

        public float End
        {
            get
            {
                return _end;
            }
            set
            {
                if (Model.Math.Utils.EqualsOfFloatNumbers(_end, value))
                    return;
                _end = value;
                OnPropertyChanged(nameof(End));
            }
        }

        public Path TextPath
        {
            get { return _textPath; }
            set
            {
                // A path equal to the current one within DefaultTolerance is ignored, so the old
                // instance is kept and no notification is raised.
                if (Path.Equals(_textPath, value, Model.Math.Utils.DefaultTolerance))
                    return;
                _textPath = value;
                OnPropertyChanged(nameof(TextPath));
            }
        }
        public float OriginalFontSize
        {
            get { return _originalFontSize; }
            set
            {
                if (Model.Math.Utils.EqualsOfFloatNumbers(_originalFontSize, value))
                    return;
                _originalFontSize = value;
                OnPropertyChanged(nameof(OriginalFontSize));
            }
        }

        public float FitToPathStep
        {
            get
            {
                return _fitToPathStep;
            }
            set
            {
                // Clamps the value from below: 0.03 is stored as 0.1, while 2 stays 2.
                var actVal = System.Math.Max(_fitToPathMinStep, value);
                if (Model.Math.Utils.EqualsOfFloatNumbers(_fitToPathStep, actVal))
                    return;
                _fitToPathStep = actVal;
                OnPropertyChanged(nameof(FitToPathStep));
            }
        }

        /// <summary>
        /// Maximum line count of curved text. It is always 1 and cannot be redefined.
        /// </summary>
        [JsonIgnore]
        public override int? MaxLineCount
        {
            get { return _maxLineCount; }
            set
            {
                // Assigning 1 does nothing; any other value, including null, throws.
                if (_maxLineCount != value)
                    throw new InvalidOperationException(
                        "Max Line Count of Curved Text can not be redefined!");
            }
        }

        public override RectangleF SourceRectangle
        {
            // Recomputed from the path on every read; assignments are discarded by the empty
            // setter.
            get { return TextPath.GetBounds(); }
            set {}
        }

        public override void ApplyPermissionsConstrain()
        {
            base.ApplyPermissionsConstrain();
            // Runs after the base call, so the base constraints cannot leave these grips enabled.
            ManipulationPermissions.ResizeGrips.CornerArbitrary = false;
            ManipulationPermissions.ResizeGrips.Edge = false;
        }

        public override void Accept(ItemVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override T Accept<T>(ItemVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        protected bool Equals(CurvedTextItem other)
        {
            var baseTextItemEquals = base.Equals(other);
            // The paths are compared with a tolerance of 0.01, and all other floats go through
            // EqualsOfFloatNumbers.
            var textPathMatches = TextPath.Equals(other.TextPath, 0.01);
            var fitToPathMatches = FitToPath.Equals(other.FitToPath);
            var stretchIsEquals = Stretch.Equals(other.Stretch);
            var originalFontSizeEquals = Model.Math.Utils.EqualsOfFloatNumbers(OriginalFontSize, other.OriginalFontSize);
            var fitToPathStepEquals = Model.Math.Utils.EqualsOfFloatNumbers(FitToPathStep, other.FitToPathStep);
            var startEquals = Model.Math.Utils.EqualsOfFloatNumbers(Start, other.Start);
            var endEquals = Model.Math.Utils.EqualsOfFloatNumbers(End, other.End);

            return baseTextItemEquals &&
                textPathMatches && 
                fitToPathMatches && 
                stretchIsEquals &&
                originalFontSizeEquals &&
                fitToPathStepEquals &&
                startEquals &&
                endEquals;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((CurvedTextItem)obj);
        }

        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            if (clone == null) clone = new CurvedTextItem() as TItem;
            base.DeepClone(clone, keepIds);
            var typedClone = clone as CurvedTextItem;
            // Copies through the setters, so the clone raises PropertyChanged for each value that
            // differs from its defaults.
            typedClone.FitToPath = FitToPath;
            typedClone.FitToPathStep = FitToPathStep;
            typedClone.Stretch = Stretch;
            typedClone.OriginalFontSize = OriginalFontSize;
            typedClone.Start = Start;
            typedClone.End = End;
            // The clone receives a cloned path rather than the source's instance.
            typedClone.TextPath = (Path)this.TextPath.Clone();
            return clone;
        }
    }
}
