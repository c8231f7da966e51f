<%@ Page Language="C#" AutoEventWireup="true" Inherits="Gblog2.gblog.Gmlists" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>文章列表</title></head>
<body>
    <h1>文章列表</h1>
    <p><asp:Label ID="Label" runat="server" /></p>
    <asp:Label ID="Label1" runat="server" />
    <p><asp:Label ID="Label2" runat="server" /></p>
    <p><a href="Gmadd.aspx">添加文章</a> <a href="Default.aspx">返回后台</a></p>
</body>
</html>
