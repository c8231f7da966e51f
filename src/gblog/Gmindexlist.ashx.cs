/*
 * Rebuilds the static HTML fragments described in plugin/diyin.xml and then redirects to
 * Gmpagelist.ashx. It runs only when the session's Username equals the GxmlUser setting, otherwise
 * it redirects to Glogin.aspx. For each child of diyins whose template file exists, it queries
 * gblogdata using that node's classid and StarNodes and fills the template once for each row in
 * the StarNodes..EndNodes range. The result overwrites the file at the node's WritePath. Progress
 * is reported as "ok<br />" lines, and getTdText and ParseTags shorten titles and summaries.
 */
using System;
using System.Text;
using System.Web;
using System.IO;
using System.Web.UI;
using System.Xml;
using System.Web.SessionState;
using System.Configuration;
using System.Data.OleDb;

namespace Gblog2.gblog
{
    /// <summary>
    /// Gmindexlist 的摘要说明
    /// </summary>
    public class Gmindexlist : IHttpHandler, IReadOnlySessionState
    {

        public void ProcessRequest(HttpContext context)
        {
            //管理员用户名
            object adminname = ConfigurationManager.AppSettings["GxmlUser"];
            // Response.Redirect ends the response, so the rest of the method runs only for the
            // admin session.
            if (!object.Equals(context.Session["Username"], adminname))
            {
                context.Response.Redirect("Glogin.aspx");
            }

            context.Response.ContentType = "text/html";


            // The "ok" lines mark progress: one here, one after the XML loads, two for each node
            // whose template exists and one for each node whose template is missing.
            context.Response.Write("ok<br />");

            try
            {
                string templetEncoding = ConfigurationManager.AppSettings["GxmlTempletEncoding"].ToString();//模板编码
                string indexWritePath = ConfigurationManager.AppSettings["GxmlWritePath"].ToString();//首页静态页写入路径
                string indexWriteName = ConfigurationManager.AppSettings["GxmlWriteName"].ToString();//首页静态页文件名前缀
                string indexWriteTypes = ConfigurationManager.AppSettings["GxmlWriteTypes"].ToString();//首页静态页写入类型

                // stbody collects the output for one node and is cleared after that node's file is
                // written; stb holds one row's tag links and is cleared after each row.
                StringBuilder stbody = new StringBuilder("");
                StringBuilder stb = new StringBuilder("");

                XmlDocument doc = new XmlDocument();
                // Each child node needs TempletPath, StarNodes, EndNodes, classid, Tnumber,
                // Cnumber and WritePath. If one is missing, SelectSingleNode returns null and
                // InnerText throws into the outer catch, which skips every remaining node.
                doc.Load(context.Server.MapPath("plugin/diyin.xml"));
                XmlNode node = doc.SelectSingleNode("diyins");
                XmlNodeList tdnodelist = node.ChildNodes;
                context.Response.Write("ok<br />");
                foreach (XmlNode tdnode in tdnodelist)
                {
                    if (File.Exists(context.Server.MapPath(tdnode.SelectSingleNode("TempletPath").InnerText)))
                    {
                        string strhtml = File.ReadAllText(context.Server.MapPath(tdnode.SelectSingleNode("TempletPath").InnerText), Encoding.GetEncoding(templetEncoding));
                        context.Response.Write("ok<br />");
                        //头部
                        int StarNodes = int.Parse(tdnode.SelectSingleNode("StarNodes").InnerText);
                        //末端
                        int EndNodes = int.Parse(tdnode.SelectSingleNode("EndNodes").InnerText);
                        int classid = int.Parse(tdnode.SelectSingleNode("classid").InnerText);

                        //获取数据路径
                        string datapath = ConfigurationManager.AppSettings["GxmlDataPath"].ToString();
                        //获取数据库路径
                        string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + context.Server.MapPath(datapath);
                        string commandText = "";
                        // classid>0 adds a classid filter, StarNodes>0 adds condition=StarNodes,
                        // and EndNodes is always the TOP count. For example, classid=3,
                        // StarNodes=0 and EndNodes=8 gives SELECT top 8 * FROM gblogdata where
                        // classid=3 order by ID desc.
                        if (classid > 0)
                        {
                            if (StarNodes > 0)
                            {
                                commandText = "SELECT top " + EndNodes + " * FROM gblogdata where classid=" + classid + " and condition=" + StarNodes + " order by ID desc";
                            }
                            else
                            {
                                commandText = "SELECT top " + EndNodes + " * FROM gblogdata where classid=" + classid + " order by ID desc";
                            }
                        }
                        else
                        {
                            if (StarNodes > 0)
                            {
                                commandText = "SELECT top " + EndNodes + " * FROM gblogdata where condition=" + StarNodes + " order by ID desc";
                            }
                            else
                            {
                                commandText = "SELECT top " + EndNodes + " * FROM gblogdata order by ID desc";
                            }
                        }
                        OleDbConnection connection = new OleDbConnection(connectionString);
                        OleDbCommand command = new OleDbCommand(commandText, connection);

                        OleDbDataReader reader = null;


                        try
                        {
                            // There is no catch here: the finally block closes the reader and
                            // connection, and the error goes on to the outer catch.
                            connection.Open();
                            reader = command.ExecuteReader();
                            int cou = 0;
                            // A Tnumber or Cnumber of 1 or less falls back to 225 characters.
                            int btitlelen = int.Parse(tdnode.SelectSingleNode("Tnumber").InnerText);
                            if (btitlelen <= 1) btitlelen = 225;
                            int ccontentlen = int.Parse(tdnode.SelectSingleNode("Cnumber").InnerText);
                            if (ccontentlen <= 1) ccontentlen = 225;
                            while (reader.Read())
                            {
                                //获取文章信息
                                cou++;
                                // Tags are split on both the ASCII and the full-width comma, and
                                // each piece becomes a search link with its URL-encoded text. An
                                // empty tags value yields one empty link, and links are built even
                                // for rows that are skipped.
                                string att_keywords = reader["tags"].ToString();
                                //获取标签
                                string[] att_keywordlist = att_keywords.Split(',', '，');
                                foreach (string justkeyword in att_keywordlist)
                                {
                                    stb.Append("<a href=\"/search.aspx?tag=" + context.Server.UrlEncode(justkeyword) + "\" target='_blank'>" + justkeyword + "</a> ");
                                }
                                // At most EndNodes rows arrive, so only the lower bound skips
                                // anything: StarNodes=2 and EndNodes=5 query condition=2, number
                                // the rows 1..5 and render rows 2..5.
                                if (cou >= StarNodes && cou <= EndNodes)
                                {
                                    if (reader["imageurl"].ToString() == "")
                                    {
                                        // The article URL is GxmlWritePath/classid/ +
                                        // GxmlWriteName + ID + "." + GxmlWriteTypes, e.g.
                                        // /html/3/a42.html for path /html, name a, types html,
                                        // classid 3 and ID 42. The day, month and year
                                        // placeholders take characters 0-3, 5-6 and 8-9 of
                                        // pubDate's text, which fits a yyyy-MM-dd layout; a
                                        // shorter string throws.
                                        stbody.Append(strhtml.Replace("$文章列表%URL$", indexWritePath + "/" + reader["classid"].ToString() + "/" + indexWriteName + reader["ID"].ToString() + "." + indexWriteTypes).Replace("$文章列表%标题$", getTdText(reader["title"].ToString(), btitlelen)).Replace("$文章列表%标题URL$", "<a href=\"" + indexWritePath + "/" + reader["classid"].ToString() + "/" + indexWriteName + reader["ID"].ToString() + "." + indexWriteTypes + "\" target='_blank'>" + getTdText(reader["title"].ToString(), btitlelen) + "</a>").Replace("$文章列表%作者$", reader["author"].ToString()).Replace("$文章列表%分类ID$", reader["classid"].ToString()).Replace("$文章列表%分类名称$", reader["classname"].ToString()).Replace("$文章列表%图片URL$", "/nopic.jpg").Replace("$文章列表%图片img$", "").Replace("$文章列表%序号$", cou.ToString()).Replace("$文章列表%日期$", reader["pubDate"].ToString()).Replace("$文章列表%日期年$", reader["pubDate"].ToString().Substring(0, 4)).Replace("$文章列表%日期月$", reader["pubDate"].ToString().Substring(5, 2)).Replace("$文章列表%日期日$", reader["pubDate"].ToString().Substring(8, 2)).Replace("$文章列表%标签$", reader["tags"].ToString()).Replace("$文章列表%标签URL$", stb.ToString()).Replace("$文章列表%简介$", getTdText(ParseTags(reader["description"].ToString()), ccontentlen)));
                                    }
                                    else
                                    {
                                        // With an image, the picture URL is imageurl and the img
                                        // tag uses the raw title as its alt text.
                                        stbody.Append(strhtml.Replace("$文章列表%URL$", indexWritePath + "/" + reader["classid"].ToString() + "/" + indexWriteName + reader["ID"].ToString() + "." + indexWriteTypes).Replace("$文章列表%标题$", getTdText(reader["title"].ToString(), btitlelen)).Replace("$文章列表%标题URL$", "<a href=\"" + indexWritePath + "/" + reader["classid"].ToString() + "/" + indexWriteName + reader["ID"].ToString() + "." + indexWriteTypes + "\" target='_blank'>" + getTdText(reader["title"].ToString(), btitlelen) + "</a>").Replace("$文章列表%作者$", reader["author"].ToString()).Replace("$文章列表%分类ID$", reader["classid"].ToString()).Replace("$文章列表%分类名称$", reader["classname"].ToString()).Replace("$文章列表%图片URL$", reader["imageurl"].ToString()).Replace("$文章列表%图片img$", "<img alt=\"" + reader["title"].ToString() + "\" src=\"" + reader["imageurl"].ToString() + "\" class=\"gimg\" />").Replace("$文章列表%序号$", cou.ToString()).Replace("$文章列表%日期$", reader["pubDate"].ToString()).Replace("$文章列表%日期年$", reader["pubDate"].ToString().Substring(0, 4)).Replace("$文章列表%日期月$", reader["pubDate"].ToString().Substring(5, 2)).Replace("$文章列表%日期日$", reader["pubDate"].ToString().Substring(8, 2)).Replace("$文章列表%标签$", reader["tags"].ToString()).Replace("$文章列表%标签URL$", stb.ToString()).Replace("$文章列表%简介$",getTdText(ParseTags(reader["description"].ToString()), ccontentlen)));
                                    }
                                }
                                // This clears the tag links so the next row starts empty.
                                stb.Length = 0;
                            }

                        }
                        finally
                        {
                            //资源释放
                            if (reader != null)
                            {
                                reader.Close();
                            }
                            connection.Close();
                        }

                        ///写入内容
                        File.WriteAllText(context.Server.MapPath(tdnode.SelectSingleNode("WritePath").InnerText), stbody.ToString(), Encoding.GetEncoding(templetEncoding));
                        // The buffer is cleared after writing, so the next node's file does not
                        // repeat this node's rows.
                        stbody.Length = 0;
                        context.Response.Write("ok<br />");
                    }
                    else
                    {
                        context.Response.Write("ok<br />");
                    }
                }

                //判断领取分类参数
                if (string.IsNullOrEmpty(context.Request.QueryString["classs"]))
                {
                    // The fragment files are already written when this message appears; only the
                    // redirect is skipped.
                    context.Response.Write("分类参数丢失!");
                }
                else
                {
                    //判断写分页数据
                    if (string.IsNullOrEmpty(context.Request.QueryString["Writeaid"]))
                    {
                       // page and classs are passed on exactly as received; when Writeaid is
                       // given, it and edit=y are added as well.
                       context.Response.Redirect("Gmpagelist.ashx?page=" + context.Request.QueryString["page"] + "&classs=" + context.Request.QueryString["classs"]);
                    }
                    else
                    {
                       context.Response.Redirect("Gmpagelist.ashx?page=" + context.Request.QueryString["page"] + "&classs=" + context.Request.QueryString["classs"] + "&Writeaid=" + context.Request.QueryString["Writeaid"] + "&edit=y");
                    }
               }
            }
            catch (Exception ex)
            {
                // Files written before the failure stay written, and the exception message ends
                // the response body.
                context.Response.Write(ex.Message);
            }
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        public static  string ParseTags(string HTMLStr)
        {
            // Removes every run from a '<' to the next '>', so "<p>Hi <b>x</b></p>" becomes "Hi
            // x"; a '<' with no closing '>' stays.
            return System.Text.RegularExpressions.Regex.Replace(HTMLStr, "<[^>]*>", "");
        }

        /// <summary>
        /// 判断截取字符串长度
        /// </summary>
        /// <param name="str"></param>
        /// <param name="reLenth">需要显示的长度</param>
        /// <returns>string</returns>
        public string getTdText(string str, int reLenth)
        {
            // The cut keeps reLenth characters and adds "...", so results can be up to reLenth+3
            // long: "abcdef" with 4 gives "abcd...".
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
