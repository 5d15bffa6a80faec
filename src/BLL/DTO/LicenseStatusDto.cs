/*
 * Pairs a license status string with an integer count of remaining trial.
 */
namespace GalmeZa.BLL.DTO
{
    public class LicenseStatusDto
    {
        public string Status { get; set; }

        public int RemainingTrial { get; set; }
    }
}
