/*
 * Acts as the admin shell page. It registers jQuery and jQuery UI on every request, and on first
 * load it fills the tab links and the purchase link. It then picks which admin sub-control to host
 * from the query string. Each tab link is an Edit URL that carries a page id. On the next request
 * NavigationWrapper reads that id back, it is matched against four known names, and the matching
 * .ascx under ControlPath is loaded into plcControls, with AdminSettings as the fallback.
 * ConfigureControl also marks the matching tab's list item active and hands the module
 * configuration on to the child.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using DotNetNuke.Common;
using DotNetNuke.Framework.JavaScriptLibraries;
using DotNetNuke.Services.Localization;
using GalmeZa.BLL;

namespace GalmeZa
{
    public class AdminBase : CookieConsentModuleBase
    {
        protected Panel pnlBootstrapCss;
        protected HtmlGenericControl liSettings;
        protected HyperLink hypSettings;
        protected HtmlGenericControl liCookieManagement;
        protected HyperLink hypCookieManagement;
        protected HtmlGenericControl liTemplates;
        protected HyperLink hypTemplates;
        protected HtmlGenericControl liLicense;
        protected HyperLink hypLicense;
        protected HyperLink hypPurchase;
        protected HyperLink hypUserGuide;
        protected HyperLink hypReturn;
        protected PlaceHolder plcControls;

        /// <summary>
        /// The child control is added here on every request, postbacks included, because ASP.NET
        /// only raises events such as a child's save button for dynamically added controls that are
        /// re-added on each request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            
            // Registration is requested on every request, not only on first load, so the scripts
            // are also present after postbacks.
            JavaScript.RequestRegistration(CommonJs.jQuery);
            JavaScript.RequestRegistration(CommonJs.jQueryUI);
            
            // The link URLs and texts are set once, because HyperLink properties persist in view
            // state across postbacks.
            if (!IsPostBack)
            {
                hypCookieManagement.NavigateUrl = CreateHyperLink("AdminCookieManagement");
                hypLicense.NavigateUrl = CreateHyperLink("AdminLicense");
                hypTemplates.NavigateUrl = CreateHyperLink("AdminTemplates");
                hypSettings.NavigateUrl = CreateHyperLink("AdminSettings");
                hypReturn.NavigateUrl = Globals.NavigateURL(TabId);

                // Only a licensed portal whose license type is 0 gets the support-plan link and
                // text; an unlicensed portal, or any other license type, gets the license-purchase
                // link and text.
                if (BLL.License.LicenseManager.IsLicensed(PortalId) && BLL.License.LicenseManager.GetLicense(PortalId).LicenseType == 0)
                {
                    hypPurchase.NavigateUrl = "https://www.vendor.example/Purchase/c/dnn-modules/p/support-plan";
                    hypPurchase.Text = Localization.GetString("hypPurchaseSupport", LocalResourceFile);
                }
                else
                {
                    hypPurchase.NavigateUrl = "https://www.vendor.example/Purchase/c/dnn-modules/p/gdpr-cookie-consent-viper-single-portal";
                    hypPurchase.Text = Localization.GetString("hypPurchaseLicense", LocalResourceFile);
                }

                // The bootstrap panel keeps its contents only when settings exist and
                // LoadBootstrapCss is true; both other cases empty it.
                if (!this.HasCompletedModuleSettings)
                    this.pnlBootstrapCss.Controls.Clear();
                else if (this.HasCompletedModuleSettings && !this.CookieModuleSettings.LoadBootstrapCss)
                    this.pnlBootstrapCss.Controls.Clear();
                
            }

            var navigation = new NavigationWrapper(Request.QueryString);

            bool useDefaultControl = false;
            // The match ignores case, so "AdminLicense" and "adminlicense" are both accepted. The
            // original casing of PageId still forms the .ascx file name. A missing, empty or
            // unknown id falls back to AdminSettings.
            if (navigation != null && !string.IsNullOrEmpty(navigation.PageId))
            {
                switch (navigation.PageId.ToLower())
                {
                    case "admincookiemanagement":
                    case "adminlicense":
                    case "admintemplates":
                    case "adminsettings":
                        useDefaultControl = true;
                        break;
                }
            }
            
            if(useDefaultControl)
                LoadUserControl(navigation.PageId);
            else
                LoadUserControl("AdminSettings");
        }

        /// <summary>
        /// The tab highlight uses substring tests in a fixed order, and only the first hit is
        /// marked. For example, "AdminSettings" hits "settings", while "AdminCookieManagement"
        /// contains none of the first three words and reaches the last branch.
        /// </summary>
        private void ConfigureControl(string controlAndPath, string controlName)
        {
            if (controlName.ToLower().Contains("templates"))
                this.liTemplates.Attributes.Add("class", "active");
            else if (controlName.ToLower().Contains("license"))
                this.liLicense.Attributes.Add("class", "active");
            else if (controlName.ToLower().Contains("settings"))
                this.liSettings.Attributes.Add("class", "active");
            else if (controlName.ToLower().Contains("cookiemanagement"))
                this.liCookieManagement.Attributes.Add("class", "active");

            // The loaded control must derive from CookieConsentModuleBase for this cast. Copying
            // ModuleConfiguration gives the child the same module and portal context as this page.
            var userControl = (CookieConsentModuleBase)LoadControl(controlAndPath);
            userControl.ModuleConfiguration = this.ModuleConfiguration;

            // A fixed ID per control name keeps the child's control ids stable between requests,
            // so its view state and posted events line up.
            userControl.ID = controlName;
            // Clearing first guarantees that the placeholder hosts exactly one admin view.
            plcControls.Controls.Clear();
            
            plcControls.Controls.Add(userControl);
        } 
        
        private void LoadUserControl(string controlName)
        {
            // Builds the control path by concatenation. For example, ControlPath followed by
            // "AdminLicense" and ".ascx" gives the license view's file.
            ConfigureControl( string.Format("{0}{1}.ascx", ControlPath, controlName), controlName);
        }

        /// <summary>
        /// Produces an Edit URL carrying the page id, tab id and module id, which Page_Load later
        /// reads back through NavigationWrapper.
        /// </summary>
        private string CreateHyperLink(string pageId)
        {
            var hyperLink = new NavigationWrapper() {PageId = pageId, TabId = TabId, Mid = ModuleId};
            return hyperLink.GetNavigationUrl("Edit");
        }
    }
}
