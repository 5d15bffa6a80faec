namespace GalmeZa
{
    public partial class AdminSettings
    {
        protected global::System.Web.UI.WebControls.Label lblHeader;
        protected global::System.Web.UI.UserControl lblTemplate;
        protected global::System.Web.UI.WebControls.DropDownList ddlTemplate;
        protected global::System.Web.UI.UserControl lblNoticePosition;
        protected global::System.Web.UI.WebControls.DropDownList ddlNoticePosition;
        protected global::System.Web.UI.UserControl lblNotice;
        protected global::System.Web.UI.WebControls.TextBox txtMessage;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rf;
        protected global::System.Web.UI.UserControl lblContinueButtonText;
        protected global::System.Web.UI.WebControls.TextBox txtContinueButtonText;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.UserControl lblCookiePolicyPage;
        protected global::System.Web.UI.WebControls.DropDownList ddlCookiePolicyPage;
        protected global::System.Web.UI.WebControls.Label lblOptional;
        protected global::System.Web.UI.UserControl lblCookiePolicyPageButtonText;
        protected global::System.Web.UI.WebControls.TextBox txtCookiePolicyButtonText;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected global::System.Web.UI.UserControl lblSettingsButtonText;
        protected global::System.Web.UI.WebControls.TextBox txtSettingsButtonText;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
        protected global::System.Web.UI.UserControl lblCookiePolicyHelp;
        protected global::System.Web.UI.WebControls.TextBox txtCookiePolicyInfo;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
        protected global::System.Web.UI.UserControl lblStrictlyNecessaryInfo;
        protected global::System.Web.UI.WebControls.TextBox txtStrictlyNecessaryInfo;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator5;
        protected global::System.Web.UI.UserControl lblPerformanceInfo;
        protected global::System.Web.UI.WebControls.TextBox txtPerformanceInfo;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator6;
        protected global::System.Web.UI.UserControl lblFunctionalInfo;
        protected global::System.Web.UI.WebControls.TextBox txtFunctionalInfo;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator7;
        protected global::System.Web.UI.UserControl lblTargettingInfo;
        protected global::System.Web.UI.WebControls.TextBox txtTargettingInfo;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator8;
        protected global::System.Web.UI.UserControl lblGATrackingCode;
        protected global::System.Web.UI.WebControls.TextBox txtGATrackingCode;
        protected global::System.Web.UI.UserControl lblCookieType;
        protected global::System.Web.UI.WebControls.DropDownList ddlCookieType;
        protected global::System.Web.UI.UserControl lblAutoAcceptCookies;
        protected global::System.Web.UI.WebControls.CheckBox chkAutoAcceptCookies;
        protected global::System.Web.UI.UserControl lblLoadBootstrapCss;
        protected global::System.Web.UI.WebControls.CheckBox chkLoadBootstrapCSS;
        protected global::System.Web.UI.WebControls.Label lblBootstrapHelp;
        protected global::System.Web.UI.WebControls.LinkButton lnkSave;
        protected global::System.Web.UI.WebControls.Panel pnlSaved;
        protected global::System.Web.UI.WebControls.Label lblSaved;
    }
}
