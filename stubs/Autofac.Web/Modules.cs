// Stand-in for the Autofac.Web package, which is not served: the HTTP modules named in Web.config.
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using Autofac.Integration.Web.Forms;

namespace Autofac.Integration.Web
{
    internal static class ContainerProviderLookup
    {
        public static IContainerProvider Get(HttpApplication application)
        {
            return (application as IContainerProviderAccessor)?.ContainerProvider;
        }
    }

    /// <summary>
    /// Disposes the request's lifetime scope when the request ends.
    /// </summary>
    public class ContainerDisposalModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            context.EndRequest += (sender, e) => ContainerProviderLookup.Get((HttpApplication)sender)?.EndRequestLifetime();
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Sets the registered properties of every page (and of its user controls) from the request
    /// scope.
    /// </summary>
    public class PropertyInjectionModule : IHttpModule
    {
        protected virtual bool ShouldInject(object target) => true;

        public void Init(HttpApplication context)
        {
            context.PreRequestHandlerExecute += (sender, e) =>
            {
                var application = (HttpApplication)sender;
                var provider = ContainerProviderLookup.Get(application);
                if (provider == null || !(application.Context.CurrentHandler is Page page))
                {
                    return;
                }
                var scope = provider.RequestLifetime;
                if (ShouldInject(page))
                {
                    scope.InjectProperties(page);
                }
                page.PreLoad += (s, a) => InjectControls(scope, page);
            };
        }

        private void InjectControls(ILifetimeScope scope, Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                if (control is UserControl && ShouldInject(control))
                {
                    scope.InjectProperties(control);
                }
                InjectControls(scope, control);
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// As PropertyInjectionModule, for the pages and controls marked [InjectProperties] only.
    /// </summary>
    public class AttributedInjectionModule : PropertyInjectionModule
    {
        protected override bool ShouldInject(object target)
            => target.GetType().GetCustomAttributes(typeof(InjectPropertiesAttribute), true).Any();
    }
}

namespace Autofac.Integration.Web.Forms
{
    /// <summary>
    /// Marks a page or control whose properties AttributedInjectionModule sets from the container.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class InjectPropertiesAttribute : Attribute
    {
    }
}
