/*
 * Lists the current user's exhibitions ten per page, with keyword search, paging and
 * delete-by-link. A delete runs only on first load, when the del and token query values match the
 * session's DeleteToken and the user created the record. The page number lives in ViewState, so
 * the pager buttons work across postbacks.
 */
using BrideTia.DAL;
using System;
using System.Data;

namespace BrideTia.Web.User
{
    public partial class ExhibitionList : System.Web.UI.Page
    {
        private int PageIndex
        {
            // If ViewState has no value yet, the page defaults to 1.
            get { return ViewState["UExPage"] == null ? 1 : (int)ViewState["UExPage"]; }
            set { ViewState["UExPage"] = value; }
        }
        private const int PageSize = 10;

        protected void Page_Load(object sender, EventArgs e)
        {
            var user = Session["User"] as AppUser;
            if (user == null) { Response.Redirect("../Login.aspx"); return; }
            if (!user.CanExhibition) { Response.Redirect("Default.aspx"); return; }
            // The token must equal DeleteToken.Get(Session) before any delete is tried.
            if (!IsPostBack && Request.QueryString["del"] != null && Request.QueryString["token"] == DeleteToken.Get(Session))
            {
                int id = 0;
                if (int.TryParse(Request.QueryString["del"], out id))
                {
                    Exhibition existing = ExhibitionDb.GetById(id);
                    if (existing != null && existing.CreateBy == user.Id)
                    {
                        ExhibitionDb.Delete(id);
                        ShowMsg("展会已删除");
                    }
                }
            }
            if (!IsPostBack) BindData();
        }

        private void BindData()
        {
            var user = Session["User"] as AppUser;
            int userId = user == null ? 0 : user.Id;
            DataTable dt = ExhibitionDb.GetPageByUser(txtKw.Text.Trim(), userId, PageIndex, PageSize);
            // The total is read from the first row's TotalCount column; an empty result gives 0.
            int total = dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["TotalCount"]) : 0;
            gv.DataSource = dt;
            gv.DataBind();
            RenderPager(total);
        }

        private void RenderPager(int total)
        {
            // For example, a total of 23 gives ceil(2.3) = 3 pages, and a total of 0 still gives
            // 1.
            int pageCount = Math.Max(1, (int)Math.Ceiling(total / (double)PageSize));
            pageInfo.InnerText = "第 " + PageIndex + " / " + pageCount + " 页 · 共 " + total + " 条";
            btnPrev.Enabled = PageIndex > 1;
            btnNext.Enabled = PageIndex < pageCount;
        }

        protected void btnPrev_Click(object sender, EventArgs e)
        {
            if (PageIndex > 1) { PageIndex--; BindData(); }
        }

        protected void btnNext_Click(object sender, EventArgs e)
        {
            // There is no upper check here; RenderPager disables this button on the last page.
            PageIndex++; BindData();
        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            PageIndex = 1; BindData();
        }

        protected string FormatDate(object start, object end)
        {
            if (start == null || start == DBNull.Value) return "";
            string s = Convert.ToDateTime(start).ToString("yyyy-MM-dd");
            // The end date shows only month and day, after the start date's full date.
            if (end != null && end != DBNull.Value) s += " 至 " + Convert.ToDateTime(end).ToString("MM-dd");
            return s;
        }

        private void ShowMsg(string msg) { lblMsg.Text = msg; lblMsg.Visible = true; }
    }
}
