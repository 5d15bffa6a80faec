/*
 * Calls Service methods directly, without HTTP. Request sets up HttpContext.Current and the thread
 * principal for each caller, and SaveSettings prepares a portal with its 12 default cookies. The
 * tests cover several rules. Only administrators may manage cookies, and settings must exist
 * first. Names and types are validated, and a whole batch is refused if any entry is invalid. A
 * portal cannot touch another portal's cookie. Scanning suggests each unregistered cookie the
 * browser sent once. Expiring a category clears only the cookies the browser actually sent.
 */
using System;
using System.Linq;
using GalmeZa.BLL.DTO;
using GalmeZa.Data;
using Xunit;

namespace GalmeZa.Tests
{
    public class ServiceTests : DatabaseTest
    {
        private readonly Service service = new Service();

        [Fact]
        public void AdministratorAddsEditsAndDeletesACookie()
        {
            SaveSettings(0);
            Request("admin");

            // Id 0 adds a new cookie, and an existing Id edits it. An empty string means success.
            Assert.Equal("", service.SaveCookie(0, 0, "tracker", (int)CookieTypeEnum.Performance));
            var added = service.LoadCookies(0).Single(c => c.CookieName == "tracker");
            Assert.Equal("Performance", added.CookieType);

            Assert.Equal("", service.SaveCookie(0, added.CookieId, "tracker_*", (int)CookieTypeEnum.Targeting));
            var edited = service.LoadCookies(0).Single(c => c.CookieId == added.CookieId);
            Assert.Equal("tracker_*", edited.CookieName);
            Assert.Equal((int)CookieTypeEnum.Targeting, edited.CookieTypeId);
            // 12 default cookies plus the one added make 13.
            Assert.Equal(13, service.LoadCookies(0).Length);

            Assert.Equal("", service.DeleteCookie(0, added.CookieId));
            Assert.DoesNotContain(service.LoadCookies(0), c => c.CookieId == added.CookieId);
            // Deleting an Id that is already gone returns a message instead of throwing.
            Assert.Equal("Cookie does not exist", service.DeleteCookie(0, added.CookieId));
        }

        [Fact]
        public void AnotherPortalsCookieIsNeitherChangedNorDeleted()
        {
            var owner = SaveSettings(0);
            SaveSettings(1);
            Request("admin");
            var ga = service.LoadCookies(0).Single(c => c.CookieName == "_ga");

            // Portal 1 cannot delete portal 0's cookie. Saving with that Id still succeeds, but it
            // creates a new "renamed" cookie under portal 1 and leaves portal 0's row untouched.
            Assert.Equal("Cookie does not exist", service.DeleteCookie(1, ga.CookieId));
            Assert.Equal("", service.SaveCookie(1, ga.CookieId, "renamed", (int)CookieTypeEnum.Targeting));

            var kept = GDPRCookieConsentPortalCookie.SingleOrDefault(c => c.CookieId == ga.CookieId);
            Assert.Equal("_ga", kept.CookieName);
            Assert.Equal(owner.PortalSettingId, kept.PortalSettingId);
            Assert.Contains(service.LoadCookies(1), c => c.CookieName == "renamed");
        }

        [Fact]
        public void OnlyAdministratorsMayManageCookies()
        {
            SaveSettings(0);
            // Both a logged-in non-administrator and an anonymous caller are refused by every
            // management method, even when they send cookies. Only portal 0's 12 defaults remain
            // afterwards.
            foreach (var user in new[] { "visitor", null })
            {
                Request(user, "_ga=1");
                Assert.Equal("Not authorized!", Assert.Throws<Exception>(() => service.LoadCookies(0)).Message);
                Assert.Equal("Not authorized!", Assert.Throws<Exception>(() => service.SaveCookie(0, 0, "x", 1)).Message);
                Assert.Equal("Not authorized!", Assert.Throws<Exception>(() => service.DeleteCookie(0, 1)).Message);
                Assert.Equal("Not authorized!", Assert.Throws<Exception>(() => service.ScanCookies(0)).Message);
                Assert.Equal("Not authorized!", Assert.Throws<Exception>(() => service.SaveCookies(0, new[] { new CookieDto { CookieName = "x" } })).Message);
            }
            Assert.Equal(12, GDPRCookieConsentPortalCookie.All().Count());
        }

        [Fact]
        public void SaveCookieRefusesEmptyAndInvalidNames()
        {
            Request("admin");
            // Before any settings exist, the settings check comes first and is reported before the
            // name is looked at.
            Assert.Equal("Please complete the module settings first", service.SaveCookie(0, 0, "tracker", 1));
            SaveSettings(0);

            Assert.Equal("Please enter a name for the cookie", service.SaveCookie(0, 0, "", 1));
            // A space in the name and a leading wildcard are both refused, and nothing is added.
            Assert.StartsWith("The cookie name is not valid.", service.SaveCookie(0, 0, "my cookie", 1));
            Assert.StartsWith("The cookie name is not valid.", service.SaveCookie(0, 0, "*ga", 1));
            Assert.Equal(12, GDPRCookieConsentPortalCookie.All().Count());
        }

        [Fact]
        public void SaveCookiesChecksTheWholeBatchAndSkipsDuplicates()
        {
            Request("admin");
            var fresh = new CookieDto { CookieName = "fresh", CookieTypeId = 1 };
            // An empty batch is refused before the settings are checked.
            Assert.Equal("Please select at least one cookie", service.SaveCookies(0, new CookieDto[0]));
            Assert.Equal("Please complete the module settings first", service.SaveCookies(0, new[] { fresh }));

            SaveSettings(0);
            // Every invalid entry is named, joined by ", ": a bad name, a null entry (which gives
            // an empty name) and the unknown type 9. Because the batch is refused whole, even the
            // valid "fresh" is not stored.
            Assert.Equal("Invalid cookie name or type: bad name, , typed",
                service.SaveCookies(0, new[] { fresh, new CookieDto { CookieName = "bad name" }, null, new CookieDto { CookieName = "typed", CookieTypeId = 9 } }));
            Assert.Equal(12, GDPRCookieConsentPortalCookie.All().Count());

            // Within a batch, the first entry for a name wins (fresh keeps type 1). A name already
            // registered keeps its stored type (_ga stays Functional). Only one cookie is added.
            Assert.Equal("", service.SaveCookies(0, new[] { fresh, new CookieDto { CookieName = "fresh", CookieTypeId = 3 }, new CookieDto { CookieName = "_ga", CookieTypeId = 3 } }));
            var cookies = service.LoadCookies(0);
            Assert.Equal(13, cookies.Length);
            Assert.Equal(1, cookies.Single(c => c.CookieName == "fresh").CookieTypeId);
            Assert.Equal((int)CookieTypeEnum.Functional, cookies.Single(c => c.CookieName == "_ga").CookieTypeId);
        }

        [Fact]
        public void ScanSuggestsUnregisteredCookiesOnce()
        {
            // With no settings, the scan returns nothing.
            Request("admin", "_ga=1; _ga_ABC=2; _ga_DEF=3; custom=4; .DOTNETNUKE=5; GalmeZa_portal_0=0,2");
            Assert.Empty(service.ScanCookies(0));

            SaveSettings(0);
            // From the sent cookies, _ga is already registered, and .DOTNETNUKE and the consent
            // cookie are not suggested. _ga_ABC and _ga_DEF share the suggestion _ga_*, which is
            // reported once for the first of them, so 2 results remain.
            var found = service.ScanCookies(0);

            Assert.Equal(2, found.Length);
            Assert.Equal("custom", found[0].CookieName);
            Assert.Equal("custom", found[0].SuggestedName);
            Assert.False(found[0].IsKnown);
            Assert.Equal("_ga_ABC", found[1].CookieName);
            Assert.Equal("_ga_*", found[1].SuggestedName);
            Assert.Equal((int)CookieTypeEnum.Functional, found[1].SuggestedTypeId);
            Assert.True(found[1].IsKnown);

            // Once _ga_* is registered, both of its matches drop out of the scan.
            service.SaveCookie(0, 0, "_ga_*", (int)CookieTypeEnum.Functional);
            Assert.Equal(new[] { "custom" }, service.ScanCookies(0).Select(c => c.CookieName));
        }

        [Fact]
        public void ExpireCookiesExpiresTheCategorysCookiesTheBrowserSent()
        {
            SaveSettings(0);
            Request("admin");
            service.SaveCookie(0, 0, "_ga_*", (int)CookieTypeEnum.Functional);
            // The expiry runs as an anonymous visitor, so visitors may call it.
            var context = Request(null, "_ga_X1=1; _gid=2; keep=3; language=en");

            var listed = service.ExpireCookies(0, "Functional");

            // The answer lists all registered Functional names, whether or not they were sent.
            Assert.Equal(new[] { "_ga", "_ga_*", "_gat", "_gid" }, listed.Select(c => c.CookieName));
            var sent = context.Response.Cookies;
            // Only sent cookies that match a registered name get an expired cookie on the
            // response: _ga_X1 through the wildcard and _gid exactly. The keys are sorted because
            // the order of the collection is not relied on.
            Assert.Equal(new[] { "_ga_X1", "_gid" }, sent.AllKeys.OrderBy(k => k, StringComparer.Ordinal));
            Assert.True(sent["_gid"].Expires < DateTime.Now);
            // The expired cookie carries no value; the test treats a null value as empty.
            Assert.Equal("", sent["_gid"].Value ?? "");
            // A portal without settings expires and lists nothing.
            Assert.Empty(service.ExpireCookies(5, "Functional"));
        }
    }
}
