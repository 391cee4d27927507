/*
 * Handles sign-in guarded by a four-character verification code. A first visit or a postback
 * raised as RefreshCode issues a new code, which is kept in Session and mirrored into a hidden
 * field. btnLogin_Click checks the inputs and compares the code case-insensitively with the
 * session copy. It then looks the user up by name and MD5 password hash, and on success stores the
 * user in Session, drops the code and redirects to the user area. Each failed code or credential
 * check issues a fresh code.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Web.UI.WebControls;
using BrideTia.DAL;

namespace BrideTia.Web
{
    public partial class Login : System.Web.UI.Page
    {
        protected TextBox txtUser;
        protected TextBox txtPwd;
        protected TextBox txtCode;
        protected Button btnLogin;
        protected HiddenField hfCode;
        protected Label msgBox;

        protected void Page_Load(object sender, EventArgs e)
        {
            txtUser.Attributes["placeholder"] = "请输入邮箱地址";
            txtUser.Attributes["autocomplete"] = "username";
            txtPwd.Attributes["placeholder"] = "请输入密码";
            txtPwd.Attributes["autocomplete"] = "current-password";
            txtCode.Attributes["placeholder"] = "输入右侧验证码";
            txtCode.Attributes["autocomplete"] = "off";

            if (!IsPostBack)
            {
                // reg=1 is the query value that Register.aspx adds when it redirects here after a
                // successful sign-up.
                if (Request.QueryString["reg"] == "1") ShowOk("注册成功，请登录");
                GenCode();
            }
            else if (Request[postEventSourceID] == "RefreshCode")
            {
                GenCode();   // 换一个验证码
            }
        }

        // 生成一个 4 位验证码，存进 Session 和隐藏字段
        private void GenCode()
        {
            string code = RandCode(4);
            Session["LoginCap"] = code;
            hfCode.Value = code;
        }

        protected void btnLogin_Click(object sender, EventArgs e)
        {
            string user = txtUser.Text.Trim();
            string pwd = txtPwd.Text;

            if (user.Length == 0) { ShowErr("请输入用户名"); return; }
            if (pwd.Length == 0) { ShowErr("请输入密码"); return; }

            // A missing session code becomes an empty string, so ToUpper is never called on null.
            string expect = Session["LoginCap"] as string ?? "";
            if (txtCode.Text.Trim().ToUpper() != expect.ToUpper())
            {
                ShowErr("验证码不正确");
                GenCode();           // 验证码错误重新生成
                return;
            }

            var u = UserDb.Validate(user, HashMD5(pwd));
            if (u == null)
            {
                ShowErr("用户名或密码错误");
                GenCode();
                return;
            }

            // Session["User"] is the value the pages under User read to decide whether someone is
            // signed in and what they may manage.
            Session["User"] = u;
            Session.Remove("LoginCap");
            Response.Redirect("User/Default.aspx");
        }

        private void ShowErr(string msg)
        {
            msgBox.Text = msg;
            msgBox.CssClass = "msg show";
        }
        private void ShowOk(string msg)
        {
            msgBox.Text = msg;
            msgBox.CssClass = "msg show ok";
        }

        private static string HashMD5(string s)
        {
            return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(s, "MD5");
        }

        private static string RandCode(int n)
        {
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            var sb = new StringBuilder(n);
            // Math.Max keeps a negative n from throwing when the array is allocated; the loop then
            // runs zero times and an empty string is returned.
            var buf = new byte[Math.Max(n, 0)];
            using (var rng = new RNGCryptoServiceProvider()) rng.GetBytes(buf);
            // Each random byte picks a character by remainder. The set has 32 characters and 256
            // is a multiple of 32, so every character is equally likely. The set leaves out I, O,
            // 0 and 1.
            for (int i = 0; i < n; i++) sb.Append(chars[buf[i] % chars.Length]);
            return sb.ToString();
        }
    }
}
