using System;
using System.Dynamic;
using System.Text;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Security;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;
using DotNetNuke.Framework.JavaScriptLibraries;
using System.Web.UI;
using DotNetNuke.Common;
using System.Web;
using GalmeZa.BLL;
using System.Web.UI.WebControls;
using GalmeZa.BLL.License;

namespace GalmeZa
{
    public class ViewCookieConsent : CookieConsentModuleBase, IActionable
    {
        protected Panel pnlLicenseError;
        protected Panel pnlBootstrapCss;
        protected HyperLink hypAdmin;
        protected Panel pnlSettings;
        protected Label lblSetupHeader;
        protected Label lblStep1;
        protected Label lblStep1Info;
        protected Label lblStep2;
        protected Label lblStep2Info;
        protected Label lblStep3;
        protected Label lblStep3Info;
        protected Panel pnlGATrackingCode;
        protected Literal litCookieConsent;

        /// <summary>
        /// Set when the module is placed directly on a skin object/file; the admin setup help is then not displayed
        /// </summary>
        public bool SkinObject { get; set; }

        #region Event Handlers

        protected void Page_Load(object sender, EventArgs e)
        {


            JavaScript.RequestRegistration(CommonJs.jQuery);
            JavaScript.RequestRegistration(CommonJs.jQueryUI);

            // Rendering happens only on the first load; on postback the literal and panels keep
            // their state from the earlier render.
            if (!IsPostBack)
            {

                // Check for license
                if (!LicenseManager.IsLicensed(PortalId))
                {
                    pnlLicenseError.Visible = true;
                    // Returning here skips the admin help and the banner, but the stylesheet
                    // handling at the end still does not run either.
                    return;
                }
                else
                {
                    pnlLicenseError.Visible = false;
                }


                // Skipped when placed on a skin so the setup help never appears inside the site
                // layout.
                if (IsAdmin && !SkinObject)
                {
                    // Display help why we have nothing to show in the browser
                    pnlSettings.Visible = !HasCompletedModuleSettings;
                    hypAdmin.Visible = true;
                    hypAdmin.NavigateUrl = EditUrl();
                    lblStep1Info.Text = Localization.GetString("lblStep1Info", LocalResourceFile).Replace("[ADMINURL]", EditUrl());
                }


                if (HasCompletedModuleSettings)
                {
                    // Check if template exists
                    if (RazorUtility.TemplateExists(CookieModuleSettings.Template) == false)
                    {
                        litCookieConsent.Text = string.Format(Localization.GetString("lblTemplateDeleted", LocalResourceFile), CookieModuleSettings.Template);
                        // Stops before rendering so no analytics script or banner is emitted for a
                        // missing template.
                        return;
                    }

                    // Razor render

                    dynamic model = new ExpandoObject();

                    model.Settings = CookieModuleSettings;

                    // Cookie name is per portal, so consent given on one portal never carries over
                    // to another; it must match the CookieName passed to the template below.
                    var cookie = HttpContext.Current.Request.Cookies[ string.Format("GalmeZa_portal_{0}", PortalId)];

                    // If there is no cookie and cookies are accepted by default, output
                    // Or if there is a cookie and it has 2 - accepted Analytics Cookies
                    if (cookie == null && CookieModuleSettings.AutoAcceptCookiesByDefault)
                    {
                        OutPutGAScript();

                    }
                    else if (cookie != null &&  (!string.IsNullOrEmpty(cookie.Value)) && cookie.Value.Contains("2"))
                    {
                        OutPutGAScript();
                    }
                    else
                    {
                        pnlGATrackingCode.Visible = false;
                    }


                    // Build Cookie Policy Url only if cookie policy site has been selected
                    // to avoid error in script
                    if (CookieModuleSettings.CookiePolicyTabId.HasValue)
                    {
                        model.CookiePolicyUrl = Globals.NavigateURL(CookieModuleSettings.CookiePolicyTabId.Value);
                    }
                    else
                    {
                        // No cookie policy page selected
                        model.CookiePolicyUrl = "";
                    }


                    // Built with the same format as the cookie read above so the template writes
                    // the cookie this page later reads.
                    model.CookieName = string.Format("GalmeZa_portal_{0}", PortalId);
                    model.ServicePath = ServicePath;
                    model.PortalId = PortalId;

                    string content = (string)RazorUtility.RenderRazorScript(CookieModuleSettings.Template, model);
                    this.litCookieConsent.Text = content;

                }
            }
            else if (ViewState["GATrackingCode"] != null)
            {
                // The script is a dynamic control, which a postback does not restore
                OutPutGAScript();
            }



            // Remove Bootstrap CSS - do not load bootstrap css requires settings to be completed
            if (HasCompletedModuleSettings)
            {
                if (CookieModuleSettings.LoadBootstrapCss)
                {
                    // Do nothing
                }
                else
                {
                    // Without completed settings there is nothing to decide from, so the
                    // stylesheet is removed; it is loaded only when settings are complete and
                    // LoadBootstrapCss is set.
                    pnlBootstrapCss.Controls.Clear();
                }
            }
            else
            {
                pnlBootstrapCss.Controls.Clear();
            }

        }

        /// <summary>
        /// Wraps the configured code in a script tag, so the setting must hold bare JavaScript
        /// without its own script tags.
        /// </summary>
        private void OutPutGAScript()
        {
            // Load GA JS if visitor has no cookies defined (=first time visit) or accepted GA in preferences
            Literal lt = new Literal
            {
                Text =
                    string.Format("<script>{0}</script>",
                        CookieModuleSettings.GoogleAnalyticCode)
            };
            pnlGATrackingCode.Controls.Add(lt);
            ViewState["GATrackingCode"] = true;
        }

        #endregion

        #region Optional Interfaces

        public ModuleActionCollection ModuleActions
        {
            get
            {
                var actions = new ModuleActionCollection();
                // Single action linking to the edit page, visible only to users with edit rights.
                actions.Add(GetNextActionID(), Localization.GetString(ModuleActionType.AddContent, LocalResourceFile), ModuleActionType.AddContent
                    , "", "", EditUrl(), false, SecurityAccessLevel.Edit, true, false);

              
                return actions;
            }
        }

        #endregion
    }
}
