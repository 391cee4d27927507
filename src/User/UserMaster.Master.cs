/*
 * Turns away requests without a session user on every page that uses this master. It shows the
 * HTML-encoded nickname and builds the navigation links from the user's exhibition and activity
 * flags, with the logout link always last.
 */
using BrideTia.DAL;
using System;

namespace BrideTia.Web.User
{
    public partial class UserMaster : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            var user = Session["User"] as AppUser;
            if (user == null) { Response.Redirect("../Login.aspx"); return; }

            litUser.Text = Server.HtmlEncode(user.NickName);

            // 按菜单权限动态生成导航
            litNav.Text = "";
            if (user.CanExhibition) litNav.Text += "<a href=\"ExhibitionList.aspx\">展会管理</a>";
            if (user.CanActivity)   litNav.Text += "<a href=\"ActivityList.aspx\">活动管理</a>";
            litNav.Text += "<a class=\"logout-link\" href=\"Logout.aspx\">退出</a>";
        }
    }
}
