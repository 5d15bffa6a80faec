/*
 * Script-callable web methods for the cookie consent client and admin pages. CurrentUser and
 * IsCurrentUserAdmin find the signed-in user from the thread principal. The delete, save and load
 * methods throw unless that user is in the given portal's Administrators role. LicenseStatus
 * reports the portal's license state, and ExpireCookies removes the browser's cookies of one type.
 * Writes clear the cache entry keyed by the portal setting id, so later reads see the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Services;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Users;
using GalmeZa.BLL.DTO;
using GalmeZa.Data;
using GalmeZa.BLL.License;

namespace GalmeZa
{
    /// <summary>
    /// Summary description for Service
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class Service : System.Web.Services.WebService
    {
        protected UserInfo CurrentUser(int portalId)
        {
            if (Thread.CurrentPrincipal.Identity.IsAuthenticated)
            {
                // The name is looked up within the given portal, so the role check uses that
                // portal's user record.
                return UserController.GetUserByName(portalId, Thread.CurrentPrincipal.Identity.Name);
            }

            return null; // Ajax call was made unauthenticated...
        }

        protected bool IsCurrentUserAdmin(int portalId)
        {
            // Check for current user session (being that this is an ajax call, it is important to user current session information rather than the native ModuleContext/PortalSettings.. )
            var user = this.CurrentUser(portalId);
            // An anonymous call, or a name with no user in that portal, counts as not admin.
            if (user == null || !user.IsInRole("Administrators"))
            {
                return false;
            }
            return true;
        }

        [WebMethod]
        public LicenseStatusDto LicenseStatus(int portalId)
        {

            var result = new LicenseStatusDto();
            // LicenseType 1000 is reported as trial and 1 as developer, each with whole days left
            // until expiry; any other type is licensed. For example, an expiry 3 days 20 hours
            // away gives 3, and because Days truncates toward zero, a past expiry gives 0 or a
            // negative number.
            if (LicenseManager.IsLicensed(portalId))
            {
                var license = LicenseManager.GetLicense(portalId);
                if (license.LicenseType == 1000)
                {
                    result.Status = "trial";
                    if (license.LicenseExpiry.HasValue)
                    {
                        result.RemainingTrial = (license.LicenseExpiry.Value - DateTime.Now).Days;
                    }
                }
                else if (license.LicenseType == 1)
                {
                    result.Status = "developer";
                    if (license.LicenseExpiry.HasValue)
                    {
                        result.RemainingTrial = (license.LicenseExpiry.Value - DateTime.Now).Days;
                    }
                }
                else
                {
                    result.Status = "licensed";
                }
            }
            else
            {
                result.Status = "unlicensed";
            }
            return result;
        }

        [WebMethod]
        public string DeleteCookie(int portalId, int cookieId)
        {
            if (!IsCurrentUserAdmin(portalId))
            {
                throw new Exception("Not authorized!");
            }
            // Only a cookie of the caller's own portal is found
            var setting = GDPRCookieConsentPortalSetting.SingleOrDefault(x => x.PortalId == portalId);
            // With no settings row, existing stays null and the cookie is reported missing;
            // otherwise both the id and the portal's setting must match.
            var existing = setting == null ? null : GDPRCookieConsentPortalCookie.SingleOrDefault(x => x.CookieId == cookieId && x.PortalSettingId == setting.PortalSettingId);
            if (existing == null)
            {
                return "Cookie does not exist";
            }
            existing.Delete();
            // Removes the cached entry for this setting so the next read reflects the deletion.
            DataCache.ClearCache($"NDA_Cookie_Consent_{existing.PortalSettingId}");
            return "";
        }

        [WebMethod]
        public string SaveCookie(int portalId, int cookieId, string cookieName, int cookieTypeId)
        {
            if (!IsCurrentUserAdmin(portalId))
            {
                throw new Exception("Not authorized!");
            }
            // An empty return means success; any other string is a message for the caller.
            if (string.IsNullOrEmpty(cookieName))
            {
                return "Please enter a name for the cookie";
            }
            var setting = GDPRCookieConsentPortalSetting.SingleOrDefault(x => x.PortalId == portalId);
            if (setting == null)
            {
                return "Please complete the module settings first";
            }
            // An id with no match among this setting's cookies creates a new cookie, so this call
            // both adds and updates.
            var existing = GDPRCookieConsentPortalCookie.SingleOrDefault(x => x.CookieId == cookieId && x.PortalSettingId == setting.PortalSettingId);
            if (existing == null)
            {

                existing = new GDPRCookieConsentPortalCookie();
            }
            existing.CookieName = cookieName;
            existing.CookieTypeId = cookieTypeId;
            // Always set from the caller's portal setting, which ties the cookie to that portal.
            existing.PortalSettingId = setting.PortalSettingId;
            existing.Save();
            DataCache.ClearCache($"NDA_Cookie_Consent_{existing.PortalSettingId}");
            return "";
        }

        [WebMethod]
        public CookieDto[] ExpireCookies(int portalId, string cookieType)
        {
            IList<CookieDto> result = new List<CookieDto>();
            var setting = GDPRCookieConsentPortalSetting.SingleOrDefault(x => x.PortalId == portalId);
            if (setting != null)
            {
                var cookies = setting.GetPortalCookies((CookieTypeEnum)Enum.Parse(typeof(CookieTypeEnum), cookieType));
                foreach (var cookie in cookies)
                {
                    var browserCookie = HttpContext.Current.Request.Cookies[cookie.CookieName];
                    if (browserCookie != null)
                    {
                        browserCookie.Expires = DateTime.Now.AddDays(-10);
                        browserCookie.Value = null;

                        // SetCookie replaces any cookie of the same name already on the response.
                        HttpContext.Current.Response.SetCookie(browserCookie);
                    }

                    result.Add(new CookieDto()
                    {
                        CookieId = cookie.CookieId,
                        CookieName = cookie.CookieName,
                        CookieTypeId = cookie.CookieTypeId
                    });
                }
            }

            return result.ToArray();
        }

        [WebMethod]
        public CookieDto[] LoadCookies(int portalId)
        {
            if (!IsCurrentUserAdmin(portalId))
            {
                throw new Exception("Not authorized!");
            }
            // With no settings row, the result is an empty array rather than null.
            IList<CookieDto> result = new List<CookieDto>();
            var setting = GDPRCookieConsentPortalSetting.SingleOrDefault(x => x.PortalId == portalId);
            if (setting != null)
            {
                foreach (var cookies in setting.AllPortalCookies)
                {
                    result.Add(new CookieDto
                    {
                        CookieId = cookies.CookieId,
                        CookieName = cookies.CookieName,
                        CookieTypeId = cookies.CookieTypeId
                    });
                }
            }

            return result.ToArray();
        }
    }
}
