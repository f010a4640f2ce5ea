/*
 * Checks the imaging library's license and exposes what it grants as static flags. Check first
 * makes the library validate its key, then copies the basic and customer feature flags from the
 * library's license object. When a request has a referrer URL, it also requires a key with product
 * id 1. It then matches the referrer's host names against MD5 hashes, taken from 16-byte blocks
 * read through a non-public library method plus a built-in list. A referrer none of whose variants
 * hashes into that list throws LicenseException. Only a full match sets WasChecked, so every other
 * path repeats the check on the next call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Dalrivex.GraphicsMill.Licensing;
using NLog;
using GmLicense = Dalrivex.GraphicsMill.Licensing.License;

namespace Dalrivex.DesignAtoms.Licensing
{
    public class License
    {
        /// <summary>
        /// Stored as hash strings in ByteArrayToString's format and added to the hashes read from
        /// the key.
        /// </summary>
        private static readonly string[] _domainWhiteList = { "1352171119420912719312322516313042111187248204", "2313610815813923613820045229996410522588" };

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Guards Check; it is set only at the very end, after a domain match.
        /// </summary>
        private static bool WasChecked { get; set; }

        //Basic features
        public static bool IsTrial { get; private set; }
        public static bool IsDeveloper { get; private set; }
        public static bool IsDesktopOnly { get; private set; }
        public static bool IsEnterprise { get; private set; }
        public static DateTime ExpirationDate { get; private set; }

        //Customer features
        public static bool IdmlFeatureEnabled { get; private set; }
        public static bool SpotFeatureEnabled { get; private set; }
        public static bool VdpFeatureEnabled { get; private set; }
        public static bool MultipageFeatureEnabled { get; private set; }
        public static bool DamFeatureEnabled { get; private set; }
        public static bool PrivateLabelEnabled { get; private set; }

        /// <summary>
        /// The feature properties are filled by ParseFeatures inside this method; before the first
        /// call they hold their default values.
        /// </summary>
        public static void Check()
        {
            if (WasChecked)
                return;

            CheckLicenseKey();
            var gmLicense = GraphicsMill.Configuration.License;
            // The library found no key: refused like an invalid key.
            if (gmLicense == null)
                throw new LicenseException("License key not found.");
            ParseFeatures(gmLicense);

            Uri referrerUri = null;
            try
            {
                // With no HTTP request, or when reading it throws HttpException, the referrer
                // stays null and the domain check is skipped.
                referrerUri = HttpContext.Current?.Request?.UrlReferrer;
            }
            catch (HttpException) { }

            //check isn't required
            if (referrerUri == null)
                return;

            //for cr key - check domain using md5 hashes
            if (!IsCсKey(gmLicense))
                throw new LicenseException("Invalid license key.");

            // The text before the first underscore, or null when the key has none; it is used only
            // in the log line.
            string keyPrefix = GetKeyPrefix(gmLicense.LicenseKey);

            _logger.Info(
                $"Check license key {keyPrefix}    Request url: {HttpContext.Current?.Request.Url.AbsoluteUri}    Referer url: {referrerUri.AbsoluteUri}");

            //get licensed domain hashes
            const string propertyName = "GetCustomData";
            // GetCustomData is a non-public static method of the library's License type, looked up
            // by name. If it isn't found, the null-conditional call yields null and the check ends
            // below.
            var customDataObj = typeof(GraphicsMill.Licensing.License)
                .GetMethod(
                    propertyName,
                    BindingFlags.NonPublic | BindingFlags.Static)?.Invoke(null, null);

            var licensedDomains = (byte[])customDataObj;

            // A key without domain data passes without a domain check.
            if (licensedDomains == null || licensedDomains.Length == 0)
                return;

            var allowedDomains = new List<string>();

            // Each 16-byte block is one MD5 digest. The length is expected to be a multiple of 16,
            // since a shorter last block makes Array.Copy throw.
            for (int i = 0; i < licensedDomains.Length; i += 16)
            {
                byte[] md5 = new byte[16];
                Array.Copy(licensedDomains, i, md5, 0, 16);

                allowedDomains.Add(ByteArrayToString(md5));
            }

            allowedDomains.AddRange(_domainWhiteList);

            bool match = false;
            // Distinct drops repeats, such as a host equal to its DNS-safe form, before hashing.
            var oDomains = GetDomainsFromUri(referrerUri).Distinct();

            //check each domains with md5
            using (var md5Hash = MD5.Create())
            {
                var domains = oDomains.Select(d => d.Trim().ToUpperInvariant());
                foreach (string domain in domains)
                {
                    var hash = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(domain));
                    string md5Domain = ByteArrayToString(hash);

                    // The comparison is on decimal strings, so both sides must use
                    // ByteArrayToString's format.
                    if (allowedDomains.Contains(md5Domain))
                    {
                        match = true;
                        break;
                    }
                }
            }

            if (!match)
            {
                string errorMessage = $"Current domain ({referrerUri.Host}) doesn't match the applied license key.";
                _logger.Error(errorMessage);
                throw new LicenseException(errorMessage);
            }

            WasChecked = true;
        }

        /// <summary>
        /// The Bitmap is created only to trigger that check and is disposed at once; Check calls
        /// this before reading GraphicsMill.Configuration.License.
        /// </summary>
        private static void CheckLicenseKey()
        {
            using (new GraphicsMill.Bitmap())
            {
                //do nothing - we've just calling licence check here 
            }
        }

        private static void ParseFeatures(GmLicense gmKey)
        {
            //Basic Features
            IsTrial = gmKey.IsTrial;
            IsDeveloper = gmKey.IsDeveloper;
            IsDesktopOnly = gmKey.IsDesktopOnly;
            IsEnterprise = gmKey.IsEnterprise;
            // Uses the expiration date, or the maintenance date when that is null; if both are
            // null the cast throws InvalidOperationException.
            ExpirationDate = (DateTime)(gmKey.ExpirationDate ?? gmKey.MaintenanceExpirationDate);

            //Customer Features
            var featuresArray = Enumerable.Repeat('0', 10).ToArray();

            // The binary digits are reversed so that slot i holds bit i. For example, 5 is 101,
            // which reversed is 101, enabling Idml (bit 0) and Vdp (bit 2). 6 is 110, which
            // reversed is 011, enabling Spot and Vdp. A value needing more than ten digits doesn't
            // fit, and CopyTo throws.
            System.Convert.ToString(gmKey.CustomFeatures, 2)
                .ToCharArray()
                .Reverse()
                .ToArray()
                .CopyTo(featuresArray, 0);

            IdmlFeatureEnabled = featuresArray[0] == '1';
            SpotFeatureEnabled = featuresArray[1] == '1';
            VdpFeatureEnabled = featuresArray[2] == '1';
            MultipageFeatureEnabled = featuresArray[3] == '1';
            DamFeatureEnabled = featuresArray[4] == '1';
            PrivateLabelEnabled = featuresArray[5] == '1';
        }

        private static bool IsCсKey(GmLicense license)
        {
            const string propertyName = "ProductId";
            // ProductId is a non-public instance property read by reflection. If it is absent or
            // null, the id counts as 0, so only an id of 1 passes.
            var productId = typeof(GraphicsMill.Licensing.License)
                    .GetProperty(
                        propertyName,
                        BindingFlags.NonPublic | BindingFlags.Instance)
                    ?.GetValue(license) ?? 0;

            return (int)productId == 1;
        }

        private static string GetKeyPrefix(string key)
        {
            var sep = key.IndexOf("_", StringComparison.InvariantCultureIgnoreCase);
            if (sep < 0)
                return null;
            return key.Substring(0, sep);
        }

        /// <summary>
        /// Concatenates each byte's decimal value with no separator or padding; for example the
        /// bytes 1, 23 and 255 give "123255".
        /// </summary>
        private static string ByteArrayToString(byte[] bytes)
        {
            // Create sb, that will contain formatted string.
            var sb = new StringBuilder();

            foreach (var t in bytes)
            {
                sb.Append(t);
            }

            return sb.ToString();
        }

        private static IEnumerable<string> GetDomainsFromUri(Uri uri)
        {
            string[] domains = new[]
            {
                uri.Host, uri.DnsSafeHost, uri.IdnHost, new IdnMapping().GetUnicode(uri.Host)
            }.Distinct().ToArray();

            foreach (string domain in domains)
            {
                yield return domain;
            }

            foreach (string domain in domains)
            {
                string testDomain = domain;
                if (testDomain.StartsWith(@"www."))
                {
                    testDomain = domain.Substring(4);
                    yield return testDomain;
                }
                else
                    yield return @"www." + testDomain;

                foreach (string resultDomain in GetWildcardDomains(testDomain))
                {
                    yield return resultDomain;
                }
            }
        }

        /// <summary>
        /// Adds *. before the domain and, while the name still has at least two dots, repeats on
        /// the part after the first dot. For example, shop.example.com gives *.shop.example.com and
        /// then *.example.com. A name with one dot or none, such as localhost, gives only its own
        /// wildcard.
        /// </summary>
        private static IEnumerable<string> GetWildcardDomains(string domain)
        {
            var wildCardDomains = new List<string>();

            int firstDomainLevelOccurence = domain.IndexOf(".", StringComparison.InvariantCulture);
            int secondDomainLevelOccurence = domain.LastIndexOf(".", StringComparison.InvariantCulture);

            wildCardDomains.Add(@"*." + domain);

            if (firstDomainLevelOccurence != secondDomainLevelOccurence)
            {
                string heighLevelDomain = domain.Substring(firstDomainLevelOccurence + 1);
                wildCardDomains.AddRange(GetWildcardDomains(heighLevelDomain));
            }

            return wildCardDomains;
        }
    }
}
