/*
 * Same repeatable assembly-level attribute in a separate namespace, so the two types stay
 * distinct; its string lives only in metadata.
 */
using System;

namespace vc.cppcli.attributes.gs
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(String ns) {}
    }
}
