/*
 * Lets a logged-in user with exhibition permission create a new exhibition or edit one they
 * created. Page_Load checks the session user, reads the id query value into EditId and, on first
 * load, fills the form from the stored record. The banner is uploaded separately into ~/uploads,
 * and its URL is kept in a hidden field until the form is saved. btnSave_Click checks ownership
 * again, builds a model from the form and saves it under the current user.
 */
using BrideTia.DAL;
using System;
using System.IO;

namespace BrideTia.Web.User
{
    public partial class ExhibitionEdit : System.Web.UI.Page
    {
        /// <summary>
        /// Holds the id from the query string. It is a plain field, so it is 0 at the start of
        /// every request until Page_Load parses it again.
        /// </summary>
        private int EditId = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            var user = Session["User"] as AppUser;
            if (user == null) { Response.Redirect("../Login.aspx"); return; }
            if (!user.CanExhibition) { Response.Redirect("Default.aspx"); return; }
            fuBanner.Attributes["accept"] = "image/*";

            if (!IsPostBack)
            {
                // A missing or non-numeric id leaves EditId at 0, and the form then starts empty
                // for a new exhibition.
                if (Request.QueryString["id"] != null) int.TryParse(Request.QueryString["id"], out EditId);
                if (EditId > 0)
                {
                    Exhibition model = ExhibitionDb.GetById(EditId);
                    if (model == null) { ShowErr("展会不存在"); return; }
                    // Only the creator may load the record; on a mismatch the form stays empty and
                    // only the error shows.
                    if (model.CreateBy != user.Id) { ShowErr("您没有权限编辑该展会"); return; }
                    if (model != null)
                    {
                        txtName.Text = model.Name;
                        txtCategory.Text = model.Category;
                        // Dates are written as yyyy-MM-dd so that ParseDate can read them back on
                        // save.
                        txtStart.Text  = model.StartDate.HasValue ? model.StartDate.Value.ToString("yyyy-MM-dd") : "";
                        txtEnd.Text    = model.EndDate.HasValue   ? model.EndDate.Value.ToString("yyyy-MM-dd")   : "";
                        txtLocation.Text = model.Location;
                        hfBanner.Value = model.Banner;
                        if (!string.IsNullOrEmpty(model.Banner)) { imgBanner.ImageUrl = model.Banner; imgBanner.Visible = true; }
                        txtSummary.Text = model.Summary;
                        txtContent.Text = model.Content;
                        txtSchedule.Text = model.ScheduleHtml;
                        txtActivity.Text = model.ActivityHtml;
                        txtContact.Text = model.Contact;
                        txtRegUrl.Text = model.RegUrl;
                        txtActivityRegUrl.Text = model.ActivityRegUrl;
                        // Status is stored as an int and matched against the dropdown's item
                        // values as text.
                        ddStatus.SelectedValue = model.Status.ToString();
                    }
                }
            }
            else
            {
                // This is re-read on postback because EditId does not survive between requests;
                // without it, btnSave_Click would see 0 and build a model with Id 0.
                if (Request.QueryString["id"] != null) int.TryParse(Request.QueryString["id"], out EditId);
            }
        }

        protected void btnUploadBanner_Click(object sender, EventArgs e)
        {
            UploadBanner();
        }

        /// <summary>
        /// Shows an error and returns false when there is no file, the extension is not allowed, or
        /// the file is over the size limit, so btnSave_Click can stop before saving.
        /// </summary>
        private bool UploadBanner()
        {
            if (!fuBanner.HasFile) { ShowErr("请先选择要上传的图片"); return false; }
            // Lower-casing lets ".JPG" or ".Png" pass the extension check.
            string ext = Path.GetExtension(fuBanner.FileName).ToLower();
            if (ext != ".jpg" && ext != ".jpeg" && ext != ".png" && ext != ".gif" && ext != ".webp")
            { ShowErr("仅支持 JPG / PNG / GIF / WebP 格式的图片"); return false; }
            // The limit is 10 * 1024 * 1024 = 10,485,760 bytes.
            if (fuBanner.PostedFile.ContentLength > 10 * 1024 * 1024) { ShowErr("图片大小不能超过 10MB"); return false; }

            // 用站点物理路径保存（兼容子目录部署）
            string dir = Server.MapPath("~/uploads");
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            // GUID "N" format gives 32 hex characters, of which the first 12 are kept, so a PNG
            // becomes "uex_" plus 12 hex characters plus ".png".
            string fileName = "uex_" + Guid.NewGuid().ToString("N").Substring(0, 12) + ext;
            fuBanner.SaveAs(Path.Combine(dir, fileName));
            // The hidden field carries the site-relative URL across postbacks until btnSave_Click
            // copies it into model.Banner.
            hfBanner.Value = "/uploads/" + fileName;
            imgBanner.ImageUrl = hfBanner.Value;
            imgBanner.Visible = true;
            // Resets the style in case an earlier ShowErr left the error class, since ShowMsg does
            // not set CssClass.
            lblMsg.CssClass = "msg";
            ShowMsg("图片已上传，保存展会时生效");
            return true;
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            var user = Session["User"] as AppUser;
            if (user == null) { Response.Redirect("../Login.aspx"); return; }
            if (!user.CanExhibition) { Response.Redirect("Default.aspx"); return; }
            // Ownership is checked again on save because the postback can carry any id in its
            // query string.
            if (EditId > 0)
            {
                var existing = ExhibitionDb.GetById(EditId);
                if (existing == null || existing.CreateBy != user.Id) { ShowErr("您没有权限编辑该展会"); return; }
            }
            if (txtName.Text.Trim().Length == 0) { ShowErr("请填写展会名称"); return; }

            // 兜底：用户可能填完信息忘了点“上传”按钮，保存时自动处理
            if (fuBanner.HasFile && !UploadBanner()) return;

            // Any newly chosen file has been saved by this point, so hfBanner already holds its
            // URL.
            Exhibition model = new Exhibition();
            model.Id             = EditId;
            model.Name           = txtName.Text.Trim();
            model.Category       = string.IsNullOrEmpty(txtCategory.Text.Trim()) ? "展会" : txtCategory.Text.Trim();
            model.StartDate      = ParseDate(txtStart.Text);
            model.EndDate        = ParseDate(txtEnd.Text);
            model.Location       = txtLocation.Text.Trim();
            model.Banner         = hfBanner.Value.Trim();
            model.Summary        = txtSummary.Text.Trim();
            model.Content        = txtContent.Text.Trim();
            model.ScheduleHtml   = txtSchedule.Text.Trim();
            model.ActivityHtml   = txtActivity.Text.Trim();
            model.Contact        = txtContact.Text.Trim();
            model.RegUrl         = txtRegUrl.Text.Trim();
            model.ActivityRegUrl = txtActivityRegUrl.Text.Trim();
            model.IsRecommend    = false;
            model.RecommendOrder = 999;
            // If the dropdown value is not an integer, status falls back to 1.
            model.Status         = ParseInt(ddStatus.SelectedValue, 1);

            ExhibitionDb.Save(model, user.Id);
            Response.Redirect("ExhibitionList.aspx");
        }

        /// <summary>
        /// Uses the current culture. Blank or unparsable text gives null, which leaves the date
        /// unset.
        /// </summary>
        private DateTime? ParseDate(string s) { DateTime d; if (DateTime.TryParse(s, out d)) return d; return null; }
        private int ParseInt(string s, int def) { int n; return int.TryParse(s, out n) ? n : def; }
        private void ShowMsg(string msg) { lblMsg.Text = msg; lblMsg.Visible = true; }
        private void ShowErr(string msg) { lblMsg.Text = msg; lblMsg.CssClass = "msg err"; lblMsg.Visible = true; }
    }
}
