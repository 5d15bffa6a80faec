/*
 * Provides script-callable web methods that a portal's admin pages and consent banner use to read
 * the license status and to list, add, change, delete, scan and expire the cookies registered for
 * a portal. Each cookie method first looks up the portal's single settings record by portal id and
 * works only with cookies whose PortalSettingId matches it, so a settings record must exist before
 * any cookie can be stored. DeleteCookie, SaveCookie and SaveCookies clear the cache entry keyed
 * by the settings id after writing. Admin-only methods throw for callers outside the
 * Administrators role, while input problems come back as a message string and an empty string
 * means success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Script.Services;
using System.Threading;
using DotNetNuke.Entities.Users;
using DotNetNuke.Services.Localization;
using GalmeZa.Data;
using GalmeZa.BLL;
using GalmeZa.BLL.DTO;
using GalmeZa.BLL.License;

namespace GalmeZa
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class Service : System.Web.Services.WebService
    {
        /// <summary>
        /// Gets the current user after making sure the user has been authenticated
        /// </summary>
        protected UserInfo CurrentUser(int portalId)
        {
            // Unauthenticated callers get null. The principal's name is looked up in the given
            // portal, so the same login is resolved per portal.
            if (Thread.CurrentPrincipal.Identity.IsAuthenticated)
            {
                return UserController.GetUserByName(portalId, Thread.CurrentPrincipal.Identity.Name);
            }
            else
                return null;
        }

        protected bool IsCurrentUserAdmin(int portalId)
        {
            // Both a null user (an anonymous caller) and a user without the Administrators role
            // give false, which makes every guarded method throw.
            UserInfo dnnUserInfo = this.CurrentUser(portalId);
            if (dnnUserInfo == null || !dnnUserInfo.IsInRole("Administrators"))
                return false;
            else
                return true;
        }

        /// <summary>
        /// The status string depends on the license type: 1000 gives "trial", 1 gives "developer"
        /// and any other type gives "licensed". A missing license gives "unlicensed". Only the
        /// first two fill RemainingTrial, and only when an expiry is set.
        /// </summary>
        [WebMethod]
        public LicenseStatusDto LicenseStatus(int portalId)
        {
            LicenseStatusDto dto = new LicenseStatusDto();

            if (LicenseManager.IsLicensed(portalId))
            {
                GDPRCookieConsentLicense license = LicenseManager.GetLicense(portalId);
                if (license.LicenseType == 1000)
                {
                    dto.Status = "trial";
                    if (license.LicenseExpiry.HasValue)
                        dto.RemainingTrial = (license.LicenseExpiry.Value - DateTime.Now).Days;

                }
                else if (license.LicenseType == 1)
                {
                    dto.Status = "developer";
                    if (license.LicenseExpiry.HasValue)
                        dto.RemainingTrial = (license.LicenseExpiry.Value - DateTime.Now).Days;
                }
                else
                {
                    dto.Status = "licensed";
                }
            }
            else
            {
                dto.Status = "unlicensed";
            }

            return dto;
        }

        /// <summary>
        /// Returns an empty string once the cookie is deleted, or a message when no cookie with
        /// this id belongs to the portal. A missing settings record is treated like a missing
        /// cookie.
        /// </summary>
        [WebMethod()]
        public string DeleteCookie(int portalId, int cookieId)
        {
            if (!this.IsCurrentUserAdmin(portalId))
            {
                throw new Exception("Not authorized!");
            }

            // Only a cookie of the caller's own portal is found, so an id from another portal does
            // not exist here.
            GDPRCookieConsentPortalSetting ps = GDPRCookieConsentPortalSetting.SingleOrDefault(x => x.PortalId == portalId);
            GDPRCookieConsentPortalCookie cookie = ps == null ? null : GDPRCookieConsentPortalCookie.SingleOrDefault(x => x.CookieId == cookieId && x.PortalSettingId == ps.PortalSettingId);
            if (cookie == null)
                return "Cookie does not exist";
            else
            {
                // The cache key is built from the deleted cookie's PortalSettingId, which the
                // lookup guaranteed equals the portal's settings id.
                cookie.Delete();
                // Clear portal cache
                DotNetNuke.Common.Utilities.DataCache.ClearCache(String.Format("NDA_Cookie_Consent_{0}", cookie.PortalSettingId));
                return "";
            }
        }

        /// <summary>
        /// Inserts or updates one cookie and returns an empty string on success. The name is
        /// checked before any lookup, so an empty or invalid name is rejected even when the portal
        /// has no settings yet.
        /// </summary>
        [WebMethod()]
        public string SaveCookie(int portalId, int cookieId, string cookieName, int cookieTypeId)
        {
            if (!this.IsCurrentUserAdmin(portalId))
            {
                throw new Exception("Not authorized!");
            }

            // A null name and an empty name both get the first message. Any other name goes to
            // CookieCleaner.IsValidCookieName.
            if (string.IsNullOrEmpty(cookieName))
                return "Please enter a name for the cookie";
            else if (!CookieCleaner.IsValidCookieName(cookieName))
                return "The cookie name is not valid. Use letters, numbers and - _ . only; a * is only allowed at the end as a wildcard.";
            else
            {
                GDPRCookieConsentPortalSetting ps = GDPRCookieConsentPortalSetting.SingleOrDefault(x => x.PortalId == portalId);
                if (ps == null)
                    return "Please complete the module settings first";
                GDPRCookieConsentPortalCookie cookie = GDPRCookieConsentPortalCookie.SingleOrDefault(x => x.CookieId == cookieId && x.PortalSettingId == ps.PortalSettingId);
                // An id with no matching record in the caller's portal (for example 0, or another
                // portal's cookie) creates a new cookie, so this method both inserts and updates.
                if (cookie == null)
                {
                    cookie = new GDPRCookieConsentPortalCookie();
                }
                // An existing cookie keeps its PortalSettingId, because the lookup matched on it.
                // A new cookie gets attached to the caller's portal here.
                cookie.CookieName = cookieName;
                cookie.CookieTypeId = cookieTypeId;
                cookie.PortalSettingId = ps.PortalSettingId;
                cookie.Save();
                // Clear portal cache
                DotNetNuke.Common.Utilities.DataCache.ClearCache(String.Format("NDA_Cookie_Consent_{0}", cookie.PortalSettingId));
                return "";
            }
        }

        /// <summary>
        /// Enum.Parse accepts a member name or a numeric string and throws for text that is
        /// neither. It runs only when the portal has settings. The names of the matching registered
        /// cookies go to CookieCleaner.ExpireRequestCookies together with the current HTTP context.
        /// Without settings the method returns an empty array.
        /// </summary>
        [WebMethod()]
        public CookieDto[] ExpireCookies(int portalId, string cookieType)
        {
            IList<CookieDto> cookies = new List<CookieDto>();
            var cookieNames = new List<string>();
            GDPRCookieConsentPortalSetting ps = GDPRCookieConsentPortalSetting.SingleOrDefault(x => x.PortalId == portalId);
            if (ps != null)
            {
                foreach (GDPRCookieConsentPortalCookie cookie in ps.GetPortalCookies((CookieTypeEnum)Enum.Parse(typeof(CookieTypeEnum), cookieType)))
                {
                    cookieNames.Add(cookie.CookieName);
                    cookies.Add(new CookieDto()
                    {
                        CookieId = cookie.CookieId,
                        CookieName = cookie.CookieName,
                        CookieTypeId = cookie.CookieTypeId
                    });
                }
                // Expire the portal cookies from the browser
                CookieCleaner.ExpireRequestCookies(HttpContext.Current, cookieNames);
            }
            return cookies.ToArray();
        }

        /// <summary>
        /// Lists cookies the admin's browser sent that are not yet registered, each with a
        /// suggested name and type for SaveCookies. The result is empty when the portal has no
        /// settings or the request has no Cookie header.
        /// </summary>
        [WebMethod()]
        public ScannedCookieDto[] ScanCookies(int portalId)
        {
            if (!this.IsCurrentUserAdmin(portalId))
            {
                throw new Exception("Not authorized!");
            }

            var found = new List<ScannedCookieDto>();
            GDPRCookieConsentPortalSetting ps = GDPRCookieConsentPortalSetting.SingleOrDefault(x => x.PortalId == portalId);
            string cookieHeader = HttpContext.Current.Request.Headers["Cookie"];
            // No module settings yet means there is nothing to compare against
            if (ps == null || string.IsNullOrEmpty(cookieHeader)) return found.ToArray();

            // The browser's name is checked with CookieCleaner.Matches, but the suggested name is
            // checked with an exact ordinal Contains.
            var registeredNames = ps.AllPortalCookies.Select(x => x.CookieName).ToList();
            // Repeated suggestions are listed once
            var suggested = new HashSet<string>(StringComparer.Ordinal);

            // Each ';'-separated entry's name is the text before its first '=', trimmed. For
            // example, "a=1; b=2" yields "a" and "b", and an empty entry such as one after a
            // trailing ';' is skipped.
            foreach (string entry in cookieHeader.Split(';'))
            {
                string name = entry.Split('=')[0].Trim();
                if (name.Length == 0) continue;
                if (CookieCleaner.Matches(registeredNames, name)) continue;

                CookieTypeEnum suggestedType;
                string suggestedName;
                // The suggestion from KnownCookies.TryGet is used whether or not the name was
                // recognised. isKnown only records which case applied.
                bool isKnown = KnownCookies.TryGet(name, out suggestedName, out suggestedType);
                // An entry is dropped when its suggestion is already registered or was suggested
                // earlier in this header. If two browser cookies map to the same suggestion, the
                // single row keeps the first one's browser name.
                if (registeredNames.Contains(suggestedName) || !suggested.Add(suggestedName)) continue;

                found.Add(new ScannedCookieDto()
                {
                    CookieName = name,
                    SuggestedName = suggestedName,
                    SuggestedTypeId = (int)suggestedType,
                    IsKnown = isKnown
                });
            }

            // Sorting ignores case, but duplicate detection above is ordinal, so "Foo" and "foo"
            // can both appear, side by side.
            return found.OrderBy(x => x.SuggestedName, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        /// <summary>
        /// Validation is all or nothing. If any entry is null, has an invalid name or has a type id
        /// not defined in CookieTypeEnum, nothing is saved and the message lists the offending
        /// names, with null entries shown as empty.
        /// </summary>
        [WebMethod()]
        public string SaveCookies(int portalId, CookieDto[] cookies)
        {
            if (!this.IsCurrentUserAdmin(portalId))
            {
                throw new Exception("Not authorized!");
            }

            if (cookies == null || cookies.Length == 0)
                return "Please select at least one cookie";
            GDPRCookieConsentPortalSetting ps = GDPRCookieConsentPortalSetting.SingleOrDefault(x => x.PortalId == portalId);
            if (ps == null)
                return "Please complete the module settings first";

            var invalid = cookies
                .Where(x => x == null || !CookieCleaner.IsValidCookieName(x.CookieName) || !Enum.IsDefined(typeof(CookieTypeEnum), x.CookieTypeId))
                .Select(x => x == null ? "" : x.CookieName).ToList();
            if (invalid.Count > 0)
                return "Invalid cookie name or type: " + string.Join(", ", invalid);

            // The set starts with the registered names and gains each name as it is saved, so
            // repeats within one request are also saved once. For example, input x, x, y with x
            // already registered saves only y. The cache is still cleared when every entry is
            // skipped.
            var existingNames = new HashSet<string>(ps.AllPortalCookies.Select(x => x.CookieName), StringComparer.Ordinal);
            foreach (CookieDto cookie in cookies)
            {
                // Skip names that were already registered since the page was scanned
                if (!existingNames.Add(cookie.CookieName)) continue;

                GDPRCookieConsentPortalCookie pc = new GDPRCookieConsentPortalCookie();
                pc.PortalSettingId = ps.PortalSettingId;
                pc.CookieName = cookie.CookieName;
                pc.CookieTypeId = cookie.CookieTypeId;
                pc.Save();
            }
            // Clear portal cache
            DotNetNuke.Common.Utilities.DataCache.ClearCache(String.Format("NDA_Cookie_Consent_{0}", ps.PortalSettingId));
            return "";
        }

        /// <summary>
        /// Returns every registered cookie of the portal, whatever its type. The array is empty
        /// when the portal has no settings record.
        /// </summary>
        [WebMethod()]
        public CookieDto[] LoadCookies(int portalId)
        {
            if (!this.IsCurrentUserAdmin(portalId))
            {
                throw new Exception("Not authorized!");
            }

            IList<CookieDto> cookies = new List<CookieDto>();
            GDPRCookieConsentPortalSetting ps = GDPRCookieConsentPortalSetting.SingleOrDefault(x => x.PortalId == portalId);
            if (ps != null)
            {
                foreach (GDPRCookieConsentPortalCookie cookie in ps.AllPortalCookies)
                {
                    cookies.Add(new CookieDto() {
                        CookieId = cookie.CookieId,
                        CookieName = cookie.CookieName,
                        CookieTypeId = cookie.CookieTypeId
                    });
                }
            }
            return cookies.ToArray();
        }

    }
}
