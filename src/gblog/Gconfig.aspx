<%@ Page Language="C#" AutoEventWireup="true" Inherits="Gblog2.gblog.Gconfig" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>网站设置</title></head>
<body>
    <form id="form" runat="server">
        <h1>网站设置</h1>
        <p>网站名称：<asp:TextBox ID="TextTitle" runat="server" /></p>
        <p>网站地址：<asp:TextBox ID="TextUrl" runat="server" /></p>
        <p>数据库路径：<asp:TextBox ID="TextGxmlDataPath" runat="server" /></p>
        <p>模板路径：<asp:TextBox ID="TextGxmlTempletPath" runat="server" /></p>
        <p>模板编码：<asp:TextBox ID="TextGxmlTempletEncoding" runat="server" /></p>
        <p>Gravatar 地址：<asp:TextBox ID="GgravatarUrl" runat="server" /></p>
        <p>默认头像：<asp:TextBox ID="GnoPicUrl" runat="server" /></p>
        <p>留言每页条数：<asp:TextBox ID="Gwtop" runat="server" /></p>
        <p>管理员：<asp:TextBox ID="GxmlUser" runat="server" /></p>
        <p>每页文章数：<asp:TextBox ID="TextGxmlPages" runat="server" /></p>
        <p>生成路径：<asp:TextBox ID="TextGxmlWritePath" runat="server" /></p>
        <p>文件名前缀：<asp:TextBox ID="TextGxmlWriteName" runat="server" /></p>
        <p>扩展名：<asp:TextBox ID="TextGxmlWriteTypes" runat="server" /></p>
        <p><asp:Button ID="Button1" runat="server" Text="保存设置" OnClick="Button1_Click" /></p>
        <p>新密码：<asp:TextBox ID="GconfigText" runat="server" TextMode="Password" />
            <asp:Button ID="Button2" runat="server" Text="修改密码" OnClick="Button2_Click" /></p>
        <p><a href="Default.aspx">返回后台</a></p>
    </form>
</body>
</html>
