/*
 * Checks the cookie-name rules and matching in CookieCleaner, and renders the default Razor
 * template from a hand-built model. The model is created with the settings that SaveSettings
 * stores.
 */
using System.Dynamic;
using GalmeZa.BLL;
using Xunit;

namespace GalmeZa.Tests
{
    public class TemplateAndRuleTests : DatabaseTest
    {
        [Fact]
        public void CookieNamesAllowAWildcardOnlyAtTheEnd()
        {
            // Names may use letters, digits, '-', '.' and '_', plus one trailing '*' after at
            // least one other character. A bare '*', an inner or doubled '*', ';' and non-ASCII
            // letters are refused.
            Assert.True(CookieCleaner.IsValidCookieName("_ga"));
            Assert.True(CookieCleaner.IsValidCookieName("a-b.c_1"));
            Assert.True(CookieCleaner.IsValidCookieName("_ga_*"));
            Assert.False(CookieCleaner.IsValidCookieName("*"));
            Assert.False(CookieCleaner.IsValidCookieName("a*b"));
            Assert.False(CookieCleaner.IsValidCookieName("a**"));
            Assert.False(CookieCleaner.IsValidCookieName("a;b"));
            Assert.False(CookieCleaner.IsValidCookieName("café"));
        }

        [Fact]
        public void RegisteredNamesMatchExactlyOrByPrefix()
        {
            // A registered name matches exactly or, when it ends in '*', by prefix. The comparison
            // is case-sensitive, and a name without '*' never matches longer names.
            Assert.True(CookieCleaner.Matches(new[] { "_ga" }, "_ga"));
            Assert.True(CookieCleaner.Matches(new[] { "x", "_ga*" }, "_ga_123"));
            Assert.False(CookieCleaner.Matches(new[] { "_ga" }, "_ga_123"));
            Assert.False(CookieCleaner.Matches(new[] { "_GA*" }, "_ga"));
        }

        [Fact]
        public void TemplateRendersTheModel()
        {
            var settings = SaveSettings(0);
            settings.Message = "Cookies <b>here</b>";
            // The template reads these members from the model, so an ExpandoObject stands in for
            // the model the view builds.
            dynamic model = new ExpandoObject();
            model.Settings = settings;
            model.CookieName = "GalmeZa_portal_0";
            model.ServicePath = "/DesktopModules/GalmeZa/Service.asmx";
            model.PortalId = 0;
            model.CookiePolicyUrl = "";

            Assert.Contains("Default.cshtml", RazorUtility.GetAllTemplates());
            Assert.True(RazorUtility.TemplateExists("Default.cshtml"));
            Assert.False(RazorUtility.TemplateExists("Gone.cshtml"));
            string html = RazorUtility.RenderRazorScript("Default.cshtml", model);

            // The message is HTML-encoded. TopLeft and Session come from the stored settings.
            Assert.Contains("Cookies &lt;b&gt;here&lt;/b&gt;", html);
            Assert.Contains("class=\"galmeza-consent galmeza-TopLeft\"", html);
            Assert.Contains("data-cookie-name=\"GalmeZa_portal_0\"", html);
            Assert.Contains("data-cookie-type=\"Session\"", html);
            Assert.Contains("Targeting text", html);
            // An empty policy address leaves out the policy link; setting one renders it with the
            // policy button text.
            Assert.DoesNotContain("galmeza-policy", html);

            model.CookiePolicyUrl = "/Default.aspx?tabid=2";
            html = RazorUtility.RenderRazorScript("Default.cshtml", model);
            Assert.Contains("href=\"/Default.aspx?tabid=2\">Policy</a>", html);
        }
    }
}
