using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace GalmeZa.BLL
{
    /// <summary>
    /// Cookie name rules and the removal of refused cookies from the browser.
    /// </summary>
    public static class CookieCleaner
    {
        // Letters, digits, '-', '_' and '.', with one '*' allowed only as the last character.
        private static readonly Regex ValidName = new Regex(@"^[A-Za-z0-9\-_.]+\*?$");

        public static bool IsValidCookieName(string cookieName)
        {
            return cookieName != null && ValidName.IsMatch(cookieName);
        }

        /// <summary>
        /// True when a registered name equals the cookie's name, or ends with '*' and the cookie's
        /// name starts with the rest: "_ga*" matches "_ga" and "_ga_X1". Case counts.
        /// </summary>
        public static bool Matches(IEnumerable<string> registeredNames, string cookieName)
        {
            return registeredNames.Any(n => n == cookieName
                || (n.EndsWith("*") && cookieName.StartsWith(n.Substring(0, n.Length - 1), StringComparison.Ordinal)));
        }

        /// <summary>
        /// Sends back expired, with no value, each cookie of the request that one of the names
        /// matches.
        /// </summary>
        public static void ExpireRequestCookies(HttpContext context, IEnumerable<string> cookieNames)
        {
            var names = cookieNames.ToList();
            foreach (string name in context.Request.Cookies.AllKeys.Distinct().ToList())
            {
                if (!Matches(names, name)) continue;
                HttpCookie browserCookie = context.Request.Cookies[name];
                browserCookie.Expires = DateTime.Now.AddDays(-10);
                browserCookie.Value = null;
                context.Response.SetCookie(browserCookie);
            }
        }
    }
}
