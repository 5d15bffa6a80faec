/*
 * Runs the site in a real process and drives the admin screens over HTTP. Each test starts its own
 * Host in a using block, so its site folder and process are gone afterwards. Browsers from host.As
 * log in as "admin" or "visitor" and keep separate cookies. Pages are checked by matching
 * fragments of the rendered HTML. Service.asmx calls answer JSON whose "d" member is an empty
 * string on success and holds the message text otherwise. Web Forms screens are driven by posting
 * back the last page with changed fields.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace GalmeZa.Tests.Http
{
    /// <summary>The admin shell and screens, over HTTP, as the administrator.</summary>
    public class AdminTests
    {
        /// <summary>
        /// The edit control of module 1 on tab 1, so rendered ids start with "module1_" and form
        /// names with "module1$". Tests append pageid to choose the screen.
        /// </summary>
        private const string Admin = "Default.aspx?tabid=1&ctl=Edit&mid=1";

        [Fact]
        public void ShellLoadsTheScreenThatPageidNames()
        {
            using (var host = new Host())
            {
                var admin = host.As("admin");

                var license = admin.Get(Admin + "&pageid=AdminLicense");
                Assert.Contains("id=\"module1_liLicense\" class=\"active\"", license);
                Assert.Contains("<span id=\"module1_AdminLicense_lblHeader\">License</span>", license);
                Assert.Contains("id=\"module1_hypReturn\" class=\"btn btn-default\" href=\"/Default.aspx?tabid=1\"", license);
                Assert.Contains(">Purchase a licence</a>", license);
                // Links to the other screens keep the edit URL and encode "&" as "&amp;" in the
                // HTML.
                Assert.Contains("href=\"/Default.aspx?tabid=1&amp;ctl=Edit&amp;mid=1&amp;pageid=AdminTemplates\">Templates</a>", license);

                // A pageid that names no screen falls back to the settings screen.
                var unknown = admin.Get(Admin + "&pageid=Elsewhere");
                Assert.Contains("id=\"module1_liSettings\" class=\"active\"", unknown);
                Assert.Contains("module1_AdminSettings_lnkSave", unknown);

                var visitor = host.As("visitor");
                // The visitor is not allowed in, so Browser follows the redirect, and Last holds
                // the login page's response, whose request URI is checked next.
                Assert.Contains("id=\"txtPassword\"", visitor.Get(Admin));
                Assert.Contains("Login.aspx", visitor.Last.RequestMessage.RequestUri.ToString());
            }
        }

        [Fact]
        public void CookiesAreListedAddedRenamedAndDeletedByTheAdministratorOnly()
        {
            using (var host = new Host())
            {
                // Posts the settings form once as the administrator before the cookie screens are
                // used.
                host.SaveSettings();
                var admin = host.As("admin");
                var screen = admin.Get(Admin + "&pageid=AdminCookieManagement");
                Assert.Contains("<option value=\"2\">Functional</option>", screen);
                Assert.Contains("id=\"module1_AdminCookieManagement_txtCookieName\"", screen);
                Assert.Contains("data-service-path=\"/DesktopModules/GalmeZa/Service.asmx\" data-portal-id=\"0\"", screen);

                // cookieId 0 asks for a new cookie. The empty "d" string is success, and the reply
                // carries no id.
                Assert.Equal("{\"d\":\"\"}", admin.Call("SaveCookie", "{\"portalId\":0,\"cookieId\":0,\"cookieName\":\"tracker\",\"cookieTypeId\":3}"));
                // Because SaveCookie returns no id, the new cookie's id is taken from the
                // LoadCookies JSON, and an empty match would fail the next assert.
                var id = Regex.Match(admin.Call("LoadCookies", "{\"portalId\":0}"), "\"CookieId\":(\\d+),\"CookieName\":\"tracker\"").Groups[1].Value;
                Assert.NotEqual("", id);
                // Saving with an existing id renames that cookie rather than adding one. A name
                // ending in "*" is accepted.
                Assert.Equal("{\"d\":\"\"}", admin.Call("SaveCookie", "{\"portalId\":0,\"cookieId\":" + id + ",\"cookieName\":\"tracker_*\",\"cookieTypeId\":3}"));
                Assert.Contains("\"CookieId\":" + id + ",\"CookieName\":\"tracker_*\",\"CookieTypeId\":3,\"CookieType\":\"Targeting\"", admin.Call("LoadCookies", "{\"portalId\":0}"));
                // An empty name is refused with a message in "d" instead of an empty string.
                Assert.Equal("{\"d\":\"Please enter a name for the cookie\"}", admin.Call("SaveCookie", "{\"portalId\":0,\"cookieId\":0,\"cookieName\":\"\",\"cookieTypeId\":3}"));

                var visitor = host.As("visitor");
                // The refusal arrives as an error body with HTTP status 500, not as a "d" message.
                Assert.Contains("Not authorized!", visitor.Call("DeleteCookie", "{\"portalId\":0,\"cookieId\":" + id + "}"));
                Assert.Equal(500, (int)visitor.Last.StatusCode);

                // The administrator's delete with the same id succeeds, and the cookie is then
                // absent from the list.
                Assert.Equal("{\"d\":\"\"}", admin.Call("DeleteCookie", "{\"portalId\":0,\"cookieId\":" + id + "}"));
                Assert.DoesNotContain("tracker", admin.Call("LoadCookies", "{\"portalId\":0}"));
            }
        }

        [Fact]
        public void ScanSuggestsTheBrowsersCookiesAndRegistersTheChosenOnes()
        {
            using (var host = new Host())
            {
                host.SaveSettings();
                var admin = host.As("admin");
                // Cookies set directly on the browser go out in the Cookie header, so the scan
                // sees them as if the site had set them.
                admin.Cookies["_ga_XYZ123"] = "GS1";
                admin.Cookies["shop_basket"] = "3";

                var found = admin.Call("ScanCookies", "{\"portalId\":0}");
                // A name that the server recognises is suggested as a "*" pattern of type 2 with
                // IsKnown true. An unknown name keeps its own name, with type 0 and IsKnown false.
                Assert.Contains("{\"CookieName\":\"_ga_XYZ123\",\"SuggestedName\":\"_ga_*\",\"SuggestedTypeId\":2,\"IsKnown\":true}", found);
                Assert.Contains("{\"CookieName\":\"shop_basket\",\"SuggestedName\":\"shop_basket\",\"SuggestedTypeId\":0,\"IsKnown\":false}", found);
                Assert.DoesNotContain(".DOTNETNUKE", found);

                Assert.Equal("{\"d\":\"\"}", admin.Call("SaveCookies", "{\"portalId\":0,\"cookies\":[{\"CookieName\":\"_ga_*\",\"CookieTypeId\":2}]}"));
                Assert.Contains("\"CookieName\":\"_ga_*\",\"CookieTypeId\":2", admin.Call("LoadCookies", "{\"portalId\":0}"));
                // Once "_ga_*" is registered, the scan no longer lists "_ga_XYZ123", so cookies
                // covered by a registered name drop out of the suggestions.
                Assert.DoesNotContain("_ga_XYZ123", admin.Call("ScanCookies", "{\"portalId\":0}"));
            }
        }

        [Fact]
        public void TemplateIsEditedSavedAndDuplicated()
        {
            using (var host = new Host())
            {
                var admin = host.As("admin");
                var url = Admin + "&pageid=AdminTemplates";
                // The templates live under this host's temporary site folder, so edits and copies
                // vanish with the host.
                var templates = Path.Combine(host.Site, "DesktopModules", "GalmeZa", "Templates");
                var screen = admin.Get(url);
                Assert.Contains("<option selected=\"selected\" value=\"Templates\">Templates</option>", screen);
                // The template's Razor source appears HTML-encoded inside the page. FormFields
                // decodes it when the form is posted back.
                Assert.Contains("data-cookie-name=&quot;@Model.CookieName&quot;", screen);

                // Posts the form from the last page with new text in the editor. __EVENTTARGET
                // names the save link, as a Web Forms link postback does.
                var saved = admin.Submit(url, screen, new Dictionary<string, string>
                {
                    { "module1$AdminTemplates$txtContent", "<div class=\"edited\">@Model.CookieName</div>" },
                    { "__EVENTTARGET", "module1$AdminTemplates$lnkSave" },
                });
                Assert.Contains("The file has been saved.", saved);
                // The file shown first, and so saved, is Default.cshtml.
                Assert.Equal("<div class=\"edited\">@Model.CookieName</div>", File.ReadAllText(Path.Combine(templates, "Default.cshtml")));

                var duplicated = admin.Submit(url, saved, new Dictionary<string, string> { { "__EVENTTARGET", "module1$AdminTemplates$lnkDuplicate" } });
                Assert.Contains("The file has been duplicated.", duplicated);
                // The copy is named "(copy) " plus the original name and holds the saved text.
                Assert.Equal("<div class=\"edited\">@Model.CookieName</div>", File.ReadAllText(Path.Combine(templates, "(copy) Default.cshtml")));
                // Option values are paths, and after duplicating, the copy is the selected file.
                Assert.Matches("<option selected=\"selected\" value=\"[^\"]*\\(copy\\) Default.cshtml\">", duplicated);
                // The pattern needs "/Default.cshtml" straight after a slash, so it picks the
                // original and not "(copy) Default.cshtml". Duplicating the original again must
                // avoid the existing copy, giving "(copy) (copy) Default.cshtml".
                var again = admin.Submit(url, duplicated, new Dictionary<string, string>
                {
                    { "module1$AdminTemplates$ddlSelectedFile", Regex.Match(duplicated, "value=\"([^\"]*/Default.cshtml)\"").Groups[1].Value },
                    { "__EVENTTARGET", "module1$AdminTemplates$lnkDuplicate" },
                });
                Assert.Contains("The file has been duplicated.", again);
                Assert.True(File.Exists(Path.Combine(templates, "(copy) (copy) Default.cshtml")));

                // Changing the file-type list and naming it as the event target switches the
                // screen to the CSS files.
                var styles = admin.Submit(url, again, new Dictionary<string, string>
                {
                    { "module1$AdminTemplates$ddlFileType", "CSS" },
                    { "__EVENTTARGET", "module1$AdminTemplates$ddlFileType" },
                });
                Assert.Contains("GalmeZa.css</option>", styles);
                Assert.Contains(".galmeza-BottomFullWidth", styles);
            }
        }

        [Fact]
        public void LicenseScreenShowsTheTrialAndAnUnsignedUploadChangesNothing()
        {
            using (var host = new Host())
            {
                var admin = host.As("admin");
                var screen = admin.Get(Admin + "&pageid=AdminLicense");
                // The upload handler's path and the portal id reach the page's script as data
                // attributes.
                Assert.Contains("data-upload-path=\"/DesktopModules/GalmeZa/LicenseUpload.ashx\" data-portal-id=\"0\"", screen);
                // {0} is a placeholder in the trial text, left unfilled in the HTML.
                Assert.Contains("data-trial=\"Trial licence: {0} days left.\"", screen);
                // A fresh site reports the trial status with 13 days remaining.
                Assert.Equal("{\"d\":{\"Status\":\"trial\",\"RemainingTrial\":13}}", admin.Call("LicenseStatus", "{\"portalId\":0}"));

                // A multipart form with a portalId field and a license file whose XML has no
                // signature element.
                var upload = new MultipartFormDataContent();
                upload.Add(new StringContent("0"), "portalId");
                upload.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(
                    "<license><productName>GDPRCookieConsentViper</productName><licenseType>Portal</licenseType><serialNumber>U-1</serialNumber></license>")),
                    "license", "license.xml");
                // The handler reports success for the upload, but the unchanged trial status
                // afterwards shows that the license was not taken.
                Assert.Equal("File/s uploaded successfully!", admin.Post("DesktopModules/GalmeZa/LicenseUpload.ashx", upload));

                Assert.Equal("{\"d\":{\"Status\":\"trial\",\"RemainingTrial\":13}}", admin.Call("LicenseStatus", "{\"portalId\":0}"));
                Assert.Contains(">Purchase a licence</a>", admin.Get(Admin));
            }
        }
    }
}
