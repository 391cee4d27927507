<%@ Page Language="C#" Inherits="BrideTia.Web.Search" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>搜索 · 会展数字平台</title></head>
<body>
<nav><a href="Default.aspx">首页</a> | <a href="Exhibitions.aspx">展会</a> | <a href="Activities.aspx">活动</a> | <a href="Search.aspx">搜索</a> | <a href="Login.aspx">登录</a> | <a href="Register.aspx">注册</a></nav>
<form method="get" action="Search.aspx">
  <input type="text" name="kw" value="<%: Request["kw"] %>" placeholder="搜索展会和活动" /> <button type="submit">搜索</button>
</form>
<h2><asp:Literal ID="litKw" runat="server" /></h2>
<asp:Literal ID="litNone" runat="server" />
<h3>展会</h3>
<asp:Repeater ID="rptEx" runat="server"><ItemTemplate>
  <div class="item"><a href="ExhibitionDetail.aspx?id=<%# Eval("Id") %>"><%# Thumb(Eval("Banner"), "展") %>
  <b><%# Server.HtmlEncode(Eval("Name").ToString()) %></b></a> <span><%# Eval("DateText") %></span></div>
</ItemTemplate></asp:Repeater>
<asp:Literal ID="emptyEx" runat="server" />
<h3>活动</h3>
<asp:Repeater ID="rptAc" runat="server"><ItemTemplate>
  <div class="item"><a href="ActivityDetail.aspx?id=<%# Eval("Id") %>"><%# Thumb(Eval("Banner"), "活") %>
  <b><%# Server.HtmlEncode(Eval("Name").ToString()) %></b></a> <span><%# Eval("DateText") %></span></div>
</ItemTemplate></asp:Repeater>
<asp:Literal ID="emptyAc" runat="server" />
</body>
</html>
