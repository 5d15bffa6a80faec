/*
 * Serves as the admin shell page. On first load it builds the tab links, sets the purchase link
 * and its text from the portal's license, and empties the Bootstrap CSS panel when module settings
 * are missing or turn it off. On every request, postbacks included, it reads the page id from the
 * query string through NavigationWrapper. It then loads the matching child admin control into
 * plcControls, or AdminSettings when the id is not one of the four known ones. Reloading the child
 * on every request keeps its ID and place in the control tree stable, so its postback events and
 * view state still reach it.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Framework.JavaScriptLibraries;
using GalmeZa.BLL;
using GalmeZa.BLL.License;

namespace GalmeZa
{
    public partial class AdminBase : CookieConsentModuleBase
    {
        #region Event Handlers

        /// <summary>
        /// Page load event used to setup control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Registered outside the IsPostBack check, so the scripts are requested on every
            // render, postbacks included.
            JavaScript.RequestRegistration(CommonJs.jQuery);
            JavaScript.RequestRegistration(CommonJs.jQueryUI);
            if (!IsPostBack)
            {
                // Each tab link leads back to this module's Edit view, with the child control name
                // as page id (see CreateHyperLink).
                hypCookieManagement.NavigateUrl = CreateHyperLink("AdminCookieManagement");
                hypLicense.NavigateUrl = CreateHyperLink("AdminLicense");
                hypTemplates.NavigateUrl = CreateHyperLink("AdminTemplates");
                hypSettings.NavigateUrl = CreateHyperLink("AdminSettings");
                hypReturn.NavigateUrl = DotNetNuke.Common.Globals.NavigateURL(this.TabId);
                // A licensed portal whose license has LicenseType 0 is offered the support plan,
                // and any other type or no license is offered a license purchase. IsLicensed is
                // tested first, so GetLicense is only reached for a licensed portal.
                if (LicenseManager.IsLicensed(PortalId) && LicenseManager.GetLicense(PortalId).LicenseType == 0)
                {
                    hypPurchase.NavigateUrl = @"https://shop.example/Purchase/c/dnn-modules/p/support-plan";
                    hypPurchase.Text = DotNetNuke.Services.Localization.Localization.GetString("hypPurchaseSupport", LocalResourceFile);
                }
                else
                {
                    hypPurchase.NavigateUrl = @"https://shop.example/Purchase/c/dnn-modules/p/gdpr-cookie-consent-viper-single-portal";
                    hypPurchase.Text = DotNetNuke.Services.Localization.Localization.GetString("hypPurchaseLicense", LocalResourceFile);
                }
                // After both branches, the panel keeps its children only when settings exist and
                // LoadBootstrapCss is true; in every other case its content is removed from the
                // page.
                if (!this.HasCompletedModuleSettings)
                {
                    pnlBootstrapCss.Controls.Clear();
                }
                else
                {
                    if (this.HasCompletedModuleSettings && !this.CookieModuleSettings.LoadBootstrapCss)
                    {
                        pnlBootstrapCss.Controls.Clear();
                    }
                }
            }

            // The page id is compared in lower case against the four child controls, so only these
            // names reach the control path. For example, pageid=AdminLicense loads
            // AdminLicense.ascx, while a missing id or pageid=Foo loads AdminSettings.
            var wrapper = new NavigationWrapper(Request.QueryString);
            var setPage = false;
            if (wrapper != null && !string.IsNullOrEmpty(wrapper.PageId))
            {
                var controlCase = wrapper.PageId.ToLower();
                if (controlCase == "admincookiemanagement" ||
                        controlCase == "adminlicense" ||
                        controlCase == "admintemplates" ||
                        controlCase == "adminsettings")
                {
                    setPage = true;
                }
            }

            if (setPage)
            {
                // The id is passed with its original casing; only the comparison used the lowered
                // copy.
                LoadUserControl(wrapper.PageId);
            }
            else
            {
                LoadUserControl("AdminSettings");
            }

        }

        #endregion

        #region Private Void & Functions

        /// <summary>
        /// Marks the tab item whose name fragment appears in controlName as active, then makes the
        /// loaded control the only content of plcControls.
        /// </summary>
        private void ConfigureControl(string controlAndPath, string controlName)
        {
            if (controlName.ToLower().Contains("templates"))
                liTemplates.Attributes.Add("class", "active");
            else if (controlName.ToLower().Contains("license"))
                liLicense.Attributes.Add("class", "active");
            else if (controlName.ToLower().Contains("settings"))
                liSettings.Attributes.Add("class", "active");
            else if (controlName.ToLower().Contains("cookiemanagement"))
                liCookieManagement.Attributes.Add("class", "active");
            // The cast requires every loaded control to derive from CookieConsentModuleBase, and
            // any other type throws InvalidCastException. Copying ModuleConfiguration gives the
            // child the same module, tab and portal context, and the fixed ID keeps its client ids
            // the same across postbacks.
            CookieConsentModuleBase ctl = (CookieConsentModuleBase)LoadControl(controlAndPath);
            ctl.ModuleConfiguration = this.ModuleConfiguration;
            ctl.ID = controlName;
            // Clearing first leaves at most one child control in the placeholder.
            plcControls.Controls.Clear();
            plcControls.Controls.Add(ctl);
        }

        /// <summary>
        /// Loads the user control into the container.
        /// </summary>
        /// <param name="controlName">Name of the control.</param>
        private void LoadUserControl(string controlName)
        {
            // For example, controlName AdminTemplates gives ControlPath followed by
            // AdminTemplates.ascx.
            ConfigureControl(string.Format("{0}{1}.ascx", ControlPath, controlName), controlName);
        }

        /// <summary>
        /// Creates the hyper link button.
        /// </summary>
        /// <param name="pageId">The page id.</param>
        /// <returns></returns>
        private string CreateHyperLink(string pageId)
        {
            // The URL targets the Edit control key with the page id, tab and module id, which is
            // the same form AdminSettings uses to redirect back to itself.
            var wrapper = new NavigationWrapper() { PageId = pageId, TabId = this.TabId, Mid = this.ModuleId };
            return wrapper.GetNavigationUrl("Edit");
        }

        #endregion


    }
}
