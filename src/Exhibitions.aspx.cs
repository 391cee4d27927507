/*
 * Lists recommended exhibitions in a repeater, binding only on the first request and showing an
 * empty notice when there are none. The template passes raw data-item values to the protected
 * helpers, and these may be null, DBNull or other objects, so Parse turns them into nullable dates
 * first. StatusText is derived from StatusCode, so the text and the code always agree.
 */
using System;
using System.Web.UI.WebControls;
using BrideTia.DAL;

namespace BrideTia.Web
{
    public class Exhibitions : System.Web.UI.Page
    {
        protected Repeater rpt;
        protected Literal emptyBox;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                var list = ExhibitionDb.GetRecommend();
                rpt.DataSource = list;
                rpt.DataBind();
                if (list.Count == 0) emptyBox.Text = "<div class=\"empty\">暂无推荐展会</div>";
            }
        }

        /// <summary>封面缩略图 HTML，没封面显示首字占位</summary>
        protected string Thumb(object banner)
        {
            // Null becomes an empty string so that the placeholder branch covers both a null and a
            // blank banner.
            string b = banner == null ? "" : banner.ToString();
            if (string.IsNullOrEmpty(b)) return "<div class=\"timg ph\">展</div>";
            return "<img class=\"timg\" src=\"" + Server.HtmlEncode(b) + "\" alt=\"\" />";
        }

        /// <summary>状态码：coming 即将开展 / ongoing 进行中 / ended 已结束（无日期按即将开展）</summary>
        protected string StatusCode(object start, object end)
        {
            var s = Parse(start); var e = Parse(end); var today = DateTime.Today;
            if (!s.HasValue) return "coming";
            // A missing end, or one earlier than the start, is replaced by the start, so the
            // exhibition is treated as a single day.
            if (!e.HasValue || e < s) e = s;
            if (today < s.Value) return "coming";
            if (today > e.Value) return "ended";
            return "ongoing";
        }

        protected string StatusText(object start, object end)
        {
            var c = StatusCode(start, end);
            return c == "ended" ? "已结束" : (c == "ongoing" ? "进行中" : "即将开展");
        }

        protected string DateText(object start, object end)
        {
            var s = Parse(start);
            if (!s.HasValue) return "";
            var e = Parse(end);
            if (!e.HasValue || e.Value.Date == s.Value.Date)
                return s.Value.ToString("yyyy-MM-dd");
            return s.Value.ToString("yyyy-MM-dd") + " 至 " + e.Value.ToString("MM-dd");
        }

        private DateTime? Parse(object o)
        {
            // DBNull is checked separately because database-bound values use it for nulls. Any
            // other object is parsed from its string form, and one that cannot be parsed yields
            // null.
            if (o == null || o == DBNull.Value) return null;
            DateTime dt;
            return DateTime.TryParse(o.ToString(), out dt) ? dt : (DateTime?)null;
        }
    }
}
