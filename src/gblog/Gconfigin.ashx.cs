/*
 * Runs the blog's admin actions for categories, articles and custom includes, picked by the
 * query-string value "a", and handles a paging redirect when "all" is "y". Every request first
 * passes a session check against the configured admin user. Category edits and deletes change
 * class.xml and the database. They then rebuild classoption.html, navigation.html and classs.html
 * from the whole category list. Last, they rebuild plugin.xml by joining plugin.html, classs.html
 * and diyins.html between an XML header and a closing tag. Custom-include edits and deletes change
 * diyin.xml, rebuild diyins.html and then plugin.xml the same way. Because plugin.xml reads the
 * fragment files back from disk, those fragments must be written first.
 */
using System;
using System.Configuration;
using System.Data.OleDb;
using System.IO;
using System.Text;
using System.Xml;
using System.Linq;
using System.Web;


namespace Gblog2.gblog
{
    /// <summary>
    /// Implementing IReadOnlySessionState gives the handler access to context.Session; without a
    /// session-state marker interface the Session property would be null and the login check could
    /// not run.
    /// </summary>
    public class Gconfigin : IHttpHandler, System.Web.SessionState.IReadOnlySessionState
    {

        /// <summary>
        /// Each action block writes an alert script or a redirect and then returns. The exceptions
        /// are the delete-article block, which has no final return, and the custom-include blocks,
        /// which are chained with else-if.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            //-----------------
            Object username = ConfigurationManager.AppSettings["GxmlUser"];
            // The session value and the configured user name are compared with object.Equals, so a
            // session with no "Username" entry fails unless the value matches the setting.
            if (!object.Equals(context.Session["Username"], username))
            {
                // Response.Redirect(string) ends the response, so the return only marks that
                // nothing below runs for a request that is not logged in.
                context.Response.Redirect("Glogin.aspx");
                return;
            }
            context.Response.ContentType = "text/html";
            //-----------------
            if (context.Request.QueryString["a"] == "logout") //注销
            {
                // Clearing every session key removes "Username", so the next request fails the
                // check above and goes back to the login page.
                context.Session.RemoveAll();
                context.Response.Write("<script>alert('注销成功!');window.location.href='Glogin.aspx'; </script>");
                return;
            }
            if (context.Request.QueryString["a"] == "editclass") //修改分类
            {
                // Only the presence of the id is checked here; a value that matches no class
                // element is caught by the null test on the XPath result.
                if (string.IsNullOrEmpty(context.Request.QueryString["classoid"]))
                {
                    context.Response.Write("<script>alert('错误！分类ID为空！');window.history.back(-1);</script>");
                    return;
                }
                //-----------------
                var xmldoc = new XmlDocument();
                xmldoc.Load(context.Server.MapPath("plugin/class.xml"));
                // The id from the query string is placed inside the XPath predicate as a quoted
                // string, so it matches the text of a class element's classid child.
                XmlNodeList xmlnode = xmldoc.SelectNodes("classes/class[classid='" + context.Request.QueryString["classoid"] + "']");
                // Item(0) returns null when the node list is empty, which is how a missing
                // category is detected.
                XmlNode xn = xmlnode.Item(0);
                if (xn == null)
                {
                    context.Response.Write("<script>alert('错误！分类不存在！');window.history.back(-1);</script>");
                    return;
                }
                // xn["classname"] is the first child element with that name. The XML keeps the
                // form value as sent, while the database update below stores it trimmed.
                xn["classname"].InnerText = context.Request.Form["classname"];
                // class.xml is saved before the database is touched, so an exception in the
                // database step leaves the XML change in place.
                xmldoc.Save(context.Server.MapPath("plugin/class.xml"));
                //-----------------
                string gbpath = ConfigurationManager.AppSettings["GxmlDataPath"].ToString();//读取数据库路径
                string strKey;
                // Builds a Jet OLE DB connection string from the configured data path, which
                // MapPath turns into a physical file path.
                strKey = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + context.Server.MapPath(gbpath);
                var cn = new OleDbConnection(strKey);
                try
                {
                    cn.Open();
                    string gsql;
                    // Convert.ToInt32 turns the id into a number before it goes into the SQL text.
                    // A non-numeric id throws FormatException here.
                    gsql = "update gblogpages set classname=? where classid=" + Convert.ToInt32(context.Request.QueryString["classoid"]);
                    var cm = new OleDbCommand(gsql, cn);
                    // OLE DB binds "?" placeholders by position, not by name, so this single
                    // parameter fills the one "?" in the SQL text whatever its name is.
                    cm.Parameters.AddWithValue("@classname", context.Request.Form["classname"].Trim());
                    cm.ExecuteNonQuery();
                }
                finally
                {
                    // Closing in finally releases the database file even when the update throws.
                    cn.Close();
                }
                //--------------------------更新plugin.xml
                string templetEncoding = ConfigurationManager.AppSettings["GxmlTempletEncoding"].ToString(); //HTML模板的编码  
                // A trailing slash is added so each link becomes writePath/classid/index.ext.
                string writePath = ConfigurationManager.AppSettings["GxmlWritePath"].ToString() + "/"; //生成HTML的路径             
                string writeTypes = ConfigurationManager.AppSettings["GxmlWriteTypes"].ToString(); //HTML的扩展名
                //
                var strnav = new StringBuilder("");
                var stroption = new StringBuilder("");
                var strp = new StringBuilder("");
                //
                xmldoc.Load(context.Server.MapPath("plugin/class.xml"));
                XmlNode node = xmldoc.SelectSingleNode("classes");
                // One entry goes into each of the three builders per child of "classes", in
                // document order, so all three files list the categories in the same order.
                foreach (XmlNode xnn in node)
                {                    
                        // Example: with GxmlWritePath "html", GxmlWriteTypes "htm", classid 3 and
                        // name News, this appends <li><a href="html/3/index.htm">News</a></li>.
                        strnav.Append("<li><a href=\"" + writePath + xnn.SelectSingleNode("classid").InnerText +
                                      @"/index." + writeTypes + "\">" + xnn.SelectSingleNode("classname").InnerText +
                                      "</a></li>");
                        stroption.Append(@"<option value=""" + xnn.SelectSingleNode("classid").InnerText + @""">" +
                                         xnn.SelectSingleNode("classname").InnerText + @"</option>");
                        // Only the name inside the plugin XML fragment goes through
                        // SecurityElement.Escape, so characters such as & and < do not break
                        // plugin.xml. The two HTML fragments take the name as it is. The label
                        // becomes $分类 followed by the class id, and the path becomes
                        // plugin/class<id>.html.
                        strp.Append(@"<plugin><pluginName>" + System.Security.SecurityElement.Escape(xnn.SelectSingleNode("classname").InnerText) +
                                    @"</pluginName><pluginPath>plugin/class" +
                                    xnn.SelectSingleNode("classid").InnerText + @".html</pluginPath><pluginLabel>$分类" +
                                    xnn.SelectSingleNode("classid").InnerText +
                                    @"$</pluginLabel><pluginVer>N/A</pluginVer></plugin>");
                    
                }
                //保存全部分类到plugin的classoption.html
                File.WriteAllText(context.Server.MapPath("plugin/classoption.html"),
                                                         @"<select name=""classs"" id=""classs""><option value="""">请选择分类</option>" + stroption + "</select>",
                                                         Encoding.GetEncoding(templetEncoding));
                //保存全部分类到plugin的navigation.html
                File.WriteAllText(context.Server.MapPath("plugin/navigation.html"), strnav.ToString(),
                                                         Encoding.GetEncoding(templetEncoding));
                //保存全部分类到plugin的classs.html
                File.WriteAllText(context.Server.MapPath("plugin/classs.html"), strp.ToString(),
                                                         Encoding.GetEncoding(templetEncoding));

                // plugin.xml is rebuilt from the static plugin.html, the classs.html written just
                // above and the current diyins.html. Changing the order or timing of these writes
                // would put stale category entries into plugin.xml.
                File.WriteAllText(context.Server.MapPath("plugin/plugin.xml"),
                                             //plugin.xml标头
                                             "<?xml version=\"1.0\" encoding=\"UTF-8\"?><plugins>" +
                                             //plugin.html的传入内容
                                             File.ReadAllText(context.Server.MapPath("plugin/plugin.html"),
                                                              Encoding.GetEncoding(templetEncoding)) +
                                             //plugin下的本次编辑结果
                                             File.ReadAllText(context.Server.MapPath("plugin/classs.html"),
                                                              Encoding.GetEncoding(templetEncoding)) +
                                             //plugin下的本次编辑结果
                                             File.ReadAllText(context.Server.MapPath("plugin/diyins.html"),
                                                              Encoding.GetEncoding(templetEncoding)) +
                                             //plugin.xml标尾
                                             "</plugins>", Encoding.GetEncoding(templetEncoding));



                // On success the browser is sent back to the category list page.
                context.Response.Write("<script>alert('分类修改成功!');window.location.href ='Gmclasslist.aspx'</script>");
                return;
            }
            if (context.Request.QueryString["a"] == "delclass") //删除分类
            {
                if (string.IsNullOrEmpty(context.Request.QueryString["classoid"]))
                {
                    context.Response.Write("<script>alert('错误！分类ID为空！');window.history.back(-1);</script>");
                    return;
                }
                //-----------------
                var xmldoc = new XmlDocument();
                xmldoc.Load(context.Server.MapPath("plugin/class.xml"));
                XmlNodeList xmlnode = xmldoc.SelectNodes("classes/class[classid='" + context.Request.QueryString["classoid"] + "']");
                XmlNode xn = xmlnode.Item(0);
                if (xn == null)
                {
                    context.Response.Write("<script>alert('错误！分类不存在！');window.history.back(-1);</script>");
                    return;
                }
                // Removes the matched class element from its parent before saving, so the rebuilt
                // fragments below no longer list it.
                xn.ParentNode.RemoveChild(xn);
                xmldoc.Save(context.Server.MapPath("plugin/class.xml"));


                //-----------------
                string gbpath = ConfigurationManager.AppSettings["GxmlDataPath"].ToString();//读取数据库路径


                //--------------------------更新plugin.xml
                string templetEncoding = ConfigurationManager.AppSettings["GxmlTempletEncoding"].ToString(); //HTML模板的编码  
                // writePath carries the deleted category's id and names the folder of its
                // generated pages, which is removed at the end. navPath is the bare base used for
                // the remaining categories' links.
                string writePath = ConfigurationManager.AppSettings["GxmlWritePath"].ToString() + "/" + context.Request.QueryString["classoid"]; //生成HTML的路径             
                string navPath = ConfigurationManager.AppSettings["GxmlWritePath"].ToString() + "/"; //导航链接的路径
                string writeTypes = ConfigurationManager.AppSettings["GxmlWriteTypes"].ToString(); //HTML的扩展名
                //
                var strnav = new StringBuilder("");
                var stroption = new StringBuilder("");
                var strp = new StringBuilder("");
                //
                xmldoc.Load(context.Server.MapPath("plugin/class.xml"));
                XmlNode node = xmldoc.SelectSingleNode("classes");
                foreach (XmlNode xnn in node)
                {                    
                        // Same link shape as in the edit branch, built on navPath, for example
                        // html/5/index.htm for class 5.
                        strnav.Append("<li><a href=\"" + navPath + xnn.SelectSingleNode("classid").InnerText +
                                      @"/index." + writeTypes + "\">" + xnn.SelectSingleNode("classname").InnerText +
                                      "</a></li>");
                        stroption.Append(@"<option value=""" + xnn.SelectSingleNode("classid").InnerText + @""">" +
                                         xnn.SelectSingleNode("classname").InnerText + @"</option>");
                        strp.Append(@"<plugin><pluginName>" + System.Security.SecurityElement.Escape(xnn.SelectSingleNode("classname").InnerText) +
                                    @"</pluginName><pluginPath>plugin/class" +
                                    xnn.SelectSingleNode("classid").InnerText + @".html</pluginPath><pluginLabel>$分类" +
                                    xnn.SelectSingleNode("classid").InnerText +
                                    @"$</pluginLabel><pluginVer>N/A</pluginVer></plugin>");
                    
                }
                //保存全部分类到plugin的classoption.html
                File.WriteAllText(context.Server.MapPath("plugin/classoption.html"),
                                                         @"<select name=""classs"" id=""classs""><option value="""">请选择分类</option>" + stroption + "</select>",
                                                         Encoding.GetEncoding(templetEncoding));
                //保存全部分类到plugin的navigation.html
                File.WriteAllText(context.Server.MapPath("plugin/navigation.html"), strnav.ToString(),
                                                         Encoding.GetEncoding(templetEncoding));
                //保存全部分类到plugin的classs.html
                File.WriteAllText(context.Server.MapPath("plugin/classs.html"), strp.ToString(),
                                                         Encoding.GetEncoding(templetEncoding));

                // The same plugin.xml assembly as in the edit branch. Here it runs before the
                // database rows are deleted, so a database failure still leaves the XML and
                // fragments updated.
                File.WriteAllText(context.Server.MapPath("plugin/plugin.xml"),
                                             //plugin.xml标头
                                             "<?xml version=\"1.0\" encoding=\"UTF-8\"?><plugins>" +
                                             //plugin.html的传入内容
                                             File.ReadAllText(context.Server.MapPath("plugin/plugin.html"),
                                                              Encoding.GetEncoding(templetEncoding)) +
                                             //plugin下的本次编辑结果
                                             File.ReadAllText(context.Server.MapPath("plugin/classs.html"),
                                                              Encoding.GetEncoding(templetEncoding)) +
                                             //plugin下的本次编辑结果
                                             File.ReadAllText(context.Server.MapPath("plugin/diyins.html"),
                                                              Encoding.GetEncoding(templetEncoding)) +
                                             //plugin.xml标尾
                                             "</plugins>", Encoding.GetEncoding(templetEncoding));
                //--------删除分类相关文章
                string strKey;
                // Reads the connection settings for the article and category tables.
                strKey = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + context.Server.MapPath(gbpath);
                var cn = new OleDbConnection(strKey);
                try
                {
                    cn.Open();
                    string gsql;
                    // The category's article rows in gblogdata are deleted first, then its row in
                    // gblogpages, both over one open connection.
                    gsql = "delete from gblogdata where classid=" + Convert.ToInt32(context.Request.QueryString["classoid"]);
                    var cm = new OleDbCommand(gsql, cn);
                    cm.ExecuteNonQuery();
                    //--------删除分类
                    string gsql2;
                    gsql2 = "delete from gblogpages where classid=" + Convert.ToInt32(context.Request.QueryString["classoid"]);
                    var cm2 = new OleDbCommand(gsql2, cn);
                    cm2.ExecuteNonQuery();
                }
                finally
                {
                    // The connection is closed even if either delete throws, in which case the
                    // file cleanup below is skipped.
                    cn.Close();
                }
                //删文件
                string delfilepath = context.Server.MapPath(writePath);
                // The category's output folder is removed only if it exists and has at least one
                // entry.
                if (Directory.Exists(delfilepath))   //if true delete then the  dir.
                {
                    if (Directory.GetFileSystemEntries(delfilepath).Length > 0)
                    {
                        // GetFiles lists only files at the top level of the folder.
                        // Directory.Delete without the recursive flag then needs the folder to be
                        // empty.
                        string[] files = Directory.GetFiles(delfilepath);

                        
                        foreach (string s in files)//用文件数组循环删除文件
                        {
                            if (File.Exists(s))
                            {
                                System.IO.FileInfo fileinfo = new System.IO.FileInfo(s);
                                // File.Delete cannot remove a read-only file, so the read-only
                                // flag is cleared first by resetting the attributes to Normal when
                                // "ReadOnly" appears in the flags' text.
                                if (fileinfo.Attributes.ToString().IndexOf("ReadOnly") != -1)
                                {
                                    fileinfo.Attributes = FileAttributes.Normal;
                                }
                                File.Delete(s);//直接删除其中的文件                        
                            }
                        }
                        Directory.Delete(delfilepath);
                    }

                }
                //删文件结束
                context.Response.Write("<script>alert('删除分类及相关文章成功!');window.location.href ='Gmclasslist.aspx'</script>");
                return;
            }
            // Deletes one article: "classid" picks the category and "aid" picks the article row
            // and its generated file.
            if (context.Request.QueryString["a"] == "delaxml")
            {
                if (string.IsNullOrEmpty(context.Request.QueryString["classid"]))
                {
                    context.Response.Write("<script>alert('错误！分类ID为空！');window.history.back(-1);</script>");

                    return;
                }
                string templetEncoding = ConfigurationManager.AppSettings["GxmlTempletEncoding"].ToString(); //HTML模板的编码  
                // The article's HTML lives in the category's own folder under the configured write
                // path.
                string writePath = ConfigurationManager.AppSettings["GxmlWritePath"].ToString() + "/" + context.Request.QueryString["classid"]; //生成HTML的路径             
                string writeName = ConfigurationManager.AppSettings["GxmlWriteName"].ToString(); //生成HTML的文件名前缀           
                string writeTypes = ConfigurationManager.AppSettings["GxmlWriteTypes"].ToString(); //HTML的扩展名
                //
                string gbpath = ConfigurationManager.AppSettings["GxmlDataPath"].ToString();//读取数据库路径
                //
                string strKey =  "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + context.Server.MapPath(gbpath);
                var cn = new OleDbConnection(strKey);
                //
                int classnums = -1;
                // Only the first row read is used, and with order by ID desc that is the row with
                // the highest ID for the category.
                string gsql = "SELECT * FROM gblogpages where classid=" + Convert.ToInt32(context.Request.QueryString["classid"]) +
                              " order by ID desc";
                var cmd = new OleDbCommand(gsql, cn);
                OleDbDataReader dr = null; //ADO.NET 数据返回
                try 
                {
                    cn.Open();
                    dr = cmd.ExecuteReader(); //采用 dr 库
                    // If the category has no row, classnums stays -1 and the request stops with an
                    // error.
                    if (dr.Read())
                    {
                    classnums = Convert.ToInt32(dr["classnums"]);
                    }
                    if (classnums == -1)
                    {
                    context.Response.Write("<script>alert('错误，缺少内部数量参数!');window.history.back(-1);</script>");
                    // A return inside try still runs the finally block, so the reader and
                    // connection are closed on this path too.
                    return;
                    }
                    // The stored count is lowered by one for the deleted article, for example 5
                    // becomes 4, and written back below.
                    classnums -= 1;
                    //删除文章HTML之前执行删除记录
                    string gsql2 = "delete from gblogdata where id=" + Convert.ToInt32(context.Request.QueryString["aid"]);
                    var cm2 = new OleDbCommand(gsql2, cn);
                    // The article row is removed before the count update and before its HTML file
                    // is deleted.
                    cm2.ExecuteNonQuery();
                    // The new count is written as a quoted literal, for example classnums='4'.
                    string gsql3 = "update gblogpages set classnums='" + classnums + "' where classid=" + Convert.ToInt32(context.Request.QueryString["classid"]);
                    var cm3 = new OleDbCommand(gsql3, cn);
                    cm3.ExecuteNonQuery();
                    //结束
                }
                catch ( Exception e)
                {
                    // Any database error is written to the response as its message and ends the
                    // request, so the HTML file is deleted only after both statements succeed.
                    context.Response.Write(e.Message);
                    return;
                }
                finally
                {
                    // dr stays null if the connection or reader failed to open, hence the check
                    // before closing it.
                    if (dr != null)
                    {
                        dr.Close(); //关掉 dr 库
                    }
                    cn.Close();
                }
                // The file name is prefix + article id + "." + extension in the category folder,
                // for example html/3/page12.htm for aid 12. File.Delete does not throw when the
                // file is already gone.
                File.Delete(context.Server.MapPath(writePath + "/" + writeName + context.Request.QueryString["aid"] + "." + writeTypes));
                // Category and page numbers are URL-encoded into the return link so the list
                // reopens where the admin was.
                context.Response.Write("<script>alert('删除文章成功!');window.location.href ='Gmlists.aspx?classid=" + HttpUtility.UrlEncode(context.Request.QueryString["classid"]) + "&page=" + HttpUtility.UrlEncode(context.Request.QueryString["page"]) + "'</script>");
                
            }
            // Edits a custom include, whose id is "diyinid", in diyin.xml and then rebuilds
            // diyins.html and plugin.xml.
            if (context.Request.QueryString["a"] == "editdiyin") //修改自定义调用
            {
                if (string.IsNullOrEmpty(context.Request.QueryString["diyinid"]))
                {
                    context.Response.Write("<script>alert('错误！ID为空！');window.history.back(-1);</script>");
                    return;
                }
                var xmldoc = new XmlDocument();
                xmldoc.Load(context.Server.MapPath("plugin/diyin.xml"));
                // The id is matched inside the XPath predicate against the text of a diyin
                // element's diyinid child.
                XmlNodeList xmlnode = xmldoc.SelectNodes("diyins/diyin[diyinid='" + context.Request.QueryString["diyinid"] + "']");
                XmlNode xn = xmlnode.Item(0);
                if (xn == null)
                {
                    context.Response.Write("<script>alert('错误！ID不存在！');window.history.back(-1);</script>");
                    return;
                }
                // Each field is copied from the form into the matching child element. Every one of
                // these child elements must exist in the diyin node, or indexing it returns null.
                xn["TempletPath"].InnerText = context.Request.Form["TempletPath"];
                xn["classid"].InnerText = context.Request.Form["classid"];
                xn["StarNodes"].InnerText = context.Request.Form["StarNodes"];
                xn["EndNodes"].InnerText = context.Request.Form["EndNodes"];
                xn["WritePath"].InnerText = context.Request.Form["WritePath"];
                xn["Tnumber"].InnerText = context.Request.Form["Tnumber"];
                xn["Cnumber"].InnerText = context.Request.Form["Cnumber"];
                // diyin.xml is saved first and then reloaded from disk, so diyins.html reflects
                // the stored file.
                xmldoc.Save(context.Server.MapPath("plugin/diyin.xml"));

                
                string templetEncoding = ConfigurationManager.AppSettings["GxmlTempletEncoding"].ToString();
                var strdiyin = new StringBuilder("");
                xmldoc.Load(context.Server.MapPath("plugin/diyin.xml"));
                XmlNode diyinnode = xmldoc.SelectSingleNode("diyins");
                foreach (XmlNode diyinxnn in diyinnode)
                {

                    // Every diyin element becomes one plugin entry. Its name is a fixed prefix
                    // plus the diyinid, and its path and label come from WritePath and
                    // pluginLabel, escaped for XML. pluginLabel is not set by this form, so its
                    // stored value is kept.
                    strdiyin.Append(@"<plugin><pluginName>自定义分类调用" + diyinxnn.SelectSingleNode("diyinid").InnerText +
                                @"</pluginName><pluginPath>" + System.Security.SecurityElement.Escape(diyinxnn.SelectSingleNode("WritePath").InnerText) + @"</pluginPath><pluginLabel>" +
                                System.Security.SecurityElement.Escape(diyinxnn.SelectSingleNode("pluginLabel").InnerText) +
                                @"</pluginLabel><pluginVer>N/A</pluginVer></plugin>");
                }
                
                // diyins.html must be written before plugin.xml is rebuilt, because plugin.xml
                // reads this file back from disk.
                File.WriteAllText(context.Server.MapPath("plugin/diyins.html"), strdiyin.ToString(),
                                                         Encoding.GetEncoding(templetEncoding));

                // The same three-part plugin.xml rebuild as in the category branches, with
                // classs.html unchanged and diyins.html freshly written.
                File.WriteAllText(context.Server.MapPath("plugin/plugin.xml"),
                                             //plugin.xml标头
                                             "<?xml version=\"1.0\" encoding=\"UTF-8\"?><plugins>" +
                                             //plugin.html的传入内容
                                             File.ReadAllText(context.Server.MapPath("plugin/plugin.html"),
                                                              Encoding.GetEncoding(templetEncoding)) +
                                             //plugin下的本次编辑结果
                                             File.ReadAllText(context.Server.MapPath("plugin/classs.html"),
                                                              Encoding.GetEncoding(templetEncoding)) +
                                             //plugin下的本次编辑结果
                                             File.ReadAllText(context.Server.MapPath("plugin/diyins.html"),
                                                              Encoding.GetEncoding(templetEncoding)) +
                                             //plugin.xml标尾
                                             "</plugins>", Encoding.GetEncoding(templetEncoding));

                context.Response.Write("<script>alert('修改成功!');window.location.href ='Gdiyins.aspx'</script>");
            }
            else if (context.Request.QueryString["a"] == "deldiyin") //删除自定义调用
            {
                // Deletes a custom include by id and then rebuilds the same two files as the edit
                // branch.
                if (string.IsNullOrEmpty(context.Request.QueryString["diyinid"]))
                {
                    context.Response.Write("<script>alert('错误！ID为空！');window.history.back(-1);</script>");
                    return;
                }
                var xmldoc = new XmlDocument();
                xmldoc.Load(context.Server.MapPath("plugin/diyin.xml"));
                XmlNodeList xmlnode = xmldoc.SelectNodes("diyins/diyin[diyinid='" + context.Request.QueryString["diyinid"] + "']");
                XmlNode xn = xmlnode.Item(0);
                if (xn == null)
                {
                    context.Response.Write("<script>alert('错误！ID不存在！');window.history.back(-1);</script>");
                    return;
                }
                // Removes the matched diyin element so the regenerated diyins.html and plugin.xml
                // no longer contain its entry.
                xn.ParentNode.RemoveChild(xn);
                xmldoc.Save(context.Server.MapPath("plugin/diyin.xml"));
                string templetEncoding = ConfigurationManager.AppSettings["GxmlTempletEncoding"].ToString();
                var strdiyin = new StringBuilder("");
                xmldoc.Load(context.Server.MapPath("plugin/diyin.xml"));
                XmlNode diyinnode = xmldoc.SelectSingleNode("diyins");
                foreach (XmlNode diyinxnn in diyinnode)
                {

                    // Same entry layout as in the edit branch, built from the diyin elements that
                    // remain.
                    strdiyin.Append(@"<plugin><pluginName>自定义分类调用" + diyinxnn.SelectSingleNode("diyinid").InnerText +
                                @"</pluginName><pluginPath>" + System.Security.SecurityElement.Escape(diyinxnn.SelectSingleNode("WritePath").InnerText) + @"</pluginPath><pluginLabel>" +
                                System.Security.SecurityElement.Escape(diyinxnn.SelectSingleNode("pluginLabel").InnerText) +
                                @"</pluginLabel><pluginVer>N/A</pluginVer></plugin>");
                }

                File.WriteAllText(context.Server.MapPath("plugin/diyins.html"), strdiyin.ToString(),
                                                         Encoding.GetEncoding(templetEncoding));


                // plugin.xml is rebuilt after diyins.html so the deleted include drops out of it.
                File.WriteAllText(context.Server.MapPath("plugin/plugin.xml"),
                                              //plugin.xml标头
                                              "<?xml version=\"1.0\" encoding=\"UTF-8\"?><plugins>" +
                                              //plugin.html的传入内容
                                              File.ReadAllText(context.Server.MapPath("plugin/plugin.html"),
                                                               Encoding.GetEncoding(templetEncoding)) +
                                              //plugin下的本次编辑结果
                                              File.ReadAllText(context.Server.MapPath("plugin/classs.html"),
                                                               Encoding.GetEncoding(templetEncoding)) +
                                              //plugin下的本次编辑结果
                                              File.ReadAllText(context.Server.MapPath("plugin/diyins.html"),
                                                               Encoding.GetEncoding(templetEncoding)) +
                                              //plugin.xml标尾
                                              "</plugins>", Encoding.GetEncoding(templetEncoding));
                context.Response.Write("<script>alert('删除成功!');window.location.href ='Gdiyins.aspx'</script>");
            }
            else if (context.Request.QueryString["all"] == "y")
            {
                // Batch paging: Convert.ToInt32 turns a missing page value into 0. For example
                // page 4 with pageend 3 goes to Gupdate.ashx for the chosen classes, while page 2
                // with pageend 3 goes back to Gmpagelist.ashx with the same paging values and
                // all=y.
                if (Convert.ToInt32(context.Request.QueryString["page"]) > Convert.ToInt32(context.Request.QueryString["pageend"]))
                {
                    context.Response.Redirect("Gupdate.ashx?classs=" + context.Request.QueryString["classs"]);
                    return;
                }
                else
                {
                context.Response.Redirect("Gmpagelist.ashx?page=" + context.Request.QueryString["page"] + "&pageend=" + context.Request.QueryString["pageend"] + "&classs=" + context.Request.QueryString["classs"] + "&all=y");
                return;
                }
                
            }
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
