/*
 * Connects an uploader control to the Nirvanix web services so that the browser can upload
 * straight to storage. During page pre-render it logs in with the configured credentials, requests
 * a storage node and an upload token, and hands them to the browser as a client-side pre-render
 * handler. OnPreRender drives the sequence: it validates the required settings, registers the core
 * uploader script and the extender script (both debug or both minified), then BuildScript calls
 * GetSessionToken and passes its token to GetUploadToken. Both requests are synchronous HTTP GETs
 * whose XML replies are scanned element by element. A nonzero ResponseCode raises
 * NirvanixException, with the code's name taken from GetErrorTypeByCode.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using Dalrivex.ImageUploader.Resources;

namespace Dalrivex.ImageUploader.Nirvanix
{
    /// <summary>
    ///     Provides an interaction with Nirvanix Storage Delivery Network
    /// </summary>
    [NonVisualControlAttribute(true)]
    [ToolboxData("<{0}:NirvanixExtender runat=server></{0}:NirvanixExtender>")]
    [DefaultProperty("TargetControlID")]
    public class NirvanixExtender : BaseUploaderExtender
    {
        /// <summary>
        /// Default size allowance sent as sizeBytes in the storage-node request: 10485760 is 10 ×
        /// 1024 × 1024 bytes, i.e. 10 MiB.
        /// </summary>
        private const int DefaultSizeBytes = 10485760;
        /// <summary>
        /// 600 seconds is ten minutes. It is sent unchanged as firstByteExpiration.
        /// </summary>
        private const int DefaultFirstByteExpiration = 600;
        /// <summary>
        /// 259200 seconds is 3 × 86400, three days. It is sent unchanged as lastByteExpiration.
        /// </summary>
        private const int DefaultLastByteExpiration = 259200;
        /// <summary>
        /// Base address of the Nirvanix web services that the login and storage-node requests go to.
        /// </summary>
        private const string DefaultServiceUrl = "https://services.nirvanix.com";

        /// <summary>
        /// Embedded resource names of the extender's client script. OnPreRender picks the
        /// unminified one when the uploader's DebugScriptLevel is above zero.
        /// </summary>
        internal const string NirvanixScript = "Dalrivex.ImageUploader.Resources.dalrivex.uploader.nirvanix.min.js";
        internal const string NirvanixScriptDbg = "Dalrivex.ImageUploader.Resources.dalrivex.uploader.nirvanix.js";

        /// <summary>
        ///     Nirvanix application key assigned to your Nirvanix account.
        /// </summary>
        [Category("Nirvanix API")]
        [DefaultValue("")]
        public string AppKey { get; set; }

        /// <summary>
        ///     Nirvanix user name assigned to your Nirvanix account.
        /// </summary>
        [Category("Nirvanix API")]
        [DefaultValue("")]
        public string Username { get; set; }

        /// <summary>
        ///     Nirvanix password assigned to your Nirvanix account.
        /// </summary>
        [Category("Nirvanix API")]
        [DefaultValue("")]
        public string Password { get; set; }

        /// <summary>
        ///     Size in bytes of the file(s) that will be uploaded to the storage.
        /// </summary>
        [Category("Nirvanix API")]
        [DefaultValue(DefaultSizeBytes)]
        public int SizeBytes { get; set; }

        /// <summary>
        ///     Indicates whether only IP address that has obtained the upload token is allowed to upload.
        /// </summary>
        [Category("Nirvanix API")]
        [DefaultValue(false)]
        public bool IpRestricted { get; set; }

        /// <summary>
        ///     The path in which file(s) will be uploaded.
        /// </summary>
        [Category("Nirvanix API")]
        [DefaultValue("")]
        public string DestFolderPath { get; set; }

        /// <summary>
        ///     Indicates whether a file must be overwritten if it already exists in the destination folder.
        /// </summary>
        [Category("Nirvanix API")]
        [DefaultValue(false)]
        public bool FileOverwrite { get; set; }

        /// <summary>
        ///     The number of seconds to wait until the first byte of the file can be downloaded via Nirvanix API.
        /// </summary>
        [Category("Nirvanix API")]
        [DefaultValue(DefaultFirstByteExpiration)]
        public int FirstByteExpiration { get; set; }

        /// <summary>
        ///     The number of seconds to wait until the last byte of the file can be downloaded via Nirvanix API.
        /// </summary>
        [Category("Nirvanix API")]
        [DefaultValue(DefaultLastByteExpiration)]
        public int LastByteExpiration { get; set; }

        /// <summary>
        ///     Base address of the Nirvanix web services, for example http://127.0.0.1:8090 for a local server.
        /// </summary>
        [Category("Nirvanix API")]
        [DefaultValue(DefaultServiceUrl)]
        public string ServiceUrl { get; set; }

        /// <summary>
        ///     Initializes new instance of NirvanixExtender class.
        /// </summary>
        public NirvanixExtender()
            : base()
        {
            // Empty strings rather than null keep these properties equal to their DefaultValue
            // attributes, so the designer leaves them out of markup. ValidateSettings rejects them
            // at render time while they are still empty.
            AppKey = "";
            Username = "";
            Password = "";

            // Numeric defaults come from the same constants as the DefaultValue attributes.
            // IpRestricted and FileOverwrite keep the bool default of false, which also matches
            // their attributes.
            SizeBytes = DefaultSizeBytes;
            DestFolderPath = "";
            FirstByteExpiration = DefaultFirstByteExpiration;
            LastByteExpiration = DefaultLastByteExpiration;
            ServiceUrl = DefaultServiceUrl;
        }

        /// <summary>
        /// All server-side work of the extender happens here. The base call runs first, so
        /// inherited pre-render logic completes before validation and the service calls.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            Uploader uploader = this.TargetControl;
            // With no target uploader, nothing is validated, no script is registered and no
            // service is contacted, so an unattached extender adds nothing to the page.
            if (uploader == null)
                return;

            // Validation comes before any network call, so a missing credential or folder throws
            // InvalidOperationException before a login request with empty parameters can be sent.
            ValidateSettings();
            // The core uploader script and the extender script are registered as a pair with
            // matching debug or minified variants. The generated handler depends on the client
            // nirvanixExtender type these scripts provide.
            uploader.RegisterClientScriptResource(
                (uploader.DebugScriptLevel > 0) ? "Dalrivex.ImageUploader.Resources.dalrivex.uploader.js" : "Dalrivex.ImageUploader.Resources.dalrivex.uploader.min.js",
                (uploader.DebugScriptLevel > 0) ? NirvanixScriptDbg : NirvanixScript
            );

            // Both service calls happen inside BuildScript. Any exception they raise, such as
            // NirvanixException or a network or XML error, propagates out of OnPreRender and
            // aborts the render.
            string clientScript = this.BuildScript();
            // The generated function runs on the uploader's client PreRender event. There `this`
            // is the uploader, which the function passes to the client nirvanixExtender
            // constructor.
            uploader.ClientEvents.Add(new ClientEvent(ClientEventNames.PreRender, clientScript));
        }

        /// <summary>
        /// Checks only the four string settings needed to log in and target a folder. The numeric
        /// settings and ServiceUrl are not checked. Each message is formatted with the property
        /// name and this control's ID.
        /// </summary>
        private void ValidateSettings()
        {
            if (String.IsNullOrEmpty(AppKey))
                throw new InvalidOperationException(string.Format(
                    Resources.Messages.EmptyOrNotSetProperty, "AppKey", this.ID));

            if (String.IsNullOrEmpty(Username))
                throw new InvalidOperationException(string.Format(
                    Resources.Messages.EmptyOrNotSetProperty, "UserName", this.ID));

            if (String.IsNullOrEmpty(Password))
                throw new InvalidOperationException(string.Format(
                    Resources.Messages.EmptyOrNotSetProperty, "Password", this.ID));

            if (String.IsNullOrEmpty(DestFolderPath))
                throw new InvalidOperationException(string.Format(
                    Resources.Messages.EmptyOrNotSetProperty, "DestFolderPath", this.ID));
        }

        /// <summary>
        /// Returns the source of an anonymous JavaScript function. For a host h, a token t and the
        /// folder /photos the result is: function() {var u = this, nx = new
        /// ...nirvanixExtender(u);nx.uploadHost('h');nx.uploadToken('t');nx.destFolderPath('/photos');}
        /// </summary>
        private string BuildScript()
        {
            StringBuilder script = new StringBuilder();
            script.Append("function() {");
            script.Append("var u = this, nx = new Dalrivex.ImageUploader.nirvanixExtender(u);");

            // The session token has to be obtained first, because the storage-node request is made
            // with it.
            string sessionToken = GetSessionToken();

            string uploadHost;
            string uploadToken;
            GetUploadToken(sessionToken, out uploadHost, out uploadToken);

            script.AppendFormat("nx.uploadHost('{0}');", uploadHost);
            script.AppendFormat("nx.uploadToken('{0}');", uploadToken);
            script.AppendFormat("nx.destFolderPath('{0}');", DestFolderPath);

            script.Append("}");

            return script.ToString();
        }

        /// <summary>
        /// Requests a storage node for an upload of SizeBytes into DestFolderPath. It reports the
        /// node's host and upload token through the out parameters, each left null if the reply
        /// lacks that element.
        /// </summary>
        private void GetUploadToken(string sessionToken, out string uploadHost, out string uploadToken)
        {
            // TrimEnd('/') lets ServiceUrl be given with or without a trailing slash. Every value
            // is URL-encoded; for example, a session token "ab c" becomes "sessionToken=ab+c",
            // followed by "&sizeBytes=10485760" with the default size.
            string url = ServiceUrl.TrimEnd('/') + @"/ws/IMFS/GetStorageNodeExtended.ashx?sessionToken=" +
                            HttpUtility.UrlEncode(sessionToken) + "&sizeBytes=" + HttpUtility.UrlEncode(SizeBytes.ToString());
            // consumerIP is added only for restricted uploads. Its value is the address of the
            // client whose request is rendering this page, so the token is tied to that address.
            if (IpRestricted)
                url += "&consumerIP=" + HttpUtility.UrlEncode(Page.Request.UserHostAddress);

            // bool.ToString yields "True" or "False", and ToLower turns these into "true" and
            // "false". The expirations are sent as plain integers of seconds.
            url += "&ipRestricted=" + HttpUtility.UrlEncode(IpRestricted.ToString().ToLower()) +
                    "&destFolderPath=" + HttpUtility.UrlEncode(DestFolderPath) +
                    "&fileOverwrite=" + HttpUtility.UrlEncode(FileOverwrite.ToString().ToLower()) +
                    "&firstByteExpiration=" + HttpUtility.UrlEncode(Convert.ToString(FirstByteExpiration)) +
                    "&lastByteExpiration=" + HttpUtility.UrlEncode(Convert.ToString(LastByteExpiration));

            // Out parameters must be assigned before the method can return. These nulls remain if
            // the reply never contains the matching element.
            uploadHost = null;
            uploadToken = null;

            // An XmlTextReader constructed from a URL downloads the document itself, and the using
            // block closes the response. DtdProcessing.Ignore skips any DOCTYPE instead of
            // processing it.
            using (XmlTextReader reader = new XmlTextReader(url))
            {
                reader.DtdProcessing = DtdProcessing.Ignore;
                int? responseCode = null;

                // Elements are matched by local name in document order at any nesting depth.
                // ReadString returns the element's text content.
                while (reader.Read())
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string elemName = reader.LocalName;
                        switch (elemName)
                        {
                            case "ResponseCode":
                                responseCode = XmlConvert.ToInt32(reader.ReadString());
                                // Any nonzero response code aborts the render with a
                                // NirvanixException whose message carries the code and its name.
                                // XmlConvert.ToInt32 throws if the element text is not an
                                // integer.
                                if (responseCode != null && responseCode != 0)
                                    throw new NirvanixException(String.Format(
                                        Resources.Messages.NirvanixServiceException, responseCode, GetErrorTypeByCode(responseCode.Value)));
                                break;

                            case "UploadHost":
                                uploadHost = reader.ReadString();
                                break;

                            case "UploadToken":
                                uploadToken = reader.ReadString();
                                break;
                        }

                        // Reading stops as soon as a response code and an upload token have both
                        // been seen, and elements after that point are not read. If the reply ends
                        // first, the loop simply finishes and whatever was found is returned.
                        if (responseCode.HasValue && uploadToken != null)
                            break;
                    }
            }
        }

        /// <summary>
        /// Logs in with AppKey, Username and Password and returns the session token from the reply.
        /// It returns null if the reply has no SessionToken element and no nonzero code.
        /// </summary>
        private string GetSessionToken()
        {
            // The credentials travel as URL-encoded query parameters of a GET request to the Login
            // endpoint under ServiceUrl.
            string url = ServiceUrl.TrimEnd('/') + @"/ws/Authentication/Login.ashx?appKey=" + HttpUtility.UrlEncode(AppKey) +
                                                                            "&username=" + HttpUtility.UrlEncode(Username) +
                                                                            "&password=" + HttpUtility.UrlEncode(Password);

            string sessionToken = null;
            using (XmlTextReader reader = new XmlTextReader(url))
            {
                reader.DtdProcessing = DtdProcessing.Ignore;
                int? responseCode = null;

                while (reader.Read())
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string elemName = reader.LocalName;
                        switch (elemName)
                        {
                            case "ResponseCode":
                                responseCode = XmlConvert.ToInt32(reader.ReadString());
                                // This mirrors the check in GetUploadToken: a rejected login
                                // throws here, so the storage-node request is never made. For
                                // example, code 65012 produces a message naming
                                // InvalidUserNameOrPassword.
                                if (responseCode != null && responseCode != 0)
                                    throw new NirvanixException(String.Format(
                                        Resources.Messages.NirvanixServiceException, responseCode, GetErrorTypeByCode(responseCode.Value)));
                                break;

                            case "SessionToken":
                                sessionToken = reader.ReadString();
                                break;

                        }

                        // Reading stops once both the response code and the session token have
                        // been read.
                        if (responseCode.HasValue && sessionToken != null)
                            break;
                    }
            }

            return sessionToken;
        }

        /// <summary>
        /// Maps a service response code to a readable name used in NirvanixException messages.
        /// Callers pass only nonzero codes. For example, 80006 maps to SessionNotFound and 80101 to
        /// InvalidSessionToken.
        /// </summary>
        private string GetErrorTypeByCode(int code)
        {
            switch (code)
            {
                #region codes

                case 100:
                    return "MissingRequiredParameter";

                case 101:
                    return "InvalidParameter";

                case 160:
                    return "UnsupportedOperation";

                case 50103:
                    return "ParameterOutOfAcceptedRange";

                case 55001:
                    return "InvalidPayment";

                case 55100:
                    return "CreditCardChargeFailed";

                case 65001:
                    return "CreateAccountFailed";

                case 65002:
                    return "CreateAccountContactFailed";

                case 65003:
                    return "InvalidSlaError";

                case 65004:
                    return "InvalidAppKey";

                case 65005:
                    return "InvalidAccountType";

                case 65006:
                    return "DuplicateUserNameUnderAppKey";

                case 65007:
                    return "DuplicateAppName";

                case 65008:
                    return "PageSizeExceedsLimit";

                case 65009:
                    return "DeletedAccount";

                case 65010:
                    return "InvalidStatus";

                case 65011:
                    return "InvalidSecurityResponse";

                case 65012:
                    return "InvalidUserNameOrPassword";

                case 65016:
                    return "DuplicateMasterAccountUserName";

                case 65101:
                    return "InvalidContactParameter";

                case 65102:
                    return "AppNameNotFound";

                case 65104:
                    return "UserNameNotFound";

                case 70001:
                    return "FolderNotFound";

                case 70002:
                    return "FileNotFound";

                case 70003:
                    return "PathNotFound";

                case 70004:
                    return "AlreadyExists";

                case 70005:
                    return "InvalidPath";

                case 70006:
                    return "DownloadPathNotFound";

                case 70007:
                    return "MetadataDoesNotExist";

                case 70008:
                    return "FolderAlreadyExists";

                case 70009:
                    return "PathTooLong";

                case 70010:
                    return "FileFolderNameTooLong";

                case 70101:
                    return "NullOrEmptyPath";

                case 70102:
                    return "InvalidPathCharacter";

                case 70103:
                    return "InvalidAbsolutePath";

                case 70104:
                    return "InvalidRelativePath";

                case 70106:
                    return "FileIntegrityError";

                case 70107:
                    return "InvalidMetadata";

                case 70108:
                    return "RangeNotSatisfiable";

                case 70109:
                    return "PathTooShort";

                case 70110:
                    return "FileOffline";

                case 70111:
                    return "InvalidImageDimensions";

                case 80001:
                    return "LoginFailed";

                case 80003:
                    return "AccessDenied";

                case 80004:
                    return "InvalidMasterAccountID";

                case 80005:
                    return "InvalidBillableAccountID";

                case 80006:
                    return "SessionNotFound";

                case 80007:
                    return "AccountExpired";

                case 80015:
                    return "OutOfBytes";

                case 80016:
                    return "OutOfBytesNonOwner";

                case 80018:
                    return "InvalidIPAddress";

                case 80019:
                    return "DownloadFileSizeLimitExceeded";

                case 80020:
                    return "UploadBandwidthLimitExceeded";

                case 80021:
                    return "StorageLimitExceeded";

                case 80022:
                    return "LimitAlreadyExceeded";

                case 80023:
                    return "InvalidAccessToken";

                case 80101:
                    return "InvalidSessionToken";

                case 80102:
                    return "ExpiredAccessToken";

                case 80103:
                    return "InvalidDownloadToken";

                case 90001:
                    return "Configuration";

                case 90002:
                    return "SSLRequired";

                case 100001:
                    return "Database";
                #endregion
                    
                // A code not listed above still produces a message, because the numeric code is
                // formatted into it next to "Unknown".
                default:
                    return "Unknown";
            }
        }
    }
}
