using System;
using System.Linq;
using GalmeZa.Data;

namespace GalmeZa.BLL
{
    /// <summary>
    /// The cookies this module knows: the defaults it registers for a portal, and analytics
    /// cookies that carry a suffix, as a '*' pattern.
    /// </summary>
    public static class KnownCookies
    {
        private static readonly Tuple<string, CookieTypeEnum>[] Cookies =
        {
            Tuple.Create(".DOTNETNUKE", CookieTypeEnum.StrictlyNecessary),
            Tuple.Create("__RequestVerificationToken", CookieTypeEnum.StrictlyNecessary),
            Tuple.Create(".ASPXANONYMOUS", CookieTypeEnum.StrictlyNecessary),
            Tuple.Create("authentication", CookieTypeEnum.StrictlyNecessary),
            Tuple.Create("dnn_IsMobile", CookieTypeEnum.StrictlyNecessary),
            Tuple.Create("language", CookieTypeEnum.StrictlyNecessary),
            Tuple.Create("LastPageId", CookieTypeEnum.StrictlyNecessary),
            Tuple.Create("GalmeZa_portal_*", CookieTypeEnum.StrictlyNecessary),
            Tuple.Create("userBrowsingCookie", CookieTypeEnum.StrictlyNecessary),
            // Analytics, the category the banner's analytics consent (value 2) covers.
            Tuple.Create("_ga", CookieTypeEnum.Functional),
            Tuple.Create("_gid", CookieTypeEnum.Functional),
            Tuple.Create("_gat", CookieTypeEnum.Functional),
            Tuple.Create("_ga_*", CookieTypeEnum.Functional),
            Tuple.Create("_gat_*", CookieTypeEnum.Functional),
        };

        /// <summary>
        /// The name to register a cookie under (its own, or the pattern it falls under) and its
        /// type. False for an unknown cookie, which suggests its own name.
        /// </summary>
        public static bool TryGet(string cookieName, out string suggestedName, out CookieTypeEnum suggestedType)
        {
            var known = Cookies.FirstOrDefault(c => CookieCleaner.Matches(new[] { c.Item1 }, cookieName));
            suggestedName = known == null ? cookieName : known.Item1;
            suggestedType = known == null ? CookieTypeEnum.StrictlyNecessary : known.Item2;
            return known != null;
        }
    }
}
