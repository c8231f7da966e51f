/*
 * Steps through blog categories one at a time, for a signed-in admin only. The session user is
 * checked against the configured name, then the first gblogpages row whose classid is above the
 * "classs" query value is read. The handler redirects to Gmpagelist.ashx with that row's id and a
 * page count derived from its classnums. When no row is left, it writes a completion message with
 * a link back.
 */
using System;
using System.Web;
using System.Data.OleDb;

namespace Gblog2.gblog
{
    public class Gupdate : IHttpHandler, System.Web.SessionState.IReadOnlySessionState
    {

        public void ProcessRequest(HttpContext context)
        {
            object username = System.Configuration.ConfigurationManager.AppSettings["GxmlUser"];
            // object.Equals compares without throwing when the session has no Username entry.
            if (!object.Equals(context.Session["Username"], username))
            {
                context.Response.Redirect("Glogin.aspx");
            }
            else
            {
                context.Response.ContentType = "text/html";
                //每页显示的条数
                int gxmlpages = System.Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["GxmlPages"].ToString());

                //新建一个数据库连接
                string dbpath = System.Configuration.ConfigurationManager.AppSettings["GxmlDataPath"].ToString();
                string connstr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + context.Server.MapPath(dbpath);
                OleDbConnection dbconn = new OleDbConnection(connstr);
                //数据库操作字符串
                string sql;
                // A missing or empty "classs" starts from the first category above zero.
                if (string.IsNullOrEmpty(context.Request.QueryString["classs"]))
                {
                    sql = "SELECT top 1 * FROM gblogpages where classid>0";
                }
                else
                {
                    // Convert.ToInt32 turns the query value into a number before it is joined into
                    // the SQL; a non-numeric value throws here, outside the try below.
                    sql = "SELECT top 1 * FROM gblogpages where classid>" + System.Convert.ToInt32(context.Request.QueryString["classs"]);
                }
                OleDbCommand myCmd = new OleDbCommand(sql, dbconn);
                OleDbDataReader dr = null;
                try
                {
                    dbconn.Open();
                    //告诉DataReader获取语句数据
                    dr = myCmd.ExecuteReader();
                    //判断数据集是否有行，即数据是否有存在
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            context.Response.Write(dr["classid"]);
                            // Integer division plus one gives the page count: classnums 25 with 10
                            // per page gives 25/10+1 = 3. Redirect ends the request by throwing
                            // ThreadAbortException, so this runs once.
                            context.Response.Redirect("Gmpagelist.ashx?page=0&pageend=" + (System.Convert.ToInt32(dr["classnums"]) / gxmlpages + 1) + "&classs=" + dr["classid"] + "&all=y");
                        }
                    }
                    else
                    {
                        context.Response.Write("更新完成 <a href=\"Default.aspx\">返回后台</a>");
                    }
                }
                catch (System.Threading.ThreadAbortException)
                {
                    //Redirect 结束请求时抛出，不是错误
                    throw;
                }
                catch (Exception err)
                {

                    // Other errors are shown as plain text in place of the redirect.
                    context.Response.Write(err.Message);
                    return;
                }
                finally
                {
                    //用完DataReader要关闭
                    if (dr != null)
                    {
                        dr.Close();
                    }
                    //关闭数据库连接
                    dbconn.Close();
                }
                
            }
        }
 
        /// <summary>
        /// IsReusable 属性
        /// </summary>
        public bool IsReusable
        {
            get
            {
                // Not reusable, so each request gets a new handler instance.
                return false;
            }
        }
    }
}
