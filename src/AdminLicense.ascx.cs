/*
 * Page load does no work, so the control shows only what its markup declares.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalmeZa.BLL;
using GalmeZa.BLL.License;
using GalmeZa.Data;

namespace GalmeZa
{
    public partial class AdminLicense : CookieConsentModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
