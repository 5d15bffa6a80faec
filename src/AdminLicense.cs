/*
 * Hosts the license admin view; the code-behind declares only a header label and does nothing on
 * load.
 */
using System;
using System.Web.UI.WebControls;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;
using GalmeZa.BLL;
using GalmeZa.BLL.License;
using GalmeZa.Data;

namespace GalmeZa
{
    public class AdminLicense : CookieConsentModuleBase
    {
        protected Label lblHeader;

        protected void Page_Load(object sender, EventArgs e)
        {
            
        }
    }
}
