<%@ Page Language="C#" AutoEventWireup="true" Inherits="Gblog2.gblog.Gmaddclass" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>添加分类</title></head>
<body>
    <form id="form" runat="server">
        <h1>添加分类</h1>
        <p>分类名称：<asp:TextBox ID="addclassname" runat="server" />
            <asp:Button ID="Button1" runat="server" Text="添加" OnClick="Button1_Click" /></p>
        <p><a href="Gmclasslist.aspx">分类列表</a> <a href="Default.aspx">返回后台</a></p>
    </form>
</body>
</html>
