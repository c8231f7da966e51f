<%@ Page Language="C#" AutoEventWireup="true" Inherits="Gblog2.gblog.Gdiyins" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>自定义调用</title></head>
<body>
    <h1>自定义调用</h1>
    <p>调用标签 | 模板路径 | 分类ID(0为全部) | 调用条件 | 条数 | 写入文件 | 标题长度 | 简介长度</p>
    <asp:Label ID="Label1" runat="server" />
    <form id="form" runat="server">
        <asp:TextBox ID="pluginLabel" runat="server" Width="100" />
        <asp:TextBox ID="TempletPath" runat="server" Width="140" />
        <asp:TextBox ID="classid" runat="server" Width="30" />
        <asp:TextBox ID="StarNodes" runat="server" Width="30" />
        <asp:TextBox ID="EndNodes" runat="server" Width="30" />
        <asp:TextBox ID="WritePath" runat="server" Width="140" />
        <asp:TextBox ID="Tnumber" runat="server" Width="20" />
        <asp:TextBox ID="Cnumber" runat="server" Width="30" />
        <asp:Button ID="Button1" runat="server" Text="添加" OnClick="Button1_Click" />
    </form>
    <p><a href="Default.aspx">返回后台</a></p>
</body>
</html>
