// Stand-in for the DotNetNuke host: the module base class, module info and actions that the
// module's controls use. The host page (example/Default.aspx) sets ModuleConfiguration.
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke.Common;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Services.Localization;

namespace DotNetNuke.Entities.Modules
{
    /// <summary>
    /// Carries only the portal, page and module IDs, unlike the DotNetNuke class, which also holds
    /// members such as the module title and settings.
    /// </summary>
    public class ModuleInfo
    {
        public int PortalID { get; set; }
        public int TabID { get; set; }
        public int ModuleID { get; set; }
    }

    public interface IActionable
    {
        ModuleActionCollection ModuleActions { get; }
    }

    public class PortalModuleBase : UserControl
    {
        private int _nextActionId = -1;

        public ModuleInfo ModuleConfiguration { get; set; }

        public int PortalId { get { return ModuleConfiguration.PortalID; } }

        public int TabId { get { return ModuleConfiguration.TabID; } }

        public int ModuleId { get { return ModuleConfiguration.ModuleID; } }

        /// <summary>The folder of the control, e.g. "/DesktopModules/GalmeZa/".</summary>
        public string ControlPath { get { return TemplateSourceDirectory + "/"; } }

        /// <summary>The control's resource file in App_LocalResources, without ".resx".</summary>
        public string LocalResourceFile
        {
            get { return ControlPath + "App_LocalResources/" + Path.GetFileName(AppRelativeVirtualPath); }
        }

        public string EditUrl()
        {
            return Globals.NavigateURL(TabId, "Edit", "mid=" + ModuleId);
        }

        public int GetNextActionID()
        {
            _nextActionId++;
            return _nextActionId;
        }

        /// <summary>
        /// As DNN does, gives each child control with a resourcekey attribute its text (a
        /// validator its error message) from the control's resource file, before Page_Load.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            LocalizeControls(this);
            base.OnLoad(e);
        }

        private void LocalizeControls(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                var webControl = control as WebControl;
                var key = webControl == null ? null : webControl.Attributes["resourcekey"];
                if (key != null)
                {
                    webControl.Attributes.Remove("resourcekey");
                    var validator = control as BaseValidator;
                    var text = control.GetType().GetProperty("Text");
                    if (validator != null)
                        validator.ErrorMessage = Localization.GetString(key + ".ErrorMessage", LocalResourceFile);
                    else if (text != null)
                        text.SetValue(control, Localization.GetString(key, LocalResourceFile), null);
                }
                if (!(control is PortalModuleBase))
                    LocalizeControls(control);
            }
        }
    }
}

namespace DotNetNuke.Entities.Modules.Actions
{
    using System.Collections.Generic;
    using DotNetNuke.Security;

    /// <summary>
    /// Defines only AddContent, unlike DotNetNuke's class, which has further action types such as
    /// EditContent.
    /// </summary>
    public class ModuleActionType
    {
        public const string AddContent = "AddContent.Action";
    }

    public class ModuleAction
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public string CommandName { get; set; }
        public string CommandArgument { get; set; }
        public string Icon { get; set; }
        public string Url { get; set; }
        public bool UseActionEvent { get; set; }
        public SecurityAccessLevel Secure { get; set; }
        public bool Visible { get; set; }
        public bool NewWindow { get; set; }
    }

    public class ModuleActionCollection : List<ModuleAction>
    {
        public ModuleAction Add(int id, string title, string cmdName, string cmdArg, string icon, string url,
            bool useActionEvent, SecurityAccessLevel secure, bool visible, bool newWindow)
        {
            var action = new ModuleAction
            {
                ID = id, Title = title, CommandName = cmdName, CommandArgument = cmdArg, Icon = icon, Url = url,
                UseActionEvent = useActionEvent, Secure = secure, Visible = visible, NewWindow = newWindow
            };
            Add(action);
            return action;
        }
    }
}

namespace DotNetNuke.Security
{
    public enum SecurityAccessLevel
    {
        ControlPanel = -3,
        SkinObject = -2,
        Anonymous = -1,
        View = 0,
        Edit = 1,
        Admin = 2,
        Host = 3
    }
}
