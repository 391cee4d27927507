<%@ Page Language="C#" Inherits="BrideTia.Web.Register" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>注册 · 会展数字平台</title></head>
<body>
<nav><a href="Default.aspx">首页</a> | <a href="Exhibitions.aspx">展会</a> | <a href="Activities.aspx">活动</a> | <a href="Search.aspx">搜索</a> | <a href="Login.aspx">登录</a> | <a href="Register.aspx">注册</a></nav>
<h2>注册</h2>
<form id="form1" runat="server">
  <asp:Label ID="errMsg" runat="server" CssClass="msg" />
  <p>邮箱 <asp:TextBox ID="txtEmail" runat="server" /></p>
  <p>昵称 <asp:TextBox ID="txtNick" runat="server" /></p>
  <p>密码 <asp:TextBox ID="txtPwd" runat="server" TextMode="Password" /></p>
  <p>申请权限 <asp:CheckBox ID="chkEx" runat="server" Text="展会管理" /> <asp:CheckBox ID="chkAc" runat="server" Text="活动管理" /></p>
  <p>验证码 <asp:TextBox ID="txtCode" runat="server" /> <b id="codeShow"></b>
    <asp:LinkButton ID="RefreshCode" runat="server">换一张</asp:LinkButton></p>
  <asp:HiddenField ID="hfCode" runat="server" />
  <script>document.getElementById('codeShow').textContent = document.getElementById('<%= hfCode.ClientID %>').value;</script>
  <p><asp:Button ID="btnSubmit" runat="server" Text="注册" OnClick="btnSubmit_Click" /> 已有账号？<a href="Login.aspx">登录</a></p>
</form>
</body>
</html>
