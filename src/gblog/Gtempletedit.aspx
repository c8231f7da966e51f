<%@ Page Language="C#" AutoEventWireup="true" ValidateRequest="false" Inherits="Gblog2.gblog.Gtempletedit" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>模板编辑</title></head>
<body>
    <h1>模板编辑</h1>
    <p><asp:Label ID="Label1" runat="server" /></p>
    <form id="form" runat="server">
        <h2><asp:Label ID="Label2" runat="server" /></h2>
        <p><textarea id="addTemplets" runat="server" rows="25" cols="100"></textarea></p>
        <p><asp:Button ID="Button1" runat="server" Text="保存模板" OnClick="Button1_Click" /> <a href="Default.aspx">返回后台</a></p>
    </form>
</body>
</html>
