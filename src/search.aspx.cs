/*
 * Builds a search results page from the query-string parameters key (title or description), tag
 * and date. For each one that is present, it runs its own OleDb query on the gblogdata table and
 * appends the results to one shared StringBuilder. Each query returns at most GxmlPages rows,
 * newest id first. Paging uses the wid parameter: the next page takes rows with an id below the
 * last id shown. Result links are static file paths built from classid, ID and the GxmlWrite*
 * settings. RssHandler builds an RSS 2.0 feed of the 20 newest rows using the same link scheme,
 * prefixed with SiteUrl.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Text.RegularExpressions;
using System.Data.OleDb;


namespace Gblog2
{
    public class search : System.Web.UI.Page
    {
        protected HtmlTitle title;
        protected Label Label3;
        protected Label Label2;
        protected Label Label1;

        //页面加载
        protected void Page_Load(object sender, EventArgs e)
        {
            //获取参数
            string key = Request.QueryString["key"];
            // Only tag and date are passed through UrlDecode again after QueryString has already
            // decoded them; key is used as QueryString returns it.
            string gtags = Server.UrlDecode(Request.QueryString["tag"]);
            string datetime = Server.UrlDecode(Request.QueryString["date"]);
            // At least one of the three parameters must be non-empty; otherwise the else branch at
            // the end only shows the no-parameter message.
            if (string.IsNullOrEmpty(key) == false || string.IsNullOrEmpty(gtags) == false || string.IsNullOrEmpty(datetime) == false)
            {
                //获取ConfigurationManager的AppSettings值
                string GxmlTempletEncoding = ConfigurationManager.AppSettings["GxmlTempletEncoding"].ToString();
                // GxmlPages is the page size and also sets the TOP clause. It is parsed outside
                // any try block, so a value that is not a number throws before any query runs.
                int GxmlPages = Convert.ToInt32(ConfigurationManager.AppSettings["GxmlPages"].ToString());
                string GxmlDataPath = ConfigurationManager.AppSettings["GxmlDataPath"].ToString();
                string GxmlWritePath = ConfigurationManager.AppSettings["GxmlWritePath"].ToString();
                string GxmlWriteName = ConfigurationManager.AppSettings["GxmlWriteName"].ToString();
                string GxmlWriteTypes = ConfigurationManager.AppSettings["GxmlWriteTypes"].ToString();

                //定义变量
                int id;
                // All three sections append to sb_post and assign Label1, so when several
                // parameters are given, later sections show the earlier results too and overwrite
                // title, Label3 and Label2.
                string sql;
                StringBuilder sb_post = new StringBuilder("");
                //定义连接字符串
                String strCnn = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + HttpContext.Current.Server.MapPath(GxmlDataPath);
                //判断是否对标题搜索
                if (string.IsNullOrEmpty(key) == false)
                {
                    title.Text = "搜索“" + HttpUtility.HtmlEncode(key) + "”查询结果";
                    Label3.Text = "搜索";
                    Label2.Text = HttpUtility.HtmlEncode(key);

                    if (string.IsNullOrEmpty(Request.QueryString["wid"]))
                    {
                        id = 0;
                        // OleDb ignores parameter names and binds values to the ? placeholders by
                        // position, so @title must be added before @description.
                        sql = "SELECT top " + GxmlPages + " * FROM gblogdata where title like ? or description like ? order by id desc";
                    }
                    else
                    {
                        // If wid does not parse, TryParse leaves id at 0, and id<0 matches no
                        // rows. Because AND binds tighter than OR, each side of the OR carries its
                        // own id limit: with wid=86 both the title and the description matches
                        // must have id below 86.
                        int.TryParse(Request.QueryString["wid"], out id);
                        sql = "SELECT top " + GxmlPages + " * FROM gblogdata where title like ? and id<" + id + " or description like ? and id<" + id + " order by id desc";
                    }
                    OleDbConnection con = new OleDbConnection(strCnn); //创建Connection对象
                    OleDbCommand com = new OleDbCommand(sql, con); //创建command对象
                    // Wrapping the key in % turns LIKE into a substring match anywhere in the
                    // field.
                    com.Parameters.AddWithValue("@title", "%" + key + "%");
                    com.Parameters.AddWithValue("@description", "%" + key + "%");
                    OleDbDataReader dr = null;
                    try
                    {
                        //打开数据库，执行查询语句，并返回数据
                        con.Open();
                        dr = com.ExecuteReader();//执行sql命令
                        // i counts the rows on this page. When it reaches GxmlPages, that row's id
                        // becomes the cursor: with GxmlPages 10 and rows 95 down to 86, the next
                        // link carries wid=86 and the next query asks for id<86.
                        int i = 0;
                        while (dr.Read())
                        {
                            i++;
                            string url = GxmlWritePath + "/" + dr["classid"].ToString() + "/" + GxmlWriteName + dr["ID"].ToString() + "." + GxmlWriteTypes;
                            // Title and description are inserted as stored, so any markup they
                            // hold renders in the page.
                            sb_post.Append("<div class=\"result_c\"><div class=\"results_title\"><h3><a href=\"" + url + "\" target='_blank'>" + dr["title"].ToString() + "</a></h3></div><div class=\"results_url\">" + dr["pubDate"].ToString() + "</div><div class=\"results_description\">" + dr["description"].ToString() + "</div><div class=\"results_more\"><a href=\"" + url + "\">" + url + "</a></div></div>");
                            // A full page always gets a next link. When exactly GxmlPages matching
                            // rows remain, the following page is empty and shows only the
                            // first-page link.
                            if (i == GxmlPages)
                            {
                                id = Convert.ToInt32(dr["id"].ToString());
                                sb_post.Append("<div class=\"first_a\"><a href=\"?key=" + HttpUtility.UrlEncode(key) + "\"><div class=\"btn\"></div></a></div>"+
                                "<div class=\"next_a\"><a href=\"?key=" + HttpUtility.UrlEncode(key) + "&wid=" + id + "\"><div class=\"btn\"></div></a></div>");
                            }

                        }
                        // A short page means there are no more rows, so only the link back to the
                        // first page is added.
                        if (i != GxmlPages)
                        {
                            sb_post.Append("<div class=\"first_a\"><a href=\"?key=" + HttpUtility.UrlEncode(key) + "\"><div class=\"btn\"></div></a></div>");
                        }
                        sb_post.Append("<br />");

                        Label1.Text = sb_post.ToString();

                    }

                    catch (Exception error)
                    {
                        // The encoded error message replaces any results already built in Label1.
                        Label1.Text = HttpUtility.HtmlEncode(error.Message);
                    }
                    finally
                    {
                        // dr stays null when Open or ExecuteReader threw, so it is closed only if
                        // it was created.
                        if (dr != null)
                        {
                            dr.Close();
                        }
                        con.Close(); //完成后关闭

                    }


                }

                // Same paging scheme as the key search, with a single tags placeholder; the
                // results show the tags column where the key search shows the date.
                if (string.IsNullOrEmpty(gtags) == false)
                {
                    title.Text = "Tag标签“" + HttpUtility.HtmlEncode(gtags) + "”查询结果";
                    Label3.Text = "Tag标签";
                    Label2.Text = HttpUtility.HtmlEncode(gtags);

                    if (string.IsNullOrEmpty(Request.QueryString["wid"]))
                    {
                        id = 0;
                        sql = "SELECT top " + GxmlPages + " * FROM gblogdata where tags like ? order by id desc";
                    }
                    else
                    {
                        int.TryParse(Request.QueryString["wid"], out id);
                        // The wid cursor is shared by all three sections, so one wid value limits
                        // every query on the page.
                        sql = "SELECT top " + GxmlPages + " * FROM gblogdata where tags like ? and ID<" + id + " order by id desc";
                    }
                    OleDbConnection con = new OleDbConnection(strCnn); //创建Connection对象
                    OleDbCommand com = new OleDbCommand(sql, con); //创建command对象
                    com.Parameters.AddWithValue("@tags", "%" + gtags + "%");
                    OleDbDataReader dr = null;
                    try
                    {
                        //打开数据库，执行查询语句，并返回数据
                        con.Open();
                        dr = com.ExecuteReader();//执行sql命令
                        int i = 0;
                        while (dr.Read())
                        {
                            i++;
                            string url = GxmlWritePath + "/" + dr["classid"].ToString() + "/" + GxmlWriteName + dr["ID"].ToString() + "." + GxmlWriteTypes;
                            sb_post.Append("<div class=\"result_c\"><div class=\"results_title\"><h3><a href=\"" + url + "\" target='_blank'>" + dr["title"].ToString() + "</a></h3></div><div class=\"results_url\">" + dr["tags"].ToString() + "</div><div class=\"results_description\">" + dr["description"].ToString() + "</div><div class=\"results_more\"><a href=\"" + url + "\">" + url + "</a></div></div>");
                            if (i == GxmlPages)
                            {
                                id = Convert.ToInt32(dr["id"].ToString());
                                sb_post.Append("<div class=\"first_a\"><a href=\"?tag=" + HttpUtility.UrlEncode(gtags) + "\"><div class=\"btn\"></div></a></div>" +
                                "<div class=\"next_a\"><a href=\"?tag=" + HttpUtility.UrlEncode(gtags) + "&wid=" + id + "\"><div class=\"btn\"></div></a></div>");
                            }

                        }
                        if (i != GxmlPages)
                        {
                            sb_post.Append("<div class=\"first_a\"><a href=\"?tag=" + HttpUtility.UrlEncode(gtags) + "\"><div class=\"btn\"></div></a></div>");
                        }
                        sb_post.Append("<br />");

                        Label1.Text = sb_post.ToString();

                    }

                    catch (Exception error)
                    {
                        Label1.Text = HttpUtility.HtmlEncode(error.Message);
                    }
                    finally
                    {
                        if (dr != null)
                        {
                            dr.Close();
                        }
                        con.Close(); //完成后关闭
                    }


                }

                // Matches the date text as a substring of pubDate, with the same paging and link
                // scheme as the other sections.
                if (string.IsNullOrEmpty(datetime) == false)
                {

                    title.Text = "时间“" + HttpUtility.HtmlEncode(datetime) + "”查询结果";
                    Label3.Text = "时间";
                    Label2.Text = HttpUtility.HtmlEncode(datetime);

                    if (string.IsNullOrEmpty(Request.QueryString["wid"]))
                    {
                        id = 0;
                        sql = "SELECT top " + GxmlPages + " * FROM gblogdata where pubDate like ? order by id desc";
                    }
                    else
                    {
                        int.TryParse(Request.QueryString["wid"], out id);
                        sql = "SELECT top " + GxmlPages + " * FROM gblogdata where pubDate like ? and id<" + id + " order by id desc";
                    }
                    OleDbConnection con = new OleDbConnection(strCnn); //创建Connection对象
                    OleDbCommand com = new OleDbCommand(sql, con); //创建command对象
                    com.Parameters.AddWithValue("@pubDate", "%" + datetime + "%");
                    OleDbDataReader dr = null;
                    try
                    {
                        //打开数据库，执行查询语句，并返回数据
                        con.Open();
                        dr = com.ExecuteReader();//执行sql命令
                        int i = 0;
                        while (dr.Read())
                        {
                            i++;
                            string url = GxmlWritePath + "/" + dr["classid"].ToString() + "/" + GxmlWriteName + dr["ID"].ToString() + "." + GxmlWriteTypes;
                            sb_post.Append("<div class=\"result_c\"><div class=\"results_title\"><h3><a href=\"" + url + "\" target='_blank'>" + dr["title"].ToString() + "</a></h3></div><div class=\"results_url\">" + dr["pubDate"].ToString() + "</div><div class=\"results_description\">" + dr["description"].ToString() + "</div><div class=\"results_more\"><a href=\"" + url + "\">" + url + "</a></div></div>");
                            if (i == GxmlPages)
                            {
                                id = Convert.ToInt32(dr["id"].ToString());
                                sb_post.Append("<div class=\"first_a\"><a href=\"?date=" + HttpUtility.UrlEncode(datetime) + "\"><div class=\"btn\"></div></a></div>" +
                                "<div class=\"next_a\"><a href=\"?date=" + HttpUtility.UrlEncode(datetime) + "&wid=" + id + "\"><div class=\"btn\"></div></a></div>");
                            }

                        }
                        if (i != GxmlPages)
                        {
                            sb_post.Append("<div class=\"first_a\"><a href=\"?date=" + HttpUtility.UrlEncode(datetime) + "\"><div class=\"btn\"></div></a></div>");
                        }
                        sb_post.Append("<br />");

                        Label1.Text = sb_post.ToString();


                    }

                    catch (Exception error)
                    {
                        Label1.Text = HttpUtility.HtmlEncode(error.Message);
                    }
                    finally
                    {
                        if (dr != null)
                        {
                            dr.Close();
                        }
                        con.Close(); //完成后关闭

                    }


                }


            }
            else
            {
                // Clears the result labels so nothing is shown apart from the message.
                Label3.Text = "";
                Label2.Text = "没有查询参数";
                Label1.Text = "";
            }
        }
        /// <summary>
        /// Deletes every run from '&lt;' to the next '&gt;': "&lt;b&gt;Hi&lt;/b&gt;" becomes "Hi",
        /// while a '&lt;' with no closing '&gt;' is kept.
        /// </summary>
        public static string ParseTags(string HTMLStr)//去除html代码
        {
            return Regex.Replace(HTMLStr, "<[^>]*>", "");
        }
        /// <summary>
        /// Cuts to reLenth characters and adds "...", so ("abcdef", 3) gives "abc..." of length 6;
        /// a string of exactly reLenth characters is returned unchanged.
        /// </summary>
        public string getTdText(string str, int reLenth)
        {
            if (str.Length > reLenth)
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

public class RssHandler : IHttpHandler
{

    public void ProcessRequest(HttpContext context)
    {
        string SiteTitle = HttpUtility.HtmlEncode(ConfigurationManager.AppSettings["SiteTitle"].ToString());
        string SiteUrl = ConfigurationManager.AppSettings["SiteUrl"].ToString();
        string GxmlWritePath = ConfigurationManager.AppSettings["GxmlWritePath"].ToString();
        string GxmlWriteName = ConfigurationManager.AppSettings["GxmlWriteName"].ToString();
        string GxmlWriteTypes = ConfigurationManager.AppSettings["GxmlWriteTypes"].ToString();
        context.Response.ContentType = "text/xml";
        string xml = "";
        xml += "<?xml version=\"1.0\" encoding=\"utf-8\" ?>";
        xml += "<rss version=\"2.0\">";
        xml += "<channel>";
        xml += "<title>" + SiteTitle + "</title>";
        xml += "<link>" + SiteUrl + "</link>";
        xml += "<copyright>Copyright (c) " + SiteTitle + "</copyright>";
        xml += "<description>Latest 20 threads</description>";
        xml += "<generator>D</generator>";
        // The "r" format does not convert to UTC, so the time is converted first to give a correct
        // RFC 1123 GMT timestamp.
        xml += "<pubDate>" + DateTime.Now.ToUniversalTime().ToString("r") + "</pubDate>";
        xml += "<ttl>60</ttl>";
        OleDbConnection con = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + context.Server.MapPath(ConfigurationManager.AppSettings["GxmlDataPath"].ToString()));
        // Highest IDs first, capped at 20 to match the channel description.
        OleDbCommand com = new OleDbCommand("SELECT top 20 * FROM gblogdata order by ID desc", con);
        con.Open();
        OleDbDataReader dr = com.ExecuteReader();
        while (dr.Read())
        {
            // TrimEnd drops a trailing slash from SiteUrl, so joining it with a GxmlWritePath that
            // starts with '/' gives one slash, not two.
            string url = SiteUrl.TrimEnd('/') + GxmlWritePath + "/" + dr["classid"].ToString() + "/" + GxmlWriteName + dr["ID"].ToString() + "." + GxmlWriteTypes;
            xml += "<item>";
            xml += "<title>" + HttpUtility.HtmlEncode(dr["title"].ToString()) + "</title>";
            xml += "<link>" + url + "</link>";
            // Inside CDATA the description's markup can go into the XML without escaping.
            xml += "<description><![CDATA[" + dr["description"].ToString() + "]]></description>";
            xml += "<copyright>" + HttpUtility.HtmlEncode(dr["author"].ToString()) + "</copyright>";
            // The stored pubDate is treated as server local time and converted to UTC before
            // formatting.
            xml += "<pubDate>" + Convert.ToDateTime(dr["pubDate"]).ToUniversalTime().ToString("r") + "</pubDate>";
            xml += "<comments>" + url + "</comments>";
            xml += "</item>";
        }
        dr.Close();
        con.Close();
        xml += "</channel>";
        xml += "</rss>";
        context.Response.Write(xml);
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
