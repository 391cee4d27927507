<%@ Page Language="C#" Inherits="BrideTia.Web.User.Logout" %>
