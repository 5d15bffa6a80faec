/*
 * Shows the cookie management admin view; its code-behind only fills the cookie type dropdown on
 * first load and leaves everything else to markup.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke.Common;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;
using GalmeZa.BLL;

namespace GalmeZa
{
    public class AdminCookieManagement : CookieConsentModuleBase
    {
        protected Label lblHelp;
        protected Label lblHeader;
        protected Label lblCompleteSettings;
        protected Label lblAddNewCookie;
        protected Label lblEditCookie;
        protected UserControl lblCookieName;
        protected TextBox txtCookieName;
        protected UserControl lblCookieType;
        protected DropDownList ddlCookieType;
        protected Label lblExistingCookies;
        protected Label lblCookieName1;
        protected Label lblCookieType1;
        protected Label lblActions;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ddlCookieType.Items.Clear();
                // Adds one item per enum member, with the member name as the text and its integer
                // as the value; a member equal to 2 becomes value "2". Filling only on first load
                // keeps the posted selection in view state.
                foreach (var value in Enum.GetValues(typeof(Data.CookieTypeEnum)))
                {
                    ddlCookieType.Items.Add(new ListItem()
                    {
                        Text = value.ToString(),
                        Value = ((int)value).ToString()
                    });
                }
            }
        }
    }
}
