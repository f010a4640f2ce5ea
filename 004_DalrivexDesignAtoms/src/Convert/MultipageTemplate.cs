/*
 * Describes a template whose pages come from one source file. Filename also feeds ConfigFileName,
 * Names holds a list of names, and PageTemplates holds the per-page surface settings. Equality
 * adds these three fields to the BaseTemplate comparison.
 */
namespace Dalrivex.DesignAtoms.Convert
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dalrivex.DesignAtoms.Convert.TemplateStorage;
    using Dalrivex.DesignAtoms.Model;
    using Dalrivex.DesignAtoms.Model.Color;
    using Dalrivex.DesignAtoms.Model.Items;
    using Dalrivex.DesignAtoms.Model.Math;
    using Newtonsoft.Json;

    public class MultipageTemplate : BaseTemplate
    {
        public string Filename;

        public string[] Names;

        public List<PageTemplate> PageTemplates = new List<PageTemplate>();

        protected override string FilenameForConfig => this.Filename;

        /// <summary>
        /// Names and PageTemplates match when both are null or both hold equal items in the same
        /// order, so a null list never equals an empty one. Pages are compared with
        /// PageTemplate.Equals.
        /// </summary>
        protected bool Equals(MultipageTemplate other)
        {
            var bool1 = this.Filename == other.Filename;
            var bool2 = (this.Names == null && other.Names == null) || (this.Names != null && other.Names != null && this.Names.SequenceEqual(other.Names));
            var bool3 = (this.PageTemplates == null && other.PageTemplates == null) || (this.PageTemplates != null && other.PageTemplates != null && this.PageTemplates.SequenceEqual(other.PageTemplates));
            return base.Equals(other) && bool1 && bool2 && bool3;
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

            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((MultipageTemplate)obj);
        }
    }
}
