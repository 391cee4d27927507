<%@ Page Language="C#" Inherits="BrideTia.Web.ActivityDetail" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%: PageTitle %></title></head>
<body>
<nav><a href="Default.aspx">首页</a> | <a href="Exhibitions.aspx">展会</a> | <a href="Activities.aspx">活动</a> | <a href="Search.aspx">搜索</a> | <a href="Login.aspx">登录</a> | <a href="Register.aspx">注册</a></nav>
<% if (notFound) { %>
<div class="empty">活动不存在或已下线</div>
<% } else { %>
<%= BannerHtml %>
<h1><%: ActName %></h1>
<p><span><%= StatusTxt %></span> <span><%= ActDate %></span> <span><%: ActLocation %></span></p>
<% if (RegUrlAttr != "") { %><button type="button" onclick="window.open('<%= RegUrlAttr %>')">立即报名</button><% } %>
<h2>活动介绍</h2><div><%= ContentHtml %></div>
<h2>活动日程</h2><div><%= ScheduleHtml %></div>
<h2>联系方式</h2><div><%= ContactHtml %></div>
<% } %>
</body>
</html>
