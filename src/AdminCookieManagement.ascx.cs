/*
 * Fills the cookie type drop-down on first load with one item per CookieTypeEnum member, using its
 * name as text and its integer as value; view state keeps the list across postbacks.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalmeZa.BLL;
using GalmeZa.BLL.DTO;
using GalmeZa.Data;

namespace GalmeZa
{
    public partial class AdminCookieManagement : CookieConsentModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ddlCookieType.Items.Clear();
                foreach (var type in Enum.GetValues(typeof(CookieTypeEnum)))
                {
                    ddlCookieType.Items.Add(new ListItem() { Text = type.ToString(), Value = ((int)type).ToString() });
                }
            }
        }
    }
}
