<%@ Page Language="C#" AutoEventWireup="true" Inherits="Gblog2.gblog.Gwtags" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>标签和归档日期</title></head>
<body>
    <form id="form" runat="server">
        <h1>标签</h1>
        <p><textarea id="addtages" runat="server" rows="4" cols="80"></textarea></p>
        <p><asp:Button ID="Button1" runat="server" Text="保存标签" OnClick="Button1_Click" /></p>
        <h1>归档日期</h1>
        <p><textarea id="adddates" runat="server" rows="4" cols="80"></textarea></p>
        <p><asp:Button ID="Button2" runat="server" Text="保存日期" OnClick="Button2_Click" /></p>
        <p>以逗号分隔。<a href="Default.aspx">返回后台</a></p>
    </form>
</body>
</html>
