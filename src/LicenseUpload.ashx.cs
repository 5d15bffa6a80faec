/*
 * Handles a license file upload. Each posted file is read as text and passed to
 * LicenseManager.InstallXmlLicense, and on success the first available license is attached to the
 * portal named by the posted portalId field. The same plain-text success message is written
 * whatever the install results are, and a request with no files gets an empty response.
 */
using System.IO;
using System.Web;
using System.Web.Services;
using GalmeZa.BLL.License;
using GalmeZa.Data;

namespace GalmeZa
{
    /// <summary>
    /// Summary description for LicenseUpload
    /// </summary>
    public class LicenseUpload : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {

            if (context.Request.Files.Count > 0)
            {
                string errorMessage;
                var files = context.Request.Files;
                // Parsed only after an install succeeds, where a missing or non-numeric value
                // makes int.Parse throw.
                var portalId = context.Request.Form["portalId"];
                for (var i = 0; i < files.Count; i++)
                {
                    using (var stream = files[i].InputStream)
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            var xmlLicense = reader.ReadToEnd();
                            if (LicenseManager.InstallXmlLicense(xmlLicense, out errorMessage))
                            {
                                LicenseManager.AttachLicenseToModule(int.Parse(portalId),
                                    GDPRCookieConsentLicense.GetFirstAvailableLicense().Id, out errorMessage);
                            }
                        }
                    }
                }

                context.Response.ContentType = "text/plain";
                context.Response.Write("File/s uploaded successfully!");
            }


        }

        /// <summary>
        /// False makes ASP.NET create a new handler instance for each request.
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
