/*
 * Serves two POST actions for a guestbook kept in a Jet database file: "list" builds an HTML
 * fragment of messages by filling a template file once per row, and "addsave" checks and inserts
 * one new message. Each request reads its settings from appSettings first. Listing pages backward
 * by id. The client posts the lowest id it has shown as wid. The reply carries a script that
 * either stores the next boundary in #wid or empties #addbuttonspan once a short page arrives.
 * Saving checks the referer host, uses up the session's ValidateCode, cleans the text with
 * UrnHtml, rejects words listed in key.html and echoes the saved message back as HTML.
 */
using System;
using System.Web;
using System.Configuration;
using System.Data.OleDb;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Web.Security;
using System.Web.SessionState;

namespace Gblog2
{
    /// <summary>
    /// Gbook 的摘要说明
    /// </summary>
    public class Gbook : IHttpHandler, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/html";
            //默认值
            string templetEncoding = ConfigurationManager.AppSettings["GxmlTempletEncoding"].ToString();
            // The same configured encoding name is used below to read the template files, so the
            // response bytes match the templates; an unknown name makes GetEncoding throw before
            // either action runs.
            context.Response.ContentEncoding = System.Text.Encoding.GetEncoding(templetEncoding);
            context.Response.Charset = templetEncoding;
            //数据位置
            string datapath = ConfigurationManager.AppSettings["GxmlDataPath"];
            //gravatar
            string gravatar = ConfigurationManager.AppSettings["GgravatarUrl"];
            //gravatar
            string gnopic = ConfigurationManager.AppSettings["GnoPicUrl"];
            //分页
            int Gwtop = System.Convert.ToInt32(ConfigurationManager.AppSettings["Gwtop"]);
            //模板地址
            string templetPath = ConfigurationManager.AppSettings["GxmlTempletPath"].ToString();

            //查询出留言
            if (context.Request.Form["action"] == "list")
            {
                // wid is the paging boundary; it is overwritten with the id of the Gwtop-th row
                // only when a full page is read.
                int wid;
                string divstring, mstr;
                // A non-empty t1 field selects gbooklist1.html instead of gbooklist.html; either
                // file holds the markup for one message, repeated for each row.
                if (string.IsNullOrEmpty(context.Request.Form["t1"]))
                {
                    divstring = File.ReadAllText(HttpContext.Current.Server.MapPath(templetPath + "/gbooklist.html"), Encoding.GetEncoding(templetEncoding));
                }
                else
                {
                    divstring = File.ReadAllText(HttpContext.Current.Server.MapPath(templetPath + "/gbooklist1.html"), Encoding.GetEncoding(templetEncoding));
                }

                StringBuilder sb = new StringBuilder("");


                //获取数据路径
                string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + HttpContext.Current.Server.MapPath(datapath);
                // Without wid the newest Gwtop rows are taken; with wid only ids below it, e.g.
                // wid=120 and Gwtop=10 returns the ten highest ids under 120, newest first.
                if (string.IsNullOrEmpty(context.Request.Form["wid"]))
                {
                    wid = 0;
                    // A non-empty aid restricts rows to that gaid; Convert.ToInt32 throws on a
                    // non-numeric aid here, before the try block below.
                    if (string.IsNullOrEmpty(context.Request.Form["aid"]))
                    {
                        mstr = "SELECT top " + Gwtop + " * FROM book order by id desc";
                    }
                    else
                    {
                        //管理员回帖aid大于0
                        mstr = "SELECT top " + Gwtop + " * FROM book where gaid=" + System.Convert.ToInt32(context.Request.Form["aid"]) + " order by id desc";
                    }
                }
                else
                {
                    // TryParse leaves wid at 0 when the posted value is not a number, so the query
                    // then filters on id<0.
                    int.TryParse(context.Request.Form["wid"], out wid);
                    if (string.IsNullOrEmpty(context.Request.Form["aid"]))
                    {
                        mstr = "SELECT top " + Gwtop + " * FROM book where id<" + wid + " order by id desc";
                    }
                    else
                    {
                        //管理员回帖aid大于0
                        mstr = "SELECT top " + Gwtop + " * FROM book where gaid=" + System.Convert.ToInt32(context.Request.Form["aid"]) + " and id<" + wid + " order by id desc";
                    }
                }
                // The connection and command are created outside the try, and the finally block
                // closes them.
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(mstr, connection);


                OleDbDataReader reader = null;


                // Any failure while opening, reading or building is written back as the exception
                // message in place of the fragment.
                try
                {
                    connection.Open();
                    reader = command.ExecuteReader();

                    // cou counts rows read so far; comparing it with Gwtop tells a full page from
                    // the last, shorter one.
                    int cou = 0;

                    while (reader.Read())
                    {
                        cou++;
                        // ghead, gname and site are HTML-encoded before substitution, while
                        // gcontent, gtime, id and gccontent are inserted as stored.
                        string headHtml = HttpUtility.HtmlEncode(reader["ghead"].ToString());
                        string nameHtml = HttpUtility.HtmlEncode(reader["gname"].ToString());
                        string siteHtml = HttpUtility.HtmlEncode(reader["site"].ToString());

                        //xml版本模板驱动方式写法
                        //不同来源类型
                        if (reader["gccontent"].ToString() != "")
                        {
                            //判断是否qq
                            if (!reader["ghead"].ToString().Trim().StartsWith("http://qzapp"))
                            {
                                sb.Append(divstring.Replace("@$头像$@", headHtml).Replace("@$昵称$@", nameHtml).Replace("@$留言内容$@", reader["gcontent"].ToString()).Replace("@$留言时间$@", reader["gtime"].ToString()).Replace("@$留言ID$@", reader["id"].ToString()).Replace("@$留言主页$@", siteHtml).Replace("@$来源类型$@", "网站留言").Replace("@$留言管理$@", "<br><br><span class=\"ccontent\">管理员回复；" + reader["gccontent"].ToString() + "</span>"));
                            }
                            else
                            {
                                sb.Append(divstring.Replace("@$头像$@", headHtml).Replace("@$昵称$@", nameHtml).Replace("@$留言内容$@", reader["gcontent"].ToString()).Replace("@$留言时间$@", reader["gtime"].ToString()).Replace("@$留言ID$@", reader["id"].ToString()).Replace("@$留言主页$@", siteHtml).Replace("@$来源类型$@", "QQ空间").Replace("@$留言管理$@", "<br><br><span class=\"ccontent\">管理员回复；" + reader["gccontent"].ToString() + "</span>"));
                            }
                        }
                        else
                        {
                            if (!reader["ghead"].ToString().Trim().StartsWith("http://qzapp"))
                            {
                                sb.Append(divstring.Replace("@$头像$@", headHtml).Replace("@$昵称$@", nameHtml).Replace("@$留言内容$@", reader["gcontent"].ToString()).Replace("@$留言时间$@", reader["gtime"].ToString()).Replace("@$留言ID$@", reader["id"].ToString()).Replace("@$留言主页$@", siteHtml).Replace("@$来源类型$@", "网站留言").Replace("@$留言管理$@", ""));
                            }
                            else
                            {
                                sb.Append(divstring.Replace("@$头像$@", headHtml).Replace("@$昵称$@", nameHtml).Replace("@$留言内容$@", reader["gcontent"].ToString()).Replace("@$留言时间$@", reader["gtime"].ToString()).Replace("@$留言ID$@", reader["id"].ToString()).Replace("@$留言主页$@", siteHtml).Replace("@$来源类型$@", "QQ空间").Replace("@$留言管理$@", ""));
                            }
                        }
                        // Rows come in descending id order, so the Gwtop-th row has the lowest id
                        // on this page. Its id is pushed into #wid so the next request continues
                        // below it. The script relies on the host page providing $ with ready and
                        // attr.
                        if (cou == Gwtop)
                        {
                            //判断是否是最后一条
                            wid = System.Convert.ToInt32(reader["id"].ToString());
                            sb.Append("<script type=\"text/javascript\">$(document).ready(function(){$(\"#wid\").attr(\"value\"," + wid + ");});</script>");
                        }
                    }
                    //当翻到最后一条记录时候，删除加载更多
                    if (cou != Gwtop)
                    {
                        // Fewer than Gwtop rows means nothing older remains. If exactly Gwtop rows
                        // were left, the button stays after that full page, and the next request
                        // returns zero rows and removes it.
                        sb.Append("<script type=\"text/javascript\">$(document).ready(function(){$('#addbuttonspan').html(\"\");});</script>");
                    }
                    //加载回复js
                    sb.Append("<script type=\"text/javascript\">$(document).ready(function(){$('.reply').click(function () { $('.comments_text').val('回复@' + $(this).parent().children('.name').text() + '：'); });});</script>");
                    context.Response.Write(sb.ToString());
                }
                catch (Exception err)
                {
                    context.Response.Write(err.Message);
                }
                finally
                {
                    //资源释放
                    if (reader != null)
                    {
                        // The reader is closed before its connection; reader stays null if Open or
                        // ExecuteReader failed.
                        reader.Close();
                    }
                    connection.Close();
                }


            }
            
            // Handled separately from "list"; only one of the two action values can match a
            // request.
            if (context.Request.Form["action"] == "addsave")
            {
                string sid;

                //权限来自站内，判断域名不重复就可以了。
                string referer = Convert.ToString(context.Request.ServerVariables["HTTP_REFERER"]);
                string serverUrl = Convert.ToString(context.Request.ServerVariables["SERVER_NAME"]);
                Uri refererUri;
                // The referer must parse as an absolute URI and its host must equal SERVER_NAME,
                // ignoring case; a missing referer fails TryCreate. Only the host is compared, so
                // port, path and query are ignored.
                if (!Uri.TryCreate(referer, UriKind.Absolute, out refererUri) || !string.Equals(refererUri.Host, serverUrl, StringComparison.OrdinalIgnoreCase))
                {
                    context.Response.Write("<li><p>无效信息，来源无法判定!</p></li>");
                }
                else
                {

                    //验证码存于服务器端 Session，用过即清除
                    string code = context.Session["ValidateCode"] as string;
                    // The code is removed before the comparison, so each code works for one
                    // attempt only: a wrong guess also discards it, and the client needs a new
                    // code to try again.
                    context.Session.Remove("ValidateCode");
                    // A null code, meaning none was issued or it was already used, always fails;
                    // the comparison is exact and case-sensitive.
                    if (code != null && context.Request.Form["txt_check"] == code)
                    {
                        //增加个人网址信息
                        string gsite = context.Request.Form["site"];
                        //判断数据长度，避免恶意攻击
                        if (gsite.Length > 80)
                        {
                            // Each early return writes a message and ends the request, so nothing
                            // is inserted.
                            context.Response.Write("网站地址过长，留言没有被保存!");
                            return;
                        }
                        //判断获取aid信息,但只有管理员能这样做
                        if (string.IsNullOrEmpty(context.Request.Form["aid"]))
                        {
                            // sid stays a string until the insert, where Convert.ToInt32 parses
                            // it; a non-numeric aid throws there inside the try, and only the
                            // finally block runs.
                            sid = "0";
                        }
                        else
                        {
                            sid = context.Request.Form["aid"];
                        }


                        string gemail, guser, gface;
                        //判断是否非qq用户
                        if (string.IsNullOrEmpty(context.Request.Form["qquser"]))
                        {
                            guser = context.Request.Form["buser"];
                            //判断是否是邮箱
                            Regex reg = new Regex(@"^\s*([A-Za-z0-9_-]+(\.\w+)*@(\w+\.)+\w{2,10})\s*$");
                            // The pattern allows spaces around the address, and the posted value
                            // is kept unchanged, so those spaces become part of gemail and of the
                            // hash input.
                            if (reg.IsMatch(context.Request.Form["bemail"]))
                            {
                                gemail = context.Request.Form["bemail"];
                            }
                            else
                            {
                                gemail = "";
                                context.Response.Write("电子邮箱地址错误!");
                                return;
                            }
                            // The face URL is the configured prefix, then the uppercase hex MD5 of
                            // gemail (32 characters), then "&default=" and the GnoPicUrl setting,
                            // joined directly with nothing in between.
                            gface = gravatar + FormsAuthentication.HashPasswordForStoringInConfigFile(gemail, "MD5") + "&default=" + gnopic;
                        }
                        else
                        {
                            // On this path the email becomes the literal "no", and the name and
                            // face are taken as posted with no checks; a missing qqface leaves
                            // gface null, which the insert stores as "".
                            gemail = "no";
                            guser = context.Request.Form["qquser"];
                            gface = context.Request.Form["qqface"];
                        }

                        // Name and content are checked after either path has chosen guser.
                        if (string.IsNullOrEmpty(guser) || string.IsNullOrEmpty(context.Request.Form["content"]))
                        {
                            context.Response.Write("昵称或内容为空!");
                            return;
                        }
                        string gcontent = context.Request.Form["content"];
                        //判断是数据是否超出限制
                        if (gcontent.Length > 300)
                        {
                            context.Response.Write("您的留言字数太多，请将字数控制在300字以内。留言没有被保存!");
                            return;
                        }
                        // Keywords are matched against the cleaned text, so a key that contains a
                        // removed character, such as a space, comma or dot, can never match.
                        gcontent = UrnHtml(gcontent);
                        //判断是否存在key.html
                        if (File.Exists(context.Server.MapPath("key.html")))
                        {
                            // key.html is resolved next to the handler and always read as UTF-8,
                            // whatever the template encoding. Its '|'-separated entries are
                            // checked in order, and the first one found in the content is
                            // reported.
                            string keydata = File.ReadAllText(context.Server.MapPath("key.html"), Encoding.GetEncoding("utf-8"));
                            string ghkey = "";
                            foreach (string key in keydata.Split('|'))
                            {
                                if (gcontent.IndexOf(key) >= 0)
                                {
                                    ghkey = key;
                                    break;
                                }
                            }
                            if (ghkey != "")
                            {
                                context.Response.Write("<li><p>您的留言中有违禁字符" + ghkey + "!。留言没有被保存!</p></li>");
                                return;
                            }
                        }
                        //获取ip
                        string gip;
                        // X-Forwarded-For is used only when a Via header is also present, and it
                        // is stored whole, including any comma-separated chain of addresses.
                        if (context.Request.ServerVariables["HTTP_VIA"] != null && context.Request.ServerVariables["HTTP_X_FORWARDED_FOR"] != null)
                        {
                            gip = context.Request.ServerVariables["HTTP_X_FORWARDED_FOR"].ToString();
                        }
                        else
                        {
                            gip = context.Request.ServerVariables["REMOTE_ADDR"].ToString();
                        }
                        //时间
                        string gtime = DateTime.Now.ToLongDateString();

                        //连接数据库

                        string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + context.Server.MapPath(datapath);
                        OleDbConnection con = new OleDbConnection(connectionString);
                        try
                        {
                            con.Open();

                            //插入数据
                            string str = "insert into book(gaid,gusermail,ghead,gname,gcontent,gip,gtime,site) values(?,?,?,?,?,?,?,?)";
                            // OleDb binds the ? markers by position, so the names given to
                            // AddWithValue are ignored and the order of the added values must
                            // match the column list.
                            OleDbCommand cmd = new OleDbCommand(str, con);
                            cmd.Parameters.AddWithValue("@gaid", System.Convert.ToInt32(sid));
                            cmd.Parameters.AddWithValue("@gusermail", gemail);
                            cmd.Parameters.AddWithValue("@ghead", gface ?? "");
                            cmd.Parameters.AddWithValue("@gname", guser);
                            cmd.Parameters.AddWithValue("@gcontent", gcontent);
                            cmd.Parameters.AddWithValue("@gip", gip);
                            // gtime comes from ToLongDateString, so it holds only the date, in the
                            // server culture's long format, with no clock time.
                            cmd.Parameters.AddWithValue("@gtime", gtime);
                            cmd.Parameters.AddWithValue("@site", gsite);
                            cmd.ExecuteNonQuery();
                        }
                        finally
                        {
                            // The connection is closed whether or not the insert succeeded; a
                            // failure still leaves the handler as an exception.
                            con.Close();
                        }

                        //返回信息
                        context.Response.Write("<div class=\"cmtlisttop\"><div class=\"face\"><img class=\"tooltip faceimg\" src=\"" + HttpUtility.HtmlEncode(gface) + "\" /></div><div class=\"cmtlistc\"><div class=\"cmtlisttxt\">" + gcontent + "</div></div><div class=\"cle\"></div></div>");
                    }
                    else
                    {
                        // This is reached for a wrong code and for a missing one, including a
                        // second submit after the code was used.
                        context.Response.Write("验证码错误!");
                    }
                }
            }
        }


        //过滤非法字符
        public string UrnHtml(string strHtml)
        {
            // Each listed token is removed in turn from the whole string, so "Hi, it's <b>me</b>."
            // becomes "Hiitsbmeb". A single double quote stays, and only two in a row are removed.
            string[] aryReg ={
            "'", "<", ">", "%", "\"\"", ",", ".", ">=",
            "=<", "-", "_", ";", "||", "[", "]", "&", "/", "-", "|", " "
            };
            foreach (string strReg in aryReg)
            {
                strHtml = strHtml.Replace(strReg, string.Empty);
            }
            return strHtml;
        }

        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET create a new handler instance for each request.
                return false;
            }
        }
    }
}
