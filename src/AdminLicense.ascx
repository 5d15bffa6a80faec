<%@ Control Language="C#" AutoEventWireup="true" Inherits="GalmeZa.AdminLicense" %>
<%@ Import Namespace="DotNetNuke.Services.Localization" %>
<h2><asp:Label ID="lblHeader" runat="server" resourcekey="lblHeader" /></h2>
<div id="galmeza-license" data-service-path="<%= ServicePath %>" data-upload-path="<%= ControlPath %>LicenseUpload.ashx" data-portal-id="<%= PortalId %>"
     data-trial="<%= Localization.GetString("StatusTrial", LocalResourceFile) %>" data-developer="<%= Localization.GetString("StatusDeveloper", LocalResourceFile) %>"
     data-licensed="<%= Localization.GetString("StatusLicensed", LocalResourceFile) %>" data-unlicensed="<%= Localization.GetString("StatusUnlicensed", LocalResourceFile) %>">
    <p class="galmeza-license-status"></p>
    <div class="form-group">
        <label for="galmeza-license-file"><%= Localization.GetString("lblLicenseFile", LocalResourceFile) %></label>
        <input type="file" id="galmeza-license-file" accept=".xml,.lic,text/xml" />
    </div>
    <button type="button" class="btn btn-primary galmeza-upload"><%= Localization.GetString("btnUpload", LocalResourceFile) %></button>
    <p class="galmeza-upload-result"></p>
</div>
<script>
(function () {
    var root = document.getElementById('galmeza-license');
    var portalId = +root.getAttribute('data-portal-id');

    // Shows the status from Service.asmx, with the days left of a trial or developer licence.
    function loadStatus() {
        var xhr = new XMLHttpRequest();
        xhr.open('POST', root.getAttribute('data-service-path') + '/LicenseStatus');
        xhr.setRequestHeader('Content-Type', 'application/json; charset=utf-8');
        xhr.onload = function () {
            var status = JSON.parse(xhr.responseText).d;
            root.querySelector('.galmeza-license-status').textContent =
                root.getAttribute('data-' + status.Status).replace('{0}', status.RemainingTrial);
        };
        xhr.send(JSON.stringify({ portalId: portalId }));
    }

    // Posts the chosen file, with the portal's id, to LicenseUpload.ashx.
    root.querySelector('.galmeza-upload').onclick = function () {
        var file = document.getElementById('galmeza-license-file').files[0];
        if (!file) return;
        var data = new FormData();
        data.append('portalId', portalId);
        data.append('license', file);
        var xhr = new XMLHttpRequest();
        xhr.open('POST', root.getAttribute('data-upload-path'));
        xhr.onload = function () {
            root.querySelector('.galmeza-upload-result').textContent = xhr.responseText;
            loadStatus();
        };
        xhr.send(data);
    };
    loadStatus();
})();
</script>
