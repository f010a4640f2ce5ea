using System;

namespace Dalrivex.ImageUploader
{
	/// <summary>
	/// This attribute is only read reflectively. One per member, and it is inherited by overrides.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field,
		Inherited = true, AllowMultiple = false)]
	internal sealed class ClientMethodAttribute : Attribute
	{
		private readonly string _methodName;
		private readonly ClientMethodTypes _type;

		public ClientMethodAttribute(string methodName, ClientMethodTypes type)
		{
			_methodName = methodName;
			_type = type;
		}

		/// <summary>
		/// When no type is given, the value is passed to the client as a string.
		/// </summary>
		public ClientMethodAttribute(string methodName)
			: this(methodName, ClientMethodTypes.JsString)
		{ }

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
