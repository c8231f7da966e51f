/*
 * Shows a fixed version label to the configured admin user only; any other session is redirected
 * to Glogin.aspx before the label is set.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;


namespace Gblog2.gblog
{
    public partial class SessionTime : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Object username = ConfigurationManager.AppSettings["GxmlUser"];
            if (!object.Equals(Session["Username"], username))
            {
                Response.Redirect("Glogin.aspx");
                return;
            }            

            Label1.Text =  "GBlog v2.130426";
        }
    }
}
