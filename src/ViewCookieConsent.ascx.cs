/*
 * Renders the cookie consent banner for a portal. After a license check it shows setup hints and
 * an edit link to administrators. Once the module settings are complete, it renders the configured
 * Razor template with a model holding the settings, the policy page URL, the consent cookie name,
 * the service path and the portal id. The visitor's consent cookie decides whether the configured
 * tracking script is emitted. On a postback only that script is re-added.
 */
using System;
using System.Web;
using System.Dynamic;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke.Services.Localization;
using DotNetNuke.Common;
using DotNetNuke.Security;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Framework.JavaScriptLibraries;
using GalmeZa.BLL;
using GalmeZa.BLL.License;
using GalmeZa.Data;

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

        protected void Page_Load(object sender, EventArgs e)
        {
            JavaScript.RequestRegistration("jQuery");
            JavaScript.RequestRegistration("jQuery-UI");

            if (!IsPostBack)
            {
                // An unlicensed portal shows only the error and returns at once, which also skips
                // the bootstrap CSS step at the end.
                if (!LicenseManager.IsLicensed(this.PortalId))
                {
                    pnlLicenseError.Visible = true;
                    return;
                }
                else
                {
                    pnlLicenseError.Visible = false;
                    if (this.IsAdmin)
                    {
                        // Used as a skin object, the control shows administrators neither the
                        // setup panel nor the edit link.
                        if (!SkinObject)
                        {
                            pnlSettings.Visible = !HasCompletedModuleSettings;
                            hypAdmin.Visible = true;
                            hypAdmin.NavigateUrl = EditUrl();
                            // The localized text's [ADMINURL] placeholder is replaced with the
                            // module's edit URL.
                            lblStep1Info.Text = Localization.GetString("lblStep1Info", LocalResourceFile).Replace("[ADMINURL]", this.EditUrl());
                        }
                    }

                    if (HasCompletedModuleSettings)
                    {
                        // A missing template replaces the banner with a message naming it and
                        // returns early, so neither the script decision nor the CSS step runs.
                        if (!RazorUtility.TemplateExists(this.CookieModuleSettings.Template))
                        {
                            litCookieConsent.Text = string.Format(Localization.GetString("lblTemplateDeleted", LocalResourceFile), this.CookieModuleSettings.Template);
                            return;
                        }

                        dynamic model = new ExpandoObject();
                        model.Settings = this.CookieModuleSettings;
                        // The consent cookie is named per portal. Portal 3, for example, reads
                        // "GalmeZa_portal_3", the same name that is put into model.CookieName.
                        HttpCookie userCookie = HttpContext.Current.Request.Cookies[String.Format("GalmeZa_portal_{0}", PortalId)];
                        // The script is emitted when there is no consent cookie and auto-accept is
                        // on, or when the cookie's value contains the character '2' anywhere, as
                        // in "1,2" or "12". Otherwise its panel is hidden.
                        if (userCookie == null && this.CookieModuleSettings.AutoAcceptCookiesByDefault)
                            OutPutGAScript();
                        else if (userCookie != null && !String.IsNullOrEmpty(userCookie.Value) && userCookie.Value.Contains("2"))
                            OutPutGAScript();
                        else
                            pnlGATrackingCode.Visible = false;

                        // Without a policy page the template receives an empty URL.
                        if (this.CookieModuleSettings.CookiePolicyTabId.HasValue)
                            model.CookiePolicyUrl = Globals.NavigateURL(this.CookieModuleSettings.CookiePolicyTabId.Value);
                        else
                            model.CookiePolicyUrl = "";
                        model.CookieName = String.Format("GalmeZa_portal_{0}", PortalId);
                        model.ServicePath = this.ServicePath;
                        model.PortalId = this.PortalId;

                        litCookieConsent.Text = RazorUtility.RenderRazorScript(this.CookieModuleSettings.Template, model);
                    }
                }

            }
            else if (ViewState["GATrackingCode"] != null)
            {
                // The script is a dynamic control, which a postback does not restore
                OutPutGAScript();
            }

            // Runs on postbacks too. It empties the CSS panel when the settings are incomplete or
            // LoadBootstrapCss is off.
            if (!HasCompletedModuleSettings)
                pnlBootstrapCss.Controls.Clear();
            else if (HasCompletedModuleSettings && !CookieModuleSettings.LoadBootstrapCss)
                pnlBootstrapCss.Controls.Clear();
        }

        /// <summary>
        /// Adds a new Literal each time it is called. The ViewState flag it sets is what the
        /// postback branch of Page_Load checks.
        /// </summary>
        private void OutPutGAScript()
        {
            // Google analytics tracking script
            Literal litGACode = new Literal();
            // The configured code is placed between script tags exactly as stored.
            litGACode.Text = String.Format("<script>{0}</script>", this.CookieModuleSettings.GoogleAnalyticCode);
            pnlGATrackingCode.Controls.Add(litGACode);
            ViewState["GATrackingCode"] = true;
        }

        /// <summary>
        /// Set to true when the control is placed as a skin object. It then hides the admin setup
        /// panel and the edit link.
        /// </summary>
        public bool SkinObject { get; set; }

        /// <summary>
        /// Offers a single Add Content action that opens the edit URL and requires Edit access.
        /// </summary>
        public ModuleActionCollection ModuleActions
        {
            get
            {
                ModuleActionCollection Actions = new ModuleActionCollection();

                Actions.Add(GetNextActionID(), Localization.GetString("AddContent.Action", LocalResourceFile), ModuleActionType.AddContent, "", "", EditUrl(), false, SecurityAccessLevel.Edit, true, false);

                return Actions;
            }
        }

    }
}
