using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Dalrivex.DesignEditor.Code.Configuration;

namespace Dalrivex.DesignEditor.Tests
{
    /// <summary>
    /// An ISpConfiguration with the given settings (by property name); every other setting is
    /// unset (null or default).
    /// </summary>
    internal class TestConfiguration : RealProxy
    {
        private readonly Dictionary<string, object> _settings;

        private TestConfiguration(Dictionary<string, object> settings) : base(typeof(ISpConfiguration))
        {
            _settings = settings;
        }

        public static ISpConfiguration Create(params (string Name, object Value)[] settings)
        {
            return (ISpConfiguration)new TestConfiguration(settings.ToDictionary(s => s.Name, s => s.Value)).GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var returnType = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
            var name = call.MethodName.StartsWith("get_") ? call.MethodName.Substring(4) : call.MethodName;
            var value = _settings.TryGetValue(name, out var setting)
                ? setting
                : returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null;
            return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
        }
    }
}
