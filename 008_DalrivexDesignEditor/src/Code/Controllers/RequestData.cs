/*
 * RequestData carries the parameters of one design editor request, compares two requests by value,
 * and builds itself from either legacy request data or a raw query string. The query-string path
 * parses the string and wraps it with the configuration resolved from the Autofac container. It
 * serializes the result into LegacyRequestData and then takes the same legacy conversion as the
 * other From overload. Equals and GetHashCode read the same fields, so equal requests hash alike.
 */
namespace Dalrivex.DesignEditor.Code.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;

    using Dalrivex.DesignAtoms.Configuration;
    using Dalrivex.DesignEditor.Code.Configuration;
    using Dalrivex.DesignEditor.Code.ExampleManipulators;
    using Dalrivex.DesignEditor.Code.IframeApiModel;

    using Autofac;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using ProductDefinition = Dalrivex.DesignEditor.Code.IframeApiModel.ProductDefinition;

    public class RequestData : BaseRequestData

    {
        public class StateData
        {
            public string Id;

            public bool LoadConfig;
        }

        public ProductDefinition ProductDefinition;

        public string UserId;

        public string TokenId;

        public IEnumerable<string> States;

        public bool LoadConfigFromState;
        
        public Dictionary<string, object> UserInfo;

        public JObject ConfigFromApi;

        public string ExampleName;

        public bool? HasExternalMockup;

        public RequestDataMode RequestDataMode;

        public string RestRequestKey;

        #region Equality members

        protected bool Equals(RequestData other)
        {
            // Two null product definitions count as equal; otherwise the comparison goes to
            // ProductDefinition's own Equals.
            var isProductDefinitionsAreEqual = (ProductDefinition == null && other.ProductDefinition == null) ||
                                               (ProductDefinition != null && other.ProductDefinition != null && this.ProductDefinition.Equals(other.ProductDefinition));
            var isConfigFromApiAreEqual = (ConfigFromApi == null && other.ConfigFromApi == null) ||
                                          (ConfigFromApi != null && other.ConfigFromApi != null && JToken.DeepEquals(ConfigFromApi, other.ConfigFromApi));
            // Compares UserInfo as a set of key/value pairs, regardless of order: {a:1} against
            // {a:2} has equal counts, but Except leaves (a,1), so the two are not equal.
            var isUserInfoAreEqual = (UserInfo == null && other.UserInfo == null) ||
                (UserInfo != null &&
                 other.UserInfo != null &&
                 UserInfo.Count == other.UserInfo.Count &&
                 !UserInfo.Except(other.UserInfo).Any());

            // The comparison is order-sensitive, so ["x","y"] does not equal ["y","x"].
            var isStateAreEqual = (States == null && other.States == null) ||
                                  (States != null && other.States != null && this.States.SequenceEqual(other.States));

            // TokenId, LoadConfigFromState, RequestDataMode and RestRequestKey are not compared,
            // so requests that differ only in those fields are equal.
            return isProductDefinitionsAreEqual &&
                Equals(UserId, other.UserId) &&
                isStateAreEqual &&
                isUserInfoAreEqual && isConfigFromApiAreEqual
                    && Equals(ExampleName, other.ExampleName) &&
                    Equals(HasExternalMockup, other.HasExternalMockup);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Requires the exact runtime type, so a derived instance never equals a base instance
            // with the same fields.
            if (obj.GetType() != this.GetType())
                return false;
            return this.Equals((RequestData)obj);
        }

        public override int GetHashCode()
        {
            // Multiplying by 397 and XOR-ing folds each field into the hash, and unchecked lets
            // the multiplications wrap on overflow instead of throwing.
            unchecked
            {
                var hashCode = (this.ProductDefinition != null ? this.ProductDefinition.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (UserId != null ? UserId.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (States != null ? States.Aggregate(0, (h, s) => (h * 397) ^ (s != null ? s.GetHashCode() : 0)) : 0);
                // Only the count is hashed because Equals ignores pair order, and equal
                // dictionaries always have equal counts.
                hashCode = (hashCode * 397) ^ (UserInfo != null ? UserInfo.Count : 0);
                // JToken.EqualityComparer hashes by content, which stays consistent with the
                // DeepEquals check in Equals.
                hashCode = (hashCode * 397) ^ (ConfigFromApi != null ? JToken.EqualityComparer.GetHashCode(ConfigFromApi) : 0);
                hashCode = (hashCode*397) ^ (ExampleName != null ? ExampleName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (HasExternalMockup.HasValue ? HasExternalMockup.GetHashCode() : 0);
                return hashCode;
            }
        }

        #endregion
        
        public static RequestData From(LegacyRequestData legacyData)
        {
            return LegacyRequestDataConvertor.Convert(legacyData);
        }

        /// <summary>
        /// Determines current request through query parametrs.
        /// </summary>
        /// <param name="dataByQueryString">Request with data in query string</param>
        /// <returns>Data of current request</returns>
        public static RequestData From(RequestDataByQueryString dataByQueryString)
        {
            // The parsed name/value collection and the resolved configuration go to
            // QueryParameters, and its serialized form feeds the legacy conversion.
            var queryParams = new QueryParameters(
                HttpUtility.ParseQueryString(dataByQueryString.QueryString),
                Injector.Instance.Resolve<ISpConfiguration>());

            return From(new LegacyRequestData(queryParams.Serialize()));
        }
    }
}
