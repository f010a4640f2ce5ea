/*
 * Describes per-source parameters for fetching remote assets and combines several of them into
 * one. AssetSourceParams is the base type and its Apply hooks do nothing. RemoteSourceParams
 * overrides those hooks to add request headers to a WebClient or an HttpRequestMessage. It also
 * overrides Merge, so the static AssetSourceParams.Merge can pass a chain of configs to an
 * IMergeUtil. RemoteSourceConfiguration holds the params keyed by string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Dalrivex.DesignAtoms.Services;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignEditor.Code.Configuration.SourceConfig
{
    public class RemoteSourceParams : AssetSourceParams
    {
        public JObject RequestParams { get; set; }
        public HiResSecret HiResSecret { get; set; }
        /// <summary>
        /// Headers are added in this order: the base hook, then one "X-"-prefixed header per
        /// RequestParams entry with its value read as a string, then the secret's own header name
        /// and value. Without a HiResSecret only a warning is logged, and no RequestParams header
        /// is added either.
        /// </summary>
        public override void Apply(WebClient client)
        {
            base.Apply(client);
            if (HiResSecret == null)
            {
                NLog.LogManager.GetCurrentClassLogger().Warn($"Unable to found secret key for {Name}.");
                return;
            }

            if (RequestParams != null)
            {
                foreach (var kvp in RequestParams)
                {
                    client.Headers.Add("X-" + kvp.Key, kvp.Value.Value<string>());
                }
            }
            client.Headers.Add(HiResSecret.HttpHeader, HiResSecret.Secret);
        }

        /// <summary>
        /// Does the same as the WebClient overload for HttpRequestMessage headers, including the
        /// early return when HiResSecret is null.
        /// </summary>
        public override void Apply(HttpRequestMessage message)
        {
            base.Apply(message);
            if (HiResSecret == null)
            {
                NLog.LogManager.GetCurrentClassLogger().Warn($"Unable to found secret key for {Name}.");
                return;
            }

            if (RequestParams != null)
            {
                foreach (var kvp in RequestParams)
                {
                    message.Headers.Add("X-" + kvp.Key, kvp.Value.Value<string>());
                }
            }
            message.Headers.Add(HiResSecret.HttpHeader, HiResSecret.Secret);
        }

        /// <summary>
        /// Puts this instance ahead of the other configs before calling mergeUtil. Every element of
        /// configs must be a RemoteSourceParams, or Cast throws InvalidCastException.
        /// </summary>
        public override AssetSourceParams Merge(IMergeUtil mergeUtil, IEnumerable<AssetSourceParams> configs)
        {
            var c = new List<RemoteSourceParams> { this };
            c.AddRange(configs.Cast<RemoteSourceParams>());
            return mergeUtil.Merge(c.Cast<RemoteSourceParams>());
        }
    }

    public class AssetSourceParams
    {
        public string Name;

        public virtual void Apply(WebClient client)
        {
        }

        public virtual void Apply(HttpRequestMessage message)
        {
        }

        /// <summary>
        /// Null elements are left out (a caller that gives no params of its own). A null or empty
        /// array gives null and a single element comes back unchanged. With several, the first
        /// element's type picks the merge.
        /// </summary>
        public static AssetSourceParams Merge(IMergeUtil mergeUtil, params AssetSourceParams[] configs)
        {
            if (configs == null)
            {
                return null;
            }

            configs = configs.Where(c => c != null).ToArray();
            if (configs.Length <= 1)
            {
                return configs.FirstOrDefault();
            }
            
            return configs.First().Merge(mergeUtil, configs.Skip(1));
        }

        /// <summary>
        /// The base version throws, so the first non-null element given to the static Merge must be
        /// a subclass that overrides this method, such as RemoteSourceParams.
        /// </summary>
        public virtual AssetSourceParams Merge(IMergeUtil mergeUtil, IEnumerable<AssetSourceParams> configs)
        {
            throw new System.NotImplementedException();
        }
    }

    public class RemoteSourceConfiguration
    {
        public Dictionary<string, AssetSourceParams> AssetSourceParams { get; set; }
    }
}
