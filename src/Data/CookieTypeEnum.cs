/*
 * Four cookie categories numbered 0 to 3, which CookieDto exposes as member names.
 */
namespace GalmeZa.Data
{
    public enum CookieTypeEnum
    {
        StrictlyNecessary = 0,
        Performance = 1,
        Functional = 2,
        Targeting = 3,
    }
}
