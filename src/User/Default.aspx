<%@ Page Language="C#" MasterPageFile="~/User/UserMaster.Master" Inherits="BrideTia.Web.User.Default" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h2>欢迎，<asp:Literal ID="litNick" runat="server" /></h2>
  <asp:Literal ID="litCards" runat="server" />
</asp:Content>
