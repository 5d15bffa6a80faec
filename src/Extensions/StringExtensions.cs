using System;

namespace GalmeZa.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Parses the enum member of that name, ignoring case: "TrialLicense" gives
        /// LicenseType.TrialLicense.
        /// </summary>
        public static T ToEnum<T>(this string value) where T : struct
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }
    }
}
