/*
 * Tags a property or field with the name of the client-side method it maps to and the kind of
 * value passed; the one-argument constructor treats the value as a JavaScript string.
 */
using System;

namespace Dalrivex.ImageUploaderFlash
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    sealed class ClientMethodAttribute : Attribute
    {
        private readonly string _methodName;
        private readonly ClientMethodTypes _type;

        public ClientMethodAttribute(string methodName, ClientMethodTypes type)
        {
            _methodName = methodName;
            _type = type;
        }

        public ClientMethodAttribute(string methodName)
            : this(methodName, ClientMethodTypes.JsString)
        {
        }


        public string MethodName
        {
            get { return _methodName; }
        }

        public ClientMethodTypes Type
        {
            get { return _type; }
        }
    }
}
