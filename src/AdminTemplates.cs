/*
 * Lets an admin view, edit and duplicate files in one of two subfolders of the module's folder,
 * CSS or Templates, chosen by ddlFileType. LoadFiles lists that folder, using each file's full
 * path as the item value, and then LoadFileToEdit reads the selected file into the text box. One
 * command handler either writes the text box back to the selected file or copies it under a
 * "(copy) " prefixed name and reselects the copy.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;

namespace GalmeZa
{
    public class AdminTemplates : BLL.CookieConsentModuleBase
    {
        protected Label lblHeader;
        protected UserControl lblFileType;
        protected DropDownList ddlFileType;
        protected UserControl lblSelectedFile;
        protected DropDownList ddlSelectedFile;
        protected TextBox txtContent;
        protected LinkButton lnkSave;
        protected LinkButton lnkDuplicate;
        protected Panel pnlComplete;
        protected Label lblResultMessage;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ddlFileType.Items.Clear();
                ddlFileType.Items.Add(new ListItem(Localization.GetString("lblStyleSheets", LocalResourceFile), "CSS"));
                ddlFileType.Items.Add(new ListItem(Localization.GetString("lblTemplates", LocalResourceFile), "Templates"));
                ddlFileType.ClearSelection();
                // Templates is preselected, so the first listing shows the Templates folder.
                ddlFileType.Items.FindByValue("Templates").Selected = true;

                LoadFiles();
            }
        }

        protected void ddlFileType_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadFiles();
        }

        private void LoadFiles()
        {
            ddlSelectedFile.Items.Clear();
            // The dropdown value names the subfolder, so "CSS" lists the CSS folder under the
            // module directory.
            var path = Path.Combine(HttpContext.Current.Server.MapPath("~/DesktopModules/GalmeZa/"), ddlFileType.SelectedItem.Value);

            foreach (var filePath in Directory.GetFiles(path))
            {
                // The text is the bare file name and the value is the full path, which the read,
                // write and copy calls use directly.
                ddlSelectedFile.Items.Add(new ListItem(Path.GetFileName(filePath), filePath));
            }

            // After a refill the list's default selection is the first file, and its contents are
            // loaded; an empty folder leaves the text box empty.
            LoadFileToEdit();
        }

        protected void ddlSelectedFile_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadFileToEdit();
        }

        private void LoadFileToEdit()
        {
            // The result panel and message are reset so that an earlier save or duplicate notice
            // does not linger over a newly chosen file.
            pnlComplete.Visible = false;
            lblResultMessage.Text = "";
            txtContent.Text = "";
            if (ddlSelectedFile.SelectedItem != null)
                txtContent.Text = File.ReadAllText(ddlSelectedFile.SelectedValue);
        }

        protected void lnkSave_Command(object sender, CommandEventArgs e)
        {
            lblResultMessage.Text = "";
            // Both buttons route here and are told apart by CommandName.
            switch (e.CommandName)
            {
                case "save":
                    File.WriteAllText(ddlSelectedFile.SelectedValue, txtContent.Text);
                    pnlComplete.Visible = true;
                    lblResultMessage.Text = Localization.GetString("lblSaved", LocalResourceFile);
                    break;
                case "duplicate":
                    var fileName = Path.GetFileName(ddlSelectedFile.SelectedValue);
                    // For example, ".../Templates/a.cshtml" becomes ".../Templates/(copy)
                    // a.cshtml".
                    var newFilePath = ddlSelectedFile.SelectedValue.Replace(fileName, "(copy) " + fileName);
                    // A file duplicated again gets one more "(copy) " rather than failing on the earlier copy
                    while (File.Exists(newFilePath))
                        newFilePath = Path.Combine(Path.GetDirectoryName(newFilePath), "(copy) " + Path.GetFileName(newFilePath));
                    File.Copy(ddlSelectedFile.SelectedValue, newFilePath);
                    LoadFiles();
                    // The panel is shown only after LoadFiles, because LoadFiles runs
                    // LoadFileToEdit, which hides the panel.
                    pnlComplete.Visible = true;
                    lblResultMessage.Text = Localization.GetString("lblDuplicated", LocalResourceFile);
                    ddlSelectedFile.ClearSelection();
                    
                    // Reselects the new copy by its full path; if it is not found, the list keeps
                    // no selection.
                    var li = ddlSelectedFile.Items.FindByValue(newFilePath);
                    if(li != null) li.Selected = true;
                    
                    break;
            }
        }
    }
}
