<%@ Page Language="C#" AutoEventWireup="true" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Nirvanix extender example</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>Uploader with the Nirvanix extender</h1>
        <%-- Start the stand-in first: mono stubs/NirvanixServer/bin/Debug/net48/NirvanixServer.exe 8090 --%>
        <iu:Uploader ID="Uploader1" runat="server" Width="650" Height="400" />
        <nx:NirvanixExtender ID="Nirvanix1" runat="server" TargetControlID="Uploader1"
            ServiceUrl="http://127.0.0.1:8090" AppKey="example-app" Username="example" Password="example"
            DestFolderPath="/uploads" />
    </form>
</body>
</html>
