/*
 * Lets the configured administrator pick an .html template from the template folder, edit its text
 * in the addTemplets textarea and save it back. Page_Load checks the session user, lists the
 * folder's .html files as links carrying a templet query value, and on first load reads the chosen
 * file into the textarea. Button1_Click writes the textarea back to the same file. Both resolve
 * the name through GetTempletFile, which returns null for names that land outside the folder, and
 * both use the encoding named by GxmlTempletEncoding.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Text;
using System.IO;

namespace Gblog2.gblog
{
    public partial class Gtempletedit : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //获取配置参数
            object username = System.Configuration.ConfigurationManager.AppSettings["GxmlUser"];
            // A session whose Username differs from the configured GxmlUser is sent to the login
            // page, and the return stops the rest of the load.
            if (!object.Equals(Session["Username"], username))
            {
                Response.Redirect("Glogin.aspx");
                return;
            }
            string GxmlTempletEncoding = ConfigurationManager.AppSettings["GxmlTempletEncoding"].ToString();
            string GxmlTempletPath = ConfigurationManager.AppSettings["GxmlTempletPath"].ToString();
            // The list and file are loaded only on the first request, so on postback the textarea
            // keeps the edited text that Button1_Click saves.
            if (!IsPostBack)
            {
                StringBuilder Temstr = new StringBuilder("");
                DirectoryInfo root = new DirectoryInfo(Server.MapPath(GxmlTempletPath + "/"));
                try
                {
                    FileInfo[] files = root.GetFiles("*.html");
                    for (int i = 0; i < files.Length; i++)
                    {
                        FileInfo file = files[i];
                        // The currently selected template is drawn as an inert "#" button; every
                        // other file links to ?templet=name, e.g. ?templet=index.html.
                        if (file.Name != Request.QueryString["templet"])
                        {
                            Temstr.Append("<a href=\"?templet=" + file.Name + "\" class=\"btn btn-large btn-primary disabled\" style=\"margin:2px;\">" + file.Name + "</a>");
                        }
                        else
                        {
                            Temstr.Append("<a href=\"#\" class=\"btn btn-large disabled\" style=\"margin:2px;\">" + file.Name + "</a>");
                        }
                    }
                    Label1.Text = Temstr.ToString() + " ";
                }
                catch (Exception err)
                {
                    // A listing failure, such as a missing folder, is written to the response, and
                    // the template loading below still runs.
                    Response.Write(err.Message);
                }

                // An absent or empty templet value gives null without resolving any path.
                string templetFile = string.IsNullOrEmpty(Request.QueryString["templet"]) ? null : GetTempletFile(GxmlTempletPath, Request.QueryString["templet"]);
                if (templetFile == null)
                {
                    // The placeholder text also fills the textarea, but saving it is refused
                    // because the query has no templet.
                    this.addTemplets.Value = "请选择模板";
                    Label2.Text = "请选择模板";
                }
                else
                {
                    Label2.Text = "系统模板" + Request.QueryString["templet"];
                    this.addTemplets.Value = System.IO.File.ReadAllText(templetFile, Encoding.GetEncoding(GxmlTempletEncoding));
                }
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            //获取配置参数
            string GxmlTempletPath = ConfigurationManager.AppSettings["GxmlTempletPath"].ToString();
            string GxmlTempletEncoding = ConfigurationManager.AppSettings["GxmlTempletEncoding"].ToString();
            // The template name is read again from the query string of the posted URL, so the save
            // goes to the file that was loaded.
            string templetFile = string.IsNullOrEmpty(Request.QueryString["templet"]) ? null : GetTempletFile(GxmlTempletPath, Request.QueryString["templet"]);
            if (templetFile == null)
            {
                Response.Write("<script>alert('没有此模板!');window.location.href='Gtempletedit.aspx'; </script>");
            }
            else
            {
                // The whole file is replaced by the textarea text; GetTempletFile does not check
                // existence, so a new name inside the folder creates the file.
                System.IO.File.WriteAllText(templetFile, addTemplets.Value, Encoding.GetEncoding(GxmlTempletEncoding));
                Response.Write("<script>alert('操作成功!');window.location.href='Gtempletedit.aspx'; </script>");
            }
        }

        /// <summary>
        /// Example: with path "templets" and templet "a.html", root maps to ...\templets\ and full
        /// to ...\templets\a.html, which is returned; "../web.config" resolves above the folder and
        /// yields null.
        /// </summary>
        private string GetTempletFile(string GxmlTempletPath, string templet)
        {
            string root = Path.GetFullPath(Server.MapPath(GxmlTempletPath + "/"));
            // The trailing separator keeps a sibling folder such as ...\templets2\a.html from
            // matching the prefix ...\templets.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(Server.MapPath(GxmlTempletPath + "/" + templet));
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return full;
        }

    }
}
