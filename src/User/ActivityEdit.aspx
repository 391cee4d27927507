<%@ Page Language="C#" ValidateRequest="false" MasterPageFile="~/User/UserMaster.Master" Inherits="BrideTia.Web.User.ActivityEdit" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h2>编辑活动</h2> <a href="ActivityList.aspx">返回列表</a>
  <asp:Label ID="lblMsg" runat="server" CssClass="msg" Visible="false" />
  <p>名称 <asp:TextBox ID="txtName" runat="server" /></p>
  <p>分类 <asp:TextBox ID="txtCategory" runat="server" /></p>
  <p>开始 <asp:TextBox ID="txtStart" runat="server" placeholder="yyyy-MM-ddTHH:mm" /> 结束 <asp:TextBox ID="txtEnd" runat="server" placeholder="yyyy-MM-ddTHH:mm" /></p>
  <p>地点 <asp:TextBox ID="txtLocation" runat="server" /></p>
  <p>封面 <asp:FileUpload ID="fuBanner" runat="server" /> <asp:Button ID="btnUploadBanner" runat="server" Text="上传图片" OnClick="btnUploadBanner_Click" />
    <asp:Image ID="imgBanner" runat="server" Visible="false" Width="240" /><asp:HiddenField ID="hfBanner" runat="server" /></p>
  <p>简介 <asp:TextBox ID="txtSummary" runat="server" TextMode="MultiLine" Rows="3" /></p>
  <p>介绍（HTML） <asp:TextBox ID="txtContent" runat="server" TextMode="MultiLine" Rows="6" /></p>
  <p>日程安排（HTML） <asp:TextBox ID="txtSchedule" runat="server" TextMode="MultiLine" Rows="4" /></p>
  <p>联系方式 <asp:TextBox ID="txtContact" runat="server" TextMode="MultiLine" Rows="2" /></p>
  <p>报名链接 <asp:TextBox ID="txtRegUrl" runat="server" /></p>
  <p>状态 <asp:DropDownList ID="ddStatus" runat="server"><asp:ListItem Value="1">显示</asp:ListItem><asp:ListItem Value="0">隐藏</asp:ListItem></asp:DropDownList></p>
  <p><asp:Button ID="btnSave" runat="server" Text="保存" OnClick="btnSave_Click" /></p>
</asp:Content>
