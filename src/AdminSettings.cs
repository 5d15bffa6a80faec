/*
 * Edits the portal-wide cookie consent settings. On first load it fills the notice position,
 * cookie type, template and policy page dropdowns. LoadPage then copies either the saved
 * CookieModuleSettings or localized default texts into the form, and the dropdowns must be filled
 * before it runs because it selects items by value or text. lnkSave_Command writes the form into
 * the existing settings object, or a new one, and saves it, seeding default cookies for a new
 * record. It then either redirects when the bootstrap option changed, or shows the saved panel,
 * clears the cache and refills the form.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;
using GalmeZa.BLL;
using GalmeZa.Data;

namespace GalmeZa
{
    public class AdminSettings : CookieConsentModuleBase
    {
        protected Label lblHeader;
        protected UserControl lblTemplate;
        protected DropDownList ddlTemplate;
        protected UserControl lblNoticePosition;
        protected DropDownList ddlNoticePosition;
        protected UserControl lblNotice;
        protected TextBox txtMessage;
        protected RequiredFieldValidator rf;
        protected UserControl lblContinueButtonText;
        protected TextBox txtContinueButtonText;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected UserControl lblCookiePolicyPage;
        protected DropDownList ddlCookiePolicyPage;
        protected Label lblOptional;
        protected UserControl lblCookiePolicyPageButtonText;
        protected TextBox txtCookiePolicyButtonText;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected UserControl lblSettingsButtonText;
        protected TextBox txtSettingsButtonText;
        protected RequiredFieldValidator RequiredFieldValidator3;
        protected UserControl lblCookiePolicyHelp;
        protected TextBox txtCookiePolicyInfo;
        protected RequiredFieldValidator RequiredFieldValidator4;
        protected UserControl lblStrictlyNecessaryInfo;
        protected TextBox txtStrictlyNecessaryInfo;
        protected RequiredFieldValidator RequiredFieldValidator5;
        protected UserControl lblPerformanceInfo;
        protected TextBox txtPerformanceInfo;
        protected RequiredFieldValidator RequiredFieldValidator6;
        protected UserControl lblFunctionalInfo;
        protected TextBox txtFunctionalInfo;
        protected RequiredFieldValidator RequiredFieldValidator7;
        protected UserControl lblTargettingInfo;
        protected TextBox txtTargettingInfo;
        protected RequiredFieldValidator RequiredFieldValidator8;
        protected UserControl lblGATrackingCode;
        protected TextBox txtGATrackingCode;
        protected UserControl lblCookieType;
        protected DropDownList ddlCookieType;
        protected UserControl lblAutoAcceptCookies;
        protected CheckBox chkAutoAcceptCookies;
        protected UserControl lblLoadBootstrapCss;
        protected CheckBox chkLoadBootstrapCSS;
        protected Label lblBootstrapHelp;
        protected LinkButton lnkSave;
        protected Panel pnlSaved;
        protected Label lblSaved;

        protected void Page_Load(object sender, EventArgs e)
        {
            // All list building happens only on first load; on postbacks the items and the user's
            // edits come back from view state.
            if (!IsPostBack)
            {
                ddlNoticePosition.Items.Clear();
                ddlCookieType.Items.Clear();

                // Values are stored as enum integers so that LoadPage can find the saved
                // NoticePositionId by its string; an id of 1 matches the item whose value is "1".
                foreach (var value in Enum.GetValues(typeof(CookieNoticePosition)))
                {
                    ddlNoticePosition.Items.Add(new ListItem()
                    {
                        Text = value.ToString(),
                        Value = ((int)value).ToString()
                    });
                }

                // Filled the same way as the notice positions; LoadPage matches CookieTypeId
                // against these integer values.
                foreach (var value in Enum.GetValues(typeof(CookieType)))
                {
                    ddlCookieType.Items.Add(new ListItem()
                    {
                        Text = value.ToString(),
                        Value = ((int)value).ToString()
                    });
                }

                ddlTemplate.Items.Clear();
                // Items come from RazorUtility.GetAllTemplates. The item text is both what
                // lnkSave_Command stores as Template and what LoadPage later finds with
                // FindByText.
                ddlTemplate.DataSource = RazorUtility.GetAllTemplates();
                ddlTemplate.DataBind();

                ddlCookiePolicyPage.Items.Clear();
                // The "-1" None item always sits at index 0, and lnkSave_Command treats index 0 as
                // having no policy page and stores null.
                ddlCookiePolicyPage.Items.Add(new ListItem() {Value = "-1", Text = Localization.GetString("lblNone", LocalResourceFile)});
                var tabs = TabController.GetPortalTabs(PortalId, -1, true, true);
                foreach (var tab in tabs)
                {
                    // Deleted and super tabs are never offered; each remaining tab shows its
                    // indented name and carries its TabID as the value.
                    if (tab.IsDeleted || tab.IsSuperTab) continue;
                    ddlCookiePolicyPage.Items.Add(new ListItem(tab.IndentedTabName, tab.TabID.ToString()));
                }

                LoadPage();
            }
        }

        /// <summary>
        /// Selections are cleared first because LoadPage also runs after a save. Setting Selected
        /// on a second item while another is still selected would leave a DropDownList with several
        /// selected items, which it rejects when rendering.
        /// </summary>
        private void LoadPage()
        {
            ddlCookieType.ClearSelection();
            ddlNoticePosition.ClearSelection();
            ddlTemplate.ClearSelection();
            ddlCookiePolicyPage.ClearSelection();

            if (HasCompletedModuleSettings)
            {
                // Saved settings are copied field by field into the matching form controls.
                chkAutoAcceptCookies.Checked = CookieModuleSettings.AutoAcceptCookiesByDefault;
                txtContinueButtonText.Text = CookieModuleSettings.ContinueButtonText;
                txtCookiePolicyButtonText.Text = CookieModuleSettings.CookiePolicyButtonText;
                txtMessage.Text = CookieModuleSettings.Message;
                chkLoadBootstrapCSS.Checked = CookieModuleSettings.LoadBootstrapCss;
                ddlNoticePosition.Items.FindByValue(CookieModuleSettings.NoticePositionId.ToString()).Selected = true;
                ddlCookieType.Items.FindByValue(CookieModuleSettings.CookieTypeId.ToString()).Selected = true;
                txtSettingsButtonText.Text = CookieModuleSettings.SettingsButtonText;
                txtCookiePolicyInfo.Text = CookieModuleSettings.CookiePolicyHelpText;
                txtFunctionalInfo.Text = CookieModuleSettings.FunctionalCookieText;
                txtPerformanceInfo.Text = CookieModuleSettings.PerformanceCookieText;
                txtStrictlyNecessaryInfo.Text = CookieModuleSettings.StrictlyNeccessaryCookieText;
                txtTargettingInfo.Text = CookieModuleSettings.TargetingCookieText;
                txtGATrackingCode.Text = CookieModuleSettings.GoogleAnalyticCode;

                // The template and the policy page are looked up tolerantly. If the stored
                // template is no longer listed, or the stored tab was skipped or removed, nothing
                // is selected and the list shows its first item.
                var li = ddlTemplate.Items.FindByText(CookieModuleSettings.Template);
                if(li != null) li.Selected = true;

                if (CookieModuleSettings.CookiePolicyTabId.HasValue)
                {
                    var cookiePolicyLi = ddlCookiePolicyPage.Items.FindByValue(CookieModuleSettings.CookiePolicyTabId.Value.ToString());
                    if (cookiePolicyLi != null) cookiePolicyLi.Selected = true;
                }
            }
            else
            {
                // Without saved settings only the texts get localized defaults; the checkboxes,
                // the tracking code field and the dropdown selections keep their control defaults.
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

        protected void lnkSave_Command(object sender, CommandEventArgs e)
        {
            bool isNew = false;
            bool reload = false;
            // CookieModuleSettings is null when nothing was saved yet. A fresh object is then
            // created and isNew marks it for default cookie seeding after the save.
            var settings = CookieModuleSettings;
            if (settings == null)
            {
                settings = new GDPRCookieConsentPortalSetting();
                isNew = true;
            }

            // This comparison must happen before LoadBootstrapCss is overwritten below. For a new
            // object it compares against that object's default value.
            reload = (chkLoadBootstrapCSS.Checked != settings.LoadBootstrapCss);

            settings.PortalId = PortalId;
            // Index 0 is the None item and stores null; any other item's value is parsed, so "57"
            // becomes tab id 57.
            if (ddlCookiePolicyPage.SelectedIndex == 0) settings.CookiePolicyTabId = null;
            else settings.CookiePolicyTabId = int.Parse(ddlCookiePolicyPage.SelectedItem.Value);
            // The cookie type and notice position are stored as the enum integers the dropdowns
            // carry.
            settings.CookieTypeId = int.Parse(ddlCookieType.SelectedItem.Value);
            settings.LoadBootstrapCss = chkLoadBootstrapCSS.Checked;
            settings.Message = txtMessage.Text;
            settings.NoticePositionId = int.Parse(ddlNoticePosition.SelectedItem.Value);
            // The template is saved by display text, which is the form LoadPage matches with
            // FindByText.
            settings.Template = ddlTemplate.SelectedItem.Text;
            settings.ContinueButtonText = txtContinueButtonText.Text;
            settings.CookiePolicyButtonText = txtCookiePolicyButtonText.Text;
            settings.SettingsButtonText = txtSettingsButtonText.Text;
            settings.CookiePolicyHelpText = txtCookiePolicyInfo.Text;
            settings.FunctionalCookieText = txtFunctionalInfo.Text;
            settings.PerformanceCookieText = txtPerformanceInfo.Text;
            settings.StrictlyNeccessaryCookieText = txtStrictlyNecessaryInfo.Text;
            settings.TargetingCookieText = txtTargettingInfo.Text;
            settings.GoogleAnalyticCode = txtGATrackingCode.Text;
            settings.AutoAcceptCookiesByDefault = chkAutoAcceptCookies.Checked;
            // Every form field is assigned before this single save call.
            settings.Save();

            // Only the first save of a new settings record seeds the portal's default cookies,
            // using the just-saved settings.
            if (isNew) Data.GDPRCookieConsentPortalCookie.LoadPortalDefaultCookies(settings);

            if (reload)
            {
                // A changed bootstrap option needs a fresh request, because AdminBase decides
                // whether to empty the bootstrap panel only on first load.
                var config = new NavigationWrapper()
                {
                    PageId = "AdminSettings",
                    TabId = TabId,
                    Mid = ModuleId
                };
                // Passing true ends the response, so the saved panel, the cache clear and the
                // reload below are skipped on this path.
                Response.Redirect(config.GetNavigationUrl("Edit"), true);
            }

            pnlSaved.Visible = true;

            // The platform's data cache is cleared before LoadPage refills the form from
            // CookieModuleSettings.
            DataCache.ClearCache();
            LoadPage();
        }
    }
}
