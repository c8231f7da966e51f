<%@ Page Language="C#" AutoEventWireup="true" Inherits="Gblog2.gblog.gbookadmin" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>留言管理</title></head>
<body>
    <h1>留言管理</h1>
    <asp:Label ID="Label1" runat="server" />
    <p><a href="Default.aspx">返回后台</a></p>
</body>
</html>
