/*
 * Distinguishes persistent cookies from session cookies, numbered 0 and 1.
 */
namespace GalmeZa.Data
{
    public enum CookieType
    {
        Persistent = 0,
        Session = 1,
    }
}
