<%@ Page Language="C#" AutoEventWireup="true" %>
<script runat="server">
    // The stand-in DNN host's login: the users and passwords of web.config's forms credentials.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.QueryString["logout"] == "1")
        {
            FormsAuthentication.SignOut();
            Response.Redirect("Default.aspx", true);
        }
    }

    protected void btnLogin_Click(object sender, EventArgs e)
    {
#pragma warning disable 618
        if (FormsAuthentication.Authenticate(txtUser.Text, txtPassword.Text))
#pragma warning restore 618
            FormsAuthentication.RedirectFromLoginPage(txtUser.Text, false);
        else
            lblError.Visible = true;
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>Login</title></head>
<body>
    <form id="Form" runat="server">
        <p><label>User name <asp:TextBox ID="txtUser" runat="server" /></label></p>
        <p><label>Password <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></label></p>
        <p><asp:Button ID="btnLogin" runat="server" Text="Login" OnClick="btnLogin_Click" /></p>
        <asp:Label ID="lblError" runat="server" Visible="false" Text="Wrong user name or password." />
    </form>
</body>
</html>
