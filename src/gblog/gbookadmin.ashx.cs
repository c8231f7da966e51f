/*
 * Handles guestbook moderation for the logged-in admin. After the session check it sets the
 * response encoding from configuration. It acts only when the Referer header's host matches the
 * server name. The "action" value chooses one step: output a reply form, save a reply, approve or
 * unapprove an entry, or delete it. Each database step opens its own Jet connection, closes it in
 * finally and then alerts and redirects to gbookadmin.aspx.
 */
using System;
using System.Data.OleDb;
using System.Text;
using System.Configuration;
using System.Linq;
using System.Web;

namespace Gblog2.gblog
{
    /// <summary>
    /// IReadOnlySessionState gives the handler the session it needs for the login check.
    /// </summary>
    public class gbookadmin1 : IHttpHandler, System.Web.SessionState.IReadOnlySessionState
    {

        public void ProcessRequest(HttpContext context)
        {
            Object username = ConfigurationManager.AppSettings["GxmlUser"];
            // The same check as the other admin pages: the session "Username" must equal the
            // configured GxmlUser value.
            if (!object.Equals(context.Session["Username"], username))
            {
                context.Response.Redirect("Glogin.aspx");
                return;
            }
            context.Response.ContentType = "text/html";
            string templetEncoding = ConfigurationManager.AppSettings["GxmlTempletEncoding"].ToString(); //HTML模板的编码  
            // The content encoding and charset both come from the template encoding setting, so
            // the written fragments match the encoding of the admin pages.
            context.Response.ContentEncoding = Encoding.GetEncoding(templetEncoding);
            context.Response.Charset = templetEncoding;
            //========防入侵安全验证区开始

            string referer = Convert.ToString(context.Request.ServerVariables["HTTP_REFERER"]);
            string serverUrl = Convert.ToString(context.Request.ServerVariables["SERVER_NAME"]);
            Uri refererUri;
            if (!Uri.TryCreate(referer, UriKind.Absolute, out refererUri) || !string.Equals(refererUri.Host, serverUrl, StringComparison.OrdinalIgnoreCase))
            {
                // Without a matching Referer only this message is written and no action runs.
                context.Response.Write("<li><p>无效信息，来源无法判定!</p></li>");
            }
            else
            {
                string gbpath = ConfigurationManager.AppSettings["GxmlDataPath"];
                // Each action value is tested in turn, but only one can match, and an unknown or
                // missing action writes nothing.
                if (context.Request.QueryString["action"] == "cc")
                {
                    // Outputs a reply form that posts back with action=ccsave and the URL-encoded
                    // id. The textarea shows placeholder text that clears on focus and returns
                    // when the field is left empty.
                    context.Response.Write("<form name=Form1 action=?action=ccsave&id=" + HttpUtility.UrlEncode(context.Request.QueryString["id"]) + " method=post><div class=\"textdiv\"><TEXTAREA id=\"TextArea1\" class=\"comments_text texta\" name=\"gccontent\" onfocus=\"if(this.value=='输入回复内容...'){this.value='';}\" onblur=\"if(this.value==''){this.value='输入回复内容...';}\">输入回复内容...</TEXTAREA></div><br /><input type=\"submit\" name=\"Submit2\" value=\"提交\"> <br /><br /></form>");
                }
                if (context.Request.QueryString["action"] == "ccsave")
                {
                    string strKey;
                    strKey = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + context.Server.MapPath(gbpath);
                    var cn = new OleDbConnection(strKey);
                    try
                    {
                        cn.Open();
                        string gsql;

                        // A missing id becomes 0 and a non-numeric one throws FormatException, so
                        // only an integer reaches the SQL text.
                        gsql = "update book set gccontent=? where ID=" + Convert.ToInt32(context.Request.QueryString["id"]);
                        var cm = new OleDbCommand(gsql, cn);
                        // A missing form field becomes an empty string, so the single positional
                        // "?" parameter always gets a value.
                        cm.Parameters.AddWithValue("@gccontent", Convert.ToString(context.Request.Form["gccontent"]) ?? "");
                        cm.ExecuteNonQuery();
                    }
                    finally
                    {
                        cn.Close();
                    }
                    context.Response.Write("<script>alert('回复成功!');window.location.href ='gbookadmin.aspx';</script>");
                }
                if (context.Request.QueryString["action"] == "yes")
                {
                    string strKey;
                    strKey = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + context.Server.MapPath(gbpath);
                    var cn = new OleDbConnection(strKey);
                    try
                    {
                        cn.Open();
                        string gsql;

                        // Sets gsh to 1 to approve the entry; the "no" action below sets it back
                        // to 0.
                        gsql = "update book set gsh=1 where ID=" + Convert.ToInt32(context.Request.QueryString["id"]);
                        var cm = new OleDbCommand(gsql, cn);
                        cm.ExecuteNonQuery();
                    }
                    finally
                    {
                        cn.Close();
                    }
                    context.Response.Write("<script>alert('审核通过!');window.location.href ='gbookadmin.aspx';</script>");
                }
                if (context.Request.QueryString["action"] == "no")
                {
                    string strKey;
                    strKey = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + context.Server.MapPath(gbpath);
                    var cn = new OleDbConnection(strKey);
                    try
                    {
                        cn.Open();
                        string gsql;

                        gsql = "update book set gsh=0 where ID=" + Convert.ToInt32(context.Request.QueryString["id"]);
                        var cm = new OleDbCommand(gsql, cn);
                        cm.ExecuteNonQuery();
                    }
                    finally
                    {
                        cn.Close();
                    }
                    context.Response.Write("<script>alert('已取消审核!');window.location.href ='gbookadmin.aspx';</script>");
                }
                if (context.Request.QueryString["action"] == "del")
                {
                    string strKey;
                    strKey = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + context.Server.MapPath(gbpath);
                    var cn = new OleDbConnection(strKey);
                    try
                    {
                        cn.Open();
                        string gsql;

                        // Deletes the guestbook row outright; a missing id becomes 0 and matches
                        // only a row with ID 0.
                        gsql = "delete from book where ID=" + Convert.ToInt32(context.Request.QueryString["id"]);
                        var cm = new OleDbCommand(gsql, cn);
                        cm.ExecuteNonQuery();
                    }
                    finally
                    {
                        cn.Close();
                    }
                    context.Response.Write("<script>alert('删除成功!');window.location.href ='gbookadmin.aspx';</script>");
                }
                
            }


        }
        //======防入侵安全验证区结束


        public bool IsReusable
        {
            // Returning false gives each request a new handler instance.
            get
            {
                return false;
            }
        }
    }
}
