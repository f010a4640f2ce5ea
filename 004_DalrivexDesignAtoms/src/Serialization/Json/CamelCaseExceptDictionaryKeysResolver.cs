/*
 * Supplies Json.NET contracts that camel-case property names but leave dictionary keys as written,
 * and that let an Autofac lifetime scope build the types registered in it. ResolveContract caches
 * contracts per instance. On a cache miss, the base CreateContract calls back into the overridden
 * CreateObjectContract, CreateProperty and CreateDictionaryContract.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Serialization.Json.Product;
using Autofac;
using Autofac.Core;
using Autofac.Core.Activators.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class CamelCaseExceptDictionaryKeysResolver : CamelCasePropertyNamesContractResolver
    {
        private readonly ILifetimeScope _lifetimeScope;

        // Contracts hold creators bound to this instance's lifetime scope, so they are cached per instance.
        private readonly ConcurrentDictionary<Type, JsonContract> _contractCache =
            new ConcurrentDictionary<Type, JsonContract>();

        public CamelCaseExceptDictionaryKeysResolver(ILifetimeScope lifetimeScope)
        {
            _lifetimeScope = lifetimeScope;
        }

        public override JsonContract ResolveContract(Type type)
        {
            // If two threads miss at once, CreateContract may run twice for a type, but only one
            // contract is stored and both callers get that one.
            return _contractCache.GetOrAdd(type, CreateContract);
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            if (_lifetimeScope is not null && _lifetimeScope.IsRegistered(objectType))
            {
                var jsonObjectContract = ResolveContact(objectType);

                // Deserialization then gets each instance from the scope instead of from a
                // constructor, so it receives whatever the container builds for objectType.
                jsonObjectContract.DefaultCreator = () => _lifetimeScope.Resolve(objectType);

                return jsonObjectContract;
            }

            return base.CreateObjectContract(objectType);
        }

        private JsonObjectContract ResolveContact(Type objectType)
        {
            if (!_lifetimeScope.ComponentRegistry.TryGetRegistration(new TypedService(objectType),
                out var registration))
                return base.CreateObjectContract(objectType);

            // For a reflection-activated registration, LimitType is the implementing class, and
            // that class's members are the ones mapped; other activators fall back to objectType.
            var type = (registration.Activator as ReflectionActivator)?.LimitType;

            return type != null ? base.CreateObjectContract(type) : base.CreateObjectContract(objectType);
        }

        protected override JsonProperty CreateProperty(MemberInfo member,
            MemberSerialization memberSerialization)
        {
            var jsonProperty = base.CreateProperty(member, memberSerialization);
            // Members marked CamelCaseIgnore keep their C# name, so a property Foo is written as
            // "Foo" rather than "foo".
            if (member.GetCustomAttributes(typeof(CcCamelCaseNamesContractResolver.CamelCaseIgnore), true).Any())
            {
                jsonProperty.PropertyName = jsonProperty.UnderlyingName;
            }

            // The DeclaringType check is an exact match, so only a Tags member declared on
            // ModelComponent itself gets TagsConverter; the name is matched in any letter case.
            if (member.DeclaringType == typeof(ModelComponent) &&
                string.Equals(member.Name, "Tags", StringComparison.InvariantCultureIgnoreCase))
                jsonProperty.Converter = new TagsConverter();

            return jsonProperty;
        }

        protected override JsonDictionaryContract CreateDictionaryContract(Type objectType)
        {
            var contract = base.CreateDictionaryContract(objectType);

            // The identity mapping keeps a key such as "MyKey" from becoming "myKey".
            contract.DictionaryKeyResolver = propertyName => propertyName;

            return contract;
        }
    }
}
