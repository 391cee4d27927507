/*
 * Admin form that creates or edits one exhibition through ExhibitionDb. On the first request it
 * fills the controls when a positive id query value names an existing record. UploadBanner is
 * called by the upload button and also by Save; it writes the image under ~/uploads and puts its
 * path in a hidden field that Save reads. Save checks the name and uploads any chosen file first.
 * It then builds an Exhibition from the trimmed inputs with defaults, stores it and redirects to
 * ExhibitionList.aspx.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using BrideTia.DAL;

namespace BrideTia.Web.Admin
{
    public class ExhibitionEdit : Page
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
        protected TextBox txtSummary;
        protected TextBox txtContent;
        protected TextBox txtSchedule;
        protected TextBox txtActivity;
        protected TextBox txtContact;
        protected TextBox txtRegUrl;
        protected TextBox txtActivityRegUrl;
        protected DropDownList ddRecommend;
        protected TextBox txtOrder;
        protected DropDownList ddStatus;
        protected Button btnSave;
        protected Label lblMsg;

        /// <summary>
        /// Page instances live for one request. On postback this is restored only from the id query
        /// value, so a page opened without an id saves with Id 0 each time.
        /// </summary>
        private int EditId = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            fuBanner.Attributes["accept"] = "image/*";
            if (!IsPostBack)
            {
                if (Request.QueryString["id"] != null) int.TryParse(Request.QueryString["id"], out EditId);
                if (EditId > 0)
                {
                    Exhibition ex = ExhibitionDb.GetById(EditId);
                    if (ex != null)
                    {
                        txtName.Text = ex.Name;
                        txtCategory.Text = ex.Category;
                        // Dates are shown without time, so a save parses them back as midnight of
                        // that day.
                        txtStart.Text = ex.StartDate.HasValue ? ex.StartDate.Value.ToString("yyyy-MM-dd") : "";
                        txtEnd.Text = ex.EndDate.HasValue ? ex.EndDate.Value.ToString("yyyy-MM-dd") : "";
                        txtLocation.Text = ex.Location;
                        hfBanner.Value = ex.Banner;
                        if (!string.IsNullOrEmpty(ex.Banner)) { imgBanner.ImageUrl = ex.Banner; imgBanner.Visible = true; }
                        txtSummary.Text = ex.Summary;
                        txtContent.Text = ex.Content;
                        txtSchedule.Text = ex.ScheduleHtml;
                        txtActivity.Text = ex.ActivityHtml;
                        txtContact.Text = ex.Contact;
                        txtRegUrl.Text = ex.RegUrl;
                        txtActivityRegUrl.Text = ex.ActivityRegUrl;
                        // The stored Status is written as decimal text, and the dropdown needs an
                        // item with that exact value.
                        ddRecommend.SelectedValue = ex.IsRecommend ? "1" : "0";
                        txtOrder.Text = ex.RecommendOrder.ToString();
                        ddStatus.SelectedValue = ex.Status.ToString();
                    }
                }
            }
            else
            {
                // The record id is known only from the URL; view state is not consulted here.
                if (Request.QueryString["id"] != null) int.TryParse(Request.QueryString["id"], out EditId);
            }
        }

        protected void btnUploadBanner_Click(object sender, EventArgs e)
        {
            UploadBanner();
        }

        /// <summary>上传横幅图片到 ~/uploads，成功返回 true 并把相对路径写入 hfBanner。单独上传和保存时自动上传共用此方法。</summary>
        private bool UploadBanner()
        {
            if (!fuBanner.HasFile) { ShowErr("请先选择要上传的图片"); return false; }
            // The extension is lowercased so that upper-case variants match the allowed list.
            string ext = Path.GetExtension(fuBanner.FileName).ToLower();
            if (ext != ".jpg" && ext != ".jpeg" && ext != ".png" && ext != ".gif" && ext != ".webp") { ShowErr("仅支持 JPG / PNG / GIF / WebP 格式的图片"); return false; }
            // The limit is 10,485,760 bytes.
            if (fuBanner.PostedFile.ContentLength > 10 * 1024 * 1024) { ShowErr("图片大小不能超过 10MB"); return false; }

            string folder = Server.MapPath("~/uploads");
            if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
            // The 'ex_' prefix plus 12 GUID hex digits names the file; only the extension comes
            // from the client name.
            string fileName = "ex_" + Guid.NewGuid().ToString("N").Substring(0, 12) + ext;
            fuBanner.SaveAs(Path.Combine(folder, fileName));
            hfBanner.Value = "/uploads/" + fileName;
            imgBanner.ImageUrl = hfBanner.Value;
            imgBanner.Visible = true;
            lblMsg.CssClass = "msg";
            ShowMsg("图片已上传，保存展会时生效");
            // True only after the file is written and the hidden field set; each failed check
            // shows an error and returns false.
            return true;
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            if (txtName.Text.Trim().Length == 0) { ShowErr("请填写展会名称"); return; }
            // 如果用户选了图片但忘了点“上传图片”，保存时自动上传并替换封面
            if (fuBanner.HasFile && !UploadBanner()) return;
            // By this point any file picked in the form has been stored, so hfBanner already holds
            // its path.
            Exhibition ex = new Exhibition
            {
                Id = EditId,
                Name = txtName.Text.Trim(),
                Category = string.IsNullOrEmpty(txtCategory.Text.Trim()) ? "展会" : txtCategory.Text.Trim(),
                StartDate = ParseDate(txtStart.Text),
                EndDate = ParseDate(txtEnd.Text),
                Location = txtLocation.Text.Trim(),
                Banner = hfBanner.Value.Trim(),
                Summary = txtSummary.Text.Trim(),
                Content = txtContent.Text.Trim(),
                ScheduleHtml = txtSchedule.Text.Trim(),
                ActivityHtml = txtActivity.Text.Trim(),
                Contact = txtContact.Text.Trim(),
                RegUrl = txtRegUrl.Text.Trim(),
                ActivityRegUrl = txtActivityRegUrl.Text.Trim(),
                IsRecommend = ddRecommend.SelectedValue == "1",
                RecommendOrder = ParseInt(txtOrder.Text, 999),
                Status = ParseInt(ddStatus.SelectedValue, 1)
            };
            // The save result is not used. Response.Redirect ends the current response, so no
            // message appears here.
            ExhibitionDb.Save(ex);
            // 保存完返回列表
            Response.Redirect("ExhibitionList.aspx");
        }

        private DateTime? ParseDate(string s)
        {
            DateTime d;
            // Empty or unparsable text becomes null.
            return DateTime.TryParse(s, out d) ? (DateTime?)d : null;
        }

        private int ParseInt(string s, int def)
        {
            int v;
            // Returns def when the text is empty or not an integer.
            return int.TryParse(s, out v) ? v : def;
        }

        private void ShowMsg(string msg) { lblMsg.Text = msg; lblMsg.Visible = true; }
        /// <summary>
        /// Sets the error style. ShowMsg leaves CssClass unchanged, which is why the upload path
        /// sets 'msg' before calling it.
        /// </summary>
        private void ShowErr(string msg) { lblMsg.Text = msg; lblMsg.CssClass = "msg err"; lblMsg.Visible = true; }
    }
}
