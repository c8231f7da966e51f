/*
 * Admin pages for a blog that keeps its settings in XML and HTML fragment files under plugin/ and
 * its articles in an Access database opened through the Jet OLE DB provider. Glogin checks a
 * captcha held in the session and credentials held in app settings. On success it stores the
 * configured user name in Session["Username"], and the Page_Load of each other page compares that
 * value with the same setting and redirects to Glogin.aspx when they differ. Gdiyins and
 * Gmaddclass append records whose id is one above the last record, then regenerate fragments and
 * rebuild plugin/plugin.xml from three of them. Gmlists pages through the articles of one class,
 * Gwtags turns comma lists into link fragments, and every fragment read or write uses the encoding
 * named by GxmlTempletEncoding.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Data.OleDb;

namespace Gblog2.gblog
{
    /// <summary>
    /// Login page; a successful login is the one place shown that sets Session["Username"], the
    /// value every other page here checks.
    /// </summary>
    public class Glogin : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.TextBox SiteUser;
        protected System.Web.UI.WebControls.TextBox Password;
        protected System.Web.UI.WebControls.TextBox CheckCode;
        protected System.Web.UI.WebControls.Button Button1;

        protected void Page_Load(object sender, EventArgs e)
        {
           
        }
        /// <summary>
        /// Checks run in a fixed order: captcha, empty user name, empty password, user name, then
        /// password hash. The first failure writes an alert script that reloads Glogin.aspx, so at
        /// most one message is shown per attempt.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            //验证码存于服务器端 Session，用过即清除
            string code = Session["ValidateCode"] as string;
            // The captcha is removed before it is compared, so each stored value serves one
            // attempt, whether that attempt succeeds or fails.
            Session.Remove("ValidateCode");
            // A null code, such as after the session expired, falls through to the captcha alert.
            // The comparison is ordinal and case-sensitive.
            if (code != null && CheckCode.Text == code)
            {
                if (SiteUser.Text.Length == 0)
                {
                    Response.Write("<script>alert('请输入用户名!');window.location.href='Glogin.aspx'; </script>");
                }
                else
                {
                    if (Password.Text.Length == 0)
                    {
                        Response.Write("<script>alert('请输入密码!');window.location.href='Glogin.aspx'; </script>");
                    }
                    else
                    {
                        // GxmlPassword must hold the MD5 hex digest exactly as
                        // HashPasswordForStoringInConfigFile returns it (upper-case hex), because
                        // the values are compared as plain strings.
                        string pwd = FormsAuthentication.HashPasswordForStoringInConfigFile(Password.Text, "MD5");
                        string siteuser = ConfigurationManager.AppSettings["GxmlUser"];
                        string pass = ConfigurationManager.AppSettings["GxmlPassword"];
                        // The user name is compared first, so an unknown name gets its own alert
                        // before the password is looked at.
                        if (siteuser != SiteUser.Text)
                        {
                            Response.Write("<script>alert('该用户不存在!');window.location.href='Glogin.aspx'; </script>");
                        }
                        else
                        {
                            if (pass != pwd)
                            {
                                Response.Write("<script>alert('密码错误!');window.location.href='Glogin.aspx'; </script>");

                            }
                            else
                            {
                                if (pass == pwd && siteuser == SiteUser.Text)
                                {
                                    // The configured name, not the typed one, is stored, so the
                                    // object.Equals checks on other pages compare like with like.
                                    Session["Username"] = siteuser;
                                    // Response.Redirect ends the response here, so nothing after
                                    // this point runs for a successful login.
                                    Response.Redirect("Default.aspx");

                                }
                                else
                                {
                                    Response.Write("权限错误!");
                                    
                                }
                            }
                        }
                    }

                }

            }
            else
            {
                Response.Write("<script>alert('验证码错误!');window.location.href='Glogin.aspx';</script>");

            }
        }


    }
}


namespace Gblog2.gblog
{
    /// <summary>
    /// Lists and adds the custom class-call entries kept as diyin children in plugin/diyin.xml;
    /// each entry maps a label to a template, class id, node range, output path and two numbers.
    /// </summary>
    public class Gdiyins : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.HtmlControls.HtmlForm form;
        protected System.Web.UI.WebControls.TextBox pluginLabel;
        protected System.Web.UI.WebControls.TextBox TempletPath;
        protected System.Web.UI.WebControls.TextBox classid;
        protected System.Web.UI.WebControls.TextBox StarNodes;
        protected System.Web.UI.WebControls.TextBox EndNodes;
        protected System.Web.UI.WebControls.TextBox WritePath;
        protected System.Web.UI.WebControls.TextBox Tnumber;
        protected System.Web.UI.WebControls.TextBox Cnumber;
        protected System.Web.UI.WebControls.Button Button1;

        protected void Page_Load(object sender, EventArgs e)
        {
            string siteuser = ConfigurationManager.AppSettings["GxmlUser"];
            // object.Equals compares the session object with the setting string by value and does
            // not throw when the session entry is absent.
            if (!object.Equals(Session["Username"], siteuser))
            {
                Response.Redirect("Glogin.aspx");
            }
            else
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder("");
                System.Xml.XmlDocument xmlDOC = new System.Xml.XmlDocument();
                // On a postback Page_Load runs before Button1_Click, so the list built here does
                // not yet contain an entry the click adds. The click's alert script reloads
                // Gdiyins.aspx to show it.
                xmlDOC.Load(Server.MapPath("plugin/diyin.xml"));

                System.Xml.XmlNode root = xmlDOC.SelectSingleNode("diyins");
                System.Xml.XmlNodeList nodes = root.ChildNodes;
                foreach (System.Xml.XmlNode node in nodes)
                {

                    // Each entry becomes its own form that posts to Gconfigin.ashx with
                    // a=editdiyin and the entry's diyinid; the delete button navigates to
                    // a=deldiyin instead. The pluginLabel input is disabled, so browsers leave it
                    // out of the post. Every entry must have all nine child elements, or
                    // SelectSingleNode returns null and InnerText throws.
                    builder.Append("<form action='Gconfigin.ashx?a=editdiyin&diyinid="
                    + node.SelectSingleNode("diyinid").InnerText
                    + "' method='post' name='form' class='form-inline'>"
                    + "<input name='pluginLabel' type='text' value='"
                    + node.SelectSingleNode("pluginLabel").InnerText
                    + "' class='text' style='width:100px;' disabled> "
                    + "<input name='TempletPath' type='text' value='"
                    + node.SelectSingleNode("TempletPath").InnerText
                    + "' class='text' style='width:140px;' /> "
                    + "<input name='classid' type='text' value='"
                    + node.SelectSingleNode("classid").InnerText
                    + "' class='text' style='width:30px;' /> "
                    + "<input name='StarNodes' type='text' value='"
                    + node.SelectSingleNode("StarNodes").InnerText
                    + "' class='text' style='width:30px;' /> "
                    + "<input name='EndNodes' type='text' value='"
                    + node.SelectSingleNode("EndNodes").InnerText
                    + "' class='text' style='width:30px;' /> "
                    + "<input name='WritePath' type='text' value='"
                    + node.SelectSingleNode("WritePath").InnerText
                    + "' class='text' style='width:140px;' /> "
                    + "<input name='Tnumber' type='text' value='"
                    + node.SelectSingleNode("Tnumber").InnerText
                    + "' class='text' style='width:20px;' /> "
                    + "<input name='Cnumber' type='text' value='"
                    + node.SelectSingleNode("Cnumber").InnerText
                    + "' class='text' style='width:30px;' /> "
                    + "<div class='input-prepend'> <input type='submit' name='Submit' value='修改' class='btn btn-primary' /></div>"
                    + "<div class='input-append'>"
                    + "<input type='button' value='删除' onClick=location='Gconfigin.ashx?a=deldiyin&diyinid="
                    + node.SelectSingleNode("diyinid").InnerText
                    + "' class='btn btn-primary' /></div>"
                    + "</form>");

                }
                // A Label renders its Text without encoding, so the built forms appear as live
                // markup.
                Label1.Text = builder.ToString();
            }
        }
        /// <summary>
        /// Validation runs before anything is written. Each failure writes an alert that steps back
        /// in history and returns, so diyin.xml is only touched once every check has passed.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(TempletPath.Text))
            {
                Response.Write("<script>alert('自定义模板路径不能为空!');window.history.back(-1);</script>");
                return;
            }
            // The template path is mapped against the site and must name an existing file on disk.
            if (!System.IO.File.Exists(Server.MapPath(TempletPath.Text)))
            {
                Response.Write("<script>alert('自定义模板不存在!');window.history.back(-1);</script>");
                return;
            }
            if (string.IsNullOrEmpty(classid.Text))
            {
                Response.Write("<script>alert('分类ID不能为空!');window.history.back(-1);</script>");
                return;
            }
            if (string.IsNullOrEmpty(WritePath.Text))
            {
                Response.Write("<script>alert('调用文件路径不能为空!');window.history.back(-1);</script>");
                return;
            }
            // Convert.ToInt32 is used only as a check and its result is discarded. TextBox.Text is
            // never null, so an empty StarNodes or EndNodes throws FormatException and is refused
            // here even without an explicit empty check. Tnumber and Cnumber are not checked.
            try
            {
                // Example: "12" passes; "1a" or "" throws FormatException and "3000000000" throws
                // OverflowException, and both are caught by the catch below.
                Convert.ToInt32(classid.Text);
            }
            catch
            {
                Response.Write("<script>alert('参数非数字!');window.history.back(-1);</script>");
                return;
            }
            try
            {
                Convert.ToInt32(StarNodes.Text);
            }
            catch
            {
                Response.Write("<script>alert('参数非数字!');window.history.back(-1);</script>");
                return;
            }
            try
            {
                Convert.ToInt32(EndNodes.Text);
            }
            catch
            {
                Response.Write("<script>alert('参数非数字!');window.history.back(-1);</script>");
                return;
            }
            // diyin.xml is loaded here and again, separately, inside ReturnCount; both loads read
            // the same saved file.
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(Server.MapPath("plugin/diyin.xml"));
            System.Xml.XmlElement xe = doc.CreateElement("diyin");

            System.Xml.XmlElement xe1 = doc.CreateElement("diyinid");
            System.Xml.XmlElement xe2 = doc.CreateElement("pluginLabel");
            System.Xml.XmlElement xe3 = doc.CreateElement("TempletPath");
            System.Xml.XmlElement xe4 = doc.CreateElement("classid");
            System.Xml.XmlElement xe5 = doc.CreateElement("StarNodes");
            System.Xml.XmlElement xe6 = doc.CreateElement("EndNodes");
            System.Xml.XmlElement xe7 = doc.CreateElement("WritePath");
            System.Xml.XmlElement xe8 = doc.CreateElement("Tnumber");
            System.Xml.XmlElement xe9 = doc.CreateElement("Cnumber");
            // Example: if the last entry has diyinid 7 this yields "8"; if the root is empty it
            // yields "1".
            string count = ReturnCount();
            xe1.InnerText = count;
            // The label wraps the trimmed name and the new id in dollar signs. The name "news"
            // with id 8 becomes "$news$8$", so labels stay distinct even when a name is reused.
            xe2.InnerText = "$" + pluginLabel.Text.Trim() + "$" + count + "$";
            xe3.InnerText = TempletPath.Text.Trim();
            xe4.InnerText = classid.Text.Trim();
            xe5.InnerText = StarNodes.Text.Trim();
            xe6.InnerText = EndNodes.Text.Trim();
            xe7.InnerText = WritePath.Text.Trim();
            xe8.InnerText = Tnumber.Text.Trim();
            xe9.InnerText = Cnumber.Text.Trim();

            xe.AppendChild(xe1);
            xe.AppendChild(xe2);
            xe.AppendChild(xe3);
            xe.AppendChild(xe4);
            xe.AppendChild(xe5);
            xe.AppendChild(xe6);
            xe.AppendChild(xe7);
            xe.AppendChild(xe8);
            xe.AppendChild(xe9);
            // The new entry is appended at the end of the root, so it becomes the LastChild that
            // the next ReturnCount reads.
            doc.DocumentElement.AppendChild(xe);
            // The file is saved before the menu section, because that section reloads diyin.xml
            // from disk and must see the new entry.
            doc.Save(Server.MapPath("plugin/diyin.xml"));
            #region 保存菜单文件
            // The setting must exist, since calling ToString on a missing value throws.
            // Encoding.GetEncoding throws on an unknown encoding name.
            string MetSite_TempletEncoding = ConfigurationManager.AppSettings["GxmlTempletEncoding"].ToString();
            System.Text.StringBuilder builder = new System.Text.StringBuilder("");
            doc.Load(Server.MapPath("plugin/diyin.xml"));
            System.Xml.XmlNode root = doc.SelectSingleNode("diyins");
            System.Xml.XmlNodeList nodes = root.ChildNodes;
            foreach (System.Xml.XmlNode node in nodes)
            {
                // Each entry becomes a plugin record. SecurityElement.Escape turns XML special
                // characters in the path and label into entities, so they can sit inside the
                // generated XML; the numeric id is inserted as is.
                builder.Append("<plugin><pluginName>自定义分类调用"
                    + node.SelectSingleNode("diyinid").InnerText
                    + "</pluginName><pluginPath>"
                    + System.Security.SecurityElement.Escape(node.SelectSingleNode("WritePath").InnerText)
                    + "</pluginPath><pluginLabel>"
                    + System.Security.SecurityElement.Escape(node.SelectSingleNode("pluginLabel").InnerText)
                    + "</pluginLabel><pluginVer>N/A</pluginVer></plugin>");

            }
            // diyins.html holds only the custom-entry records; it is one of the three fragments
            // joined into plugin.xml below.
            System.IO.File.WriteAllText(Server.MapPath("plugin/diyins.html"), builder.ToString(), System.Text.Encoding.GetEncoding(MetSite_TempletEncoding));
            // plugin.xml is rebuilt in a fixed order: plugin.html, classs.html, then diyins.html,
            // wrapped in a plugins root. If any of the three files is missing, ReadAllText throws
            // after diyin.xml has already been saved.
            string str = @"<?xml version=""1.0"" encoding=""UTF-8""?><plugins>" +
             System.IO.File.ReadAllText(Server.MapPath("plugin/plugin.html"), System.Text.Encoding.GetEncoding(MetSite_TempletEncoding)) +
             System.IO.File.ReadAllText(Server.MapPath("plugin/classs.html"), System.Text.Encoding.GetEncoding(MetSite_TempletEncoding)) +
             System.IO.File.ReadAllText(Server.MapPath("plugin/diyins.html"), System.Text.Encoding.GetEncoding(MetSite_TempletEncoding)) +
              "</plugins>";
            System.IO.File.WriteAllText(Server.MapPath("plugin/plugin.xml"), str, System.Text.Encoding.GetEncoding(MetSite_TempletEncoding));
            #endregion
            Response.Write("<script>alert('添加成功!');window.location.href ='Gdiyins.aspx'</script>");
        }
        /// <summary>
        /// Returns the next id as a string: the last record's diyinid plus one. This assumes the
        /// last record carries the highest id. ToUInt32 throws on a non-numeric or negative value.
        /// </summary>
        public string ReturnCount()
        {
            string count = string.Empty;
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(Server.MapPath("plugin/diyin.xml"));
            // LastChild is the final node of the root in document order, not the record with the
            // largest id.
            System.Xml.XmlNode xn = doc.DocumentElement.LastChild;
            if (xn != null)
            {
                count = Convert.ToString(Convert.ToUInt32(xn["diyinid"].InnerText) + 1);
            }
            else
            {
                count = "1";
            }
            return count;
        }
    }
}


namespace Gblog2.gblog
{
    /// <summary>
    /// Lists the articles of the class chosen in the query string, newest first, with edit and
    /// delete links and previous/next paging links.
    /// </summary>
    public class Gmlists : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Label Label;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.WebControls.Label Label2;

        protected void Page_Load(object sender, EventArgs e)
        {
            string siteuser = ConfigurationManager.AppSettings["GxmlUser"];
            if (!object.Equals(Session["Username"], siteuser))
            {
                Response.Redirect("Glogin.aspx");
            }
            else
            {
                // classoption.html is written by Gmaddclass, so its absence means no class has
                // been added yet.
                if (!System.IO.File.Exists(Server.MapPath("plugin/classoption.html")))
                {
                   
                     Response.Write("<script>alert('没有建立分类，请先添加文章分类!');window.location.href ='Gmclass.aspx';</script>");
                     return;

                    
                }
                
                string MetSite_TempletEncoding = ConfigurationManager.AppSettings["GxmlTempletEncoding"].ToString();
                // Rewrites the stored class select so that choosing an option navigates to this
                // page. Option value "3" becomes "Gmlists.aspx?classid=3". The empty placeholder
                // option becomes "Gmlists.aspx?classid=", which leads back to the choose-a-class
                // message below.
                Label.Text = System.IO.File.ReadAllText(Server.MapPath("plugin/classoption.html"), System.Text.Encoding.GetEncoding(MetSite_TempletEncoding)).Replace("<select name=", "<select onchange='self.location.href=options[selectedIndex].value' name=").Replace("<option value=\"", "<option value=\"Gmlists.aspx?classid=");

                if (string.IsNullOrEmpty(Request.QueryString["classid"]))
                {
                    Label1.Text = "请选择分类";
                    Label2.Text ="";
                    return;

                }
                else
                {
                    string classid = Request.QueryString["classid"];
                    string webPath = ConfigurationManager.AppSettings["GxmlWritePath"].ToString() + "/";
                    string WriteName = ConfigurationManager.AppSettings["GxmlWriteName"].ToString();
                    string HtmlType = ConfigurationManager.AppSettings["GxmlWriteTypes"].ToString();
                    // GxmlPages must be an integer; it sets how many rows the query returns.
                    int MetSite_PageCount = Convert.ToInt32(ConfigurationManager.AppSettings["GxmlPages"].ToString());
                    int MetSite_Page = 0;
                    System.Text.StringBuilder builder = new System.Text.StringBuilder("<ul>");                               


                    string GxmlDataPath = ConfigurationManager.AppSettings["GxmlDataPath"].ToString();
                    string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Server.MapPath(GxmlDataPath);
                    OleDbConnection con = new OleDbConnection(connectionString);
                    // Open sits before the try, so a failure here propagates instead of appearing
                    // in Label1.
                    con.Open();

                    string strsql = null;
                    if (string.IsNullOrEmpty(Request.QueryString["page"]))
                    {
                        // Without a page number the query returns the newest articles of the
                        // class. With a page number it returns the articles whose classpages
                        // equals that page. The page size is concatenated as an int; classid and
                        // page are positional ? parameters.
                        strsql = "SELECT  top " + MetSite_PageCount + " * FROM gblogdata where classid=? order by ID desc";

                    }
                    else
                    {
                        strsql = "SELECT  top " + MetSite_PageCount + " * FROM gblogdata where classid=? and classpages=? order by ID desc";


                    }

                    OleDbCommand cmd = new OleDbCommand(strsql, con);
                    OleDbDataReader dr = null;
                    try
                    {
                        // OLE DB binds ? parameters by position, so classid must be added before
                        // page. A non-numeric classid or page throws here, inside the try, and its
                        // message is shown in Label1.
                        cmd.Parameters.AddWithValue("?", Convert.ToInt32(classid));
                        if (!string.IsNullOrEmpty(Request.QueryString["page"]))
                        {
                            cmd.Parameters.AddWithValue("?", Convert.ToInt32(Request.QueryString["page"]));
                        }
                        dr = cmd.ExecuteReader();

                        // i counts the rows read, so the first row (the highest ID, given the
                        // descending sort) can be singled out.
                        int i = 0;
                        if (dr.HasRows)
                        {
                            while (dr.Read())
                            {
                                i++;


                                builder.Append("<li style='padding-bottom:8px;border-bottom: 1px solid #ebebeb;line-height:18px;margin: 0 0 1em;'>[ID:" + dr["ID"].ToString() + "]"
                                    + " [标题:<a href='" + webPath + dr["classid"].ToString() + "/" + WriteName + dr["ID"].ToString() + "." + HtmlType + "'>" + dr["title"].ToString() + "</a>]"
                                  + " [<a href='Gmedit.aspx?aid=" + dr["ID"].ToString() + "&page=" + dr["classpages"].ToString() + "&classid=" + dr["classid"].ToString() + "'>修改</a>]"
                                   + " [<a href='Gconfigin.ashx?a=delaxml&aid=" + dr["ID"].ToString() + "&page=" + dr["classpages"].ToString() + "&classid=" + dr["classid"].ToString() + "'>删除</a>]"
                                    + "</li>");

                                if (string.IsNullOrEmpty(Request.QueryString["page"]))
                                {

                                    // Without a page in the query, the newest article's classpages
                                    // is taken as the current page number; it is later used to
                                    // build the previous-page link.
                                    if (i <= 1)
                                    {
                                        MetSite_Page = Convert.ToInt32(dr["classpages"]);
                                    }

                                }
                            }
                        }
                        else

                        {
                            builder.Append("<li style='padding-bottom:8px;border-bottom: 1px solid #ebebeb;line-height:18px;margin: 0 0 1em;'>没有文章</li>");


                        }
                        string str = null;
                        if (string.IsNullOrEmpty(Request.QueryString["page"]))
                        {
                            // Example: if the newest row has classpages 5, the previous link
                            // points to page 4 and "next" is plain text. With classpages 1, or 0
                            // when there are no rows, both labels are plain text.
                            if (MetSite_Page <= 1)
                            {
                                str = "上一页 下一页";


                            }
                            else
                            {

                                str = "<a href='?page=" + (MetSite_Page - 1) + "&classid=" + classid + "'>上一页</a> 下一页";
                            }

                        }
                        else
                        {
                            // With a page given, both links are always shown with no bounds check;
                            // page 3 links to pages 2 and 4.
                            int a = Convert.ToInt32(Request.QueryString["page"]);
                            str = "<a href='?page=" + (a - 1) + "&classid=" + classid + "'>上一页</a> <a href='?page=" + (a + 1) + "&classid=" + classid + "'>下一页</a>";

                        }
                        Label1.Text = builder.ToString() + "</ul>";
                        Label2.Text = str;
                    }
                    catch (Exception ex)
                    {
                        // The exception message is HTML-encoded before it is placed in a Label
                        // that does not encode it.
                        Label1.Text = HttpUtility.HtmlEncode(ex.Message);
                    }
                    finally
                    {
                        // The reader is closed before the connection; dr stays null if the command
                        // never ran.
                        if (dr != null)
                        {
                            dr.Close();
                        }
                        con.Close();
                    }
                }

            }
        }
    }
}


namespace Gblog2.gblog
{
    /// <summary>
    /// Edits the tag list and the archive-date list as comma-separated text, and regenerates the
    /// link fragments built from them.
    /// </summary>
    public class Gwtags : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form;
        protected System.Web.UI.HtmlControls.HtmlTextArea addtages;
        protected System.Web.UI.WebControls.Button Button1;
        protected System.Web.UI.HtmlControls.HtmlTextArea adddates;
        protected System.Web.UI.WebControls.Button Button2;

        protected void Page_Load(object sender, EventArgs e)
        {
            string siteuser = ConfigurationManager.AppSettings["GxmlUser"];
            if (!object.Equals(Session["Username"], siteuser))
            {
                Response.Redirect("Glogin.aspx");
            }
            else
            {
                // The text areas are filled only on the first GET. On a postback the posted text
                // is kept, so the click handlers below see the user's edits instead of the stored
                // file.
                if (!IsPostBack)
                {
                    string MetSite_TempletEncoding = ConfigurationManager.AppSettings["GxmlTempletEncoding"].ToString();
                    addtages.Value = System.IO.File.ReadAllText(Server.MapPath("plugin/tags1.html"), System.Text.Encoding.GetEncoding(MetSite_TempletEncoding));
                    adddates.Value = System.IO.File.ReadAllText(Server.MapPath("plugin/dates1.html"), System.Text.Encoding.GetEncoding(MetSite_TempletEncoding));
                    return;
                }

            }
        }


   
        /// <summary>
        /// The raw text is saved to tags1.html for later editing, and two link fragments are built
        /// from it: tags.html with checktag links and tags2.html with search links.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            string MetSite_TempletEncoding = ConfigurationManager.AppSettings["GxmlTempletEncoding"].ToString();
            System.IO.File.WriteAllText(Server.MapPath("plugin/tags1.html"), addtages.Value, System.Text.Encoding.GetEncoding(MetSite_TempletEncoding));
            System.Text.StringBuilder builder = new System.Text.StringBuilder("");
            System.Text.StringBuilder Tbuilder = new System.Text.StringBuilder("");
            string SList = addtages.Value;
            // The text is split on both the ASCII comma and the full-width comma, and empty pieces
            // are kept. "a，b" gives two tags; "a,,b" gives three, one of them an empty link.
            string[] ValArray = SList.Split(new char[2] { ',', '，' });
            foreach (string tag in ValArray)
            {
                builder.Append("<a href=\"javascript:void(0)\" onclick=\"checktag(this)\">" + tag + "</a>");
                // Server.UrlEncode escapes the tag for the query string, turning a space into "+";
                // the visible link text uses the tag unchanged.
                Tbuilder.Append("<a href=\"/search.aspx?tag=" + Server.UrlEncode(tag) + "\" target='_blank'>" + tag + "</a> ");
            }
            System.IO.File.WriteAllText(Server.MapPath("plugin/tags.html"), builder.ToString(), System.Text.Encoding.GetEncoding(MetSite_TempletEncoding));
            System.IO.File.WriteAllText(Server.MapPath("plugin/tags2.html"), Tbuilder.ToString(), System.Text.Encoding.GetEncoding(MetSite_TempletEncoding));
            Response.Write("<script>alert('标签保存成功!');window.location.href='Gwtags.aspx'; </script>");
        }
        /// <summary>
        /// Same pattern as the tag handler: dates1.html keeps the raw text and dates2.html gets one
        /// search link per comma-separated date.
        /// </summary>
        protected void Button2_Click(object sender, EventArgs e)
        {
            string MetSite_TempletEncoding = ConfigurationManager.AppSettings["GxmlTempletEncoding"].ToString();
            System.IO.File.WriteAllText(Server.MapPath("plugin/dates1.html"), adddates.Value, System.Text.Encoding.GetEncoding(MetSite_TempletEncoding));
            System.Text.StringBuilder builder = new System.Text.StringBuilder("");
            string SList = adddates.Value;
            string[] ValArray = SList.Split(new char[2] { ',', '，' });
            foreach (string date in ValArray)
            {
                builder.Append("<a href=\"/search.aspx?date=" + Server.UrlEncode(date) + "\" target='_blank'>" + date + "</a> ");
            }
            System.IO.File.WriteAllText(Server.MapPath("plugin/dates2.html"), builder.ToString(), System.Text.Encoding.GetEncoding(MetSite_TempletEncoding));
            // logs.html is overwritten with a single entry for today's date, in the server
            // culture's short-date format.
            System.IO.File.WriteAllText(Server.MapPath("plugin/logs.html"), "{ url: \"/\", date: \"" + DateTime.Now.Date.ToShortDateString() + "\" }", System.Text.Encoding.GetEncoding(MetSite_TempletEncoding));
            Response.Write("<script>alert('归档日期保存成功!');window.location.href='Gwtags.aspx'; </script>");
        }
    }
}


namespace Gblog2.gblog
{
    /// <summary>
    /// Adds an article class. The class is recorded in plugin/class.xml and as a row in gblogpages,
    /// and then the class-driven fragments and plugin.xml are regenerated.
    /// </summary>
    public class Gmaddclass : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form;
        protected System.Web.UI.WebControls.TextBox addclassname;
        protected System.Web.UI.WebControls.Button Button1;

        protected void Page_Load(object sender, EventArgs e)
        {

            string siteuser = ConfigurationManager.AppSettings["GxmlUser"];
            if (!object.Equals(Session["Username"], siteuser))
            {
                Response.Redirect("Glogin.aspx");
            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {

            // The check uses the untrimmed text, so a name of only spaces passes and is stored
            // empty after Trim.
            if (string.IsNullOrEmpty(addclassname.Text))
            {
                Response.Write("<script>alert('分类名不能为空!');window.location.href ='Gmclass.aspx'</script>");
                return;
            }

            #region 将分类信息添加到数据文件
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(Server.MapPath("plugin/class.xml"));
            System.Xml.XmlElement xe = doc.CreateElement("class");

            System.Xml.XmlElement xe1 = doc.CreateElement("classid");
            System.Xml.XmlElement xe2 = doc.CreateElement("classname");
            // ReturnCount is called before the new element is appended. The same id is then used
            // for the XML record, the database row and every generated link.
            string count = ReturnCount();
            xe1.InnerText = count;
            xe2.InnerText = addclassname.Text.Trim();
            xe.AppendChild(xe1);
            xe.AppendChild(xe2);
            doc.DocumentElement.AppendChild(xe);
            // class.xml is saved before the database insert. If the insert throws, the XML keeps
            // the new class and none of the fragments below are regenerated.
            doc.Save(Server.MapPath("plugin/class.xml"));
            #endregion
            #region 给分类表添加分类
            string GxmlDataPath = ConfigurationManager.AppSettings["GxmlDataPath"].ToString();
            //打开ACCESS数据库
            string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Server.MapPath(GxmlDataPath);
            OleDbConnection con = new OleDbConnection(connectionString);
            // There is no catch, so database errors propagate to the caller once finally has
            // closed the connection.
            try
            {
                //打开数据库连接
                con.Open();
                // classnums is set to the literal '0'. The two ? parameters are bound in order:
                // classid first, then classname.
                string consql = "insert into gblogpages(classid,classnums,classname) values(?,'0',?)";
                OleDbCommand cmdD = new OleDbCommand(consql, con);
                cmdD.Parameters.AddWithValue("?", Convert.ToInt32(count));
                cmdD.Parameters.AddWithValue("?", addclassname.Text.Trim());
                cmdD.ExecuteNonQuery();
            }
            finally
            {
                con.Close();
            }
            #endregion
            #region 生成分类文件(HTML,XML)


            string MetSite_TempletEncoding = ConfigurationManager.AppSettings["GxmlTempletEncoding"].ToString();
            string webPath = ConfigurationManager.AppSettings["GxmlWritePath"].ToString() + "/";
            string HtmlType = ConfigurationManager.AppSettings["GxmlWriteTypes"].ToString();
            System.Text.StringBuilder builder = new System.Text.StringBuilder("");
            System.Text.StringBuilder builder2 = new System.Text.StringBuilder("");
            System.Text.StringBuilder builder3 = new System.Text.StringBuilder("");
            doc.Load(Server.MapPath("plugin/class.xml"));
            System.Xml.XmlNode root = doc.SelectSingleNode("classes");
            System.Xml.XmlNodeList nodes = root.ChildNodes;
            foreach (System.Xml.XmlNode node in nodes)
            {
                // Builds the navigation item webPath + classid + "/index." + type. With
                // GxmlWritePath "html", id 3 and type "htm", the link is "html/3/index.htm".
                builder.Append("<li><a href=\""
                + webPath
                + node.SelectSingleNode("classid").InnerText
                + "/index." + HtmlType + "\">"
                + node.SelectSingleNode("classname").InnerText
                + "</a></li>");
                // Each class becomes a plugin record whose path is plugin/class<id>.html and whose
                // label wraps the id in dollar signs, such as id 3 giving plugin/class3.html.
                builder2.Append("<plugin>"
                    + "<pluginName>"
                    + System.Security.SecurityElement.Escape(node.SelectSingleNode("classname").InnerText)
                    + "</pluginName>"
                    + "<pluginPath>"
                    + "plugin/class"
                    + node.SelectSingleNode("classid").InnerText
                    + ".html" + "</pluginPath>"
                    + "<pluginLabel>$分类"
                    + node.SelectSingleNode("classid").InnerText
                    + "$</pluginLabel>"
                    + "<pluginVer>N/A</pluginVer>"
                    + "</plugin>");
                // These options make up classoption.html, the select that Gmlists reads and
                // rewrites into navigation links.
                builder3.Append("<option value=\""
                + node.SelectSingleNode("classid").InnerText
                + "\">" + node.SelectSingleNode("classname").InnerText
                + "</option>");
            }
            // The placeholder option with an empty value comes first, before the real classes.
            System.IO.File.WriteAllText(Server.MapPath("plugin/classoption.html"), "<select name=\"classs\" id=\"classs\"><option value=\"\">请选择分类</option>"
                + builder3.ToString() + "</select>", System.Text.Encoding.GetEncoding(MetSite_TempletEncoding));
            System.IO.File.WriteAllText(Server.MapPath("plugin/navigation.html"), builder.ToString(), System.Text.Encoding.GetEncoding(MetSite_TempletEncoding));
            System.IO.File.WriteAllText(Server.MapPath("plugin/classs.html"), builder2.ToString(), System.Text.Encoding.GetEncoding(MetSite_TempletEncoding));

            // plugin.xml is rebuilt from the same three fragments in the same order as in Gdiyins,
            // now including the freshly written classs.html.
            string str = @"<?xml version=""1.0"" encoding=""UTF-8""?><plugins>" +
             System.IO.File.ReadAllText(Server.MapPath("plugin/plugin.html"), System.Text.Encoding.GetEncoding(MetSite_TempletEncoding)) +
             System.IO.File.ReadAllText(Server.MapPath("plugin/classs.html"), System.Text.Encoding.GetEncoding(MetSite_TempletEncoding)) +
             System.IO.File.ReadAllText(Server.MapPath("plugin/diyins.html"), System.Text.Encoding.GetEncoding(MetSite_TempletEncoding)) +
              "</plugins>";

            System.IO.File.WriteAllText(Server.MapPath("plugin/plugin.xml"), str, System.Text.Encoding.GetEncoding(MetSite_TempletEncoding));
            #endregion
            Response.Write("<script>alert('添加分类成功!');window.location.href ='Gmclasslist.aspx'</script>");
        }
        /// <summary>
        /// Same scheme as Gdiyins.ReturnCount, applied to class.xml: the last record's classid plus
        /// one, or "1" when the root has no children.
        /// </summary>
        public string ReturnCount()
        {
            string count = string.Empty;
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(Server.MapPath("plugin/class.xml"));
            System.Xml.XmlNode xn = doc.DocumentElement.LastChild;
            if (xn != null)
            {
                count = Convert.ToString(Convert.ToUInt32(xn["classid"].InnerText) + 1);
            }
            else
            {
                count = "1";
            }
            return count;
        }

    }
}
