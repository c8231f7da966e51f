<%@ Page Language="C#" AutoEventWireup="true" Inherits="Gblog2.gblog.SessionTime" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>后台管理</title></head>
<body>
    <form id="form1" runat="server">
        <h1>后台管理 <asp:Label ID="Label1" runat="server" /></h1>
        <ul>
            <li><a href="Gmadd.aspx">添加文章</a></li>
            <li><a href="Gmlists.aspx">文章列表</a></li>
            <li><a href="Gmclass.aspx">添加分类</a></li>
            <li><a href="Gmclasslist.aspx">分类列表</a></li>
            <li><a href="Gdiyins.aspx">自定义调用</a></li>
            <li><a href="Gwtags.aspx">标签和归档日期</a></li>
            <li><a href="Gtempletedit.aspx">模板编辑</a></li>
            <li><a href="gbookadmin.aspx">留言管理</a></li>
            <li><a href="Gconfig.aspx">网站设置</a></li>
            <li><a href="Gupdate.ashx">更新全站</a></li>
            <li><a href="Gconfigin.ashx?a=logout">注销</a></li>
        </ul>
    </form>
</body>
</html>
