using System;
using System.Web.Script.Serialization;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    /// <summary>
    /// Names this assembly's types by their full name and other types by their assembly-qualified
    /// name in the "__type" field of the JSON.
    /// </summary>
    public class TypeResolver : JavaScriptTypeResolver
    {
        public override Type ResolveType(string id)
        {
            return typeof(TypeResolver).Assembly.GetType(id) ?? Type.GetType(id);
        }

        public override string ResolveTypeId(Type type)
        {
            return type.Assembly == typeof(TypeResolver).Assembly ? type.FullName : type.AssemblyQualifiedName;
        }
    }
}
