/*
 * Serves an admin settings page that only opens when the session's "Username" equals the GxmlUser
 * appSetting; anyone else is redirected to the login page. On the first GET it copies the site's
 * appSettings into text boxes. Button1_Click writes those boxes back into the application's root
 * web.config. Button2_Click stores an MD5 hash of the entered password and clears the session.
 * Both handlers save the file, reload the appSettings section and send back a script that reloads
 * this page.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Configuration;

namespace Gblog2.gblog
{
    public class Gconfig : System.Web.UI.Page
    {
        /// <summary>
        /// Each field is bound by name to the server control with the same id in the page markup;
        /// every TextBox holds the appSettings key of the same or similar name, and GconfigText
        /// holds the new password in plain text until Button2_Click hashes it.
        /// </summary>
        protected HtmlForm form;
        protected TextBox TextTitle;
        protected TextBox TextUrl;
        protected TextBox TextGxmlDataPath;
        protected TextBox TextGxmlTempletPath;
        protected TextBox TextGxmlTempletEncoding;
        protected TextBox GgravatarUrl;
        protected TextBox GnoPicUrl;
        protected TextBox Gwtop;
        protected TextBox GxmlUser;
        protected TextBox TextGxmlPages;
        protected TextBox TextGxmlWritePath;
        protected TextBox TextGxmlWriteName;
        protected TextBox TextGxmlWriteTypes;
        protected Button Button1;
        protected TextBox GconfigText;
        protected Button Button2;

        //页面加载
        protected void Page_Load(object sender, EventArgs e)
        {

            // Both values are strings, so object.Equals compares their text; a session with no
            // "Username" entry gives null, which never matches a configured name that is not null.
            object configUser = ConfigurationManager.AppSettings["GxmlUser"];
            if (!object.Equals(Session["Username"], configUser))
            {
                // Response.Redirect(url) ends the response, so for a visitor who fails the check
                // the later click handlers never run.
                Response.Redirect("Glogin.aspx");
            }
            else
            {
                // On a postback the boxes must keep what the user typed so Button1_Click can save
                // it; refilling them from config here would save the old values back.
                if (!this.Page.IsPostBack)
                {
                    TextTitle.Text = ConfigurationManager.AppSettings["SiteTitle"];
                    TextUrl.Text = ConfigurationManager.AppSettings["SiteUrl"];
                    TextGxmlDataPath.Text = ConfigurationManager.AppSettings["GxmlDataPath"];
                    TextGxmlPages.Text = ConfigurationManager.AppSettings["GxmlPages"];
                    TextGxmlTempletPath.Text = ConfigurationManager.AppSettings["GxmlTempletPath"];
                    TextGxmlTempletEncoding.Text = ConfigurationManager.AppSettings["GxmlTempletEncoding"];
                    TextGxmlWritePath.Text = ConfigurationManager.AppSettings["GxmlWritePath"];
                    TextGxmlWriteName.Text = ConfigurationManager.AppSettings["GxmlWriteName"];
                    TextGxmlWriteTypes.Text = ConfigurationManager.AppSettings["GxmlWriteTypes"];
                    GgravatarUrl.Text = ConfigurationManager.AppSettings["GgravatarUrl"];
                    GnoPicUrl.Text = ConfigurationManager.AppSettings["GnoPicUrl"];
                    Gwtop.Text = ConfigurationManager.AppSettings["Gwtop"];
                    GxmlUser.Text = ConfigurationManager.AppSettings["GxmlUser"];
                }
            }

        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // "~" opens the web.config at the application root for editing; every key set below
            // must already exist in it, because Settings[key] gives null for a missing key and the
            // .Value assignment then throws.
            Configuration Conf = WebConfigurationManager.OpenWebConfiguration("~");
            Conf.AppSettings.Settings["SiteTitle"].Value = TextTitle.Text;
            Conf.AppSettings.Settings["SiteUrl"].Value = TextUrl.Text;
            Conf.AppSettings.Settings["GxmlDataPath"].Value = TextGxmlDataPath.Text;
            Conf.AppSettings.Settings["GxmlPages"].Value = TextGxmlPages.Text;
            Conf.AppSettings.Settings["GxmlTempletPath"].Value = TextGxmlTempletPath.Text;
            Conf.AppSettings.Settings["GxmlTempletEncoding"].Value = TextGxmlTempletEncoding.Text;
            Conf.AppSettings.Settings["GxmlWritePath"].Value = TextGxmlWritePath.Text;
            Conf.AppSettings.Settings["GxmlWriteName"].Value = TextGxmlWriteName.Text;
            Conf.AppSettings.Settings["GxmlWriteTypes"].Value = TextGxmlWriteTypes.Text;
            Conf.AppSettings.Settings["GgravatarUrl"].Value = GgravatarUrl.Text;
            Conf.AppSettings.Settings["GnoPicUrl"].Value = GnoPicUrl.Text;
            Conf.AppSettings.Settings["Gwtop"].Value = Gwtop.Text;
            Conf.AppSettings.Settings["GxmlUser"].Value = GxmlUser.Text;
            Conf.Save();
            // Without this refresh, ConfigurationManager.AppSettings in this process would keep
            // serving the cached values read before Save.
            ConfigurationManager.RefreshSection("appSettings");
            // The script reloads the page with a GET, so Page_Load fills the boxes from the values
            // just saved.
            Response.Write("<script>alert('OK,信息已保存!');window.location.href='Gconfig.aspx'; </script>");
        }
        protected void Button2_Click(object sender, EventArgs e)
        {
            // The stored value is the uppercase hex MD5 digest of the text, not the text itself.
            string val = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(GconfigText.Text, "MD5");
            Configuration Conf = WebConfigurationManager.OpenWebConfiguration("~");

            Conf.AppSettings.Settings["GxmlPassword"].Value = val;

            Conf.Save();
            ConfigurationManager.RefreshSection("appSettings");
            // Clearing the session makes the next request fail the Username check in Page_Load, so
            // the user has to log in again with the new password.
            Session["Username"] = null;
            Session.RemoveAll();
            Response.Write("<script>alert('OK,密码已更新!');window.location.href='Gconfig.aspx'; </script>");
        }



    }
}
