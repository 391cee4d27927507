<%@ Page Language="C#" Inherits="BrideTia.Web.Admin.Logout" %>
