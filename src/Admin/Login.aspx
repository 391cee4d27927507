<%@ Page Language="C#" Inherits="BrideTia.Web.Admin.Login" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>后台登录 · 会展数字平台</title></head>
<body>
<h2>后台登录</h2>
<form id="form1" runat="server">
  <asp:Label ID="lblMsg" runat="server" CssClass="msg" Visible="false" />
  <p>用户名 <asp:TextBox ID="txtUser" runat="server" /></p>
  <p>密码 <asp:TextBox ID="txtPass" runat="server" TextMode="Password" /></p>
  <p><asp:Button ID="btnLogin" runat="server" Text="登录" OnClick="btnLogin_Click" /></p>
</form>
</body>
</html>
