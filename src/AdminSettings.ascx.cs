/*
 * Edits the portal's cookie consent settings. On first load it fills the notice position, cookie
 * type, template and policy page drop-downs, then LoadPage copies the saved settings into the
 * form, or localized defaults when no settings exist yet. lnkSave_Command copies the form back
 * into the settings row, creating the row if needed. It saves the row, seeds default cookies for a
 * new row, clears the cache and reloads the form. The drop-downs must be filled before LoadPage
 * runs, because it selects items by value or text.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Services.Localization;
using GalmeZa.BLL;
using GalmeZa.Data;


namespace GalmeZa
{
    public partial class AdminSettings : CookieConsentModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                this.ddlNoticePosition.Items.Clear();
                this.ddlCookieType.Items.Clear();
                // Each enum member becomes an item with its name as text and its integer as value;
                // lnkSave_Command parses that value back with int.Parse.
                foreach (var noticePosition in Enum.GetValues(typeof(CookieNoticePosition)))
                {
                    ddlNoticePosition.Items.Add(
                        new ListItem()
                        { Text = noticePosition.ToString(), Value = ((int)noticePosition).ToString() });
                }
                foreach (var cookieType in Enum.GetValues(typeof(CookieType)))
                {
                    ddlCookieType.Items.Add(
                        new ListItem() { Text = cookieType.ToString(), Value = ((int)cookieType).ToString() });
                }

                ddlTemplate.Items.Clear();
                // With no text or value field set, each bound item shows the data item's string
                // form, and that text is what gets saved and matched later.
                ddlTemplate.DataSource = RazorUtility.GetAllTemplates();
                ddlTemplate.DataBind();

                // The first item, with value -1, means no policy page. lnkSave_Command checks
                // SelectedIndex 0 rather than this value and stores null.
                this.ddlCookiePolicyPage.Items.Clear();
                this.ddlCookiePolicyPage.Items.Add(new ListItem
                {
                    Value = "-1",
                    Text = Localization.GetString("lblNone", LocalResourceFile)
                });
                // Deleted tabs and super tabs are skipped, and IndentedTabName shows each page's
                // depth in the page tree.
                foreach (var tab in TabController.GetPortalTabs(PortalId, -1, true, true))
                {
                    if (tab.IsDeleted || tab.IsSuperTab) continue;
                    this.ddlCookiePolicyPage.Items.Add(new ListItem(tab.IndentedTabName, tab.TabID.ToString()));
                }
                // Runs only on first load; on a postback the controls keep their posted values.
                LoadPage();
            }
        }

        /// <summary>
        /// Selections are cleared first because a DropDownList with more than one selected item
        /// throws when it renders.
        /// </summary>
        private void LoadPage()
        {
            this.ddlCookieType.ClearSelection();
            this.ddlNoticePosition.ClearSelection();
            this.ddlTemplate.ClearSelection();
            this.ddlCookiePolicyPage.ClearSelection();
            if (this.HasCompletedModuleSettings)
            {
                chkAutoAcceptCookies.Checked = this.CookieModuleSettings.AutoAcceptCookiesByDefault;
                txtContinueButtonText.Text = this.CookieModuleSettings.ContinueButtonText;
                txtCookiePolicyButtonText.Text = this.CookieModuleSettings.CookiePolicyButtonText;
                txtMessage.Text = this.CookieModuleSettings.Message;
                chkLoadBootstrapCSS.Checked = this.CookieModuleSettings.LoadBootstrapCss;
                // These two lookups expect the stored ids to be present in the enum-built lists,
                // while the template and policy page lookups below allow a missing match.
                this.ddlNoticePosition.Items.FindByValue(this.CookieModuleSettings.NoticePositionId.ToString())
                    .Selected = true;
                this.ddlCookieType.Items.FindByValue(this.CookieModuleSettings.CookieTypeId.ToString()).Selected = true;
                this.txtSettingsButtonText.Text = this.CookieModuleSettings.SettingsButtonText;
                this.txtCookiePolicyInfo.Text = this.CookieModuleSettings.CookiePolicyHelpText;
                this.txtFunctionalInfo.Text = this.CookieModuleSettings.FunctionalCookieText;
                this.txtPerformanceInfo.Text = this.CookieModuleSettings.PerformanceCookieText;
                this.txtStrictlyNecessaryInfo.Text = this.CookieModuleSettings.StrictlyNeccessaryCookieText;
                this.txtTargettingInfo.Text = this.CookieModuleSettings.TargetingCookieText;
                this.txtGATrackingCode.Text = this.CookieModuleSettings.GoogleAnalyticCode;
                // Matched by text, the same text lnkSave_Command stores; a template no longer
                // listed leaves nothing marked, so the first item shows.
                var selectedTemplate = ddlTemplate.Items.FindByText(this.CookieModuleSettings.Template);
                if (selectedTemplate != null) { selectedTemplate.Selected = true; }

                // A null CookiePolicyTabId, or a tab no longer in the list, leaves the none item
                // at index 0 showing.
                if (CookieModuleSettings.CookiePolicyTabId.HasValue)
                {
                    var selectedPolicyPage = this.ddlCookiePolicyPage.Items.FindByValue(this.CookieModuleSettings.CookiePolicyTabId.Value.ToString());
                    if (selectedPolicyPage != null) { selectedPolicyPage.Selected = true; }
                }
            }
            else
            {
                // With no settings yet, the text fields get localized default texts; the GA code
                // and both checkboxes are left empty or unchecked.
                txtCookiePolicyInfo.Text = Localization.GetString("lblCookiePolicyDefault", LocalResourceFile);
                txtFunctionalInfo.Text = Localization.GetString("lblFunctionalDefault", LocalResourceFile);
                txtPerformanceInfo.Text = Localization.GetString("lblPerformanceDefault", LocalResourceFile);
                txtStrictlyNecessaryInfo.Text = Localization.GetString("lblNecessaryDefault", LocalResourceFile);
                txtTargettingInfo.Text = Localization.GetString("lblTargettingDefault", LocalResourceFile);
                txtSettingsButtonText.Text = Localization.GetString("lblSettingsDefault", LocalResourceFile);
                txtMessage.Text = Localization.GetString("lblMessageDefault", LocalResourceFile);
                txtContinueButtonText.Text = Localization.GetString("AcceptButtonText", LocalResourceFile);
                txtCookiePolicyButtonText.Text = Localization.GetString("CookiePolicyButtonText", LocalResourceFile);
            }
        }

        /// <summary>
        /// Saves the form into the portal's settings row, creating a new row when
        /// CookieModuleSettings is null.
        /// </summary>
        protected void lnkSave_Command(object sender, CommandEventArgs e)
        {
            var newRow = false;
            var setting = this.CookieModuleSettings;
            if (setting == null)
            {
                setting = new GDPRCookieConsentPortalSetting();
                newRow = true;
            }
            // The Bootstrap flag is compared before it is overwritten; for a new row it compares
            // against the new object's default value.
            var changeBootstrapPanel = chkLoadBootstrapCSS.Checked != setting.LoadBootstrapCss;
            setting.PortalId = PortalId;
            // Index 0 is the none item added in Page_Load, so it is stored as null instead of -1.
            if (ddlCookiePolicyPage.SelectedIndex == 0)
            {
                setting.CookiePolicyTabId = null;
            }
            else
            {
                // Each int.Parse reads a value this control wrote itself: a tab id or an enum
                // integer.
                setting.CookiePolicyTabId = int.Parse(ddlCookiePolicyPage.SelectedItem.Value);
            }
            setting.CookieTypeId = int.Parse(ddlCookieType.SelectedItem.Value);
            setting.LoadBootstrapCss = chkLoadBootstrapCSS.Checked;
            setting.Message = txtMessage.Text;
            setting.NoticePositionId = int.Parse(ddlNoticePosition.SelectedItem.Value);
            // Stored by text, which LoadPage later matches with FindByText.
            setting.Template = ddlTemplate.SelectedItem.Text;
            setting.ContinueButtonText = txtContinueButtonText.Text;
            setting.CookiePolicyButtonText = txtCookiePolicyButtonText.Text;
            setting.SettingsButtonText = txtSettingsButtonText.Text;
            setting.CookiePolicyHelpText = txtCookiePolicyInfo.Text;
            setting.FunctionalCookieText = txtFunctionalInfo.Text;
            setting.PerformanceCookieText = txtPerformanceInfo.Text;
            setting.StrictlyNeccessaryCookieText = txtStrictlyNecessaryInfo.Text;
            setting.TargetingCookieText = txtTargettingInfo.Text;
            setting.GoogleAnalyticCode = txtGATrackingCode.Text;
            setting.AutoAcceptCookiesByDefault = chkAutoAcceptCookies.Checked;

            // Saved first, so the row exists before LoadPortalDefaultCookies is given it.
            setting.Save();

            if (newRow)
            {
                // Only a newly created row triggers the default cookies; later saves skip this
                // call.
                GDPRCookieConsentPortalCookie.LoadPortalDefaultCookies(setting);
            }
            // A Bootstrap change needs a full reload, because AdminBase handles the Bootstrap
            // panel only on a non-postback load. Redirect with endResponse true ends the request
            // here, so the saved notice, cache clear and form reload below are not reached on this
            // path.
            if (changeBootstrapPanel)
            {
                var wrapper = new NavigationWrapper()
                {
                    PageId = "AdminSettings",
                    TabId = this.TabId,
                    Mid = this.ModuleId
                };
                Response.Redirect(wrapper.GetNavigationUrl("Edit"), true);
            }
            // ClearCache with no key empties the whole cache, so settings are read fresh; LoadPage
            // then refills the form from them.
            pnlSaved.Visible = true;
            DotNetNuke.Common.Utilities.DataCache.ClearCache();
            LoadPage();
        }
    }
}
