<%@ Page Language="C#" AutoEventWireup="true" ValidateRequest="false" Inherits="Gblog2.gblog.Gmadd" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>修改文章</title></head>
<body>
    <form id="form" runat="server">
        <h1>修改文章</h1>
        <p>标题：<asp:TextBox ID="title" runat="server" Columns="60" /></p>
        <p>作者：<asp:TextBox ID="author" runat="server" /></p>
        <p>标签：<asp:TextBox ID="tags" runat="server" Columns="60" /></p>
        <p>图片地址：<asp:TextBox ID="imageurl" runat="server" Columns="60" /></p>
        <p>简介：<asp:TextBox ID="description" runat="server" TextMode="MultiLine" Rows="3" Columns="80" /></p>
        <p>内容：<asp:TextBox ID="contents" runat="server" TextMode="MultiLine" Rows="12" Columns="80" /></p>
        <p>调用条件：<asp:TextBox ID="condition" runat="server" Text="0" Columns="4" /></p>
        <p><asp:Button ID="Button1" runat="server" Text="修改" OnClick="Button1_Click" /> <a href="Gmlists.aspx">文章列表</a></p>
    </form>
</body>
</html>
