/*
 * Makes a random four-digit code for each request, stores it in Session["ValidateCode"] so other
 * pages can read it, and sends it back drawn as a small PNG image.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using System.Web.SessionState;

namespace Gblog2
{
    /// <summary>
    /// 验证码：随机生成，存入 Session["ValidateCode"]，并以 PNG 图片显示
    /// </summary>
    public class ValidateCode : IHttpHandler, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            // The upper bound of Next is exclusive, so the code is 1000 to 9999 and always has
            // four digits.
            string code = new Random().Next(1000, 10000).ToString();
            context.Session["ValidateCode"] = code;
            // Turns off caching so every request fetches a new image whose code matches the value
            // just stored in the session.
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            context.Response.ContentType = "image/png";
            using (Bitmap image = new Bitmap(56, 22))
            using (Graphics g = Graphics.FromImage(image))
            using (Font font = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold))
            using (MemoryStream ms = new MemoryStream())
            {
                g.Clear(Color.White);
                g.DrawString(code, font, Brushes.DarkBlue, 4, 2);
                // The image is encoded into a MemoryStream and then written to the response as
                // bytes, because the GDI+ PNG encoder needs a seekable stream.
                image.Save(ms, ImageFormat.Png);
                context.Response.BinaryWrite(ms.ToArray());
            }
        }

        /// <summary>
        /// Returning false means ASP.NET creates a new handler instance for each request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
