/*
 * Creates one SQLite database per test run, in a temporary file, from the module's schema, and
 * points the module's data classes at it. Every test class deriving from DatabaseTest gets all
 * module tables emptied and the DNN data cache cleared in its constructor. Dispose drops the
 * current request. Request builds a fake request with a user and cookies, and SaveSettings stores
 * a portal's settings with their default cookies. Test parallelization is disabled for the
 * assembly, because all tests share the static provider, HttpContext.Current and the thread
 * principal.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Web;
using DotNetNuke.Common.Utilities;
using GalmeZa.Data;
using GalmeZa.External.SubSonic.DataProviders;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalmeZa.Tests
{
    /// <summary>
    /// Base of the tests that use the database: one SQLite file made from the module's schema,
    /// emptied (and the cache cleared) before each test.
    /// </summary>
    public abstract class DatabaseTest : IDisposable
    {
        /// <summary>
        /// Initialised once, on first use of any DatabaseTest, before the first constructor empties
        /// the tables.
        /// </summary>
        private static readonly DbDataProvider Provider = CreateDatabase();

        private static DbDataProvider CreateDatabase()
        {
            // A fresh GUID gives each run its own file, so leftover data from earlier runs is
            // never read.
            var file = Path.Combine(Path.GetTempPath(), "galmeza-tests-" + Guid.NewGuid() + ".db");
            // Read the configuration before System.Web's configuration system takes over (Mono).
            DotNetNuke.Entities.Users.UserController.GetUserByName(0, "admin");
            var provider = (DbDataProvider)ProviderFactory.GetProvider("Data Source=" + file, "Mono.Data.Sqlite");
            // Setting the process-wide default provider is what makes the module's data classes
            // use this file.
            SiteSqlServerDB.DefaultDataProvider = provider;
            Execute(provider, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DesktopModules", "GalmeZa", "Schema", "GalmeZa.SQLite.sql")));
            return provider;
        }

        private static void Execute(DbDataProvider provider, string sql)
        {
            using (var conn = provider.CreateConnection())
            using (var cmd = conn.CreateCommand())
            {
                conn.Open();
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        protected DatabaseTest()
        {
            // The tables are emptied and the cache cleared, so no rows or cached settings and
            // licence results from an earlier test leak into the next one.
            Execute(Provider, "DELETE FROM GalmeZaPortalCookie; DELETE FROM GalmeZaPortalSetting; DELETE FROM GalmeZaLicense; DELETE FROM GalmeZaInstance;");
            DataCache.ClearCache();
        }

        public void Dispose()
        {
            // Later code then sees no request until a test calls Request.
            HttpContext.Current = null;
        }

        /// <summary>A request by the user (null: anonymous) carrying the cookie header.</summary>
        protected static HttpContext Request(string user, string cookieHeader = null)
        {
            HttpContext.Current = null; // HttpCookie reads web configuration while a context is set (Mono)
            var context = new HttpContext(new HttpRequest("", "http://localhost/DesktopModules/GalmeZa/Service.asmx", ""), new HttpResponse(new StringWriter()));
            if (cookieHeader != null)
            {
                var headers = context.Request.Headers;
                // The headers of a constructed request are read-only, so reflection clears the
                // collection's IsReadOnly flag before the raw Cookie header is set.
                typeof(System.Collections.Specialized.NameObjectCollectionBase).GetProperty("IsReadOnly", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(headers, false, null);
                headers["Cookie"] = cookieHeader;
                // The same cookies are also added to Request.Cookies. Each pair splits at its
                // first '=' only, so "GalmeZa_portal_0=0,2" keeps the value "0,2". Names are
                // trimmed; a pair without '=' gets an empty value.
                foreach (var pair in cookieHeader.Split(';'))
                {
                    var parts = pair.Split(new[] { '=' }, 2);
                    context.Request.Cookies.Add(new HttpCookie(parts[0].Trim(), parts.Length > 1 ? parts[1] : ""));
                }
            }
            HttpContext.Current = context;
            // An identity with an empty name is unauthenticated, which makes it an anonymous
            // caller. No roles are given, so access depends only on the user name.
            Thread.CurrentPrincipal = user == null
                ? new GenericPrincipal(new GenericIdentity(""), new string[0])
                : new GenericPrincipal(new GenericIdentity(user), new string[0]);
            return context;
        }

        /// <summary>Saves settings for the portal, as the settings screen does, defaults cookies included.</summary>
        protected static GDPRCookieConsentPortalSetting SaveSettings(int portalId)
        {
            // These fixed texts, TopLeft and Session, are what the template tests expect to see
            // rendered.
            var setting = new GDPRCookieConsentPortalSetting
            {
                PortalId = portalId,
                Message = "We use cookies",
                ContinueButtonText = "Continue",
                CookiePolicyButtonText = "Policy",
                SettingsButtonText = "Settings",
                CookiePolicyHelpText = "Help",
                StrictlyNeccessaryCookieText = "Necessary text",
                PerformanceCookieText = "Performance text",
                FunctionalCookieText = "Functional text",
                TargetingCookieText = "Targeting text",
                GoogleAnalyticCode = "ga('send')",
                Template = "Default.cshtml",
                NoticePositionId = (int)CookieNoticePosition.TopLeft,
                CookieTypeId = (int)CookieType.Session,
            };
            // The setting is saved first, because the default cookies are attached to the saved
            // setting through its PortalSettingId.
            setting.Save();
            GDPRCookieConsentPortalCookie.LoadPortalDefaultCookies(setting);
            return setting;
        }
    }
}
