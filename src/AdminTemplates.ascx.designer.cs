namespace GalmeZa
{
    public partial class AdminTemplates
    {
        protected global::System.Web.UI.WebControls.Label lblHeader;
        protected global::System.Web.UI.UserControl lblFileType;
        protected global::System.Web.UI.WebControls.DropDownList ddlFileType;
        protected global::System.Web.UI.UserControl lblSelectedFile;
        protected global::System.Web.UI.WebControls.DropDownList ddlSelectedFile;
        protected global::System.Web.UI.WebControls.TextBox txtContent;
        protected global::System.Web.UI.WebControls.LinkButton lnkSave;
        protected global::System.Web.UI.WebControls.LinkButton lnkDuplicate;
        protected global::System.Web.UI.WebControls.Panel pnlComplete;
        protected global::System.Web.UI.WebControls.Label lblResultMessage;
    }
}
