<%@ Page Language="C#" MasterPageFile="~/User/UserMaster.Master" Inherits="BrideTia.Web.User.ActivityList" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h2>我的活动</h2>
  <p><asp:TextBox ID="txtKw" runat="server" /> <asp:Button ID="btnSearch" runat="server" Text="搜索" OnClick="btnSearch_Click" />
    <a href="ActivityEdit.aspx">新建活动</a></p>
  <asp:Label ID="lblMsg" runat="server" CssClass="msg" Visible="false" />
  <asp:GridView ID="gv" runat="server" AutoGenerateColumns="false" EmptyDataText="暂无活动">
    <Columns>
      <asp:TemplateField HeaderText="名称"><ItemTemplate><%# Server.HtmlEncode(Eval("Name").ToString()) %></ItemTemplate></asp:TemplateField>
      <asp:TemplateField HeaderText="日期"><ItemTemplate><%# FormatDate(Eval("StartDate")) %></ItemTemplate></asp:TemplateField>
      <asp:TemplateField HeaderText="状态"><ItemTemplate><%# Convert.ToInt32(Eval("Status")) == 1 ? "显示" : "隐藏" %></ItemTemplate></asp:TemplateField>
      <asp:TemplateField HeaderText="操作"><ItemTemplate>
        <a href="ActivityEdit.aspx?id=<%# Eval("Id") %>">编辑</a>
        <a href="ActivityList.aspx?del=<%# Eval("Id") %>&amp;token=<%# BrideTia.Web.DeleteToken.Get(Session) %>" onclick="return confirm('确定删除吗？');">删除</a>
      </ItemTemplate></asp:TemplateField>
    </Columns>
  </asp:GridView>
  <p><asp:LinkButton ID="btnPrev" runat="server" OnClick="btnPrev_Click">上一页</asp:LinkButton>
    <span id="pageInfo" runat="server"></span>
    <asp:LinkButton ID="btnNext" runat="server" OnClick="btnNext_Click">下一页</asp:LinkButton></p>
</asp:Content>
