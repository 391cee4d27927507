/*
 * Renders the public detail view of one exhibition chosen by the id query value. Page_Load loads
 * the record and fills the protected string fields that the page markup prints, while a missing or
 * invalid id only sets notFound. Dates become a status label and a date range text, and the
 * summary and banner path are HTML-encoded. Both registration links are encoded for use inside a
 * single-quoted script within an HTML attribute.
 */
using System;
using System.Web;
using BrideTia.DAL;

namespace BrideTia.Web
{
    public class ExhibitionDetail : System.Web.UI.Page
    {
        protected bool notFound = false;
        protected string PageTitle = "展会详情 · 会展数字平台";
        protected string BannerHtml = "";
        protected string StatusTxt = "";
        protected string ExName = "";
        protected string ExDate = "";
        protected string ExLocation = "";
        protected string SummaryHtml = "";
        protected string ContentHtml = "";
        protected string ScheduleHtml = "";
        protected string ActivityHtml = "";
        protected string ContactHtml = "";
        protected string RegUrlAttr = "";
        protected string ActRegUrlAttr = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            int id = 0;
            // A missing or non-numeric id leaves id at 0, so the lookup is skipped and the page is
            // marked not found.
            int.TryParse(Request.QueryString["id"], out id);
            var ex = id > 0 ? ExhibitionDb.GetById(id) : null;
            if (ex == null) { notFound = true; return; }

            BannerHtml = string.IsNullOrEmpty(ex.Banner)
                ? "<div class=\"ph\">展</div>"
                : "<img class=\"timg\" src=\"" + Server.HtmlEncode(ex.Banner) + "\" alt=\"\" />";
            PageTitle = string.IsNullOrEmpty(ex.Name) ? "展会详情" : ex.Name;
            StatusTxt = StatusText(ex.StartDate, ex.EndDate);
            ExName = ex.Name;
            ExDate = DateText(ex.StartDate, ex.EndDate);
            ExLocation = ex.Location;
            SummaryHtml = Server.HtmlEncode(ex.Summary);
            ContentHtml = ex.Content;
            ScheduleHtml = ex.ScheduleHtml;
            ActivityHtml = ex.ActivityHtml;
            ContactHtml = ex.Contact;
            RegUrlAttr = SafeJs(ex.RegUrl);
            ActRegUrlAttr = SafeJs(ex.ActivityRegUrl);
        }

        /// <summary>
        /// Classifies by today's date, and a missing start date counts as upcoming. An end earlier
        /// than the start is ignored and the start is used as the end. Example: start May 1, end
        /// April 28, today May 2 gives ed = May 1, so today is past it and the result is ended.
        /// </summary>
        private string StatusText(DateTime? start, DateTime? end)
        {
            var today = DateTime.Today;
            if (!start.HasValue) return "即将开展";
            var ed = end.HasValue && end.Value >= start.Value ? end : start;
            if (today < start.Value) return "即将开展";
            if (today > ed.Value) return "已结束";
            return "进行中";
        }

        private string DateText(DateTime? start, DateTime? end)
        {
            if (!start.HasValue) return "";
            // Shows a single full date when there is no end or both fall on the same day.
            // Otherwise the start is shown as year-month-day and the end as month-day only, so the
            // year is not repeated.
            if (!end.HasValue || end.Value.Date == start.Value.Date)
                return start.Value.ToString("yyyy-MM-dd");
            return start.Value.ToString("yyyy-MM-dd") + " 至 " + end.Value.ToString("MM-dd");
        }

        // 报名链接写进 onclick 单引号里时先按 JS 字符串编码（引号、反斜杠等），再 HTML 编码，防止破坏脚本和属性
        private string SafeJs(string s)
        {
            if (string.IsNullOrEmpty(s)) return "";
            return Server.HtmlEncode(HttpUtility.JavaScriptStringEncode(s));
        }
    }
}
