/*
 * Holds one cookie's id, name and numeric category id.
 */
namespace GalmeZa.BLL.DTO
{
    public class CookieDto
    {
        public int CookieId { get; set; }

        public string CookieName { get; set; }

        public int CookieTypeId { get; set; }

        public string CookieType
        {
            get
            {
                // Casts the id to CookieTypeEnum, so 2 yields "Functional"; an id with no matching
                // member yields its digits, such as "7".
                return ((Data.CookieTypeEnum)this.CookieTypeId).ToString();
            }
        }
    }
}
