/*
 * Creates an account from an email, a nickname, a password and two permission checkboxes, guarded
 * by the same kind of four-character code as the login page but under its own session key.
 * btnSubmit_Click checks the email format, a non-empty nickname and a password of at least six
 * characters before it checks the code, so a format error does not regenerate the code. The
 * password is stored as its MD5 hash. A negative id from UserDb.Register is reported as an email
 * already in use. Success clears the code and redirects to the login page with reg=1.
 */
using System;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Text;
using System.Web.UI.WebControls;
using BrideTia.DAL;

namespace BrideTia.Web
{
    public partial class Register : System.Web.UI.Page
    {
        protected TextBox txtEmail;
        protected TextBox txtNick;
        protected TextBox txtPwd;
        protected TextBox txtCode;
        protected CheckBox chkEx;
        protected CheckBox chkAc;
        protected Button btnSubmit;
        protected HiddenField hfCode;
        protected Label errMsg;

        protected void Page_Load(object sender, EventArgs e)
        {
            txtEmail.Attributes["placeholder"] = "请输入邮箱地址";
            txtEmail.Attributes["autocomplete"] = "email";
            txtNick.Attributes["placeholder"] = "请输入昵称";
            txtNick.Attributes["autocomplete"] = "nickname";
            txtPwd.Attributes["placeholder"] = "请输入密码（6 位以上）";
            txtPwd.Attributes["autocomplete"] = "new-password";
            txtCode.Attributes["placeholder"] = "输入右侧验证码";
            txtCode.Attributes["autocomplete"] = "off";

            if (!IsPostBack)
            {
                GenCode();
            }
            else if (Request[postEventSourceID] == "RefreshCode")
            {
                GenCode();   // 换一个验证码
            }
        }

        /// <summary>
        /// Called on first load, on a RefreshCode postback and after a wrong code. Each call
        /// replaces both the session copy and the hidden-field copy.
        /// </summary>
        private void GenCode()
        {
            string code = RandCode(4);
            Session["RegCap"] = code;
            hfCode.Value = code;
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            string email = txtEmail.Text.Trim();
            string nick = txtNick.Text.Trim();
            string pwd = txtPwd.Text;

            if (!IsValidEmail(email)) { ShowErr("邮箱格式不正确"); return; }
            if (nick.Length == 0) { ShowErr("请输入昵称"); return; }
            if (pwd.Length < 6) { ShowErr("密码至少 6 位"); return; }

            string expect = Session["RegCap"] as string ?? "";
            // The comparison ignores case and surrounding spaces, so an entry of " ab3k " matches
            // a stored AB3K.
            if (txtCode.Text.Trim().ToUpper() != expect.ToUpper())
            {
                ShowErr("验证码不正确");
                GenCode();           // 验证码错误重新生成
                return;
            }

            // The two checkboxes become the user's exhibition and activity management permissions,
            // which the pages under User read from the session user.
            var u = new AppUser
            {
                UserName = email,
                NickName = nick,
                Password = HashMD5(pwd),
                CanExhibition = chkEx.Checked,
                CanActivity = chkAc.Checked
            };

            // A negative id is the only result treated as failure here; any other value counts as
            // a created account.
            int newId = UserDb.Register(u);
            if (newId < 0)
            {
                ShowErr("该邮箱已被注册，请直接登录或更换邮箱");
                return;
            }

            Session.Remove("RegCap");
            Response.Redirect("Login.aspx?reg=1");
        }

        private void ShowErr(string msg)
        {
            errMsg.Text = msg;
            errMsg.CssClass = "msg show";
        }

        private static bool IsValidEmail(string s)
        {
            if (string.IsNullOrEmpty(s)) return false;
            return Regex.IsMatch(s, @"^[^\s@]+@[^\s@]+\.[^\s@]+$");
        }

        private static string HashMD5(string s)
        {
            return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(s, "MD5");
        }

        private static string RandCode(int n)
        {
            // Works the same way as the login page generator: one random byte per character,
            // mapped by remainder into the 32-character set.
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            var sb = new StringBuilder(n);
            var buf = new byte[Math.Max(n, 0)];
            using (var rng = new RNGCryptoServiceProvider()) rng.GetBytes(buf);
            for (int i = 0; i < n; i++) sb.Append(chars[buf[i] % chars.Length]);
            return sb.ToString();
        }
    }
}
