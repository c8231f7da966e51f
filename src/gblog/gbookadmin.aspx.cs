/*
 * Lists guestbook entries for the administrator, newest first, from an Access database read
 * through OLE DB. After the session check it selects up to Gwtop rows from the book table, either
 * from the top or only those with id below the wid query value. Each row becomes an HTML block
 * with name, IP, time, content and reply, plus links to gbookadmin.ashx for replying, approving or
 * withdrawing approval, and deleting. Paging is by id: the id of the last row on a full page
 * becomes the wid of the next page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.Configuration;
using System.Text;

namespace Gblog2.gblog
{
    public partial class gbookadmin : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //获取配置参数
            object username = System.Configuration.ConfigurationManager.AppSettings["GxmlUser"];
            // A session whose Username differs from the configured GxmlUser is redirected to the
            // login page before any database work.
            if (!object.Equals(Session["Username"], username))
            {
                Response.Redirect("Glogin.aspx");
                return;
            }
            string GxmlDataPath = ConfigurationManager.AppSettings["GxmlDataPath"];
            // Gwtop is the page size; it also decides when the more link appears.
            int Gwtop = System.Convert.ToInt32(ConfigurationManager.AppSettings["Gwtop"]);
            StringBuilder dwstr = new StringBuilder("");
            int wid;
            string sql;
            // The Jet 4.0 provider opens the database file at the mapped GxmlDataPath.
            string ConStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + System.Web.HttpContext.Current.Server.MapPath(GxmlDataPath);
            if (string.IsNullOrEmpty(Request.QueryString["wid"]))
            {
                wid = 0;
                sql = "SELECT top " + Gwtop + " * FROM book order by id desc";
            }
            else
            {
                // A non-numeric wid leaves wid at 0, so the query asks for id<0; because wid is an
                // int, only a number is joined into the SQL.
                int.TryParse(Request.QueryString["wid"], out wid);
                sql = "SELECT top " + Gwtop + " * FROM book where id<" + wid + " order by id desc";
            }
            OleDbConnection MyCon = new OleDbConnection(ConStr);
            OleDbCommand MyCmd = new OleDbCommand(sql, MyCon);

            OleDbDataReader MyDr = null;
            try
            {
                MyCon.Open();
                MyDr = MyCmd.ExecuteReader();
                // aa counts the rows read and is compared with Gwtop to detect a full page.
                int aa = 0;
                while (MyDr.Read())
                {
                    aa++;
                    // Rows whose gsh is not "1" get the approve link (action=yes), and rows with
                    // "1" get the withdraw link (action=no); the two blocks are otherwise
                    // identical.
                    if (MyDr["gsh"].ToString() != "1")
                    {
                        dwstr.Append("<div class=\"comment\"><div class=\"comment_gravatar left\"><img alt=\"" + HttpUtility.HtmlEncode(MyDr["gname"].ToString()) + "\" src=\"" + HttpUtility.HtmlEncode(MyDr["ghead"].ToString()) + "\" height=\"32\" width=\"32\" /></div><div class=\"comment_author left\"><a href=\"#\">" + HttpUtility.HtmlEncode(MyDr["gname"].ToString()) + " [" + HttpUtility.HtmlEncode(MyDr["gip"].ToString()) + "]</a><div class=\"comment_date\"><a href=\"#\">" + MyDr["gtime"].ToString() + "</a></div></div><div class=\"clearer\">&nbsp;</div><div class=\"comment_body\"><p>" + HttpUtility.HtmlEncode(MyDr["gcontent"].ToString()) + "</p><p class=\"comment_hf\" style=\"color:#FF0000;\">" + MyDr["gccontent"].ToString() + "</p><p class=\"comment_hf\"><a href=\"gbookadmin.ashx?action=cc&id=" + MyDr["ID"] + "\">回复留言</a> | <a href=\"gbookadmin.ashx?action=yes&id=" + MyDr["ID"] + "\">审核留言</a> | <a href=\"gbookadmin.ashx?action=del&id=" + MyDr["ID"] + "\">删除留言</a></p></div></div>");
                    }
                    else
                    {
                        dwstr.Append("<div class=\"comment\"><div class=\"comment_gravatar left\"><img alt=\"" + HttpUtility.HtmlEncode(MyDr["gname"].ToString()) + "\" src=\"" + HttpUtility.HtmlEncode(MyDr["ghead"].ToString()) + "\" height=\"32\" width=\"32\" /></div><div class=\"comment_author left\"><a href=\"#\">" + HttpUtility.HtmlEncode(MyDr["gname"].ToString()) + " [" + HttpUtility.HtmlEncode(MyDr["gip"].ToString()) + "]</a><div class=\"comment_date\"><a href=\"#\">" + MyDr["gtime"].ToString() + "</a></div></div><div class=\"clearer\">&nbsp;</div><div class=\"comment_body\"><p>" + HttpUtility.HtmlEncode(MyDr["gcontent"].ToString()) + "</p><p class=\"comment_hf\" style=\"color:#FF0000;\">" + MyDr["gccontent"].ToString() + "</p><p class=\"comment_hf\"><a href=\"gbookadmin.ashx?action=cc&id=" + MyDr["ID"] + "\">回复留言</a> | <a href=\"gbookadmin.ashx?action=no&id=" + MyDr["ID"] + "\">取消审核</a> | <a href=\"gbookadmin.ashx?action=del&id=" + MyDr["ID"] + "\">删除留言</a></p></div></div>");
                    }
                    // Example: Gwtop 10 and ids 50 down to 41 on this page; the tenth row sets wid
                    // to 41, and ?wid=41 then fetches ids below 41.
                    if (aa == Gwtop)
                    {
                        wid = System.Convert.ToInt32(MyDr["id"].ToString());
                        dwstr.Append("<br /><a href=\"?wid=" + wid + "\">加载更多</a>");
                    }

                }

                // Fewer than Gwtop rows marks the last page, which gets a link back to the first
                // page; if the rows left number exactly Gwtop, the more link leads to an empty
                // page showing only that back link.
                if (aa != Gwtop)
                {
                    dwstr.Append("<br /><a href=\"gbookadmin.aspx\">返回</a>");
                }


                dwstr.Append("<br />");
                Label1.Text = dwstr.ToString();
            }
            catch (Exception error)
            {
                // On any failure the encoded error message replaces the whole listing.
                Label1.Text = HttpUtility.HtmlEncode(error.Message);
            }
            finally
            {
                // MyDr stays null when Open or ExecuteReader threw, so only an opened reader is
                // closed before the connection.
                if (MyDr != null)
                {
                    MyDr.Close();
                }
                MyCon.Close();
            }
        }
    }
}
