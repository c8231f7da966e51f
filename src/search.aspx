<%@ Page Language="C#" AutoEventWireup="true" Inherits="Gblog2.search" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title id="title" runat="server">搜索</title></head>
<body>
    <h1><asp:Label ID="Label3" runat="server" /> <asp:Label ID="Label2" runat="server" /></h1>
    <form action="search.aspx" method="get"><input name="key" /> <input type="submit" value="搜索" /></form>
    <asp:Label ID="Label1" runat="server" />
    <p><a href="/">网站首页</a></p>
</body>
</html>
