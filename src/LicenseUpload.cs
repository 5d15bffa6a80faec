/*
 * Handles HTTP uploads of license files. Each posted file is read as text and passed to
 * InstallXmlLicense. When that succeeds, the first available license is attached to the portal
 * named by the portalId form field. A plain-text message is written only when at least one file
 * was posted; otherwise the response stays empty.
 */
using System.Web;
using System.IO;
using DotNetNuke.Common.Utilities;

namespace GalmeZa
{
    public class LicenseUpload : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            if (context.Request.Files.Count > 0)
            {
                string infoMessage = null;
                HttpFileCollection files = context.Request.Files;
                string portalId = context.Request.Form["portalId"];
                for (int i = 0; i < files.Count; i++)
                {
                    var file = files[i];
                    using (var stream = file.InputStream)
                    {
                        using (var reader = new StreamReader(stream))
                        {
                            var rawText = reader.ReadToEnd();
                            // infoMessage is overwritten on every call, and the response text does
                            // not depend on whether installation succeeded.
                            if (BLL.License.LicenseManager.InstallXmlLicense(rawText, out infoMessage))
                            {
                                BLL.License.LicenseManager.AttachLicenseToModule(int.Parse(portalId), Data.GDPRCookieConsentLicense.GetFirstAvailableLicense().Id, out infoMessage);
                            }
                        }
                    }
                }


                context.Response.ContentType = "text/plain";
                context.Response.Write("File/s uploaded successfully!");
            }
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request.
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
