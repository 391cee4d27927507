/*
 * Lists recommended activities from ActivityDb into a repeater on the first request. When none
 * come back, it writes an empty-state message into a literal. Its helpers take raw bound values as
 * object and turn them into a thumbnail tag, a status code and label, and a date string.
 * StatusCode and DateText both go through Parse, so null, DBNull and unparsable dates are handled
 * in one place.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using BrideTia.DAL;

namespace BrideTia.Web
{
    public class Activities : Page
    {
        protected Repeater rpt;
        protected Literal emptyBox;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                var list = ActivityDb.GetRecommend();
                rpt.DataSource = list;
                rpt.DataBind();
                // An empty list still binds, so the repeater renders no items and the literal
                // supplies the message instead.
                if (list.Count == 0) emptyBox.Text = "<div class=\"empty\">暂无推荐活动</div>";
            }
        }

        protected string Thumb(object banner)
        {
            string p = banner == null ? "" : banner.ToString();
            if (string.IsNullOrEmpty(p)) return "<div class=\"timg ph\">活</div>";
            return "<img class=\"timg\" src=\"" + Server.HtmlEncode(p) + "\" alt=\"\" />";
        }

        protected string StatusCode(object start, object end)
        {
            DateTime? d = Parse(start);
            DateTime today = DateTime.Today;
            // With no start date the activity counts as coming, never as ended.
            if (!d.HasValue) return "coming";
            if (today < d.Value.Date) return "coming";
            // A missing end falls back to the start. Example: a one-day activity is ongoing on its
            // start day and ended from the next day.
            if (today > (Parse(end) ?? d).Value.Date) return "ended";
            return "ongoing";
        }

        protected string StatusText(object start, object end)
        {
            string c = StatusCode(start, end);
            return c == "ended" ? "已结束" : (c == "ongoing" ? "进行中" : "即将开始");
        }

        protected string DateText(object start)
        {
            DateTime? d = Parse(start);
            return d.HasValue ? d.Value.ToString("yyyy-MM-dd") : "";
        }

        private DateTime? Parse(object o)
        {
            if (o == null || o == DBNull.Value) return null;
            DateTime d;
            return DateTime.TryParse(o.ToString(), out d) ? (DateTime?)d : null;
        }
    }
}
