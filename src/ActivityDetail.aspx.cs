/*
 * Loads one activity by the id query value and copies its fields into protected strings for the
 * page to render. It sets notFound when the id is missing, unparsable, not positive or unknown.
 * The banner path is HTML-encoded into an img tag. The dates become a range text and a status
 * label worked out against today. The registration URL is encoded for use in a script string
 * inside an attribute.
 */
using System;
using System.Web.UI;
using BrideTia.DAL;

namespace BrideTia.Web
{
    public class ActivityDetail : Page
    {
        protected bool notFound = false;
        protected string PageTitle = "活动详情 · 会展数字平台";
        protected string BannerHtml = "";
        protected string StatusTxt = "";
        protected string ActName = "";
        protected string ActDate = "";
        protected string ActLocation = "";
        protected string ContentHtml = "";
        protected string ScheduleHtml = "";
        protected string ContactHtml = "";
        protected string RegUrlAttr = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            int id = 0;
            int.TryParse(Request.QueryString["id"], out id);
            // On bad input TryParse leaves id at 0, so the database lookup is skipped and the page
            // reports not found.
            Activity a = id > 0 ? ActivityDb.GetById(id) : null;
            if (a == null)
            {
                notFound = true;
                return;
            }

            BannerHtml = string.IsNullOrEmpty(a.Banner)
                ? "<div class=\"ph\">活</div>"
                : "<img class=\"timg\" src=\"" + Server.HtmlEncode(a.Banner) + "\" alt=\"\" />";
            PageTitle = string.IsNullOrEmpty(a.Name) ? "活动详情" : a.Name;
            StatusTxt = StatusText(a.StartDate, a.EndDate);
            ActName = a.Name;
            ActDate = FormatActDate(a.StartDate, a.EndDate);
            ActLocation = a.Location;
            ContentHtml = a.Content;
            ScheduleHtml = a.ScheduleHtml;
            ContactHtml = a.Contact;
            RegUrlAttr = SafeJs(a.RegUrl);
        }

        private string FormatActDate(DateTime? s, DateTime? e)
        {
            if (!s.HasValue) return "";
            string txt = s.Value.ToString("yyyy-MM-dd");
            // Example: a start on the 1st and an end on the 3rd give the full start date, ' 至 ',
            // then the end as month-day. An end on the same day as the start shows the start date
            // only.
            if (e.HasValue && e.Value.Date != s.Value.Date) txt += " 至 " + e.Value.ToString("MM-dd");
            return txt;
        }

        private string StatusText(DateTime? start, DateTime? end)
        {
            if (!start.HasValue) return "即将开始";
            DateTime today = DateTime.Today;
            if (today < start.Value.Date) return "即将开始";
            // A null end uses the start date, so a single-day activity reads as ended from the day
            // after.
            if (today > (end ?? start).Value.Date) return "已结束";
            return "进行中";
        }

        private string SafeJs(string s)
        {
            if (string.IsNullOrEmpty(s)) return "";
            // JavaScript string encoding escapes quotes and backslashes for a script literal
            // first; HTML encoding then lets that result sit inside an attribute value.
            return Server.HtmlEncode(System.Web.HttpUtility.JavaScriptStringEncode(s));
        }
    }
}
