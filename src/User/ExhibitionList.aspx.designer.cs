namespace BrideTia.Web.User
{
    public partial class ExhibitionList
    {
        protected global::System.Web.UI.WebControls.TextBox txtKw;
        protected global::System.Web.UI.WebControls.Button btnSearch;
        protected global::System.Web.UI.WebControls.Label lblMsg;
        protected global::System.Web.UI.WebControls.GridView gv;
        protected global::System.Web.UI.WebControls.LinkButton btnPrev;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pageInfo;
        protected global::System.Web.UI.WebControls.LinkButton btnNext;
    }
}
