/*
 * Regenerates the static HTML for one blog category. First it checks the session user against a
 * configured name and reads the category and page numbers from the query string. It then loads
 * four HTML templates and fills their $...$ placeholders from configuration, plugin XML, category
 * XML and rows of an Access database read through Jet OLEDB. Each selected row can produce an
 * article page, and every row adds one entry to the category list. The list page, a copy without
 * its next-page link and the site front page are then written to disk. Progress and error messages
 * go back as text in the response, and a pageend parameter makes the handler redirect onward to
 * process further pages.
 */
using System;
using System.Configuration;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.IO;

namespace Gblog2.gblog
{
    /// <summary>
    /// Implementing IReadOnlySessionState gives the handler read access to Session, which the login
    /// check needs; without a session marker interface context.Session would be null and the check
    /// would throw before any try block.
    /// </summary>
    public class Gmpagelist : IHttpHandler, System.Web.SessionState.IReadOnlySessionState
    {
        /// <summary>
        /// Work runs in a fixed order: login check, class parameter, templates and shared labels,
        /// plugins and category data, page parameter, database query, per-row article and list
        /// output, file writes, then the optional redirect. Any early return inside the outer try
        /// skips the redirect at the end.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            //GxmlUser
            object username = System.Configuration.ConfigurationManager.AppSettings["GxmlUser"];
            // object.Equals compares the session value with the configured user name by value when
            // both are strings, so a session holding that name passes and any other value is sent
            // to the login page.
            if (!object.Equals(context.Session["Username"], username))
            {
                context.Response.Redirect("Glogin.aspx");
            }
            else
            {
                // Set before anything is written because the script alerts and progress lines
                // below are meant to be read as HTML in the browser.
                context.Response.ContentType = "text/html";
                try
                {
                    //分页生成8个字段
                    string classid;
                    // The first conversion only probes the value. A missing parameter converts to
                    // 0 without throwing and is then caught by the empty check. An empty or
                    // non-numeric value throws and lands in the catch, so an empty value reports
                    // "not a number" rather than "missing".
                    try
                    {
                        //1.分类ID标识号
                        Convert.ToInt32(context.Request.QueryString["classs"]);
                        if (string.IsNullOrEmpty(context.Request.QueryString["classs"]))
                        {
                            context.Response.Write("<script>alert('写入错误，缺少分类参数!');</script>");
                            return;
                        }
                    }
                    catch
                    {
                        context.Response.Write("<script>alert('写入错误，分类参数不是数字!');</script>");
                        return;
                    }
                    // classid is the normalized number, so "07" becomes "7"; it feeds the SQL and
                    // the info file name. The write folder, the class.xml match, the category data
                    // file and the ID label below use the raw query text instead, e.g. the folder
                    // ends in /07.
                    classid = Convert.ToInt32(context.Request.QueryString["classs"]).ToString();
                    //2.SiteTitle
                    string SiteTitle = System.Configuration.ConfigurationManager.AppSettings["SiteTitle"].ToString();
                    //3.SiteUrl
                    string SiteUrl = System.Configuration.ConfigurationManager.AppSettings["SiteUrl"].ToString();
                    //4.GxmlTempletEncoding 默认编码
                    string templetEncoding = System.Configuration.ConfigurationManager.AppSettings["GxmlTempletEncoding"].ToString();
                    //5.GxmlTempletPath模板目录
                    string templetpath = System.Configuration.ConfigurationManager.AppSettings["GxmlTempletPath"].ToString();
                    //6.GxmlDataPath文章数据库
                    string database = System.Configuration.ConfigurationManager.AppSettings["GxmlDataPath"].ToString();
                    //7.GxmlWritePath写入地址
                    string writepath = System.Configuration.ConfigurationManager.AppSettings["GxmlWritePath"].ToString() + "/" + context.Request.QueryString["classs"];
                    //8.GxmlWritePath写入文件名
                    string writename = System.Configuration.ConfigurationManager.AppSettings["GxmlWriteName"].ToString();
                    //9.GxmlWritePath写入扩展名
                    string writetypes = System.Configuration.ConfigurationManager.AppSettings["GxmlWriteTypes"].ToString();
                    // The three page templates are decoded with the configured encoding and kept
                    // in StringBuilders so placeholders can be replaced in place. index.html feeds
                    // the site front page, list.html the category list pages and view.html the
                    // article pages. A missing file or unknown encoding name throws into the outer
                    // catch, which writes the message.
                    StringBuilder index_strb = new StringBuilder(File.ReadAllText(context.Server.MapPath(templetpath + "/index.html"), Encoding.GetEncoding(templetEncoding)));
                    StringBuilder list_strb = new StringBuilder(File.ReadAllText(context.Server.MapPath(templetpath + "/list.html"), Encoding.GetEncoding(templetEncoding)));
                    StringBuilder view_strb = new StringBuilder(File.ReadAllText(context.Server.MapPath(templetpath + "/view.html"), Encoding.GetEncoding(templetEncoding)));
                    //替换标签
                    index_strb.Replace("$网站名称$", SiteTitle).Replace("$网站Url$", SiteUrl);
                    list_strb.Replace("$网站名称$", SiteTitle).Replace("$网站Url$", SiteUrl);
                    view_strb.Replace("$网站名称$", SiteTitle).Replace("$网站Url$", SiteUrl);

                    //判断是否存在写入目录
                    if (!System.IO.Directory.Exists(context.Server.MapPath(writepath)))
                    {
                        //创建写入目录
                        System.IO.Directory.CreateDirectory(context.Server.MapPath(writepath));
                    }
                    // lists.html is the template for a single list row; it stays a plain string so
                    // each row gets a fresh copy through string.Replace.
                    string Rptempl = File.ReadAllText(context.Server.MapPath(templetpath + "/lists.html"), Encoding.GetEncoding(templetEncoding));

                    /* 公共应用部分=========================================================*/
                    XmlDocument doc = new XmlDocument();
                    // Each child of the plugins element must carry pluginPath and pluginLabel
                    // children; if one is absent, SelectSingleNode returns null and the InnerText
                    // access throws into the outer catch.
                    doc.Load(context.Server.MapPath("plugin/plugin.xml"));
                    XmlNode items = doc.SelectSingleNode("plugins");
                    XmlNodeList itemlist = items.ChildNodes;
                    foreach (XmlNode xNodes in itemlist)
                    {
                        // Plugins whose file does not exist are skipped, leaving their label
                        // untouched. At this point only the article template receives plugin
                        // content; the index and list templates get it later, after the rows are
                        // read.
                        if (File.Exists(context.Server.MapPath(xNodes.SelectSingleNode("pluginPath").InnerText)))
                        {
                            view_strb.Replace(xNodes.SelectSingleNode("pluginLabel").InnerText, File.ReadAllText(context.Server.MapPath(xNodes.SelectSingleNode("pluginPath").InnerText), Encoding.GetEncoding(templetEncoding)));
                        } //End
                    }
                    /* 公共应用部分=========================================================*/
                    /*替换导航按钮 START*/
                    view_strb.Replace("<li><a href=\"" + writepath + "/index." + writetypes + "\">", "<li class=\"selected\"><a href=\"" + writepath + "/index." + writetypes + "\" class=\"active\">");
                    /*替换导航按钮 END*/
                    //标签替换


                    doc.Load(context.Server.MapPath("plugin/class.xml"));
                    // doc is reused, so loading class.xml replaces the plugin document. Every
                    // classes child whose classid text equals the raw classs value puts its
                    // classname into the list and article templates. With no match the
                    // category-name placeholder stays as it is. Because the first Replace consumes
                    // every occurrence, later duplicate entries change nothing.
                    XmlNode items1 = doc.SelectSingleNode("classes");
                    XmlNodeList itemlist1 = items1.ChildNodes;
                    foreach (XmlNode xNodes in itemlist1)
                    {
                        if (xNodes.SelectSingleNode("classid").InnerText == context.Request.QueryString["classs"])
                        {
                            list_strb.Replace("$分类名称$", xNodes.SelectSingleNode("classname").InnerText);
                            view_strb.Replace("$分类名称$", xNodes.SelectSingleNode("classname").InnerText);
                        } //End
                    }
                    // The optional per-category fragment plugin/class/<classs>data.html fills the
                    // category-data placeholder. When that file is absent, the placeholder is
                    // cleared so it never reaches the output literally.
                    if (File.Exists(context.Server.MapPath("plugin/class/" + context.Request.QueryString["classs"] + "data.html")))
                    {
                        list_strb.Replace("$分类数据$", File.ReadAllText(context.Server.MapPath("plugin/class/" + context.Request.QueryString["classs"] + "data.html"), Encoding.GetEncoding(templetEncoding)));
                        view_strb.Replace("$分类数据$", File.ReadAllText(context.Server.MapPath("plugin/class/" + context.Request.QueryString["classs"] + "data.html"), Encoding.GetEncoding(templetEncoding)));
                    }
                    else
                    {
                        list_strb.Replace("$分类数据$", "");
                        view_strb.Replace("$分类数据$", "");
                    }
                    //替换分类ID
                    list_strb.Replace("$分类ID$", context.Request.QueryString["classs"]);
                    view_strb.Replace("$分类ID$", context.Request.QueryString["classs"]);
                    // str_list snapshots the finished article template; because strings are
                    // immutable, each article's Replace chain starts from the same unfilled copy.
                    string str_list = view_strb.ToString();
                    // txt_strb collects the list rows, aid_strb the paths of written article pages
                    // for the response, and tag_strb the tag links of the current row only.
                    StringBuilder txt_strb = new StringBuilder("");
                    StringBuilder aid_strb = new StringBuilder("");
                    StringBuilder tag_strb = new StringBuilder("");
                    // Same probe as for classs: a missing value gives the "missing" alert, and an
                    // empty or non-numeric one the "not a number" alert. Both alerts add
                    // history.back so the browser returns to the previous page.
                    try
                    {
                        //1.页面ID标识号
                        Convert.ToInt32(context.Request.QueryString["page"]);
                        if (string.IsNullOrEmpty(context.Request.QueryString["page"]))
                        {
                            context.Response.Write("<script>alert('错误，缺少分页参数!');window.history.back(-1);</script>");
                            return;
                        }
                    }
                    catch
                    {
                        context.Response.Write("<script>alert('错误，分页参数不是数字!');window.history.back(-1);</script>");
                        return;
                    }
                    int page = Convert.ToInt32(context.Request.QueryString["page"]);
                    // GxmlPages sets how many newest rows the normal mode reads, e.g. 10 gives TOP
                    // 10. txt_pages starts at -1 and stays there only when the query returns no
                    // rows; in that case the pager text also stays empty.
                    int pages = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["GxmlPages"].ToString());
                    string pagelist_URL = "";
                    int txt_pages = -1;
                    // The Jet OLEDB provider opens the Access file at the mapped GxmlDataPath. The
                    // finally block further down closes this connection after the reader work,
                    // whether it succeeded or failed.
                    string database_strconn = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + context.Server.MapPath(database);
                    System.Data.OleDb.OleDbConnection database_conn = new System.Data.OleDb.OleDbConnection(database_strconn);
                    database_conn.Open();
                    /* 读取SQL语句-评估时间复杂度-判断是修改，还是新生成，修改用下面这个 START*/
                    string database_sql;
                    // edit=y or all=y selects every row of the category stored on the requested
                    // page (classpages = page). Otherwise the newest GxmlPages rows by ID are
                    // read, whatever their page number. classid holds only the converted integer
                    // here, and page and pages are ints.
                    if (context.Request.QueryString["edit"]=="y" || context.Request.QueryString["all"] =="y")
                    {
                        database_sql = "SELECT * FROM gblogdata where classid=" + classid + " and classpages=" + page + " order by ID desc";
                    }
                    else
                    {
                        database_sql = "SELECT  top " + pages + " * FROM gblogdata where classid=" + classid + " order by ID desc";
                    }
                    /* 读取SQL语句-评估时间复杂度-判断是修改，还是新生成，修改用下面这个 END*/
                    System.Data.OleDb.OleDbCommand database_cmd = new System.Data.OleDb.OleDbCommand(database_sql, database_conn);
                    System.Data.OleDb.OleDbDataReader database_dr = null;
                    // j is the 1-based position of the current row; it drives the list numbering
                    // and picks out the first row for regeneration.
                    int j = 0;
                    try
                    {
                        database_dr = database_cmd.ExecuteReader();
                        while (database_dr.Read())
                        {
                            //增加标签索引模式

                            j = j + 1;
                            // Tags are split on both the ASCII and the full-width comma, and each
                            // part becomes a search link with a URL-encoded query. An empty tags
                            // value still yields one empty link, and spaces around commas are kept
                            // in the tag text.
                            string str_tag_strb = database_dr["tags"].ToString();
                            string[] parsetag = str_tag_strb.Split(new char[] { ',', '，' });
                            foreach (var tag in parsetag)
                            {
                                tag_strb.Append(@"<a href=""/search.aspx?tag=" + context.Server.UrlEncode(tag) + @""" target='_blank'>" + tag + "</a> ");
                            }
                            //直接生成，只有最新的文章，如果修改的是较老的文章，只能添加到参数中来达到生成目的,调用指定的文章：单文章
                            if (database_dr["ID"].ToString() == context.Request.QueryString["Writeaid"])
                            {
                                // Reached when the row's ID equals Writeaid, so an older article
                                // can be regenerated by naming it; its classpages value then
                                // decides which list page file is written. An empty imageurl
                                // selects the variant that blanks both image placeholders.
                                if (database_dr["imageurl"].ToString() == "")
                                {
                                    // The article page goes to writepath/writename+ID.ext, e.g.
                                    // writename "a", ID 12 and extension html give a12.html in the
                                    // category folder. The chained Replace calls work on copies of
                                    // str_list, so no row's values carry over into the next.
                                    File.WriteAllText(context.Server.MapPath(writepath + "/" + writename + database_dr["ID"].ToString() + "." + writetypes), str_list.Replace("$文章ID$", database_dr["ID"].ToString()).Replace("$文章标题$", database_dr["title"].ToString()).Replace("$文章作者$", database_dr["author"].ToString()).Replace("$文章日期$", database_dr["pubDate"].ToString()).Replace("$文章图片$", "").Replace("$文章图片img$", "").Replace("$文章标签$", database_dr["tags"].ToString()).Replace("$文章标签URL$", tag_strb.ToString()).Replace("$程序版本$", @"<a href=""http://www.blogmaker.example/"">GBlog</a>").Replace("$文章内容$", database_dr["contents"].ToString()).Replace("$文章简介$", database_dr["description"].ToString()), Encoding.GetEncoding(templetEncoding));
                                }
                                else
                                {
                                    // Same output as the no-image case, but the image URL
                                    // placeholder gets imageurl and the image-tag placeholder an
                                    // img element with the title as alt text and class vimg.
                                    File.WriteAllText(context.Server.MapPath(writepath + "/" + writename + database_dr["ID"].ToString() + "." + writetypes), str_list.Replace("$文章ID$", database_dr["ID"].ToString()).Replace("$文章标题$", database_dr["title"].ToString()).Replace("$文章作者$", database_dr["author"].ToString()).Replace("$文章日期$", database_dr["pubDate"].ToString()).Replace("$文章图片$", database_dr["imageurl"].ToString()).Replace("$文章图片img$", @"<img alt=""" + database_dr["title"].ToString() + @""" src=""" + database_dr["imageurl"].ToString() + @""" class=""vimg"" />").Replace("$文章标签$", database_dr["tags"].ToString()).Replace("$文章标签URL$", tag_strb.ToString()).Replace("$程序版本$", @"<a href=""http://www.blogmaker.example/"">GBlog</a>").Replace("$文章内容$", database_dr["contents"].ToString()).Replace("$文章简介$", database_dr["description"].ToString()), Encoding.GetEncoding(templetEncoding));
                                }
                                // Recorded for the response so the operator sees which article
                                // files were written.
                                aid_strb.Append(writepath + "/" + writename + database_dr["ID"].ToString() + "." + writetypes + "<br />");
                                // classpages of this row picks the list page number used for the
                                // index<n> file name and for the pager below.
                                txt_pages = Convert.ToInt32(database_dr["classpages"]);
                            }
                            else
                            {
                                // Without a Writeaid match, the first row returned is always
                                // regenerated; in the normal mode that is the newest article of
                                // the category. Its classpages value also sets txt_pages.
                                if (j <= 1)//生成最新的一篇文章
                                {
                                    if (database_dr["imageurl"].ToString() == "")
                                    {
                                        File.WriteAllText(context.Server.MapPath(writepath + "/" + writename + database_dr["ID"].ToString() + "." + writetypes), str_list.Replace("$文章ID$", database_dr["ID"].ToString()).Replace("$文章标题$", database_dr["title"].ToString()).Replace("$文章作者$", database_dr["author"].ToString()).Replace("$文章日期$", database_dr["pubDate"].ToString()).Replace("$文章图片$", "").Replace("$文章图片img$", "").Replace("$文章标签$", database_dr["tags"].ToString()).Replace("$文章标签URL$", tag_strb.ToString()).Replace("$程序版本$", @"<a href=""http://www.blogmaker.example/"">GBlog</a>").Replace("$文章内容$", database_dr["contents"].ToString()).Replace("$文章简介$", database_dr["description"].ToString()), Encoding.GetEncoding(templetEncoding));
                                    }
                                    else
                                    {
                                        File.WriteAllText(context.Server.MapPath(writepath + "/" + writename + database_dr["ID"].ToString() + "." + writetypes), str_list.Replace("$文章ID$", database_dr["ID"].ToString()).Replace("$文章标题$", database_dr["title"].ToString()).Replace("$文章作者$", database_dr["author"].ToString()).Replace("$文章日期$", database_dr["pubDate"].ToString()).Replace("$文章图片$", database_dr["imageurl"].ToString()).Replace("$文章图片img$", @"<img alt=""" + database_dr["title"].ToString() + @""" src=""" + database_dr["imageurl"].ToString() + @""" class=""vimg"" />").Replace("$文章标签$", database_dr["tags"].ToString()).Replace("$文章标签URL$", tag_strb.ToString()).Replace("$程序版本$", @"<a href=""http://www.blogmaker.example/"">GBlog</a>").Replace("$文章内容$", database_dr["contents"].ToString()).Replace("$文章简介$", database_dr["description"].ToString()), Encoding.GetEncoding(templetEncoding));
                                    }
                                    aid_strb.Append(writepath + "/" + writename + database_dr["ID"].ToString() + "." + writetypes + "<br />");
                                    txt_pages = Convert.ToInt32(database_dr["classpages"]);
                                }
                                //这里稍微有一点时间延迟，生成所有文章
                                if (context.Request.QueryString["all"] == "y")
                                {
                                    // With all=y every row that did not match Writeaid is written.
                                    // The first row is then written by both this block and the one
                                    // above with the same content, and its path appears twice in
                                    // the response.
                                    if (database_dr["imageurl"].ToString() == "")
                                    {
                                        File.WriteAllText(context.Server.MapPath(writepath + "/" + writename + database_dr["ID"].ToString() + "." + writetypes), str_list.Replace("$文章ID$", database_dr["ID"].ToString()).Replace("$文章标题$", database_dr["title"].ToString()).Replace("$文章作者$", database_dr["author"].ToString()).Replace("$文章日期$", database_dr["pubDate"].ToString()).Replace("$文章图片$", "").Replace("$文章图片img$", "").Replace("$文章标签$", database_dr["tags"].ToString()).Replace("$文章标签URL$", tag_strb.ToString()).Replace("$程序版本$", @"<a href=""http://www.blogmaker.example/"">GBlog</a>").Replace("$文章内容$", database_dr["contents"].ToString()).Replace("$文章简介$", database_dr["description"].ToString()), Encoding.GetEncoding(templetEncoding));
                                    }
                                    else
                                    {
                                        File.WriteAllText(context.Server.MapPath(writepath + "/" + writename + database_dr["ID"].ToString() + "." + writetypes), str_list.Replace("$文章ID$", database_dr["ID"].ToString()).Replace("$文章标题$", database_dr["title"].ToString()).Replace("$文章作者$", database_dr["author"].ToString()).Replace("$文章日期$", database_dr["pubDate"].ToString()).Replace("$文章图片$", database_dr["imageurl"].ToString()).Replace("$文章图片img$", @"<img alt=""" + database_dr["title"].ToString() + @""" src=""" + database_dr["imageurl"].ToString() + @""" class=""vimg"" />").Replace("$文章标签$", database_dr["tags"].ToString()).Replace("$文章标签URL$", tag_strb.ToString()).Replace("$程序版本$", @"<a href=""http://www.blogmaker.example/"">GBlog</a>").Replace("$文章内容$", database_dr["contents"].ToString()).Replace("$文章简介$", database_dr["description"].ToString()), Encoding.GetEncoding(templetEncoding));
                                    }
                                    aid_strb.Append(writepath + "/" + writename + database_dr["ID"].ToString() + "." + writetypes + "<br />");
                                }//All (End)
                            }
                            // Every row, in every mode, adds one list entry built from a fresh
                            // copy of Rptempl. Date parts are cut by position from the pubDate
                            // text: characters 0–3 for the year, 5–6 for the month and 8–9 for the
                            // day, which fits yyyy-MM-dd style text. Text shorter than 10
                            // characters throws and ends the run in the inner catch. Rows without
                            // an image get /nopic.jpg as the image URL and an empty image tag.
                            if (database_dr["imageurl"].ToString() == "")
                            {
                                //显示列表
                                txt_strb.Append(Rptempl.Replace("$文章列表%URL$", writepath + "/" + writename + database_dr["ID"].ToString() + "." + writetypes).Replace("$文章列表%标题$", database_dr["title"].ToString()).Replace("$文章列表%标题URL$", @"<a href=""" + writepath + "/" + writename + database_dr["ID"].ToString() + "." + writetypes + @""" target='_blank'>" + database_dr["title"].ToString() + @"</a>").Replace("$文章列表%作者$", database_dr["author"].ToString()).Replace("$文章列表%分类ID$", database_dr["classid"].ToString()).Replace("$文章列表%分类名称$", database_dr["classname"].ToString()).Replace("$文章列表%图片URL$", "/nopic.jpg").Replace("$文章列表%图片img$", "").Replace("$文章列表%序号$", j.ToString()).Replace("$文章列表%日期$", database_dr["pubDate"].ToString()).Replace("$文章列表%日期年$", database_dr["pubDate"].ToString().Substring(0, 4)).Replace("$文章列表%日期月$", database_dr["pubDate"].ToString().Substring(5, 2)).Replace("$文章列表%日期日$", database_dr["pubDate"].ToString().Substring(8, 2)).Replace("$文章列表%标签$", database_dr["tags"].ToString()).Replace("$文章列表%标签URL$", tag_strb.ToString()).Replace("$文章列表%简介$", database_dr["description"].ToString()));
                            }
                            else
                            {                        //显示列表
                                // The image variant fills the image URL with imageurl and the tag
                                // with an img element of class gimg; j gives the running number
                                // shown in the row.
                                txt_strb.Append(Rptempl.Replace("$文章列表%URL$", writepath + "/" + writename + database_dr["ID"].ToString() + "." + writetypes).Replace("$文章列表%标题$", database_dr["title"].ToString()).Replace("$文章列表%标题URL$", @"<a href=""" + writepath + "/" + writename + database_dr["ID"].ToString() + "." + writetypes + @""" target='_blank'>" + database_dr["title"].ToString() + @"</a>").Replace("$文章列表%作者$", database_dr["author"].ToString()).Replace("$文章列表%分类ID$", database_dr["classid"].ToString()).Replace("$文章列表%分类名称$", database_dr["classname"].ToString()).Replace("$文章列表%图片URL$", database_dr["imageurl"].ToString()).Replace("$文章列表%图片img$", @"<img alt=""" + database_dr["title"].ToString() + @""" src=""" + database_dr["imageurl"].ToString() + @""" class=""gimg"" />").Replace("$文章列表%序号$", j.ToString()).Replace("$文章列表%日期$", database_dr["pubDate"].ToString()).Replace("$文章列表%日期年$", database_dr["pubDate"].ToString().Substring(0, 4)).Replace("$文章列表%日期月$", database_dr["pubDate"].ToString().Substring(5, 2)).Replace("$文章列表%日期日$", database_dr["pubDate"].ToString().Substring(8, 2)).Replace("$文章列表%标签$", database_dr["tags"].ToString()).Replace("$文章列表%标签URL$", tag_strb.ToString()).Replace("$文章列表%简介$", database_dr["description"].ToString()));
                            }
                            //下面是普通的分页生成方式START

                            tag_strb.Length = 0;
                            // tag_strb was cleared just above so the next row starts without this
                            // row's links. The pager is recomputed for each row from txt_pages, so
                            // the value left after the last row is the one written. Page 1 shows a
                            // plain previous label and a link to index2; page 3 links index2 and
                            // index4.
                            if (txt_pages == 1)
                            {
                                pagelist_URL = "上一页 " + @"<a href=""" + writepath + "/index" + (txt_pages + 1).ToString() + "." + writetypes + @""" target='_blank'>下一页</a>";
                            }
                            else
                            {
                                pagelist_URL = @"<a href=""" + writepath + "/index" + (txt_pages - 1).ToString() + "." + writetypes + @""" target='_blank'>上一页</a> " + @"<a href=""" + writepath + "/index" + (txt_pages + 1).ToString() + "." + writetypes + @""" target='_blank'>下一页</a>";
                            }
                        }
                        //下面是普通生成方式

                        if (list_strb.ToString().IndexOf("$程序版本$") >= 0)
                        {
                            // The whole write phase runs only when the list template contains the
                            // version placeholder; otherwise the else branch tells the operator to
                            // add it and nothing more is written. Here the front-page template
                            // gets its version link.
                            index_strb.Replace("$程序版本$", @"<a href=""http://www.blogmaker.example/"" target='_blank'>GBlog</a>");
                            // The row HTML alone, without the list template around it, is saved as
                            // plugin/class<classs>.html, e.g. plugin/class3.html for classs 3.
                            File.WriteAllText(context.Server.MapPath("plugin/class" + context.Request.QueryString["classs"] + ".html"), txt_strb.ToString(), System.Text.Encoding.GetEncoding(templetEncoding));
                            // plugin.xml is reloaded because doc currently holds class.xml. This
                            // pass fills plugin labels in the front-page and list templates. The
                            // list template then gets the same selected navigation item as the
                            // article pages.
                            doc.Load(context.Server.MapPath("plugin/plugin.xml"));
                            XmlNode pluginitems2 = doc.SelectSingleNode("plugins");
                            XmlNodeList pluginitemlist2 = pluginitems2.ChildNodes;
                            foreach (XmlNode xNodes in pluginitemlist2)
                            {
                                if (File.Exists(context.Server.MapPath(xNodes.SelectSingleNode("pluginPath").InnerText)))
                                {
                                    index_strb.Replace(xNodes.SelectSingleNode("pluginLabel").InnerText, File.ReadAllText(context.Server.MapPath(xNodes.SelectSingleNode("pluginPath").InnerText), Encoding.GetEncoding(templetEncoding)));
                                    list_strb.Replace(xNodes.SelectSingleNode("pluginLabel").InnerText, File.ReadAllText(context.Server.MapPath(xNodes.SelectSingleNode("pluginPath").InnerText), Encoding.GetEncoding(templetEncoding)));
                                } //End
                            }
                            /*替换导航按钮 START*/
                            list_strb.Replace("<li><a href=\"" + writepath + "/index." + writetypes + "\">", "<li class=\"selected\"><a href=\"" + writepath + "/index." + writetypes + "\" class=\"active\">");
                            /*替换导航按钮 END*/
                            context.Response.Write(aid_strb);
                            // The category info fragment is looked up by the normalized classid.
                            // Its content, or an empty string, fills the list-info placeholder
                            // together with the rows, the pager and the version link.
                            if (!File.Exists(context.Server.MapPath("plugin/class_" + classid + "_info.html")))
                            {
                                //这里要考虑修改的是首页还是中间的页码,查找返回的标志类型
                                list_strb.Replace("$文章列表$", txt_strb.ToString()).Replace("$列表分页$", pagelist_URL).Replace("$列表信息$", "").Replace("$程序版本$", @"<a href=""http://www.blogmaker.example/"" target='_blank'>GBlog</a>");
                            }
                            else
                            {
                                //这里要考虑修改的是首页还是中间的页码,查找返回的标志类型
                                list_strb.Replace("$文章列表$", txt_strb.ToString()).Replace("$列表分页$", pagelist_URL).Replace("$列表信息$", File.ReadAllText(context.Server.MapPath("plugin/class_" + classid + "_info.html"), Encoding.GetEncoding(templetEncoding))).Replace("$程序版本$", @"<a href=""http://www.blogmaker.example/"" target='_blank'>GBlog</a>");
                            }
                            // The list page is saved as index<txt_pages>, e.g. index3.html for
                            // page 3, and its path is echoed to the response.
                            File.WriteAllText(context.Server.MapPath(writepath + "/index" + txt_pages + "." + writetypes), list_strb.ToString(), Encoding.GetEncoding(templetEncoding));
                            context.Response.Write(writepath + "/index" + txt_pages + "." + writetypes + "<br />");
                            // The next-page link of this page is turned into plain text in
                            // list_strb, so every copy written after this point ends the pager at
                            // this page.
                            list_strb.Replace(@"<a href=""" + writepath + "/index" + (txt_pages + 1) + "." + writetypes + @""" target='_blank'>下一页</a>", "下一页");
                            // Only the normal mode, with neither all nor edit, writes the
                            // category's index file, the site front page at the web root and an
                            // index<n+1> copy. All three use the state without a next link; the
                            // all and edit modes leave these files alone.
                            if (context.Request.QueryString["all"] != "y" && context.Request.QueryString["edit"] != "y")
                            {
                                File.WriteAllText(context.Server.MapPath(writepath + "/index." + writetypes), list_strb.ToString(), Encoding.GetEncoding(templetEncoding));
                                context.Response.Write(writepath + "/index." + writetypes + "<br />");
                                File.WriteAllText(context.Server.MapPath("/index." + writetypes), index_strb.ToString(), Encoding.GetEncoding(templetEncoding));
                                File.WriteAllText(context.Server.MapPath(writepath + "/index" + (txt_pages + 1).ToString() + "." + writetypes), list_strb.ToString(), Encoding.GetEncoding(templetEncoding));
                                context.Response.Write("/index." + writetypes + "<br />");
                            }//All
                            // Links back to the category and site front pages and to the add form
                            // close the report.
                            context.Response.Write(@"<a href=""" + writepath + "/index." + writetypes + @""" target=""_blank"">分类首页</a> <a href=""/index." + writetypes + @""" target=""_blank"">网站首页</a> <a href=""Gmadd.aspx"">继续添加</a>");
                        }
                        else
                        {
                            context.Response.Write("请在模板中加入标签：$程序版本$");
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while reading rows or writing files writes its message and
                        // returns, which also skips the pageend redirect; the finally block still
                        // runs.
                        context.Response.Write(ex.Message);
                        return;
                    }
                    finally
                    {
                        //退出DR，关闭database_conn连接
                        if (database_dr != null)
                        {
                            // The reader is closed before the connection; it is still null when
                            // ExecuteReader itself threw.
                            database_dr.Close();
                        }
                        database_conn.Close();
                    }
                    //如果有下一页，才需要跳转
                    if (!string.IsNullOrEmpty(context.Request.QueryString["pageend"]))
                    {
                        /*执行批量更新START*/
                        if (Convert.ToInt32(context.Request.QueryString["page"]) <= Convert.ToInt32(context.Request.QueryString["pageend"]))
                        {
                            // Batch mode: when pageend is given and page is not past it, the
                            // request moves on to Gconfigin.ashx with page+1 and all=y. For
                            // example, page 4 with pageend 4 still redirects with page=5. A
                            // non-numeric pageend throws here and is reported by the outer catch.
                            context.Response.Redirect("Gconfigin.ashx?page=" + (Convert.ToInt32(context.Request.QueryString["page"]) + 1) + "&pageend=" + context.Request.QueryString["pageend"] + "&classs=" + context.Request.QueryString["classs"] + "&all=y");
                        }//执行批量更新End 自己换行直接闭合
                    }
                }
                catch (Exception error)
                {
                    // Catches failures outside the database block and shows the message in place
                    // of an error page. Examples are an absent app setting (ToString on null), an
                    // absent template or an unreadable XML file.
                    context.Response.Write(error.Message);
                }
            }
        }

        /// <summary>
        /// Returns false so ASP.NET does not reuse this handler instance for later requests.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        //清除HTML标签
        public static string ParseTags(string HTMLStr)
        {
            // Removes every run from "<" to the next ">", so "<b>Hi</b>" becomes "Hi". A "<" with
            // no closing ">" stays, and a null input throws.
            return System.Text.RegularExpressions.Regex.Replace(HTMLStr, "<[^>]*>", "");
        }

        /// <summary>
        /// 截取局部字符串
        /// </summary>
        /// <param name="str"></param>
        /// <param name="reLenth"></param>
        /// <returns></returns>
        public string getTdText(string str, int reLenth)
        {
            // Cuts to reLenth characters and appends "...", e.g. ("abcdef", 3) gives "abc...". A
            // string whose length equals reLenth comes back unchanged and without the dots.
            if (str.Length > reLenth) //数据内容
            {
                return str.Substring(0, reLenth) + "...";
            }
            else
            {
                return str;
            }
        }

    }
}
