/*
 * Removes the forms-authentication ticket, clears and abandons the session, then redirects to
 * Login.aspx.
 */
using System;
using System.Web.Security;
using System.Web.UI;

namespace BrideTia.Web.Admin
{
    public class Logout : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            FormsAuthentication.SignOut();
            Session.Clear();
            Session.Abandon();
            Response.Redirect("Login.aspx");
        }
    }
}
