<%@ Control Language="C#" AutoEventWireup="true" Inherits="GalmeZa.AdminBase" %>
<asp:Panel ID="pnlBootstrapCss" runat="server"><link rel="stylesheet" href="https://cdn.jsdelivr.net/npm/bootstrap@3.4.1/dist/css/bootstrap.min.css" /></asp:Panel>
<link rel="stylesheet" href="<%= ControlPath %>CSS/GalmeZa.css" />
<div class="galmeza-admin">
    <ul class="nav nav-tabs">
        <li id="liSettings" runat="server"><asp:HyperLink ID="hypSettings" runat="server" resourcekey="hypSettings" /></li>
        <li id="liCookieManagement" runat="server"><asp:HyperLink ID="hypCookieManagement" runat="server" resourcekey="hypCookieManagement" /></li>
        <li id="liTemplates" runat="server"><asp:HyperLink ID="hypTemplates" runat="server" resourcekey="hypTemplates" /></li>
        <li id="liLicense" runat="server"><asp:HyperLink ID="hypLicense" runat="server" resourcekey="hypLicense" /></li>
    </ul>
    <div class="galmeza-admin-links">
        <asp:HyperLink ID="hypPurchase" runat="server" Target="_blank" CssClass="btn btn-default" />
        <asp:HyperLink ID="hypReturn" runat="server" resourcekey="hypReturn" CssClass="btn btn-default" />
    </div>
    <asp:PlaceHolder ID="plcControls" runat="server" />
</div>
