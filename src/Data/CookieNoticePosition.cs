/*
 * Lists six screen placements for the cookie notice, numbered 0 to 5.
 */
namespace GalmeZa.Data
{
    public enum CookieNoticePosition
    {
        BottomFullWidth = 0,
        TopFullWidth = 1,
        BottomLeft = 2,
        BottomRight = 3,
        TopLeft = 4,
        TopRight = 5,
    }
}
