/*
 * Defines a marker attribute for assemblies that can be applied several times.
 */
using System;

namespace vc.cppcli.attributes.cp
{
  [System.AttributeUsage(System.AttributeTargets.Assembly,
    AllowMultiple = true)]
  class CppInlineNamespaceAttribute : System.Attribute
  {

    /// <summary>
    /// The string argument is discarded, so the attribute instance stores nothing.
    /// </summary>
    public CppInlineNamespaceAttribute(string s)
    {}

  } // CppInlineNamespaceAttribute
} // vc::cppcli::attributes::cp
