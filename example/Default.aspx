<%@ Page Language="C#" AutoEventWireup="true" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="DotNetNuke.Entities.Modules" %>
<%@ Import Namespace="DotNetNuke.Entities.Modules.Actions" %>
<%@ Import Namespace="DotNetNuke.Entities.Tabs" %>
<%@ Import Namespace="DotNetNuke.Entities.Users" %>
<script runat="server">
    // The stand-in DNN host page: ?tabid=N shows the module's view on page N;
    // &ctl=Edit&mid=M[&pageid=...] shows its admin area (administrators only). Portal 0.
    protected void Page_Init(object sender, EventArgs e)
    {
        int tabId, moduleId;
        if (!int.TryParse(Request.QueryString["tabid"], out tabId)) tabId = 1;
        if (!int.TryParse(Request.QueryString["mid"], out moduleId)) moduleId = 1;
        var tab = TabController.GetPortalTabs(0, -1, true, true).FirstOrDefault(t => t.TabID == tabId);
        litPage.Text = Server.HtmlEncode(tab == null ? "Page " + tabId : tab.TabName);
        litMenu.Text = string.Join(" | ", TabController.GetPortalTabs(0, -1, true, true)
            .Select(t => string.Format("<a href=\"{0}\">{1}</a>", DotNetNuke.Common.Globals.NavigateURL(t.TabID), Server.HtmlEncode(t.TabName))));

        var user = Request.IsAuthenticated ? UserController.GetUserByName(0, User.Identity.Name) : null;
        bool isAdmin = user != null && user.IsInRole("Administrators");
        litUser.Text = user == null
            ? "<a href=\"Login.aspx?ReturnUrl=" + Server.UrlEncode(Request.RawUrl) + "\">Login</a>"
            : Server.HtmlEncode(user.Username) + " | <a href=\"Login.aspx?logout=1\">Logout</a>";

        bool edit = Request.QueryString["ctl"] == "Edit";
        if (edit && !isAdmin)
        {
            Response.Redirect("Login.aspx?ReturnUrl=" + Server.UrlEncode(Request.RawUrl), true);
            return;
        }
        var module = (PortalModuleBase)LoadControl("~/DesktopModules/GalmeZa/" + (edit ? "AdminBase.ascx" : "ViewCookieConsent.ascx"));
        module.ID = "module" + moduleId;
        module.ModuleConfiguration = new ModuleInfo { PortalID = 0, TabID = tabId, ModuleID = moduleId };
        plcModule.Controls.Add(module);

        var actionable = module as IActionable;
        if (actionable != null && isAdmin)
            litActions.Text = string.Join(" ", actionable.ModuleActions.Cast<ModuleAction>()
                .Select(a => string.Format("<a class=\"module-action\" href=\"{0}\">{1}</a>", a.Url, Server.HtmlEncode(a.Title))));
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Stand-in DNN host</title>
</head>
<body>
    <div class="host-header">
        <strong><asp:Literal ID="litPage" runat="server" /></strong> - <asp:Literal ID="litMenu" runat="server" />
        <span style="float:right"><asp:Literal ID="litUser" runat="server" /></span>
    </div>
    <form id="Form" runat="server">
        <div class="host-actions"><asp:Literal ID="litActions" runat="server" /></div>
        <div class="host-pane"><asp:PlaceHolder ID="plcModule" runat="server" /></div>
    </form>
</body>
</html>
