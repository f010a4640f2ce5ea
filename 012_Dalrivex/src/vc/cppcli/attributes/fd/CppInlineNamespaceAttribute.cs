/*
 * Declares an internal, repeatable assembly attribute in the fd namespace, a type distinct from
 * the bl one; its constructor's string argument is not stored.
 */
using System;
using System.Security;

namespace vc.cppcli.attributes.fd
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal
    class CppInlineNamespaceAttribute
        : Attribute
    {
        public CppInlineNamespaceAttribute(string A_0) { }
    };
}
