namespace GalmeZa
{
    public partial class AdminBase
    {
        protected global::System.Web.UI.WebControls.Panel pnlBootstrapCss;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl liSettings;
        protected global::System.Web.UI.WebControls.HyperLink hypSettings;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl liCookieManagement;
        protected global::System.Web.UI.WebControls.HyperLink hypCookieManagement;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl liTemplates;
        protected global::System.Web.UI.WebControls.HyperLink hypTemplates;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl liLicense;
        protected global::System.Web.UI.WebControls.HyperLink hypLicense;
        protected global::System.Web.UI.WebControls.HyperLink hypPurchase;
        protected global::System.Web.UI.WebControls.HyperLink hypUserGuide;
        protected global::System.Web.UI.WebControls.HyperLink hypReturn;
        protected global::System.Web.UI.WebControls.PlaceHolder plcControls;
    }
}
