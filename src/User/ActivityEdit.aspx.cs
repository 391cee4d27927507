/*
 * Creates or edits one activity for a signed-in user who has activity permission. The record id
 * comes from the id query value, or, after a new record's first save, from ViewState. Page_Load
 * fills the form only on the first request and only for the activity's creator. Uploading a banner
 * saves the file and puts its path in a hidden field, so the picture is attached only when Save
 * runs. btnSave_Click repeats the session and ownership checks, builds the model from the form and
 * keeps the returned id in ViewState for the next save.
 */
using System;
using System.Web.UI.WebControls;
using BrideTia.DAL;

namespace BrideTia.Web.User
{
    public class ActivityEdit : System.Web.UI.Page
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
        protected TextBox txtContact;
        protected DropDownList ddRecommend;
        protected TextBox txtOrder;
        protected DropDownList ddStatus;
        protected Button btnSave;
        protected Label lblMsg;

        /// <summary>
        /// A field is not kept between requests, so Page_Load sets this again on every request from
        /// the query string or from ViewState.
        /// </summary>
        private int EditId = 0;   // 0 新增 / >0 编辑

        protected void Page_Load(object sender, EventArgs e)
        {
            var u = Session["User"] as AppUser;
            if (u == null) { Response.Redirect("../Login.aspx"); return; }
            if (!u.CanActivity) { Response.Redirect("Default.aspx"); return; }

            fuBanner.Attributes["accept"] = "image/*";

            if (!IsPostBack)
            {
                // A non-numeric id leaves EditId at 0, which turns the page into a form for a new
                // record.
                if (Request.QueryString["id"] != null)
                    int.TryParse(Request.QueryString["id"], out EditId);
                if (EditId > 0)
                {
                    var m = ActivityDb.GetById(EditId);
                    if (m == null)
                    {
                        ShowErr("活动不存在"); return;
                    }
                    // An activity created by someone else shows an error and leaves the form empty
                    // instead of filling it.
                    if (m.CreateBy != u.Id)
                    {
                        ShowErr("您没有权限编辑该活动"); return;
                    }
                    if (m != null)
                    {
                        txtName.Text = m.Name;
                        txtCategory.Text = m.Category;
                        // Written with 24-hour time and a literal T between the date and the time;
                        // ParseDate reads this text back on save.
                        txtStart.Text = m.StartDate.HasValue ? m.StartDate.Value.ToString("yyyy-MM-ddTHH:mm") : "";
                        txtEnd.Text = m.EndDate.HasValue ? m.EndDate.Value.ToString("yyyy-MM-ddTHH:mm") : "";
                        txtLocation.Text = m.Location;
                        hfBanner.Value = m.Banner;
                        if (!string.IsNullOrEmpty(m.Banner)) { imgBanner.ImageUrl = m.Banner; imgBanner.Visible = true; }
                        txtRegUrl.Text = m.RegUrl;
                        txtSummary.Text = m.Summary;
                        txtContent.Text = m.Content;
                        txtSchedule.Text = m.ScheduleHtml;
                        txtContact.Text = m.Contact;
                        ddStatus.SelectedValue = m.Status.ToString();
                    }
                }
            }
            else
            {
                // The query id takes precedence over ViewState, so a page opened for editing keeps
                // updating that record. Only a page opened without an id falls back to the id
                // stored after its first save.
                if (Request.QueryString["id"] != null)
                    int.TryParse(Request.QueryString["id"], out EditId);
                else if (ViewState["EditId"] != null)
                    EditId = (int)ViewState["EditId"];   // 新建后再次保存时更新同一条
            }
        }

        // 上传图片：保存到 ~/uploads/，把地址写入隐藏域并即时预览。
        protected void btnUploadBanner_Click(object sender, EventArgs e)
        {
            if (!fuBanner.HasFile) { ShowErr("请先选择要上传的图片"); return; }

            // Lower-casing lets .JPG and .jpg both pass the extension list below.
            string ext = System.IO.Path.GetExtension(fuBanner.FileName).ToLower();
            if (ext != ".jpg" && ext != ".jpeg" && ext != ".png" && ext != ".gif" && ext != ".webp")
            { ShowErr("仅支持 JPG / PNG / GIF / WebP 格式的图片"); return; }
            // 10 * 1024 * 1024 = 10,485,760 bytes is the largest upload accepted.
            if (fuBanner.PostedFile.ContentLength > 10 * 1024 * 1024) { ShowErr("图片大小不能超过 10MB"); return; }

            string dir = Server.MapPath("~/uploads");
            if (!System.IO.Directory.Exists(dir)) System.IO.Directory.CreateDirectory(dir);
            // The stored name is a prefix, the first 12 hex digits of a new GUID and the checked
            // extension. The uploaded file's own name is used only for that extension.
            string rndName = "uac_" + Guid.NewGuid().ToString("N").Substring(0, 12) + ext;
            fuBanner.SaveAs(System.IO.Path.Combine(dir, rndName));

            // This root-relative path is what btnSave_Click later reads from the hidden field into
            // Banner.
            hfBanner.Value = "/uploads/" + rndName;
            imgBanner.ImageUrl = hfBanner.Value;
            imgBanner.Visible = true;
            lblMsg.CssClass = "msg";   // 还原为成功色（上次可能是错误提示）
            ShowMsg("图片已上传，保存活动时生效");
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            var user = Session["User"] as AppUser;
            if (user == null) { Response.Redirect("../Login.aspx"); return; }
            if (!user.CanActivity) { Response.Redirect("Default.aspx"); return; }

            // Checked again on save because EditId is rebuilt from the query string or ViewState
            // on every postback. A record that no longer exists is also treated as not permitted.
            if (EditId > 0)
            {
                var old = ActivityDb.GetById(EditId);
                if (old == null || old.CreateBy != user.Id)
                {
                    ShowErr("您没有权限编辑该活动");
                    return;
                }
            }

            if (txtName.Text.Trim().Length == 0)
            {
                ShowErr("请填写活动名称"); return;
            }

            // An empty category falls back to the default activity label. Dates that cannot be
            // parsed become null, and a non-numeric status falls back to 1.
            var model = new Activity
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
                Contact = txtContact.Text.Trim(),
                // 活动不提供推荐选项，恒存为非推荐、排序 999。
                IsRecommend = false,
                RecommendOrder = 999,
                Status = ParseInt(ddStatus.SelectedValue, 1)
            };

            // The id returned by Save is kept so that a later save from the same page, with no id
            // in the query, updates this record instead of adding another.
            ViewState["EditId"] = ActivityDb.Save(model, user.Id);
            lblMsg.CssClass = "msg";
            // EditId still holds its value from before this save, so 0 here means a record was
            // just created.
            ShowMsg(EditId == 0 ? "活动已创建并保存" : "活动已更新");
        }

        private DateTime? ParseDate(string s)
        {
            DateTime d;
            return DateTime.TryParse(s, out d) ? d : (DateTime?)null;
        }
        private int ParseInt(string s, int def)
        {

            int n;
            return int.TryParse(s, out n) ? n : def;
        }
        private void ShowMsg(string msg)
        {
            lblMsg.Text = msg;
            lblMsg.Visible = true;
        }
        private void ShowErr(string msg)
        {
            lblMsg.Text = msg;
            lblMsg.CssClass = "msg err";
            lblMsg.Visible = true;
        }
    }
}
