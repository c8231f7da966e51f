/*
 * Lets the configured site user add a blog article, or edit one when the query string carries
 * "aid". Page_Load redirects anyone whose Session["Username"] differs from the GxmlUser setting.
 * In add mode it loads the category and tag HTML fragments into labels. In edit mode it fills the
 * text boxes from the gblogdata row on the first load. Button1_Click checks the title and
 * category, then updates the row, or inserts a new row and increases that category's count in
 * gblogpages. Both methods get their connections from Open.
 */
using System;
using System.Configuration;
using System.Data.OleDb;
using System.Web.UI.WebControls;

namespace Gblog2.gblog
{
    /// <summary>
    /// 添加文章(Gmadd.aspx)；带 aid 参数时修改文章(Gmedit.aspx)
    /// </summary>
    public class Gmadd : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form;
        protected Label Label1;
        protected Label Label2;
        protected TextBox title;
        protected TextBox author;
        protected TextBox tags;
        protected TextBox imageurl;
        protected TextBox description;
        protected TextBox contents;
        protected TextBox condition;
        protected Button Button1;

        protected void Page_Load(object sender, EventArgs e)
        {
            string siteuser = ConfigurationManager.AppSettings["GxmlUser"];
            if (!object.Equals(Session["Username"], siteuser))
            {
                Response.Redirect("Glogin.aspx");
                return;
            }
            if (string.IsNullOrEmpty(Request.QueryString["aid"]))
            {
                // Adding needs the category fragment. Without it the script alerts and sends the
                // browser to Gmclass.aspx instead.
                if (!System.IO.File.Exists(Server.MapPath("plugin/classoption.html")))
                {
                    Response.Write("<script>alert('没有建立分类，请先添加文章分类!');window.location.href ='Gmclass.aspx';</script>");
                    return;
                }
                string MetSite_TempletEncoding = ConfigurationManager.AppSettings["GxmlTempletEncoding"].ToString();
                // The fragment is read with the encoding named by GxmlTempletEncoding and placed
                // in the label unchanged, as markup.
                Label1.Text = System.IO.File.ReadAllText(Server.MapPath("plugin/classoption.html"), System.Text.Encoding.GetEncoding(MetSite_TempletEncoding));
                if (System.IO.File.Exists(Server.MapPath("plugin/tags.html")))
                {
                    Label2.Text = System.IO.File.ReadAllText(Server.MapPath("plugin/tags.html"), System.Text.Encoding.GetEncoding(MetSite_TempletEncoding));
                }
            }
            else if (!IsPostBack)
            {
                // This runs only on the first GET in edit mode. Reloading on a postback would
                // overwrite the user's edits before Button1_Click reads them.
                OleDbConnection con = Open();
                OleDbCommand cmd = new OleDbCommand("SELECT * FROM gblogdata where ID=?", con);
                // A non-numeric aid makes Convert.ToInt32 throw before any query runs.
                cmd.Parameters.AddWithValue("?", Convert.ToInt32(Request.QueryString["aid"]));
                OleDbDataReader dr = cmd.ExecuteReader();
                // If no row has this ID, the text boxes stay empty.
                if (dr.Read())
                {
                    title.Text = dr["title"].ToString();
                    author.Text = dr["author"].ToString();
                    tags.Text = dr["tags"].ToString();
                    imageurl.Text = dr["imageurl"].ToString();
                    description.Text = dr["description"].ToString();
                    contents.Text = dr["contents"].ToString();
                    condition.Text = dr["condition"].ToString();
                }
                dr.Close();
                con.Close();
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            bool add = string.IsNullOrEmpty(Request.QueryString["aid"]);
            // When adding, the category comes from the posted form field "classs". When editing,
            // it comes from the query string and is used only in the redirect.
            string classid = add ? Request.Form["classs"] : Request.QueryString["classid"];
            if (string.IsNullOrEmpty(title.Text))
            {
                Response.Write("<script>alert('文章标题不能为空!');window.history.back(-1);</script>");
                return;
            }
            if (string.IsNullOrEmpty(classid))
            {
                Response.Write("<script>alert('请选择分类!');window.history.back(-1);</script>");
                return;
            }
            int conditionValue;
            // If parsing fails, conditionValue stays 0, so a blank or non-numeric condition is
            // stored as 0.
            int.TryParse(condition.Text, out conditionValue);
            OleDbConnection con = Open();
            OleDbCommand cmd = new OleDbCommand(add
                ? "insert into gblogdata(title,author,tags,imageurl,description,contents,condition,classid,classname,classpages,pubDate) values(?,?,?,?,?,?,?,?,?,?,?)"
                : "update gblogdata set title=?,author=?,tags=?,imageurl=?,description=?,contents=?,condition=? where ID=?", con);
            // Parameters bind by position to the "?" marks, not by name. These seven fill the
            // first seven slots of both statements. The update then appends ID, and the insert
            // appends classid, classname, classpages and pubDate, in that order.
            cmd.Parameters.AddWithValue("@title", title.Text.Trim());
            cmd.Parameters.AddWithValue("@author", author.Text.Trim());
            cmd.Parameters.AddWithValue("@tags", tags.Text.Trim());
            cmd.Parameters.AddWithValue("@imageurl", imageurl.Text.Trim());
            cmd.Parameters.AddWithValue("@description", description.Text);
            cmd.Parameters.AddWithValue("@contents", contents.Text);
            cmd.Parameters.AddWithValue("@condition", conditionValue);
            if (!add)
            {
                cmd.Parameters.AddWithValue("@ID", Convert.ToInt32(Request.QueryString["aid"]));
                cmd.ExecuteNonQuery();
                con.Close();
                // Returns to the list page given in the query string, with Writeaid set to the
                // edited article's ID.
                Response.Redirect("Gmindexlist.ashx?page=" + Request.QueryString["page"] + "&classs=" + classid + "&Writeaid=" + Request.QueryString["aid"]);
                return;
            }
            //读取分类的文章数量，算出文章所在的页
            OleDbCommand cmdP = new OleDbCommand("SELECT * FROM gblogpages where classid=?", con);
            cmdP.Parameters.AddWithValue("?", Convert.ToInt32(classid));
            OleDbDataReader dr = cmdP.ExecuteReader();
            dr.Read();
            int classnums = Convert.ToInt32(dr["classnums"]);
            string classname = dr["classname"].ToString();
            dr.Close();
            // Integer division picks the page the new article lands on. With GxmlPages at 10, a
            // classnums of 9 gives page 1 (the 10th article) and 10 gives page 2. A GxmlPages of 0
            // throws DivideByZeroException.
            int classpages = classnums / Convert.ToInt32(ConfigurationManager.AppSettings["GxmlPages"]) + 1;
            cmd.Parameters.AddWithValue("@classid", Convert.ToInt32(classid));
            cmd.Parameters.AddWithValue("@classname", classname);
            cmd.Parameters.AddWithValue("@classpages", classpages);
            // The publish date is stored as local time in text form.
            cmd.Parameters.AddWithValue("@pubDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            cmd.ExecuteNonQuery();
            OleDbCommand cmdN = new OleDbCommand("update gblogpages set classnums=? where classid=?", con);
            // The new count is the value read before the insert plus one.
            cmdN.Parameters.AddWithValue("@classnums", classnums + 1);
            cmdN.Parameters.AddWithValue("@classid", Convert.ToInt32(classid));
            cmdN.ExecuteNonQuery();
            con.Close();
            Response.Redirect("Gmindexlist.ashx?page=" + classpages + "&classs=" + classid);
        }

        /// <summary>
        /// Opens a Jet OLE DB connection to the file at the GxmlDataPath setting, mapped to a
        /// server path, and returns it already open. The caller must close it.
        /// </summary>
        private OleDbConnection Open()
        {
            string GxmlDataPath = ConfigurationManager.AppSettings["GxmlDataPath"].ToString();
            OleDbConnection con = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Server.MapPath(GxmlDataPath));
            con.Open();
            return con;
        }
    }
}
