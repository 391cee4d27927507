/*
 * Admin list of activities with keyword search and ten-row paging. Deletion comes through a del
 * query value and is accepted only when the token query value equals DeleteToken.Get for the
 * session. The current page number lives in view state. Search, previous and next change it and
 * rebind, while the first request binds the stored or default page. ActivityDb.GetPage returns one
 * page of rows, each carrying a TotalCount column, and that total drives the pager text and button
 * states.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BrideTia.DAL;

namespace BrideTia.Web.Admin
{
    public class ActivityList : Page
    {
        private const int PageSize = 10;

        protected TextBox txtKw;
        protected Button btnSearch;
        protected Label lblMsg;
        protected GridView gv;
        protected LinkButton btnPrev;
        protected LinkButton btnNext;
        protected HtmlGenericControl pageInfo;

        private int PageIndex
        {
            // No stored value means page 1.
            get { return ViewState["AcPage"] == null ? 1 : (int)ViewState["AcPage"]; }
            set { ViewState["AcPage"] = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The delete runs only on a plain GET and before binding, so the removed row is
            // already absent from the list shown.
            if (!IsPostBack && Request.QueryString["del"] != null && Request.QueryString["token"] == DeleteToken.Get(Session))
            {
                int id = 0;
                if (int.TryParse(Request.QueryString["del"], out id))
                {
                    ActivityDb.Delete(id);
                    ShowMsg("活动已删除");
                }
            }
            if (!IsPostBack)
            {
                BindData();
            }
        }

        private void BindData()
        {
            DataTable dt = ActivityDb.GetPage(txtKw.Text.Trim(), PageIndex, PageSize);
            // An empty result gives a total of 0, which still renders as page 1 of 1.
            int total = dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["TotalCount"]) : 0;
            gv.DataSource = dt;
            gv.DataBind();
            RenderPager(total);
        }

        private void RenderPager(int total)
        {
            // Example: 23 rows give ceil(2.3) = 3 pages, and 0 rows give 1 page because of
            // Math.Max.
            int pages = Math.Max(1, (int)Math.Ceiling(total / (double)PageSize));
            pageInfo.InnerText = "第 " + PageIndex + " / " + pages + " 页 · 共 " + total + " 条";
            btnPrev.Enabled = PageIndex > 1;
            btnNext.Enabled = PageIndex < pages;
        }

        protected void btnPrev_Click(object sender, EventArgs e) { if (PageIndex > 1) { PageIndex -= 1; BindData(); } }
        /// <summary>
        /// There is no upper bound here; RenderPager disables this button on the last page.
        /// </summary>
        protected void btnNext_Click(object sender, EventArgs e) { PageIndex += 1; BindData(); }
        protected void btnSearch_Click(object sender, EventArgs e) { PageIndex = 1; BindData(); }

        protected string FormatDate(object start)
        {
            if (start == null || start == DBNull.Value) return "";
            return Convert.ToDateTime(start).ToString("yyyy-MM-dd");
        }

        private void ShowMsg(string msg) { lblMsg.Text = msg; lblMsg.Visible = true; }
    }
}
