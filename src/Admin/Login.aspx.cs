/*
 * Admin sign-in page. An already authenticated visitor on a first request is sent straight to
 * ExhibitionList.aspx. Otherwise the button checks the trimmed user name and an MD5 hash of the
 * trimmed password through AdminDb.Validate. On success it issues a persistent
 * forms-authentication cookie, stores the user name in session and redirects to the exhibition
 * list.
 */
using System;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using BrideTia.DAL;

namespace BrideTia.Web.Admin
{
    public class Login : Page
    {
        protected TextBox txtUser;
        protected TextBox txtPass;
        protected Button btnLogin;
        protected Label lblMsg;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack && Request.IsAuthenticated)
            {
                Response.Redirect("ExhibitionList.aspx");
            }
        }

        protected void btnLogin_Click(object sender, EventArgs e)
        {
            string user = txtUser.Text.Trim();
            // The password is trimmed, so leading or trailing spaces are not part of the hash.
            string pass = txtPass.Text.Trim();
            if (user.Length == 0 || pass.Length == 0)
            {
                ShowError("请输入用户名和密码");
                return;
            }
            string hash = FormsAuthentication.HashPasswordForStoringInConfigFile(pass, "MD5");
            if (AdminDb.Validate(user, hash))
            {
                // Passing true makes the authentication cookie persistent.
                FormsAuthentication.SetAuthCookie(user, true);
                Session["AdminUser"] = user;
                Response.Redirect("ExhibitionList.aspx");
            }
            else
            {
                ShowError("用户名或密码错误");
            }
        }

        private void ShowError(string msg)
        {
            lblMsg.Text = msg;
            lblMsg.Visible = true;
        }
    }
}
