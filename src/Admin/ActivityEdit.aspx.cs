/*
 * Admin form that creates or edits one activity. The first request fills the controls from
 * ActivityDb when a positive id query value names an existing record. Later postbacks recover the
 * id from the query string, or from view state after a save. The banner upload button stores the
 * image under ~/uploads and keeps its path in a hidden field, which Save then reads. Save builds
 * an Activity from trimmed inputs, with defaults for an empty category, order and status, and
 * passes it to ActivityDb.Save.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using BrideTia.DAL;

namespace BrideTia.Web.Admin
{
    public class ActivityEdit : Page
    {
        protected TextBox txtName;
        protected TextBox txtCategory;
        protected TextBox txtStart;
        protected TextBox txtEnd;
        protected TextBox txtLocation;
        protected FileUpload fuBanner;
        protected Button btnUploadBanner;
        protected Image imgBanner;
        protected HiddenField hfBanner;
        protected TextBox txtRegUrl;
        protected TextBox txtSummary;
        protected TextBox txtContent;
        protected TextBox txtSchedule;
        protected DropDownList ddRecommend;
        protected TextBox txtOrder;
        protected DropDownList ddStatus;
        protected Button btnSave;
        protected Label lblMsg;

        /// <summary>
        /// Page instances live for one request, so this starts at 0 each time; Page_Load restores
        /// it before any click handler runs.
        /// </summary>
        private int EditId = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            // This only hints the browser's file picker; the upload handler still checks the
            // extension on the server.
            fuBanner.Attributes["accept"] = "image/*";
            if (!IsPostBack)
            {
                if (Request.QueryString["id"] != null) int.TryParse(Request.QueryString["id"], out EditId);
                if (EditId > 0)
                {
                    Activity a = ActivityDb.GetById(EditId);
                    if (a != null)
                    {
                        txtName.Text = a.Name;
                        txtCategory.Text = a.Category;
                        // The 'yyyy-MM-ddTHH:mm' text keeps the time to the minute, and ParseDate
                        // reads this form back on save.
                        txtStart.Text = a.StartDate.HasValue ? a.StartDate.Value.ToString("yyyy-MM-ddTHH:mm") : "";
                        txtEnd.Text = a.EndDate.HasValue ? a.EndDate.Value.ToString("yyyy-MM-ddTHH:mm") : "";
                        txtLocation.Text = a.Location;
                        // The hidden field carries the current banner across postbacks, so a save
                        // without a new upload keeps the existing path.
                        hfBanner.Value = a.Banner;
                        if (!string.IsNullOrEmpty(a.Banner)) { imgBanner.ImageUrl = a.Banner; imgBanner.Visible = true; }
                        txtRegUrl.Text = a.RegUrl;
                        txtSummary.Text = a.Summary;
                        txtContent.Text = a.Content;
                        txtSchedule.Text = a.ScheduleHtml;
                        ddRecommend.SelectedValue = a.IsRecommend ? "1" : "0";
                        txtOrder.Text = a.RecommendOrder.ToString();
                        ddStatus.SelectedValue = a.Status.ToString();
                    }
                }
            }
            else
            {
                // The query string takes precedence over view state, so an id in the URL decides
                // which record is saved.
                if (Request.QueryString["id"] != null) int.TryParse(Request.QueryString["id"], out EditId);
                else if (ViewState["EditId"] != null) EditId = (int)ViewState["EditId"];
            }
        }

        protected void btnUploadBanner_Click(object sender, EventArgs e)
        {
            if (!fuBanner.HasFile) { ShowErr("请先选择要上传的图片"); return; }
            // The extension comes from the client file name and is lowercased, so '.JPG' passes
            // the same check as '.jpg'.
            string ext = Path.GetExtension(fuBanner.FileName).ToLower();
            if (ext != ".jpg" && ext != ".jpeg" && ext != ".png" && ext != ".gif" && ext != ".webp") { ShowErr("仅支持 JPG / PNG / GIF / WebP 格式的图片"); return; }
            // 10 * 1024 * 1024 is 10,485,760 bytes; a file one byte larger is rejected.
            if (fuBanner.PostedFile.ContentLength > 10 * 1024 * 1024) { ShowErr("图片大小不能超过 10MB"); return; }

            string folder = Server.MapPath("~/uploads");
            if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
            // The name is 'ac_' plus the first 12 hex digits of a new GUID plus the extension, so
            // the client supplies only the extension.
            string fileName = "ac_" + Guid.NewGuid().ToString("N").Substring(0, 12) + ext;
            fuBanner.SaveAs(Path.Combine(folder, fileName));
            // Only the hidden field changes here; the stored record takes the new path when Save
            // runs.
            hfBanner.Value = "/uploads/" + fileName;
            imgBanner.ImageUrl = hfBanner.Value;
            imgBanner.Visible = true;
            lblMsg.CssClass = "msg";
            ShowMsg("图片已上传，保存活动时生效");
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            // A blank or whitespace-only name stops the save before any object is built.
            if (txtName.Text.Trim().Length == 0) { ShowErr("请填写活动名称"); return; }
            Activity a = new Activity
            {
                Id = EditId,
                Name = txtName.Text.Trim(),
                Category = string.IsNullOrEmpty(txtCategory.Text.Trim()) ? "活动" : txtCategory.Text.Trim(),
                StartDate = ParseDate(txtStart.Text),
                EndDate = ParseDate(txtEnd.Text),
                Location = txtLocation.Text.Trim(),
                Banner = hfBanner.Value.Trim(),
                RegUrl = txtRegUrl.Text.Trim(),
                Summary = txtSummary.Text.Trim(),
                Content = txtContent.Text.Trim(),
                ScheduleHtml = txtSchedule.Text.Trim(),
                IsRecommend = ddRecommend.SelectedValue == "1",
                RecommendOrder = ParseInt(txtOrder.Text, 999),
                Status = ParseInt(ddStatus.SelectedValue, 1)
            };
            // Save's result is kept in view state, and Page_Load casts it back to int as EditId
            // when the URL has no id. A later save then reuses it.
            ViewState["EditId"] = ActivityDb.Save(a);
            lblMsg.CssClass = "msg";
            // EditId still holds this request's value, so the first save of a new record reports
            // creation.
            ShowMsg(EditId == 0 ? "活动已创建并保存" : "活动已更新");
        }

        private DateTime? ParseDate(string s)
        {
            DateTime d;
            // Empty or unparsable text gives null rather than throwing.
            return DateTime.TryParse(s, out d) ? (DateTime?)d : null;
        }

        private int ParseInt(string s, int def)
        {
            int v;
            // Falls back to the caller's default, for example 999 for an empty recommend order or
            // 1 for status.
            return int.TryParse(s, out v) ? v : def;
        }

        private void ShowMsg(string msg) { lblMsg.Text = msg; lblMsg.Visible = true; }
        private void ShowErr(string msg) { lblMsg.Text = msg; lblMsg.CssClass = "msg err"; lblMsg.Visible = true; }
    }
}
