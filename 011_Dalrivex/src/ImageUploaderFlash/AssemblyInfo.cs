using System.Web.UI;

// The client script and Flash movie the control registers, and the pictures of the design-time view.
[assembly: WebResource("Dalrivex.ImageUploaderFlash.Resources.dalrivex.imageuploaderflash.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploaderFlash.Resources.dalrivex.imageuploaderflash.min.js", "text/javascript")]
[assembly: WebResource("Dalrivex.ImageUploaderFlash.Resources.dalrivex.imageuploaderflash.swf", "application/x-shockwave-flash")]
[assembly: WebResource("Dalrivex.ImageUploaderFlash.Resources.Design.change_view.png", "image/png")]
[assembly: WebResource("Dalrivex.ImageUploaderFlash.Resources.Design.delete.png", "image/png")]
[assembly: WebResource("Dalrivex.ImageUploaderFlash.Resources.Design.edit_description.png", "image/png")]
[assembly: WebResource("Dalrivex.ImageUploaderFlash.Resources.Design.icon.png", "image/png")]
[assembly: WebResource("Dalrivex.ImageUploaderFlash.Resources.Design.rotate.png", "image/png")]
[assembly: WebResource("Dalrivex.ImageUploaderFlash.Resources.Design.thumb.png", "image/png")]
[assembly: WebResource("Dalrivex.ImageUploaderFlash.Resources.Design.thumbnail.png", "image/png")]
