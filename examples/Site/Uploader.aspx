<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Uploader.aspx.cs" Inherits="Examples.Site.UploaderPage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Uploader example</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>Uploader</h1>
        <iu:Uploader ID="Uploader1" runat="server" Width="650" Height="400" AutoSave="true"
            DestinationFolder="~/App_Data/Uploaded" TempDirectory="~/App_Data/UploadCache"
            OnFileUploaded="Uploader1_FileUploaded" OnAllFilesUploaded="Uploader1_AllFilesUploaded">
            <UploadSettings ActionUrl="Uploader.aspx" />
        </iu:Uploader>
    </form>
</body>
</html>
