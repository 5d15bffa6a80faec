<%@ Control Language="C#" AutoEventWireup="true" Inherits="GalmeZa.AdminSettings" %>
<h2><asp:Label ID="lblHeader" runat="server" resourcekey="lblHeader" /></h2>
<asp:Panel ID="pnlSaved" runat="server" Visible="false" CssClass="alert alert-success">
    <asp:Label ID="lblSaved" runat="server" resourcekey="lblSaved" />
</asp:Panel>
<div class="galmeza-form">
    <div class="form-group">
        <asp:Label runat="server" AssociatedControlID="ddlTemplate" resourcekey="lblTemplate" />
        <asp:DropDownList ID="ddlTemplate" runat="server" CssClass="form-control" />
    </div>
    <div class="form-group">
        <asp:Label runat="server" AssociatedControlID="ddlNoticePosition" resourcekey="lblNoticePosition" />
        <asp:DropDownList ID="ddlNoticePosition" runat="server" CssClass="form-control" />
    </div>
    <div class="form-group">
        <asp:Label runat="server" AssociatedControlID="txtMessage" resourcekey="lblNotice" />
        <asp:TextBox ID="txtMessage" runat="server" TextMode="MultiLine" Rows="3" CssClass="form-control" />
        <asp:RequiredFieldValidator ID="rf" runat="server" ControlToValidate="txtMessage" Display="Dynamic" CssClass="text-danger" resourcekey="Required" />
    </div>
    <div class="form-group">
        <asp:Label runat="server" AssociatedControlID="txtContinueButtonText" resourcekey="lblContinueButtonText" />
        <asp:TextBox ID="txtContinueButtonText" runat="server" CssClass="form-control" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtContinueButtonText" Display="Dynamic" CssClass="text-danger" resourcekey="Required" />
    </div>
    <div class="form-group">
        <asp:Label runat="server" AssociatedControlID="ddlCookiePolicyPage" resourcekey="lblCookiePolicyPage" />
        <asp:Label ID="lblOptional" runat="server" resourcekey="lblOptional" CssClass="text-muted" />
        <asp:DropDownList ID="ddlCookiePolicyPage" runat="server" CssClass="form-control" />
    </div>
    <div class="form-group">
        <asp:Label runat="server" AssociatedControlID="txtCookiePolicyButtonText" resourcekey="lblCookiePolicyPageButtonText" />
        <asp:TextBox ID="txtCookiePolicyButtonText" runat="server" CssClass="form-control" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtCookiePolicyButtonText" Display="Dynamic" CssClass="text-danger" resourcekey="Required" />
    </div>
    <div class="form-group">
        <asp:Label runat="server" AssociatedControlID="txtSettingsButtonText" resourcekey="lblSettingsButtonText" />
        <asp:TextBox ID="txtSettingsButtonText" runat="server" CssClass="form-control" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txtSettingsButtonText" Display="Dynamic" CssClass="text-danger" resourcekey="Required" />
    </div>
    <div class="form-group">
        <asp:Label runat="server" AssociatedControlID="txtCookiePolicyInfo" resourcekey="lblCookiePolicyHelp" />
        <asp:TextBox ID="txtCookiePolicyInfo" runat="server" TextMode="MultiLine" Rows="3" CssClass="form-control" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="txtCookiePolicyInfo" Display="Dynamic" CssClass="text-danger" resourcekey="Required" />
    </div>
    <div class="form-group">
        <asp:Label runat="server" AssociatedControlID="txtStrictlyNecessaryInfo" resourcekey="lblStrictlyNecessaryInfo" />
        <asp:TextBox ID="txtStrictlyNecessaryInfo" runat="server" TextMode="MultiLine" Rows="3" CssClass="form-control" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator5" runat="server" ControlToValidate="txtStrictlyNecessaryInfo" Display="Dynamic" CssClass="text-danger" resourcekey="Required" />
    </div>
    <div class="form-group">
        <asp:Label runat="server" AssociatedControlID="txtPerformanceInfo" resourcekey="lblPerformanceInfo" />
        <asp:TextBox ID="txtPerformanceInfo" runat="server" TextMode="MultiLine" Rows="3" CssClass="form-control" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator6" runat="server" ControlToValidate="txtPerformanceInfo" Display="Dynamic" CssClass="text-danger" resourcekey="Required" />
    </div>
    <div class="form-group">
        <asp:Label runat="server" AssociatedControlID="txtFunctionalInfo" resourcekey="lblFunctionalInfo" />
        <asp:TextBox ID="txtFunctionalInfo" runat="server" TextMode="MultiLine" Rows="3" CssClass="form-control" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator7" runat="server" ControlToValidate="txtFunctionalInfo" Display="Dynamic" CssClass="text-danger" resourcekey="Required" />
    </div>
    <div class="form-group">
        <asp:Label runat="server" AssociatedControlID="txtTargettingInfo" resourcekey="lblTargettingInfo" />
        <asp:TextBox ID="txtTargettingInfo" runat="server" TextMode="MultiLine" Rows="3" CssClass="form-control" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator8" runat="server" ControlToValidate="txtTargettingInfo" Display="Dynamic" CssClass="text-danger" resourcekey="Required" />
    </div>
    <div class="form-group">
        <asp:Label runat="server" AssociatedControlID="txtGATrackingCode" resourcekey="lblGATrackingCode" />
        <asp:TextBox ID="txtGATrackingCode" runat="server" TextMode="MultiLine" Rows="4" CssClass="form-control" />
    </div>
    <div class="form-group">
        <asp:Label runat="server" AssociatedControlID="ddlCookieType" resourcekey="lblCookieType" />
        <asp:DropDownList ID="ddlCookieType" runat="server" CssClass="form-control" />
    </div>
    <div class="checkbox">
        <asp:CheckBox ID="chkAutoAcceptCookies" runat="server" resourcekey="lblAutoAcceptCookies" />
    </div>
    <div class="checkbox">
        <asp:CheckBox ID="chkLoadBootstrapCSS" runat="server" resourcekey="lblLoadBootstrapCss" />
        <asp:Label ID="lblBootstrapHelp" runat="server" resourcekey="lblBootstrapHelp" CssClass="help-block" />
    </div>
    <asp:LinkButton ID="lnkSave" runat="server" CommandName="save" OnCommand="lnkSave_Command" CssClass="btn btn-primary" resourcekey="lnkSave" />
</div>
