/*
 * Customizes Json.NET contract creation on top of camel-cased property names. Types registered in
 * the Autofac container get a contract built from their registered implementation type and are
 * created through the container. All other types use the stock camel-case contract. Dictionary
 * keys keep their original spelling, and members marked with CamelCaseIgnore keep their declared
 * name. The Tags member declared on ModelComponent is read and written with TagsConverter.
 */
using System;
using System.Linq;
using System.Reflection;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Serialization.Json.Product;
using Autofac;
using Newtonsoft.Json;

using Newtonsoft.Json.Serialization;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class CcCamelCaseNamesContractResolver : CamelCasePropertyNamesContractResolver
    {
        /// <summary>
        /// May be null, in which case every type takes the base contract path.
        /// </summary>
        private readonly IContainer _container;

        public CcCamelCaseNamesContractResolver(IContainer container)
            : base()
        {
            _container = container;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            if (_container != null && _container.IsRegistered(objectType))
            {
                var runTimeObjectContract = ResolveContract(objectType);
                // Instances come from the container, so the registered concrete type and its
                // dependencies are used instead of a parameterless constructor of the requested
                // type.
                runTimeObjectContract.DefaultCreator = () => _container.Resolve(objectType);
                return runTimeObjectContract;
            }

            return base.CreateObjectContract(objectType);
        }

        private JsonObjectContract ResolveContract(Type objectType)
        {
            // When no concrete implementation type can be found for the registration, a contract
            // for the requested type itself is built instead.
            return TryCreateContract(objectType)
                   ?? base.CreateObjectContract(objectType);
        }

        private JsonObjectContract TryCreateContract(Type objectType)
        {
            if (_container.ComponentRegistry.TryGetRegistration(new Autofac.Core.TypedService(objectType),
                out var service))
            {
                // Only reflection-based registrations yield an activator here; delegate or
                // instance registrations give null and fall through to the null return.
                var activator =
                    (service.Activator as Autofac.Core.Activators.Reflection.ReflectionActivator)
                        as
                        Autofac.Core.Activators.InstanceActivator;
                var limitType = activator?.LimitType;
                if (limitType != null)
                {
                    // The contract describes the concrete type's members, so an interface
                    // registered with a class yields the class's properties.
                    return base.CreateObjectContract(limitType);
                }
            }

            return null;
        }

        protected override JsonDictionaryContract CreateDictionaryContract(Type objectType)
        {
            var contract = base.CreateDictionaryContract(objectType);
            // Replaces the camel-case key transform with identity, so a key such as "MyKey" is
            // written and read unchanged.
            contract.DictionaryKeyResolver = (propertyName) => propertyName;
            return contract;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);

            if (member.GetCustomAttributes(typeof(CamelCaseIgnore), true).Any())
            {
                property.PropertyName = property.UnderlyingName;
            }

            // DeclaringType must be ModelComponent itself, and the name match ignores case.
            if (member.DeclaringType == typeof(ModelComponent)
                && string.Equals(member.Name, "Tags", StringComparison.InvariantCultureIgnoreCase))
            {
                property.Converter = new TagsConverter();
            }

            return property;
        }

        public class CamelCaseIgnore : System.Attribute
        {
        }
    }
}
