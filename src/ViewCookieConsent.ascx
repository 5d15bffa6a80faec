<%@ Control Language="C#" AutoEventWireup="true" Inherits="GalmeZa.ViewCookieConsent" %>
<asp:Panel ID="pnlBootstrapCss" runat="server"><link rel="stylesheet" href="https://cdn.jsdelivr.net/npm/bootstrap@3.4.1/dist/css/bootstrap.min.css" /></asp:Panel>
<link rel="stylesheet" href="<%= ControlPath %>CSS/GalmeZa.css" />
<asp:Panel ID="pnlLicenseError" runat="server" Visible="false" CssClass="galmeza-license-error">
    <asp:Label ID="lblLicenseError" runat="server" resourcekey="lblLicenseError" />
</asp:Panel>
<asp:HyperLink ID="hypAdmin" runat="server" Visible="false" resourcekey="hypAdmin" CssClass="galmeza-admin-link" />
<asp:Panel ID="pnlSettings" runat="server" Visible="false" CssClass="galmeza-setup">
    <h3><asp:Label ID="lblSetupHeader" runat="server" resourcekey="lblSetupHeader" /></h3>
    <p><strong><asp:Label ID="lblStep1" runat="server" resourcekey="lblStep1" /></strong> <asp:Label ID="lblStep1Info" runat="server" /></p>
    <p><strong><asp:Label ID="lblStep2" runat="server" resourcekey="lblStep2" /></strong> <asp:Label ID="lblStep2Info" runat="server" resourcekey="lblStep2Info" /></p>
    <p><strong><asp:Label ID="lblStep3" runat="server" resourcekey="lblStep3" /></strong> <asp:Label ID="lblStep3Info" runat="server" resourcekey="lblStep3Info" /></p>
</asp:Panel>
<asp:Panel ID="pnlGATrackingCode" runat="server" />
<asp:Literal ID="litCookieConsent" runat="server" />
