<%@ Page Language="C#" Inherits="BrideTia.Web.Activities" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>活动 · 会展数字平台</title></head>
<body>
<nav><a href="Default.aspx">首页</a> | <a href="Exhibitions.aspx">展会</a> | <a href="Activities.aspx">活动</a> | <a href="Search.aspx">搜索</a> | <a href="Login.aspx">登录</a> | <a href="Register.aspx">注册</a></nav>
<h2>推荐活动</h2>
<asp:Repeater ID="rpt" runat="server"><ItemTemplate>
  <div class="item"><a href="ActivityDetail.aspx?id=<%# Eval("Id") %>"><%# Thumb(Eval("Banner")) %>
  <b><%# Server.HtmlEncode(Eval("Name").ToString()) %></b></a>
  <span class="<%# StatusCode(Eval("StartDate"), Eval("EndDate")) %>"><%# StatusText(Eval("StartDate"), Eval("EndDate")) %></span>
  <span><%# DateText(Eval("StartDate")) %></span></div>
</ItemTemplate></asp:Repeater>
<asp:Literal ID="emptyBox" runat="server" />
</body>
</html>
