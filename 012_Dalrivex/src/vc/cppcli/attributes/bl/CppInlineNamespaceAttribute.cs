/*
 * Declares an internal attribute that can be applied to an assembly more than once; its
 * constructor accepts one string without storing it.
 */
using System;
using System.Security;

namespace vc.cppcli.attributes.bl
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal
    class CppInlineNamespaceAttribute
        : Attribute
    {
        public CppInlineNamespaceAttribute(string A_0) { }
    };
}
