/*
 * Shows a paged, keyword-filtered list of the signed-in user's own activities and carries out
 * deletion links. A delete arrives as a GET request with del and token query values. It runs only
 * on a first request, only when the token equals the value from DeleteToken for this session, and
 * only when the activity belongs to the user. The page number lives in ViewState; the pager
 * buttons and search change it and rebind. The total is read from a TotalCount column on the first
 * returned row.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BrideTia.DAL;

namespace BrideTia.Web.User
{
    public class ActivityList : System.Web.UI.Page
    {
        private const int PageSize = 10;

        protected TextBox txtKw;
        protected Button btnSearch;
        protected Label lblMsg;
        protected GridView gv;
        protected LinkButton btnPrev;
        protected HtmlGenericControl pageInfo;
        protected LinkButton btnNext;

        private int PageIndex
        {
            // Defaults to 1 when nothing is stored yet, as on the first request.
            get { return ViewState["UAcPage"] == null ? 1 : (int)ViewState["UAcPage"]; }
            set { ViewState["UAcPage"] = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            var u = Session["User"] as BrideTia.DAL.AppUser;
            if (u == null) { Response.Redirect("../Login.aspx"); return; }
            if (!u.CanActivity) { Response.Redirect("Default.aspx"); return; }

            // 先处理删除，再绑定列表
            if (!IsPostBack && Request.QueryString["del"] != null && Request.QueryString["token"] == DeleteToken.Get(Session))
            {
                // A non-numeric del is ignored. A missing activity, or one owned by someone else,
                // is skipped without any message.
                int delId = 0;
                if (int.TryParse(Request.QueryString["del"], out delId))
                {
                    var act = ActivityDb.GetById(delId);
                    if (act != null && act.CreateBy == u.Id)
                    {
                        ActivityDb.Delete(delId);
                        ShowMsg("活动已删除");
                    }
                }
            }

            if (!IsPostBack)
            {
                BindData();
            }
        }

        private void BindData()
        {
            // 只显示当前登录用户创建的活动
            var u = Session["User"] as BrideTia.DAL.AppUser;
            int creatorId = u == null ? 0 : u.Id;
            var dt = ActivityDb.GetPageByUser(txtKw.Text.Trim(), creatorId, PageIndex, PageSize);
            // The total comes from the first row's TotalCount column; with no rows it is 0.
            int total = dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["TotalCount"]) : 0;
            gv.DataSource = dt;
            gv.DataBind();
            RenderPager(total);
        }

        private void RenderPager(int total)
        {
            // Example: 23 rows at 10 per page give ceiling(2.3) = 3 pages. Zero rows still report
            // one page, so the text never shows page 1 of 0.
            int pages = Math.Max(1, (int)Math.Ceiling(total / (double)PageSize));
            pageInfo.InnerText = "第 " + PageIndex + " / " + pages + " 页 · 共 " + total + " 条";
            btnPrev.Enabled = PageIndex > 1;
            btnNext.Enabled = PageIndex < pages;
        }

        protected void btnPrev_Click(object sender, EventArgs e)
        {
            if (PageIndex > 1) { PageIndex--; BindData(); }
        }

        protected void btnNext_Click(object sender, EventArgs e)
        {
            // There is no upper bound check here; RenderPager disables the Next button on the last
            // page.
            PageIndex++;
            BindData();
        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            // A new keyword restarts at page 1, so the old page number cannot point past the new
            // result count.
            PageIndex = 1;
            BindData();
        }

        protected string FormatDate(object start)
        {
            if (start == null || start == DBNull.Value) return "";
            // Only the start date is shown, formatted as year-month-day.
            return Convert.ToDateTime(start).ToString("yyyy-MM-dd");
        }

        private void ShowMsg(string msg)
        {
            lblMsg.Text = msg;
            lblMsg.Visible = true;
        }
    }
}
