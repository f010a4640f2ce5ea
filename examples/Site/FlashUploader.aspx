<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="FlashUploader.aspx.cs" Inherits="Examples.Site.FlashUploaderPage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Flash uploader example</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>Flash uploader</h1>
        <fu:ImageUploaderFlash ID="FlashUploader1" runat="server" Width="650" Height="400">
            <UploadSettings ActionUrl="FlashUploader.aspx" />
        </fu:ImageUploaderFlash>
        <fu:UploadRequest ID="UploadRequest1" runat="server" AutoSave="true"
            DestinationFolder="~/App_Data/FlashUploaded" TempDirectory="~/App_Data/UploadCache"
            OnFileUploaded="UploadRequest1_FileUploaded" OnAllFilesUploaded="UploadRequest1_AllFilesUploaded" />
    </form>
</body>
</html>
