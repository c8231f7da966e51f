<%@ Page Language="C#" AutoEventWireup="true" Inherits="Gblog2.gblog.SessionTime" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>SessionTime</title></head>
<body>
    <form id="form1" runat="server"><asp:Label ID="Label1" runat="server" /></form>
</body>
</html>
