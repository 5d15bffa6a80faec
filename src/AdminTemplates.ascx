<%@ Control Language="C#" AutoEventWireup="true" Inherits="GalmeZa.AdminTemplates" %>
<h2><asp:Label ID="lblHeader" runat="server" resourcekey="lblHeader" /></h2>
<asp:Panel ID="pnlComplete" runat="server" Visible="false" CssClass="alert alert-success">
    <asp:Label ID="lblResultMessage" runat="server" />
</asp:Panel>
<div class="galmeza-form">
    <div class="form-group">
        <asp:Label runat="server" AssociatedControlID="ddlFileType" resourcekey="lblFileType" />
        <asp:DropDownList ID="ddlFileType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlFileType_SelectedIndexChanged" CssClass="form-control" />
    </div>
    <div class="form-group">
        <asp:Label runat="server" AssociatedControlID="ddlSelectedFile" resourcekey="lblSelectedFile" />
        <asp:DropDownList ID="ddlSelectedFile" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSelectedFile_SelectedIndexChanged" CssClass="form-control" />
    </div>
    <div class="form-group">
        <asp:TextBox ID="txtContent" runat="server" TextMode="MultiLine" Rows="25" CssClass="form-control galmeza-code" />
    </div>
    <asp:LinkButton ID="lnkSave" runat="server" CommandName="save" OnCommand="lnkSave_Command" CssClass="btn btn-primary" resourcekey="lnkSave" />
    <asp:LinkButton ID="lnkDuplicate" runat="server" CommandName="duplicate" OnCommand="lnkSave_Command" CssClass="btn btn-default" resourcekey="lnkDuplicate" />
</div>
