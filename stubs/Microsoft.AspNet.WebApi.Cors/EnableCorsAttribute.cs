// Stand-in for the Microsoft.AspNet.WebApi.Cors package, which is not served: the CORS policy attribute.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace System.Web.Http.Cors
{
    /// <summary>
    /// Supplies a CORS policy for a controller, an action or (given to EnableCors) the whole
    /// configuration. Each list is "*" for any value or a comma-separated list.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class EnableCorsAttribute : Attribute, ICorsPolicyProvider
    {
        private readonly CorsPolicy _policy;

        public EnableCorsAttribute(string origins, string headers, string methods)
            : this(origins, headers, methods, null)
        {
        }

        public EnableCorsAttribute(string origins, string headers, string methods, string exposedHeaders)
        {
            if (string.IsNullOrEmpty(origins))
            {
                throw new ArgumentException("The origins list must not be empty.", nameof(origins));
            }
            _policy = new CorsPolicy();
            Fill(origins, _policy.Origins, () => _policy.AllowAnyOrigin = true);
            Fill(headers, _policy.Headers, () => _policy.AllowAnyHeader = true);
            Fill(methods, _policy.Methods, () => _policy.AllowAnyMethod = true);
            Fill(exposedHeaders, _policy.ExposedHeaders, () => { });
        }

        public bool SupportsCredentials
        {
            get => _policy.SupportsCredentials;
            set => _policy.SupportsCredentials = value;
        }

        public Task<CorsPolicy> GetCorsPolicyAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return Task.FromResult(_policy);
        }

        private static void Fill(string list, ICollection<string> target, Action any)
        {
            if (string.IsNullOrEmpty(list))
            {
                return;
            }
            if (list.Trim() == "*")
            {
                any();
                return;
            }
            foreach (var value in list.Split(',').Select(v => v.Trim()).Where(v => v.Length > 0))
            {
                target.Add(value);
            }
        }
    }

    /// <summary>
    /// What a CORS policy allows.
    /// </summary>
    public class CorsPolicy
    {
        public bool AllowAnyOrigin { get; set; }
        public bool AllowAnyHeader { get; set; }
        public bool AllowAnyMethod { get; set; }
        public bool SupportsCredentials { get; set; }
        public IList<string> Origins { get; } = new List<string>();
        public IList<string> Headers { get; } = new List<string>();
        public IList<string> Methods { get; } = new List<string>();
        public IList<string> ExposedHeaders { get; } = new List<string>();
    }

    public interface ICorsPolicyProvider
    {
        Task<CorsPolicy> GetCorsPolicyAsync(HttpRequestMessage request, CancellationToken cancellationToken);
    }
}
