<%@ Page Language="C#" Inherits="BrideTia.Web.ExhibitionDetail" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%: PageTitle %></title></head>
<body>
<nav><a href="Default.aspx">首页</a> | <a href="Exhibitions.aspx">展会</a> | <a href="Activities.aspx">活动</a> | <a href="Search.aspx">搜索</a> | <a href="Login.aspx">登录</a> | <a href="Register.aspx">注册</a></nav>
<% if (notFound) { %>
<div class="empty">展会不存在或已下线</div>
<% } else { %>
<%= BannerHtml %>
<h1><%: ExName %></h1>
<p><span><%= StatusTxt %></span> <span><%= ExDate %></span> <span><%: ExLocation %></span></p>
<p><%= SummaryHtml %></p>
<% if (RegUrlAttr != "") { %><button type="button" onclick="window.open('<%= RegUrlAttr %>')">观众预登记</button><% } %>
<% if (ActRegUrlAttr != "") { %><button type="button" onclick="window.open('<%= ActRegUrlAttr %>')">活动报名</button><% } %>
<h2>展览介绍</h2><div><%= ContentHtml %></div>
<h2>参展安排</h2><div><%= ScheduleHtml %></div>
<h2>相关活动</h2><div><%= ActivityHtml %></div>
<h2>联系方式</h2><div><%= ContactHtml %></div>
<% } %>
</body>
</html>
