/*
 * Checks the generated record classes against a database. One test saves a portal's settings,
 * reads them back and updates them. Another reads a license through an explicit connection string
 * and provider name, then saves it. A third checks which default cookies a saved setting owns.
 * Each test builds its data with SaveSettings or a new record and checks it through the static
 * SingleOrDefault and All queries, so a save that inserted instead of updating would show up as an
 * extra row.
 */
using System.Linq;
using GalmeZa.BLL.License;
using GalmeZa.Data;
using Xunit;

namespace GalmeZa.Tests
{
    public class DataTests : DatabaseTest
    {
        [Fact]
        public void SettingsAreSavedReadBackAndUpdated()
        {
            var saved = SaveSettings(3);
            // A key above zero shows that the save wrote the generated key back onto the returned
            // object.
            Assert.True(saved.PortalSettingId > 0);

            var read = GDPRCookieConsentPortalSetting.SingleOrDefault(x => x.PortalId == 3);
            Assert.Equal(saved.PortalSettingId, read.PortalSettingId);
            Assert.Equal("We use cookies", read.Message);
            Assert.Equal("Targeting text", read.TargetingCookieText);
            Assert.Equal(CookieNoticePosition.TopLeft, read.NoticePosition);
            Assert.Equal(CookieType.Session, read.CookieType);
            Assert.Null(read.CookiePolicyTabId);
            Assert.False(read.AutoAcceptCookiesByDefault);

            // Changes a nullable number from null, a boolean and a string, so the update has to
            // write each kind of column.
            read.CookiePolicyTabId = 7;
            read.AutoAcceptCookiesByDefault = true;
            read.Message = "Changed";
            read.Save();

            var again = GDPRCookieConsentPortalSetting.SingleOrDefault(x => x.PortalId == 3);
            Assert.Equal(7, again.CookiePolicyTabId);
            Assert.True(again.AutoAcceptCookiesByDefault);
            Assert.Equal("Changed", again.Message);
            // Exactly one row remains, which proves that Save on a record that was read back
            // updated its row instead of inserting a copy.
            Assert.Single(GDPRCookieConsentPortalSetting.All().ToList());
        }

        [Fact]
        public void RecordReadThroughAConnectionStringIsUpdatedNotCopied()
        {
            // With an empty SchemaName, the stub's QualifiedName gives just "[" + table name +
            // "]", with no owner prefix.
            Assert.Equal("", new GDPRCookieConsentLicenseTable(SiteSqlServerDB.DefaultDataProvider).SchemaName);
            var license = new GDPRCookieConsentLicense { LicenseType = (int)LicenseManager.LicenseType.Portal, SerialNumber = "S-1" };
            // The test next reads the record back by its Id and expects one row in All, so it
            // relies on this call having stored the record.
            license.GenerateLicenseAuthenticator();

            // Reads through a connection string and provider name given by the caller, not through
            // the default provider.
            var read = GDPRCookieConsentLicense.SingleOrDefault(l => l.Id == license.Id, SiteSqlServerDB.DefaultDataProvider.ConnectionString, "Mono.Data.Sqlite");
            read.Version = 2;
            read.Save();

            // A single row that holds the new version means that the record read this way was
            // updated in place, not saved as a second row.
            Assert.Equal(2, GDPRCookieConsentLicense.All().ToList().Single().Version);
        }

        [Fact]
        public void DefaultCookiesAreRegisteredWithTheirTypes()
        {
            var setting = SaveSettings(4);

            var cookies = setting.AllPortalCookies;
            // The names are sorted ordinally, so the check does not depend on registration order;
            // '.' sorts before capitals, which sort before '_', which sorts before lower case.
            Assert.Equal(
                new[] { ".ASPXANONYMOUS", ".DOTNETNUKE", "GalmeZa_portal_4", "LastPageId", "__RequestVerificationToken", "authentication", "dnn_IsMobile", "language", "userBrowsingCookie" },
                setting.GetPortalCookies(CookieTypeEnum.StrictlyNecessary).Select(c => c.CookieName).OrderBy(n => n, System.StringComparer.Ordinal));
            Assert.Equal(new[] { "_ga", "_gat", "_gid" }, setting.GetPortalCookies(CookieTypeEnum.Functional).Select(c => c.CookieName));
            // The 9 strictly necessary and 3 functional names make 12, so no other type has a
            // default cookie.
            Assert.Equal(12, cookies.Count);
            Assert.All(cookies, c => Assert.Equal(setting.PortalSettingId, c.PortalSettingId));
        }
    }
}
