/*
 * Lists the blog's categories for the admin whose session "Username" matches the GxmlUser
 * appSetting. It reads each child of the "classes" root in plugin/class.xml and turns it into one
 * HTML form. Each form posts an edited name to Gconfigin.ashx?a=editclass and has a
 * confirm-guarded delete button that goes to a=delclass; both carry the classid. The forms are
 * joined into Label1.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using System.Text;

namespace Gblog2.gblog
{
    public class Gmclasslist : System.Web.UI.Page
    {
        protected Label Label1;

        protected void Page_Load(object sender, EventArgs e)
        {
            object GxmlUser = System.Configuration.ConfigurationManager.AppSettings["GxmlUser"];
            if (!object.Equals(Session["Username"], GxmlUser))
            {
                Response.Redirect("Glogin.aspx");
            }
            else
            {
                StringBuilder sb_post = new StringBuilder("");
                XmlDocument doc = new XmlDocument();
                // The path is mapped relative to this page's folder. Every child node must have
                // classid and classname children, or SelectSingleNode returns null and InnerText
                // throws.
                doc.Load(Server.MapPath("plugin/class.xml"));

                //获取class节点
                XmlNode root = doc.SelectSingleNode("classes");

                //获取子节点列表
                XmlNodeList nodeList = root.ChildNodes;

                foreach (XmlNode node in nodeList)
                {
                    // Only the class name is HTML-encoded, because it goes into a value attribute;
                    // classid is inserted into the URLs and the form name as it is.
                    sb_post.Append("<form action='Gconfigin.ashx?a=editclass&classoid=" + node.SelectSingleNode("classid").InnerText + "' method='post' name='form" + node.SelectSingleNode("classid").InnerText + "' class='form standard' ><div class='input-append input-prepend'><input name='classname' type='text' value='" + HttpUtility.HtmlEncode(node.SelectSingleNode("classname").InnerText) + "' id='TextGxmlPages' class='small text' /> <input type='submit' name='Submit' value='修改' class='btn btn-info' /> <input type='button' value='删除' onclick=\"{if(confirm('确定要删除分类及所属文章吗?')){window.location='Gconfigin.ashx?a=delclass&classoid=" + node.SelectSingleNode("classid").InnerText + "';return true;}return false;}\" class='btn btn-info' /></div></form>");


                }
                // A Label writes its Text without encoding, so the built forms render as markup.
                Label1.Text = sb_post.ToString();

            }




        }
    }
}
