/*
 * Repeatable assembly-level attribute whose constructor discards its string argument, so the value
 * survives only in metadata.
 */
using System;

namespace vc.cppcli.attributes.ay
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(String ns) { }
    }
}
