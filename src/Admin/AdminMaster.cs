/*
 * Master page exposing a MainContent placeholder; its load handler does nothing.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BrideTia.Web.Admin
{
    public class AdminMaster : MasterPage
    {
        protected ContentPlaceHolder MainContent;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
