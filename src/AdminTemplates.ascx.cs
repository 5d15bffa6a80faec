/*
 * Lets an admin view, edit and copy the module's CSS and template files on disk. The file type
 * drop-down names a sub-folder of the module folder. LoadFiles lists that folder's files with each
 * full path as the item value, and LoadFileToEdit reads the selected file into the text box. The
 * save command writes the text box back to that path, and the duplicate command copies the file
 * under a "(copy) " prefix and selects the copy.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke.Services.Localization;
using GalmeZa.BLL;

namespace GalmeZa
{
    public partial class AdminTemplates : CookieConsentModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ddlFileType.Items.Clear();
                ddlFileType.Items.Add(new ListItem(Localization.GetString("lblStyleSheets", LocalResourceFile), "CSS"));
                ddlFileType.Items.Add(new ListItem(Localization.GetString("lblTemplates", LocalResourceFile), "Templates"));
                ddlFileType.ClearSelection();
                // Templates is selected before LoadFiles, which uses the selected item's value as
                // the folder name.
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
            this.ddlSelectedFile.Items.Clear();
            // The item values CSS and Templates are the sub-folder names; Directory.GetFiles
            // throws if the folder does not exist.
            var path = Path.Combine(HttpContext.Current.Server.MapPath(@"~/DesktopModules/GalmeZa/"), ddlFileType.SelectedItem.Value);
            foreach (var f in Directory.GetFiles(path))
            {
                ddlSelectedFile.Items.Add(new ListItem(Path.GetFileName(f), f));
            }
            // The rebuilt list has the first file selected by default, so its content loads at
            // once; an empty folder leaves the text box empty.
            LoadFileToEdit();
        }

        protected void ddlSelectedFile_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadFileToEdit();
        }

        /// <summary>
        /// Hides the result panel and message so a notice from an earlier save does not stay after
        /// switching files.
        /// </summary>
        private void LoadFileToEdit()
        {
            this.pnlComplete.Visible = false;
            this.lblResultMessage.Text = "";
            this.txtContent.Text = "";
            if (ddlSelectedFile.SelectedItem != null)
            {
                this.txtContent.Text = File.ReadAllText(ddlSelectedFile.SelectedValue);
            }

        }

        protected void lnkSave_Command(object sender, CommandEventArgs e)
        {
            this.lblResultMessage.Text = "";
            switch (e.CommandName)
            {
                case ("save"):
                    {
                        // Overwrites the whole file with the text box content.
                        File.WriteAllText(this.ddlSelectedFile.SelectedValue, this.txtContent.Text);
                        this.pnlComplete.Visible = true;
                        lblResultMessage.Text = Localization.GetString("lblSaved", LocalResourceFile);
                        break;
                    }
                case ("duplicate"):
                    {
                        var filename = Path.GetFileName(ddlSelectedFile.SelectedValue);
                        // For example, .../Templates/main.cshtml becomes .../Templates/(copy)
                        // main.cshtml.
                        var newPath = this.ddlSelectedFile.SelectedValue.Replace(filename, "(copy) " + filename);
                        // A file duplicated again gets one more "(copy) " rather than failing on the earlier copy
                        while (File.Exists(newPath))
                            newPath = Path.Combine(Path.GetDirectoryName(newPath), "(copy) " + Path.GetFileName(newPath));
                        File.Copy(this.ddlSelectedFile.SelectedValue, newPath);
                        // LoadFiles resets the panel and message through LoadFileToEdit, so they
                        // are set after it; the copy is then selected by its full path.
                        LoadFiles();
                        this.pnlComplete.Visible = true;
                        lblResultMessage.Text = Localization.GetString("lblDuplicated", LocalResourceFile);
                        ddlSelectedFile.ClearSelection();
                        var item = ddlSelectedFile.Items.FindByValue(newPath);
                        if (item != null) { item.Selected = true; }
                        break;
                    }
            }
        }
    }
}
