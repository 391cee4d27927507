namespace BrideTia.Web.User
{
    public partial class ExhibitionEdit
    {
        protected global::System.Web.UI.WebControls.TextBox txtName;
        protected global::System.Web.UI.WebControls.TextBox txtCategory;
        protected global::System.Web.UI.WebControls.TextBox txtStart;
        protected global::System.Web.UI.WebControls.TextBox txtEnd;
        protected global::System.Web.UI.WebControls.TextBox txtLocation;
        protected global::System.Web.UI.WebControls.FileUpload fuBanner;
        protected global::System.Web.UI.WebControls.Button btnUploadBanner;
        protected global::System.Web.UI.WebControls.Image imgBanner;
        protected global::System.Web.UI.WebControls.HiddenField hfBanner;
        protected global::System.Web.UI.WebControls.TextBox txtSummary;
        protected global::System.Web.UI.WebControls.TextBox txtContent;
        protected global::System.Web.UI.WebControls.TextBox txtSchedule;
        protected global::System.Web.UI.WebControls.TextBox txtActivity;
        protected global::System.Web.UI.WebControls.TextBox txtContact;
        protected global::System.Web.UI.WebControls.TextBox txtRegUrl;
        protected global::System.Web.UI.WebControls.TextBox txtActivityRegUrl;
        protected global::System.Web.UI.WebControls.DropDownList ddRecommend;
        protected global::System.Web.UI.WebControls.TextBox txtOrder;
        protected global::System.Web.UI.WebControls.DropDownList ddStatus;
        protected global::System.Web.UI.WebControls.Button btnSave;
        protected global::System.Web.UI.WebControls.Label lblMsg;
    }
}
