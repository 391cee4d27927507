<%@ Page Language="C#" Inherits="BrideTia.Web.Default" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>会展数字平台</title></head>
<body>
<nav><a href="Default.aspx">首页</a> | <a href="Exhibitions.aspx">展会</a> | <a href="Activities.aspx">活动</a> | <a href="Search.aspx">搜索</a> | <a href="Login.aspx">登录</a> | <a href="Register.aspx">注册</a></nav>
<h2>推荐展会</h2>
<asp:Repeater ID="rptExhibitions" runat="server"><ItemTemplate>
  <div class="item"><a href="ExhibitionDetail.aspx?id=<%# Eval("Id") %>"><%# Eval("Banner").ToString() == "" ? "" : "<img src=\"" + Server.HtmlEncode(Eval("Banner").ToString()) + "\" alt=\"\" />" %>
  <b><%# Server.HtmlEncode(Eval("Name").ToString()) %></b></a> <span><%# Eval("DateText") %></span></div>
</ItemTemplate></asp:Repeater>
<asp:Literal ID="emptyEx" runat="server" />
<h2>推荐活动</h2>
<asp:Repeater ID="rptActivities" runat="server"><ItemTemplate>
  <div class="item"><a href="ActivityDetail.aspx?id=<%# Eval("Id") %>"><%# Eval("Banner").ToString() == "" ? "" : "<img src=\"" + Server.HtmlEncode(Eval("Banner").ToString()) + "\" alt=\"\" />" %>
  <b><%# Server.HtmlEncode(Eval("Name").ToString()) %></b></a> <span><%# Eval("DateText") %></span></div>
</ItemTemplate></asp:Repeater>
<asp:Literal ID="emptyAc" runat="server" />
</body>
</html>
