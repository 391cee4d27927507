/*
 * Builds the signed-in user's dashboard and sends anyone not signed in to the login page. The
 * nickname is shown HTML-encoded. One link card is added for each management permission the user
 * has, exhibitions first and then activities. With neither permission, a notice asking the user to
 * contact an administrator takes their place.
 */
using System;
using System.Web.UI.WebControls;

namespace BrideTia.Web.User
{
    public class Default : System.Web.UI.Page
    {
        protected Literal litNick;
        protected Literal litCards;

        protected void Page_Load(object sender, EventArgs e)
        {
            var user = Session["User"] as BrideTia.DAL.AppUser;
            if (user == null) { Response.Redirect("../Login.aspx"); return; }

            litNick.Text = Server.HtmlEncode(user.NickName);

            string cards = "";
            if (user.CanExhibition)
            {
                cards += "<a class=\"mcard\" href=\"ExhibitionList.aspx\"><div class=\"ic\"><svg viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"2\"><rect x=\"3\" y=\"3\" width=\"18\" height=\"18\" rx=\"3\"/><path d=\"M3 9h18M9 3v18\"/></svg></div>"
                    + "<b>展会管理</b><span>创建、编辑、删除展会</span></a>";
            }
            if (user.CanActivity)
            {
                cards += "<a class=\"mcard\" href=\"ActivityList.aspx\"><div class=\"ic\"><svg viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"2\"><path d=\"M12 3v18M5 6h14M3 10h18M5 15h14M7 6c0 9 10 9 10 0\"/></svg></div>"
                    + "<b>活动管理</b><span>创建、编辑、删除活动</span></a>";
            }
            // An empty string here means no permission card was added.
            if (cards.Length == 0)
                litCards.Text = "<div class=\"welcome\">您当前没有分配任何管理权限，请联系管理员开通。</div>";
            else
                litCards.Text = cards;
        }
    }
}
