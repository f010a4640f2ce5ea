/*
 * Holds the settings every kind of template shares: a name, lists of safety lines, crop marks,
 * folding lines and spines, background folding parameters and a container flag. Each subclass
 * decides which path FilenameForConfig returns, and ConfigFileName turns that path into a sibling
 * .json path. Equality covers only part of these fields.
 */
namespace Dalrivex.DesignAtoms.Convert
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Dalrivex.DesignAtoms.Convert.TemplateStorage;
    using Dalrivex.DesignAtoms.Model;
    using Dalrivex.DesignAtoms.Model.Color;
    using Dalrivex.DesignAtoms.Model.Items;
    using Dalrivex.DesignAtoms.Model.Math;
    using Newtonsoft.Json;
    using Path = System.IO.Path;

    public abstract class BaseTemplate
    {
        /// <summary>
        /// Composite format string; string.Format puts its argument into the {0} slot just before
        /// the word file.
        /// </summary>
        protected internal const string _idmlNotSupportedMessage = "The specified {0} file cannot be read. Idml feature is not included in the license key";

        public string Name;

        public List<SafetyLine> SafetyLines = new List<SafetyLine>();

        public List<CropMark> CropMarks = new List<CropMark>();

        public List<SurfaceTemplate.FoldingLine> FoldingLines = new List<SurfaceTemplate.FoldingLine>();

        public List<SurfaceTemplate.Spine> Spines = new List<SurfaceTemplate.Spine>();

        public SurfaceTemplate.BgFoldingModeParams BgFoldingMode;

        public bool UseSpecifiedContainersOnly;

        protected abstract string FilenameForConfig { get; }

        /// <summary>
        /// Keeps the directory of FilenameForConfig and gives the file a .json name. For
        /// C:\t\card.idml it returns C:\t\card.json, but for C:\t\card.pdf it returns
        /// C:\t\card.pdf.json, because only .idml and .psd lose their extension first.
        /// </summary>
        public string ConfigFileName
        {
            get
            {
                if (this.FilenameForConfig == null)
                {
                    return null;
                }

                return Path.Combine(Path.GetDirectoryName(this.FilenameForConfig), this.GetTemplateNameWithoutExtension(this.FilenameForConfig) + ".json");
            }
        }

        /// <summary>
        /// Compares Name, then FoldingLines and Spines item by item in order. BgFoldingMode is
        /// compared with ==, which for that class is true only for one shared instance or two
        /// nulls. SafetyLines, CropMarks and UseSpecifiedContainersOnly take no part, and
        /// subclasses reach this method through base.Equals.
        /// </summary>
        protected bool Equals(BaseTemplate other)
        {
            var bool1 = this.Name == other.Name;
            var bool2 = this.FoldingLines.SequenceEqual(other.FoldingLines);
            var bool3 = this.Spines.SequenceEqual(other.Spines);
            var bool4 = this.BgFoldingMode == other.BgFoldingMode;
            return bool1 && bool3 && bool2 && bool4;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Needs the exact same runtime type, so a SurfaceTemplate never equals a PageTemplate
            // with identical fields.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((BaseTemplate)obj);
        }

        private string GetTemplateNameWithoutExtension(string fileName)
        {
            // The extension is lower-cased, so .IDML or .Psd match as well.
            string extension = Path.GetExtension(fileName)?.ToLower();
            if (extension == ".idml" || extension == ".psd")
            {
                return Path.GetFileNameWithoutExtension(fileName);
            }

            return Path.GetFileName(fileName);
        }
    }
}
