/*
 * Drops the stored user, ends the session and sends the browser to the login page.
 */
using System;

namespace BrideTia.Web.User
{
    public partial class Logout : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Session.Remove("User");
            Session.Abandon();
            Response.Redirect("../Login.aspx");
        }
    }
}
