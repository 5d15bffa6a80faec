/*
 * Drives the running site over HTTP through a Host and the clients its As method returns, checking
 * what the view page, the admin settings screen and the service calls produce. Each test starts a
 * fresh Host, optionally seeds it by saving settings, then reads pages as an administrator, a
 * named visitor or an anonymous user (As(null)). Pages are checked by their HTML text, and service
 * answers by their JSON text. The Count helper counts JSON records by how often a key appears.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GalmeZa.BLL.License;
using GalmeZa.Data;
using GalmeZa.External.SubSonic.DataProviders;
using Xunit;

namespace GalmeZa.Tests.Http
{
    /// <summary>The jobs of the view, the admin shell and the settings screen, over HTTP.</summary>
    public class SiteTests
    {
        /// <summary>
        /// The module's page on tab 1; Admin is the same tab with ctl=Edit and mid=1, the address
        /// that the setup help and the module action link to.
        /// </summary>
        private const string View = "Default.aspx?tabid=1";
        private const string Admin = "Default.aspx?tabid=1&ctl=Edit&mid=1";

        [Fact]
        public void SettingsFormShowsDefaultsThenSavesAndShowsTheSavedValues()
        {
            using (var host = new Host())
            {
                var admin = host.As("admin");
                var form = admin.Get(Admin);
                // On first open, before anything is saved, the form is already filled with the
                // default texts, buttons, the policy page choice and the template list.
                Assert.Contains("This website uses cookies to ensure you get the best experience on our website.</textarea>", form);
                Assert.Contains("value=\"Cookie settings\"", form);
                Assert.Contains("<option value=\"2\">Cookie policy</option>", form);
                Assert.Contains("<option value=\"Default.cshtml\">Default.cshtml</option>", form);
                Assert.DoesNotContain("have been saved", form);

                // Submit posts the fetched form back with these fields overridden. __EVENTTARGET
                // names the save link, which tells WebForms which control raised the postback, so
                // the save handler runs.
                var saved = admin.Submit(Admin, form, new Dictionary<string, string>
                {
                    { "module1$AdminSettings$txtMessage", "Our own message" },
                    { "__EVENTTARGET", "module1$AdminSettings$lnkSave" },
                });
                Assert.Contains("The settings have been saved.", saved);
                // Saving also registers the portal's default cookies, so LoadCookies returns 12
                // records, counted by their "CookieId" keys.
                Assert.Equal(12, Count(admin.Call("LoadCookies", "{\"portalId\":0}"), "\"CookieId\""));

                // The confirmation belongs only to the response to the save; a fresh GET shows the
                // stored message without it.
                var reopened = admin.Get(Admin);
                Assert.Contains("Our own message</textarea>", reopened);
                Assert.DoesNotContain("have been saved", reopened);
            }
        }

        [Fact]
        public void BannerShowsTheSavedSettings()
        {
            using (var host = new Host())
            {
                // Keys are the settings controls' ids without the module prefix. With these
                // values, position 5 renders as the TopRight class, cookie type 1 as Session, and
                // policy page 2 as a link to tabid=2.
                host.SaveSettings(new Dictionary<string, string>
                {
                    { "txtMessage", "Hello <b>visitors</b>" }, { "ddlNoticePosition", "5" }, { "ddlCookiePolicyPage", "2" },
                    { "ddlCookieType", "1" }, { "txtTargettingInfo", "Adverts elsewhere" },
                });

                var page = host.As(null).Get(View);

                // The message is HTML-encoded, so tags typed into the settings show as text.
                Assert.Contains("<p class=\"galmeza-message\">Hello &lt;b&gt;visitors&lt;/b&gt;</p>", page);
                Assert.Contains("class=\"galmeza-consent galmeza-TopRight\"", page);
                Assert.Contains("data-cookie-name=\"GalmeZa_portal_0\" data-cookie-type=\"Session\"", page);
                Assert.Contains("href=\"/Default.aspx?tabid=2\">Cookie policy</a>", page);
                Assert.Contains("galmeza-continue\">Continue</button>", page);
                Assert.Contains("galmeza-toggle\">Cookie settings</button>", page);
                Assert.Contains("Adverts elsewhere", page);
                Assert.Contains("data-service-path=\"/DesktopModules/GalmeZa/Service.asmx\" data-portal-id=\"0\"", page);
                // Once settings exist, an anonymous visitor never gets the setup help.
                Assert.DoesNotContain("galmeza-setup", page);
            }
        }

        [Fact]
        public void AnalyticsCodeFollowsTheConsentCookie()
        {
            using (var host = new Host())
            {
                // The tracking code, as saved, comes back wrapped in a script element only when
                // the consent cookie allows it.
                const string code = "<script>window.analytics = 1;</script>";
                host.SaveSettings(new Dictionary<string, string> { { "txtGATrackingCode", "window.analytics = 1;" } });
                var visitor = host.As(null);

                // A visitor with no consent cookie gets no tracking code.
                Assert.DoesNotContain(code, visitor.Get(View));
                // With the value "0,1" the code stays out on both a GET and a postback (Submit
                // with no overrides). With "0,2" it appears on both.
                visitor.Cookies["GalmeZa_portal_0"] = "0,1";
                var refused = visitor.Get(View);
                Assert.DoesNotContain(code, refused);
                Assert.DoesNotContain(code, visitor.Submit(View, refused, new Dictionary<string, string>()));
                visitor.Cookies["GalmeZa_portal_0"] = "0,2";
                var consented = visitor.Get(View);
                Assert.Contains(code, consented);
                Assert.Contains(code, visitor.Submit(View, consented, new Dictionary<string, string>()));

                // With auto-accept on, a visitor without a consent cookie gets the code. A cookie
                // the visitor already holds, such as "0,1,3", still withholds it.
                host.SaveSettings(new Dictionary<string, string> { { "chkAutoAcceptCookies", "on" } });
                Assert.Contains(code, host.As(null).Get(View));
                visitor.Cookies["GalmeZa_portal_0"] = "0,1,3";
                Assert.DoesNotContain(code, visitor.Get(View));
            }
        }

        [Fact]
        public void ExpiredTrialShowsTheLicenceError()
        {
            // The callback receives the site's directory and prepares its database before the
            // pages are requested.
            using (var host = new Host(site =>
            {
                // The portal's trial, made and then expired by the module's own classes.
                var previous = SiteSqlServerDB.DefaultDataProvider;
                var db = Path.Combine(site, "App_Data", "site.db");
                SiteSqlServerDB.DefaultDataProvider = ProviderFactory.GetProvider("Data Source=" + db, "Mono.Data.Sqlite");
                // Once System.Web has taken over this process's configuration (Mono), the table
                // classes can't read DNN's provider section: the tables already read are reused.
                if (previous != null)
                    foreach (var table in previous.Schema.Tables) SiteSqlServerDB.DefaultDataProvider.Schema.Tables.Add(table);
                try
                {
                    var provider = (DbDataProvider)SiteSqlServerDB.DefaultDataProvider;
                    using (var conn = provider.CreateConnection())
                    using (var cmd = conn.CreateCommand())
                    {
                        conn.Open();
                        // The module's SQLite schema must exist in the site database before the
                        // trial row can be written.
                        cmd.CommandText = File.ReadAllText(Path.Combine(Host.Repository, "src", "Schema", "GalmeZa.SQLite.sql"));
                        cmd.ExecuteNonQuery();
                    }
                    GDPRCookieConsentLicense.GenerateTrialLicense(0);
                    var trial = GDPRCookieConsentLicense.SingleOrDefault(l => l.LicenseType == (int)LicenseManager.LicenseType.TrialLicense);
                    // The expiry is moved one minute into the past. The authenticator is then
                    // regenerated, so the licence reads as expired rather than as altered.
                    trial.LicenseExpiry = DateTime.Now.AddMinutes(-1);
                    trial.GenerateLicenseAuthenticator();
                }
                finally
                {
                    SiteSqlServerDB.DefaultDataProvider = previous;
                }
            }))
            {
                // An administrator sees the licence error instead of the setup help, and the
                // service reports the status as unlicensed.
                var page = host.As("admin").Get(View);
                Assert.Contains("has no valid licence", page);
                Assert.DoesNotContain("galmeza-setup", page);
                Assert.Contains("\"Status\":\"unlicensed\"", host.As(null).Call("LicenseStatus", "{\"portalId\":0}"));
            }
        }

        [Fact]
        public void AdministratorSeesSetupHelpAndTheActionToTheAdminArea()
        {
            using (var host = new Host())
            {
                // Before any settings are saved, an administrator's view shows the setup help, a
                // link to the module settings and the module action, all pointing at the Admin
                // address.
                var admin = host.As("admin");
                var page = admin.Get(View);
                Assert.Contains("Set up the cookie consent banner", page);
                Assert.Contains("Open the <a href=\"/Default.aspx?tabid=1&ctl=Edit&mid=1\">module settings</a>", page);
                Assert.Contains("<a class=\"module-action\" href=\"/Default.aspx?tabid=1&ctl=Edit&mid=1\">Cookie consent settings</a>", page);
                // Opening that address marks the settings tab as active.
                Assert.Contains("id=\"module1_liSettings\" class=\"active\"", admin.Get("Default.aspx?tabid=1&ctl=Edit&mid=1"));
                Assert.DoesNotContain("has no valid licence", page);

                // A logged-in non-administrator never sees the setup help. After a save, the
                // administrator no longer sees it either.
                Assert.DoesNotContain("galmeza-setup", host.As("visitor").Get(View));
                host.SaveSettings();
                Assert.DoesNotContain("galmeza-setup", admin.Get(View));
            }
        }

        [Fact]
        public void DeletedTemplateIsReported()
        {
            using (var host = new Host())
            {
                host.SaveSettings();
                // The template chosen by the saved settings is removed from disk after saving, so
                // rendering must handle a missing file.
                File.Delete(Path.Combine(host.Site, "DesktopModules", "GalmeZa", "Templates", "Default.cshtml"));

                var page = host.As(null).Get(View);

                // The page reports the missing template by name and renders no banner at all.
                Assert.Contains("The cookie consent template \"Default.cshtml\" no longer exists.", page);
                Assert.DoesNotContain("galmeza-consent", page);
            }
        }

        [Fact]
        public void BootstrapStylesheetOnlyWhenTheSettingsAskForIt()
        {
            using (var host = new Host())
            {
                const string bootstrap = "bootstrap.min.css";
                // The stylesheet is absent both with no settings and with default settings.
                Assert.DoesNotContain(bootstrap, host.As(null).Get(View));
                host.SaveSettings();
                Assert.DoesNotContain(bootstrap, host.As(null).Get(View));

                // SaveSettings returns the page shown after saving. With chkLoadBootstrapCSS on,
                // that page already includes the stylesheet and carries no save confirmation.
                var afterRedirect = host.SaveSettings(new Dictionary<string, string> { { "chkLoadBootstrapCSS", "on" } });
                Assert.Contains(bootstrap, afterRedirect);
                Assert.DoesNotContain("have been saved", afterRedirect);
                Assert.Contains(bootstrap, host.As(null).Get(View));
            }
        }

        [Fact]
        public void RefusedCategoryCookiesAreExpired()
        {
            using (var host = new Host())
            {
                host.SaveSettings();
                var visitor = host.As(null);
                // Two of the cookies belong to the default Functional category; "mine" is not
                // registered.
                visitor.Cookies["_ga"] = "GA1.1";
                visitor.Cookies["_gid"] = "GA1.2";
                visitor.Cookies["mine"] = "1";

                // ExpireCookies lists every registered cookie of the category, including _gat,
                // which the browser never sent: 3 records.
                var answer = visitor.Call("ExpireCookies", "{\"portalId\":0,\"cookieType\":\"Functional\"}");

                Assert.Contains("\"CookieName\":\"_ga\"", answer);
                Assert.Contains("\"CookieName\":\"_gat\"", answer);
                Assert.Equal(3, Count(answer, "\"CookieId\""));
                // The response expired the two sent Functional cookies, so the client's jar keeps
                // only the unregistered one.
                Assert.Equal(new[] { "mine" }, visitor.Cookies.Keys);
            }
        }

        /// <summary>
        /// Counts non-overlapping occurrences from the length lost when they are removed. For
        /// example, two "\"CookieId\"" keys (10 characters each) shorten the text by 20, and 20 /
        /// 10 = 2. The part must not be empty.
        /// </summary>
        private static int Count(string text, string part)
        {
            return (text.Length - text.Replace(part, "").Length) / part.Length;
        }
    }
}
