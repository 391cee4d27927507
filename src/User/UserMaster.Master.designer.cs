namespace BrideTia.Web.User
{
    public partial class UserMaster
    {
        protected global::System.Web.UI.WebControls.Literal litNav;
        protected global::System.Web.UI.WebControls.Literal litUser;
    }
}
