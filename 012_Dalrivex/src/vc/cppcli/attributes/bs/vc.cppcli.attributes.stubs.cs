/*
 * Defines an assembly-level attribute that can be applied repeatedly and takes one string.
 */
using System;

namespace vc.cppcli.attributes.bs {
#pragma warning disable 1591

    [System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
    internal class CppInlineNamespaceAttribute : System.Attribute
    {
        /// <summary>
        /// The constructor does not store the string, and no field or property exposes it.
        /// </summary>
        public CppInlineNamespaceAttribute(string s)
        {

        }
    }
}
