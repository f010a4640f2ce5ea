using System.Runtime.CompilerServices;
using System.Web.UI;

// The Flash uploader builds on the upload cache, post field names and design helpers of this assembly.
[assembly: InternalsVisibleTo("Dalrivex.ImageUploaderFlash")]

// Client scripts the controls register through ClientScriptManager.RegisterClientScriptResource.
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.amazons3.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.cs_localization.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.de_localization.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.en_localization.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.es_localization.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.fr_localization.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.he_localization.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.installationprogress.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.installationprogress.min.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.it_localization.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.ja_localization.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.ko_localization.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.min.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.nirvanix.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.nirvanix.min.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.nl_localization.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.no_localization.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.ru_localization.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.sv_localization.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.tr_localization.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.zh_cn_localization.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.dalrivex.uploader.zh_tw_localization.js", "text/javascript")]

// Client binaries the ActiveX and Java controls name as their download locations.
[assembly: WebResource("Dalrivex.ImageUploader.Resources.Uploader8.cab", "application/vnd.ms-cab-compressed")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.Uploader8_x64.cab", "application/vnd.ms-cab-compressed")]
[assembly: WebResource("Dalrivex.ImageUploader.Resources.Uploader8.jar", "application/java-archive")]
