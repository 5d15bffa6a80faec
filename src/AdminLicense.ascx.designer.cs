namespace GalmeZa
{
    public partial class AdminLicense
    {
        protected global::System.Web.UI.WebControls.Label lblHeader;
    }
}
