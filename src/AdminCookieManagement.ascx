<%@ Control Language="C#" AutoEventWireup="true" Inherits="GalmeZa.AdminCookieManagement" %>
<%@ Import Namespace="DotNetNuke.Services.Localization" %>
<h2><asp:Label ID="lblHeader" runat="server" resourcekey="lblHeader" /></h2>
<p><asp:Label ID="lblHelp" runat="server" resourcekey="lblHelp" /></p>
<% if (!HasCompletedModuleSettings) { %>
<p class="alert alert-warning"><asp:Label ID="lblCompleteSettings" runat="server" resourcekey="lblCompleteSettings" /></p>
<% } %>
<div id="galmeza-cookies" data-service-path="<%= ServicePath %>" data-portal-id="<%= PortalId %>"
     data-edit="<%= Localization.GetString("Edit", LocalResourceFile) %>" data-delete="<%= Localization.GetString("Delete", LocalResourceFile) %>"
     data-known="<%= Localization.GetString("Known", LocalResourceFile) %>" data-unknown="<%= Localization.GetString("Unknown", LocalResourceFile) %>"
     data-nothing-found="<%= Localization.GetString("NothingFound", LocalResourceFile) %>" data-registered="<%= Localization.GetString("Registered", LocalResourceFile) %>">
    <div class="galmeza-form">
        <h3><asp:Label ID="lblAddNewCookie" runat="server" resourcekey="lblAddNewCookie" /><asp:Label ID="lblEditCookie" runat="server" resourcekey="lblEditCookie" style="display:none" /></h3>
        <div class="form-group">
            <asp:Label runat="server" AssociatedControlID="txtCookieName" resourcekey="lblCookieName" />
            <asp:TextBox ID="txtCookieName" runat="server" CssClass="form-control" />
        </div>
        <div class="form-group">
            <asp:Label runat="server" AssociatedControlID="ddlCookieType" resourcekey="lblCookieType" />
            <asp:DropDownList ID="ddlCookieType" runat="server" CssClass="form-control" />
        </div>
        <button type="button" class="btn btn-primary galmeza-save"><%= Localization.GetString("Save", LocalResourceFile) %></button>
        <button type="button" class="btn btn-default galmeza-cancel"><%= Localization.GetString("Cancel", LocalResourceFile) %></button>
        <p class="galmeza-message text-danger"></p>
    </div>

    <h3><asp:Label ID="lblExistingCookies" runat="server" resourcekey="lblExistingCookies" /></h3>
    <table class="table galmeza-cookie-list">
        <thead><tr>
            <th><asp:Label ID="lblCookieName1" runat="server" resourcekey="lblCookieName" /></th>
            <th><asp:Label ID="lblCookieType1" runat="server" resourcekey="lblCookieType" /></th>
            <th><asp:Label ID="lblActions" runat="server" resourcekey="lblActions" /></th>
        </tr></thead>
        <tbody></tbody>
    </table>

    <h3><%= Localization.GetString("lblScan", LocalResourceFile) %></h3>
    <p><%= Localization.GetString("lblScanHelp", LocalResourceFile) %></p>
    <button type="button" class="btn btn-default galmeza-scan"><%= Localization.GetString("Scan", LocalResourceFile) %></button>
    <table class="table galmeza-scan-list" style="display:none">
        <thead><tr><th></th><th><%= Localization.GetString("lblFound", LocalResourceFile) %></th><th><%= Localization.GetString("lblSuggestedName", LocalResourceFile) %></th><th><asp:Label runat="server" resourcekey="lblCookieType" /></th><th></th></tr></thead>
        <tbody></tbody>
    </table>
    <button type="button" class="btn btn-primary galmeza-register" style="display:none"><%= Localization.GetString("Register", LocalResourceFile) %></button>
    <p class="galmeza-scan-message"></p>
</div>
<script>
(function () {
    var root = document.getElementById('galmeza-cookies');
    var portalId = +root.getAttribute('data-portal-id');
    var nameBox = document.getElementById('<%= txtCookieName.ClientID %>');
    var typeBox = document.getElementById('<%= ddlCookieType.ClientID %>');
    var addTitle = document.getElementById('<%= lblAddNewCookie.ClientID %>');
    var editTitle = document.getElementById('<%= lblEditCookie.ClientID %>');
    var editingId = 0;

    // Calls a Service.asmx method; done gets the answer's "d", or the error's message is shown.
    function call(method, data, done, messageBox) {
        var xhr = new XMLHttpRequest();
        xhr.open('POST', root.getAttribute('data-service-path') + '/' + method);
        xhr.setRequestHeader('Content-Type', 'application/json; charset=utf-8');
        xhr.onload = function () {
            var answer = JSON.parse(xhr.responseText);
            if (xhr.status === 200) done(answer.d);
            else messageBox.textContent = answer.Message;
        };
        xhr.send(JSON.stringify(data));
    }

    function cell(row, text) {
        var td = row.insertCell(-1);
        if (text !== undefined) td.textContent = text;
        return td;
    }

    function button(parent, text, onclick) {
        var b = document.createElement('button');
        b.type = 'button';
        b.className = 'btn btn-default btn-xs';
        b.textContent = text;
        b.onclick = onclick;
        parent.appendChild(b);
    }

    function edit(cookie) {
        editingId = cookie ? cookie.CookieId : 0;
        nameBox.value = cookie ? cookie.CookieName : '';
        typeBox.value = cookie ? cookie.CookieTypeId : typeBox.options[0].value;
        addTitle.style.display = cookie ? 'none' : '';
        editTitle.style.display = cookie ? '' : 'none';
    }

    function load() {
        var message = root.querySelector('.galmeza-message');
        call('LoadCookies', { portalId: portalId }, function (cookies) {
            var body = root.querySelector('.galmeza-cookie-list tbody');
            body.innerHTML = '';
            cookies.forEach(function (cookie) {
                var row = body.insertRow(-1);
                cell(row, cookie.CookieName);
                cell(row, cookie.CookieType);
                var actions = cell(row);
                button(actions, root.getAttribute('data-edit'), function () { edit(cookie); });
                button(actions, root.getAttribute('data-delete'), function () {
                    call('DeleteCookie', { portalId: portalId, cookieId: cookie.CookieId }, function (answer) {
                        message.textContent = answer;
                        load();
                    }, message);
                });
            });
        }, message);
    }

    root.querySelector('.galmeza-save').onclick = function () {
        var message = root.querySelector('.galmeza-message');
        call('SaveCookie', { portalId: portalId, cookieId: editingId, cookieName: nameBox.value, cookieTypeId: +typeBox.value }, function (answer) {
            message.textContent = answer;
            if (answer) return;
            edit(null);
            load();
        }, message);
    };
    root.querySelector('.galmeza-cancel').onclick = function () { edit(null); };

    root.querySelector('.galmeza-scan').onclick = function () {
        var message = root.querySelector('.galmeza-scan-message');
        call('ScanCookies', { portalId: portalId }, function (found) {
            var table = root.querySelector('.galmeza-scan-list');
            var body = table.querySelector('tbody');
            body.innerHTML = '';
            found.forEach(function (cookie) {
                var row = body.insertRow(-1);
                var box = document.createElement('input');
                box.type = 'checkbox';
                box.checked = cookie.IsKnown;
                cell(row).appendChild(box);
                cell(row, cookie.CookieName);
                var name = document.createElement('input');
                name.value = cookie.SuggestedName;
                cell(row).appendChild(name);
                var type = typeBox.cloneNode(true);
                type.removeAttribute('id');
                type.removeAttribute('name');
                type.value = cookie.SuggestedTypeId;
                cell(row).appendChild(type);
                cell(row, root.getAttribute(cookie.IsKnown ? 'data-known' : 'data-unknown'));
                row.choice = function () { return box.checked ? { CookieName: name.value, CookieTypeId: +type.value } : null; };
            });
            table.style.display = found.length ? '' : 'none';
            root.querySelector('.galmeza-register').style.display = found.length ? '' : 'none';
            message.textContent = found.length ? '' : root.getAttribute('data-nothing-found');
        }, message);
    };

    root.querySelector('.galmeza-register').onclick = function () {
        var message = root.querySelector('.galmeza-scan-message');
        var rows = Array.prototype.slice.call(root.querySelectorAll('.galmeza-scan-list tbody tr'));
        var chosen = rows.map(function (row) { return row.choice(); }).filter(function (c) { return c; });
        call('SaveCookies', { portalId: portalId, cookies: chosen }, function (answer) {
            message.textContent = answer || root.getAttribute('data-registered');
            if (answer) return;
            root.querySelector('.galmeza-scan-list').style.display = 'none';
            root.querySelector('.galmeza-register').style.display = 'none';
            load();
        }, message);
    };

    load();
})();
</script>
