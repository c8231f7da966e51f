<%@ Page Language="C#" AutoEventWireup="true" Inherits="Gblog2.gblog.Glogin" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>后台登录</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>后台登录</h1>
        <p>用户名：<asp:TextBox ID="SiteUser" runat="server" /></p>
        <p>密码：<asp:TextBox ID="Password" runat="server" TextMode="Password" /></p>
        <p>验证码：<asp:TextBox ID="CheckCode" runat="server" />
            <img src="../ValidateCode.ashx" alt="验证码" onclick="this.src='../ValidateCode.ashx?'+Math.random()" /></p>
        <p><asp:Button ID="Button1" runat="server" Text="登录" OnClick="Button1_Click" /></p>
    </form>
</body>
</html>
