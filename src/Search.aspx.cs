/*
 * Searches both exhibitions and activities with the kw value, on every request including
 * postbacks. An empty keyword is passed through as it is, and the heading then reads as a listing
 * of everything. Each empty result set gets its own notice, and a combined notice is added only
 * when both are empty. The keyword is HTML-encoded wherever it is shown back.
 */
using System;
using System.Web.UI.WebControls;
using BrideTia.DAL;

namespace BrideTia.Web
{
    public class Search : System.Web.UI.Page
    {
        protected Repeater rptEx;
        protected Repeater rptAc;
        protected Literal litKw;
        protected Literal emptyEx;
        protected Literal emptyAc;
        protected Literal litNone;

        protected void Page_Load(object sender, EventArgs e)
        {
            string kw = (Request["kw"] ?? "").Trim();
            litKw.Text = (kw == "") ? "全部展会与活动"
                : "“" + System.Web.HttpUtility.HtmlEncode(kw) + "”的搜索结果";

            var exs = ExhibitionDb.Search(kw);
            var acs = ActivityDb.Search(kw);

            rptEx.DataSource = exs; rptEx.DataBind();
            rptAc.DataSource = acs; rptAc.DataBind();

            if (exs.Count == 0) emptyEx.Text = "<div class=\"empty\">未找到相关展会</div>";
            if (acs.Count == 0) emptyAc.Text = "<div class=\"empty\">未找到相关活动</div>";
            if (exs.Count == 0 && acs.Count == 0)
                litNone.Text = "<div class=\"empty\" style=\"margin-top:12px\">没有找到与“"
                    + System.Web.HttpUtility.HtmlEncode(kw) + "”相关的展会和活动，换个关键词试试</div>";
        }

        /// <summary>封面缩略图 HTML：有封面显示图片，没有则显示占位文字</summary>
        protected string Thumb(object banner, string ph)
        {
            // The as cast turns any non-string banner value, such as DBNull, into null, so it
            // falls through to the placeholder. The placeholder shows ph HTML-encoded.
            string b = banner as string;
            if (!string.IsNullOrEmpty(b))
                return "<img class=\"timg\" src=\"" + System.Web.HttpUtility.HtmlEncode(b) + "\" alt=\"\" />";
            return "<div class=\"timg ph\">" + System.Web.HttpUtility.HtmlEncode(ph) + "</div>";
        }
    }
}
