namespace GalmeZa.BLL.DTO
{
    /// <summary>
    /// A cookie the browser sent that is not registered yet, with the name and type suggested for
    /// registering it.
    /// </summary>
    public class ScannedCookieDto
    {
        public string CookieName { get; set; }

        public string SuggestedName { get; set; }

        public int SuggestedTypeId { get; set; }

        public bool IsKnown { get; set; }
    }
}
