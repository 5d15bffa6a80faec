namespace GalmeZa
{
    public partial class AdminCookieManagement
    {
        protected global::System.Web.UI.WebControls.Label lblHelp;
        protected global::System.Web.UI.WebControls.Label lblHeader;
        protected global::System.Web.UI.WebControls.Label lblCompleteSettings;
        protected global::System.Web.UI.WebControls.Label lblAddNewCookie;
        protected global::System.Web.UI.WebControls.Label lblEditCookie;
        protected global::System.Web.UI.UserControl lblCookieName;
        protected global::System.Web.UI.WebControls.TextBox txtCookieName;
        protected global::System.Web.UI.UserControl lblCookieType;
        protected global::System.Web.UI.WebControls.DropDownList ddlCookieType;
        protected global::System.Web.UI.WebControls.Label lblExistingCookies;
        protected global::System.Web.UI.WebControls.Label lblCookieName1;
        protected global::System.Web.UI.WebControls.Label lblCookieType1;
        protected global::System.Web.UI.WebControls.Label lblActions;
    }
}
