/*
 * Exposes the AuthSettings configuration section. Its unnamed default collection holds "route"
 * elements, and each one is created as an AuthRouteConfig and keyed by its Name.
 */
using System.Configuration;
using System.Web.Http.Routing;

namespace Dalrivex.DesignEditor.Code.Configuration.Authorization
{
	public class AuthConfig : ConfigurationSection
	{
		public const string SectionName = "AuthSettings";

		[ConfigurationProperty("", IsDefaultCollection = true)]
		public RouteCollection Routes
		{
			get { return (RouteCollection) this[""]; }
		}
	}

	[ConfigurationCollection(typeof(AuthRouteConfig), AddItemName = "route")]
	public class RouteCollection : ConfigurationElementCollection
	{
		protected override ConfigurationElement CreateNewElement()
		{
			return new AuthRouteConfig();
		}

		/// <summary>
		/// Keying by Name makes two route elements with the same name collide, so names must be
		/// distinct.
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element)
		{
			return ((AuthRouteConfig) element).Name;
		}
	}
}
