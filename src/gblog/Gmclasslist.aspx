<%@ Page Language="C#" AutoEventWireup="true" Inherits="Gblog2.gblog.Gmclasslist" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>分类列表</title></head>
<body>
    <h1>分类列表</h1>
    <asp:Label ID="Label1" runat="server" />
    <p><a href="Gmclass.aspx">添加分类</a> <a href="Default.aspx">返回后台</a></p>
</body>
</html>
