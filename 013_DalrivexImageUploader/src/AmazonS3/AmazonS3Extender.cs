/*
 * Sets up the client uploader to post files straight to an Amazon S3 bucket, using browser POST
 * uploads signed with AWS Signature Version 4. In OnPreRender it resolves the target Uploader,
 * validates credentials and per-file settings, registers the uploader and S3 scripts, and attaches
 * a client PreRender handler built by BuildScript. For each FileSettings entry, that handler
 * defines a converter object. Each converter holds a base64 policy from ConstructPolicy and its
 * hex signature from SignPolicy. The signing key is derived from SecretAccessKey, today's date,
 * Region and the service name, and each policy repeats that date and Region in its credential.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dalrivex.ImageUploader.Design;
using System.ComponentModel;
using System.Web.UI;
using Dalrivex.ImageUploader.Resources;
using Dalrivex.ImageUploader.AmazonS3.Design;
using System.Web.UI.WebControls;
using System.Drawing.Design;
using System.Collections.ObjectModel;
using System.Security.Cryptography;

namespace Dalrivex.ImageUploader.AmazonS3 {
    [PersistChildren(false)]
    [ParseChildren(true, "Files")]
    [NonVisualControl(true)]
    [Designer(typeof(AmazonS3Designer))]
    [DefaultProperty("TargetControlID")]
    public class AmazonS3Extender : BaseUploaderExtender {

        internal const string AmazonS3Script = "Dalrivex.ImageUploader.Resources.dalrivex.uploader.amazons3.js";
        internal const string AmazonS3ScriptDbg = "Dalrivex.ImageUploader.Resources.dalrivex.uploader.amazons3.js";
        /// <summary>
        /// Canned ACL names. FileSettings.Acl accepts only these, and AclConverter offers them as
        /// the designer dropdown.
        /// </summary>
        internal static readonly string[] AclValues = new string[] { "private", "public-read", "public-read-write", "authenticated-read" };
        /// <summary>
        /// 5 * 1024 * 1024 * 1024 = 5,368,709,120 bytes. This is also the default
        /// FileSettings.MaxFileSize, so by default a policy has no length range.
        /// </summary>
        internal const long AmazonS3MaxFileSize = 5 * 1024 * 1024 * 1024L; //5Gb
        /// <summary>
        /// Policy lifetime in seconds: 24 * 60 * 60 = 86400, one day.
        /// </summary>
        private int _policyExpiration = 24 * 60 * 60;

        /// <summary>
        /// Filled from inner markup as the default child collection. Each entry becomes one client
        /// converter with its own signed policy.
        /// </summary>
        private FileSettingsCollection _files = new FileSettingsCollection();

        public AmazonS3Extender() {
        }

        /// <summary>
        /// Gets or sets the AWS Access Key ID.
        /// </summary>
        /// <remarks>
        /// Obtain AWSAccessKeyID using AWS Management Console.
        /// </remarks>
        [ResDescription("AmazonS3Extender_AWSAccessKeyId")]
        [Category("Amazon S3 API")]
        [Browsable(true)]
        public string AWSAccessKeyId {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the secret access key ID.
        /// </summary>
        /// <remarks>
        /// Obtain SecretAccessKeyID using AWS Management Console.
        /// </remarks>
        [ResDescription("AmazonS3Extender_SecretAccessKey")]
        [Category("Amazon S3 API")]
        [Browsable(true)]
        [DefaultValue("")]
        public string SecretAccessKey {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the bucket name.
        /// </summary>
        /// <remarks>
        /// In AmazonS3, a bucket is a container for objects. Objects are analogous to files and folders.
        /// To store your data in Amazon S3, you need to create a bucket to store data and then uploaded the data into the bucket.
        /// </remarks>
        [ResDescription("AmazonS3Extender_Bucket")]
        [Category("Amazon S3 API")]
        [Browsable(true)]
        public string Bucket {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the string representing AWS region.
        /// </summary>
        /// <remarks>
        /// To see the full list of Amazon S3 regions and their endpoints, please refer to
        /// http://docs.aws.amazon.com/general/latest/gr/rande.html#s3_region
        /// </remarks>
        [ResDescription("AmazonS3Extender_Region")]
        [Category("Amazon S3 API")]
        [Browsable(true)]
        public string Region {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the bucket host name.
        /// </summary>
        [ResDescription("AmazonS3Extender_BucketHostName")]
        [Category("Amazon S3 API")]
        [Browsable(true)]
        [DefaultValue("")]
        public string BucketHostName {
            get;
            set;
        }

        /// <summary>
        /// Enable checking integrity of each uploaded file.
        /// </summary>
        [ResDescription("AmazonS3Extender_CheckIntegrity")]
        [Category("Amazon S3 API")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool CheckIntegrity {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets number of seconds since the policy was created until the policy is expired.
        /// </summary>
        /// <remarks>
        /// The default value is 86400s (one day).
        /// </remarks>
        [ResDescription("AmazonS3_PolicyExpiration")]
        [Category("Amazon S3 API")]
        [Browsable(true)]
        [DefaultValue(24 * 60 * 60)]
        public int PolicyExpiration
        {
            get
            {
                return _policyExpiration;
            }
            set
            {
                _policyExpiration = value;
            }
        }
       
        /// <summary>
        /// Collection of the file settings. 
        /// </summary>
        [NotifyParentProperty(true)]
        [Browsable(true)]
        [PersistenceMode(PersistenceMode.InnerDefaultProperty)]
        public FileSettingsCollection Files {
            get {
                return _files;
            }
        }

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);

            Uploader target = TargetControl;
            if (target == null)
                return;
            // Validation runs before any script is registered. A missing key, secret, bucket or a
            // bad meta name therefore throws during pre-render and nothing is emitted.
            ValidateSettings();

            // A debug level above zero selects the unminified uploader script. Both resources are
            // registered through the target uploader.
            target.RegisterClientScriptResource(new string[] {
                target.DebugScriptLevel > 0 ? "Dalrivex.ImageUploader.Resources.dalrivex.uploader.js" : "Dalrivex.ImageUploader.Resources.dalrivex.uploader.min.js",
                target.DebugScriptLevel > 0 ? AmazonS3ScriptDbg : AmazonS3Script });

            string script = BuildScript();
            // The generated function takes the uploader from this and runs as the uploader's
            // client PreRender handler.
            target.ClientEvents.Add(new ClientEvent(ClientEventNames.PreRender, script));
        }

        private string BuildScript() {
            StringBuilder sb = new StringBuilder();

            // Values are placed between single quotes as they stand. CheckIntegrity is lower-cased
            // so that True becomes the JavaScript literal true.
            sb.Append("function() {");
            sb.Append("var u = this, as3 = new Dalrivex.ImageUploader.amazonS3Extender(u);");
            sb.AppendFormat("as3.bucket('{0}');", Bucket);
            sb.AppendFormat("as3.accessKeyId('{0}');", AWSAccessKeyId);
            sb.AppendFormat("as3.region('{0}');", Region);
            sb.AppendFormat("as3.checkIntegrity({0});", CheckIntegrity.ToString().ToLowerInvariant()); 
            // bucketHostName is emitted only when set.
            if (!String.IsNullOrEmpty(BucketHostName))
                sb.AppendFormat("as3.bucketHostName('{0}');", BucketHostName);

            // With no Files entries, no converters call is written, so the client gets no
            // converters from this extender.
            if (Files.Count > 0) {
                sb.Append("as3.converters([");

                bool firstFile = true;
                string policy;

                foreach (FileSettings fs in Files) {
                    if (!firstFile)
                        sb.Append(",");
                    else
                        firstFile = false;

                    sb.Append("{");
                    sb.AppendFormat("acl:'{0}'", fs.Acl);
                    sb.AppendFormat(", key:'{0}'", fs.Key);
                    
                    // Each file gets its own policy because ACL, key prefix, size range and header
                    // conditions differ per entry. The signature is computed over the base64
                    // policy string, not over the JSON.
                    policy = ConstructPolicy(fs);
                    sb.AppendFormat(", policy:'{0}'", policy);
                    sb.AppendFormat(", signature:'{0}'", SignPolicy(policy));
                    
                    // These optional fields are emitted only when non-empty. ConstructPolicy adds
                    // a starts-with condition under the same tests, so the policy allows the
                    // fields the form sends.
                    if (!String.IsNullOrEmpty(fs.StorageClass))
                        sb.AppendFormat(", storageClass:'{0}'", fs.StorageClass);
                    if (!String.IsNullOrEmpty(fs.ContentType))
                        sb.AppendFormat(", contentType:'{0}'", fs.ContentType);
                    if (!String.IsNullOrEmpty(fs.CacheControl))
                        sb.AppendFormat(", cacheControl:'{0}'", fs.CacheControl);
                    if (!String.IsNullOrEmpty(fs.Expires))
                        sb.AppendFormat(", expires:'{0}'", fs.Expires);

                    BuildMetaProperties(fs, sb);
                    sb.Append("}");
                }
                
                sb.Append("]);");
            }

            // The script ends by removing the two named custom fields from the uploader's client
            // metadata.
            sb.AppendFormat("var m = u.metadata();");
            sb.AppendFormat("m.removeCustomField('{0}');", "__COOKIE04EFC7C1758744E1847E17ED90E00C80");
            sb.AppendFormat("m.removeCustomField('{0}');", "UploaderID");
            sb.Append("}");

            return sb.ToString();
        }

        /// <summary>
        /// Produces the V4 POST signature: HMAC-SHA256 of the base64 policy under the derived
        /// signing key, as 64 lowercase hex characters.
        /// </summary>
        private string SignPolicy(string policy) {
            return Hex(HmacSha256(CreateSigningKey("s3"), policy));
        }
        /// <summary>
        /// Used only for the first derivation step, where the key is the string "AWS4" plus the
        /// secret, encoded as UTF-8.
        /// </summary>
        private byte[] HmacSha256(string key, string data) {
            return HmacSha256(Encoding.UTF8.GetBytes(key.ToCharArray()), data);
        }
        private byte[] HmacSha256(byte[] key, string data) {
            // A new keyed algorithm is created on each call, so no hash state carries over between
            // the chained steps.
            KeyedHashAlgorithm algorithm = KeyedHashAlgorithm.Create("HmacSHA256");
            algorithm.Key = key;
            return algorithm.ComputeHash(Encoding.UTF8.GetBytes(data.ToCharArray()));
        }
        /// <summary>
        /// Chains four HMACs, each keyed by the previous result: the date as yyyyMMdd, then Region,
        /// then the service name, then the literal aws4_request. ConstructPolicy writes the same
        /// local yyyyMMdd date and Region into x-amz-credential, and S3 accepts the signature only
        /// when they match.
        /// </summary>
        private byte[] CreateSigningKey(string service) {
            return HmacSha256(HmacSha256(HmacSha256(HmacSha256("AWS4" + SecretAccessKey, DateTime.Now.ToString("yyyyMMdd")), Region), service), "aws4_request");
        }

        /// <summary>
        /// BitConverter gives text like "AB-01". Removing the dashes and lower-casing turns bytes
        /// {0xAB, 0x01} into "ab01".
        /// </summary>
        private string Hex(byte[] s) {
            return BitConverter.ToString(s).Replace("-", string.Empty).ToLower();
        }

        /// <summary>
        /// Adds a meta array to the current converter object. Custom entries carry a fixed value,
        /// and predefined entries name a standard POST field for the client to fill. Nothing is
        /// added when Meta is empty.
        /// </summary>
        private void BuildMetaProperties(FileSettings fs, StringBuilder sb)
        {
            if (fs.Meta.Count > 0)
            {
                sb.Append(", meta: [");

                bool firstFile = true;
                foreach (MetaProperty mp in fs.Meta)
                {
                    if (!firstFile)
                        sb.Append(",");
                    else
                        firstFile = false;

                   CustomMetaProperty cmp = mp as CustomMetaProperty;
                   PredefinedMetaProperty pmp = mp as PredefinedMetaProperty;
                   
                   if(cmp != null)
                        sb.AppendFormat("{{ name: '{0}', value: '{1}' }}", cmp.Name, cmp.Value);
                   if(pmp != null)
                        sb.AppendFormat("{{ name: '{0}', field: '{1}' }}", pmp.Name, pmp.Field);
                }
                sb.Append("]");
            }
        }

        /// <summary>
        /// Builds the POST policy JSON and returns its UTF-8 bytes in base64. That same string is
        /// sent to the client and signed by SignPolicy.
        /// </summary>
        private string ConstructPolicy(FileSettings fs) {
           
            string date = DateTime.Now.ToString("yyyyMMdd");
            
            StringBuilder policyBody = new StringBuilder("{");
            // The expiration is UTC now plus PolicyExpiration seconds, in sortable 's' form with a
            // literal .000Z added. With the default 86400, it falls one day after rendering.
            DateTime timeStamp = DateTime.UtcNow.AddSeconds(PolicyExpiration);
            policyBody.Append("\"expiration\": \"" + timeStamp.ToString("s") + ".000Z\"");
            policyBody.Append(",\"conditions\": [");

            policyBody.AppendFormat("{{\"acl\":\"{0}\"}}", fs.Acl);
            policyBody.AppendFormat(", {{\"bucket\":\"{0}\"}}", Bucket);
            // x-amz-date is fixed at midnight of the signing date, for example yyyyMMddT000000Z.
            policyBody.AppendFormat(", {{\"x-amz-date\":\"{0}T000000Z\"}}", date);
            policyBody.AppendFormat(", {{\"x-amz-algorithm\":\"AWS4-HMAC-SHA256\"}}");
            // The credential scope is key/date/region/s3/aws4_request. Its date, region and
            // service must equal the inputs CreateSigningKey used.
            policyBody.AppendFormat(", {{\"x-amz-credential\":\"{0}/{1}/{2}/s3/aws4_request\"}}", AWSAccessKeyId, date, Region);
            // The form must request status 200 on success, or S3 rejects the upload against this
            // condition.
            policyBody.Append(", {\"success_action_status\":\"200\"}");
            
            // A length range is added when either limit is narrowed: MinFileSize above 0 or
            // MaxFileSize below 5 GB.
            if (fs.MinFileSize > 0 || fs.MaxFileSize < AmazonS3MaxFileSize)
                policyBody.AppendFormat(", [\"content-length-range\", {0}, {1}]", fs.MinFileSize, fs.MaxFileSize);

            // Keys may contain client placeholders, and only the text before the first $ is
            // enforced. For example, "photos/${filename}" gives the prefix "photos/", and the
            // default "${filename}" gives "", which allows any key.
            string key = fs.Key;
            int dollarPos = key.IndexOf("$");
            if (dollarPos > -1)
            {
                key = key.Remove(dollarPos);
            }

            policyBody.AppendFormat(", [\"starts-with\", \"$key\", \"{0}\"]", key);

            // Each optional field the form may send needs a condition. starts-with with an empty
            // prefix allows any value.
            if (!String.IsNullOrEmpty(fs.ContentType))
                policyBody.AppendFormat(", [\"starts-with\", \"$Content-Type\", \"\"]");
            // Content-MD5 is allowed only when CheckIntegrity is on, the same flag passed to the
            // client through checkIntegrity.
            if (CheckIntegrity)
                policyBody.AppendFormat(", [\"starts-with\", \"$Content-MD5\", \"\"]");            
            if (!String.IsNullOrEmpty(fs.StorageClass))
                policyBody.AppendFormat(", [\"starts-with\", \"$x-amz-storage-class\", \"\"]");
            if (!String.IsNullOrEmpty(fs.CacheControl))
                policyBody.AppendFormat(", [\"starts-with\", \"$Cache-Control\", \"\"]");
            if (!String.IsNullOrEmpty(fs.Expires))
                policyBody.AppendFormat(", [\"starts-with\", \"$Expires\", \"\"]");

            // Every meta entry, custom or predefined, is allowed as x-amz-meta-<Name>.
            // ValidateSettings has already checked these names as non-empty and unique.
            foreach (MetaProperty mp in fs.Meta)
            {
                policyBody.AppendFormat(", [\"starts-with\", \"$x-amz-meta-{0}\", \"\"]", mp.Name);
            }

            policyBody.Append("]");

            // Finish the policy body and encode it
            policyBody.Append("}");

            byte[] policyBytes = System.Text.Encoding.UTF8.GetBytes(policyBody.ToString());
            return Convert.ToBase64String(policyBytes);
        }

        /// <summary>
        /// Checks the required strings in order and throws for the first one missing, naming the
        /// property and this control's ID.
        /// </summary>
        private void ValidateSettings() {
            if (String.IsNullOrEmpty(AWSAccessKeyId))
                throw new InvalidOperationException(String.Format(Resources.Messages.EmptyOrNotSetProperty, "AWSAccessKeyId", ID));
            if (String.IsNullOrEmpty(SecretAccessKey))
                throw new InvalidOperationException(String.Format(Resources.Messages.EmptyOrNotSetProperty, "SecretAccessKey", ID));
            if (String.IsNullOrEmpty(Bucket))
                throw new InvalidOperationException(String.Format(Resources.Messages.EmptyOrNotSetProperty, "Bucket", ID));
            if (Files.Count > 0) {

                foreach (FileSettings fs in Files) {
                    ValidateFileSettings(fs);
                }
            }
        }

        /// <summary>
        /// Rejects an empty meta name, or a name repeated within one file. The comparison is
        /// case-sensitive, so "Author" and "author" both pass.
        /// </summary>
        private void ValidateFileSettings(FileSettings fs) {
            List<string> duplicates = new List<string>();
            foreach (MetaProperty mp in fs.Meta) {
                if (String.IsNullOrEmpty(mp.Name))
                    throw new InvalidOperationException(String.Format(Resources.Messages.MetaPropertyNameException, mp.Name));
                if (duplicates.Contains(mp.Name))
                    throw new Exception(String.Format(Resources.Messages.MetaPropertyDuplicateNameException, mp.Name));
                else
                    duplicates.Add(mp.Name);
            }
        }
    }
}
