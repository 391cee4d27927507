/*
 * Exercises the member area over HTTP. Each test registers a user with chosen exhibition and
 * activity rights through RegisterUser, logs in through the login page, and then works with rows
 * that user owns. The login and register forms carry their code in the hidden hfCode field, which
 * the tests copy into txtCode. Rows saved with CreateBy id + 100000 stand for another member's
 * data, which the pages must neither list, edit nor delete. Names come from Db.Unique, so each
 * keyword search sees only the test's own rows.
 */
using Xunit;

namespace BrideTia.Tests;

public class MemberTests
{
    /// <summary>
    /// Bytes uploaded as b.png; one test fetches the stored copy back and compares it byte for
    /// byte.
    /// </summary>
    private static readonly byte[] Png = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

    /// <summary>A user made through RegisterUser with the password "secret1".</summary>
    private static (string email, int id) NewUser(bool ex, bool ac, string nick)
    {
        var email = Db.Unique("m") + "@test.cn";
        // The first cell of the procedure's first row is the new user's id, which callers use as
        // CreateBy for owned rows.
        int id = Convert.ToInt32(Db.Call("RegisterUser", ("UserName", email), ("NickName", nick),
            ("Password", Db.Md5("secret1")), ("CanExhibition", ex), ("CanActivity", ac)).Rows[0][0]);
        return (email, id);
    }

    /// <summary>A new user, logged in through the login page.</summary>
    private static (Site site, int id) Member(bool ex = true, bool ac = true)
    {
        var (email, id) = NewUser(ex, ac, "会员");
        var site = new Site();
        site.Get("Login.aspx");
        // The expected code is copied from the fetched page's hfCode into txtCode so the code
        // check passes.
        site.Click("btnLogin", ("txtUser", email), ("txtPwd", "secret1"), ("txtCode", site.Value("hfCode")));
        Assert.EndsWith("/User/Default.aspx", site.Path);
        return (site, id);
    }

    [Fact]
    public void RegisterLeadsToLoginAndRefusesATakenEmail()
    {
        var email = Db.Unique("r") + "@test.cn";
        var site = new Site();
        site.Get("Register.aspx");
        (string, string)[] form = { ("txtEmail", email), ("txtNick", "新人"), ("txtPwd", "secret1"), ("chkEx", "on") };
        // The code is appended per submission because the register page is fetched again before
        // the second attempt.
        site.Click("btnSubmit", form.Append(("txtCode", site.Value("hfCode"))).ToArray());
        Assert.EndsWith("/Login.aspx?reg=1", site.Path);
        Assert.Contains("注册成功，请登录", site.Html);

        site.Get("Register.aspx");
        site.Click("btnSubmit", form.Append(("txtCode", site.Value("hfCode"))).ToArray());
        // Registering the same email a second time gets the taken message instead of a second
        // account.
        Assert.Contains("该邮箱已被注册", site.Html);
        var user = Db.Call("ValidateUser", ("UserName", email), ("Password", Db.Md5("secret1"))).Rows[0];
        Assert.True(Convert.ToBoolean(user["CanExhibition"]));
        Assert.False(Convert.ToBoolean(user["CanActivity"]));
    }

    [Fact]
    public void LoginRefusesAWrongCodeAndGivesANewOne()
    {
        var (email, _) = NewUser(false, false, "登录者");
        var site = new Site();
        site.Get("Login.aspx");
        var code = site.Value("hfCode");
        // A wrong code with the right password is refused, and the page then shows a different
        // code.
        site.Click("btnLogin", ("txtUser", email), ("txtPwd", "secret1"), ("txtCode", "0000"));
        Assert.Contains("验证码不正确", site.Html);
        Assert.NotEqual(code, site.Value("hfCode"));

        code = site.Value("hfCode");
        // RefreshCode is a link button, so Click posts it through __EVENTTARGET, and the code must
        // change again.
        site.Click("RefreshCode");
        Assert.NotEqual(code, site.Value("hfCode"));
        // With the right code and a wrong password, the page shows the credential message, not the
        // code message.
        site.Click("btnLogin", ("txtUser", email), ("txtPwd", "wrong1"), ("txtCode", site.Value("hfCode")));
        Assert.Contains("用户名或密码错误", site.Html);
        site.Click("btnLogin", ("txtUser", email), ("txtPwd", "secret1"), ("txtCode", site.Value("hfCode")));
        Assert.EndsWith("/User/Default.aspx", site.Path);
        // The welcome line uses the nickname given at registration.
        Assert.Contains("欢迎，登录者", site.Html);
    }

    [Fact]
    public void MemberHomeShowsOnlyTheCardsOfItsRights()
    {
        // Member home shows one card per granted right; with no rights, a notice appears instead.
        var html = Member(ex: true, ac: false).site.Html;
        Assert.Contains("<b>展会管理</b>", html);
        Assert.DoesNotContain("<b>活动管理</b>", html);
        Assert.Contains("没有分配任何管理权限", Member(ex: false, ac: false).site.Html);
    }

    [Fact]
    public void ExhibitionListShowsOwnRowsSearchesAndDeletes()
    {
        var (site, id) = Member();
        var token = Db.Unique("我的展");
        int keep = Db.SaveExhibition(token + "甲", createBy: id);
        int gone = Db.SaveExhibition(token + "乙", createBy: id);
        // Another owner's row with the same keyword must not appear in this member's list.
        Db.SaveExhibition(token + "他人", createBy: id + 100000);

        var html = site.Get("User/ExhibitionList.aspx");
        Assert.Contains(token + "甲", html);
        // SaveExhibition's dates 2030-05-01 to 2030-05-03 show as the full start date followed by
        // only the end month and day.
        Assert.Contains("2030-05-01 至 05-03", html);
        Assert.DoesNotContain(token + "他人", html);
        Assert.Contains("共 2 条", html);
        site.Click("btnSearch", ("txtKw", token + "乙"));
        Assert.Contains("共 1 条", site.Html);
        Assert.DoesNotContain(token + "甲", site.Html);

        // The link is read first, then a tokenless delete must leave the row, then the link
        // deletes it while the other owned row stays.
        var link = site.Href($"ExhibitionList.aspx?del={gone}&");
        site.Get($"User/ExhibitionList.aspx?del={gone}");
        Assert.Equal(1, Db.Call("GetExhibitionById", ("Id", gone)).Rows.Count);
        html = site.Get("User/" + link);
        Assert.Contains("展会已删除", html);
        Assert.DoesNotContain(token + "乙", html);
        Assert.Equal(0, Db.Call("GetExhibitionById", ("Id", gone)).Rows.Count);
        Assert.Equal(1, Db.Call("GetExhibitionById", ("Id", keep)).Rows.Count);
    }

    [Fact]
    public void ExhibitionIsCreatedWithABannerAndEdited()
    {
        var (site, id) = Member();
        var name = Db.Unique("新展会");
        site.Get("User/ExhibitionEdit.aspx");
        // The upload button stores the file under a uex_ name and puts its path into hfBanner and
        // the preview image before anything is saved.
        site.Post(("fuBanner", Png, "b.png"), ("btnUploadBanner", "x"));
        var banner = site.Value("hfBanner");
        Assert.Matches("^/uploads/uex_\\w{12}\\.png$", banner);
        Assert.Contains($"src=\"{banner}\"", site.Html);
        // The stored path resolves against the site root and serves back the same bytes.
        Assert.Equal(Png, new HttpClient().GetByteArrayAsync(new Uri(new Uri(Site.Url), banner)).Result);

        // Click reposts the current form, so the hidden banner path goes along with the save;
        // saving an exhibition returns to the list.
        site.Click("btnSave", ("txtName", name), ("txtStart", "2030-07-01"), ("txtEnd", "2030-07-02"), ("txtContent", "<p>亮点</p>"), ("ddStatus", "0"));
        Assert.EndsWith("/User/ExhibitionList.aspx", site.Path);
        // Filtering by the member's id shows the new row is owned by them; status 0 and the HTML
        // content are stored as given.
        var row = Db.Call("GetExhibitions", ("Keyword", name), ("CreateBy", id), ("PageIndex", 1), ("PageSize", 10)).Rows[0];
        Assert.Equal(banner, row["Banner"]);
        Assert.Equal(0, Convert.ToInt32(row["Status"]));
        Assert.Equal("<p>亮点</p>", row["Content"]);

        site.Get($"User/ExhibitionEdit.aspx?id={row["Id"]}");
        Assert.Equal(name, site.Value("txtName"));
        Assert.Equal("2030-07-01", site.Value("txtStart"));
        // Only the name changes; the banner path still in the form keeps the stored banner.
        site.Click("btnSave", ("txtName", name + "改"));
        Assert.Contains(name + "改", site.Html);
        Assert.Equal(banner, Db.Call("GetExhibitionById", ("Id", row["Id"])).Rows[0]["Banner"]);
    }

    [Fact]
    public void ActivityListShowsOwnRowsAndDeletes()
    {
        var (site, id) = Member();
        var token = Db.Unique("我的活动");
        int mine = Db.SaveActivity(token, createBy: id);
        Db.SaveActivity(token + "他人", createBy: id + 100000);

        var html = site.Get("User/ActivityList.aspx");
        Assert.Contains(token, html);
        Assert.Contains("2030-06-01", html);
        Assert.DoesNotContain(token + "他人", html);
        Assert.Contains("共 1 条", html);

        var link = site.Href($"ActivityList.aspx?del={mine}&");
        site.Get($"User/ActivityList.aspx?del={mine}");
        Assert.Equal(1, Db.Call("GetActivityById", ("Id", mine)).Rows.Count);
        Assert.Contains("活动已删除", site.Get("User/" + link));
        Assert.Equal(0, Db.Call("GetActivityById", ("Id", mine)).Rows.Count);
    }

    [Fact]
    public void ActivityIsCreatedAndEdited()
    {
        var (site, id) = Member();
        var name = Db.Unique("新活动");
        site.Get("User/ActivityEdit.aspx");
        // txtStart takes the datetime-local text form, which must be stored as 09:30 and come back
        // unchanged in the edit form.
        site.Click("btnSave", ("txtName", name), ("txtStart", "2030-08-01T09:30"));
        Assert.Contains("活动已创建并保存", site.Html);
        // The page keeps the id of the row just created, so the second save updates it and the
        // search below finds a single row.
        site.Click("btnSave", ("txtSummary", "再次保存"));
        Assert.Contains("活动已更新", site.Html);
        var rows = Db.Call("GetActivities", ("Keyword", name), ("CreateBy", id), ("PageIndex", 1), ("PageSize", 10));
        var row = Assert.Single(rows.Rows.Cast<System.Data.DataRow>());
        Assert.Equal(new DateTime(2030, 8, 1, 9, 30, 0), row["StartDate"]);
        Assert.Equal("再次保存", row["Summary"]);

        site.Get($"User/ActivityEdit.aspx?id={row["Id"]}");
        Assert.Equal("2030-08-01T09:30", site.Value("txtStart"));
        site.Click("btnSave", ("txtName", name + "改"));
        Assert.Contains("活动已更新", site.Html);
        Assert.Equal(name + "改", Db.Call("GetActivityById", ("Id", row["Id"])).Rows[0]["Name"]);
    }

    [Fact]
    public void LogoutLeadsMemberPagesToLogin()
    {
        var (site, _) = Member();
        site.Get("User/Logout.aspx");
        // Logout, and any member page opened after it, end at the public login page.
        Assert.EndsWith("/Login.aspx", site.Path);
        site.Get("User/ExhibitionList.aspx");
        Assert.EndsWith("/Login.aspx", site.Path);
    }

    [Fact]
    public void MemberCanNeitherEditNorDeleteAnothersRows()
    {
        var (site, id) = Member();
        var token = Db.Unique("别人的");
        int ex = Db.SaveExhibition(token, createBy: id + 100000);
        int ac = Db.SaveActivity(token, createBy: id + 100000);

        // Opening another owner's row shows the refusal, and posting a save from that page is
        // refused too, so the names checked at the end are unchanged.
        Assert.Contains("您没有权限编辑该展会", site.Get($"User/ExhibitionEdit.aspx?id={ex}"));
        site.Click("btnSave", ("txtName", "篡改"));
        Assert.Contains("您没有权限编辑该展会", site.Html);
        Assert.Contains("您没有权限编辑该活动", site.Get($"User/ActivityEdit.aspx?id={ac}"));
        site.Click("btnSave", ("txtName", "篡改"));
        Assert.Contains("您没有权限编辑该活动", site.Html);

        // An owned row gives the list a delete link, from which the session's token is cut after
        // token=.
        Db.SaveExhibition(token + "自己的", createBy: id);
        site.Get("User/ExhibitionList.aspx");
        var delToken = site.Href("ExhibitionList.aspx?del=").Split("token=")[1];
        // A valid token used with another owner's ids must delete nothing on either list; one
        // token serves both lists because it belongs to the session.
        site.Get($"User/ExhibitionList.aspx?del={ex}&token={delToken}");
        site.Get($"User/ActivityList.aspx?del={ac}&token={delToken}");
        Assert.Equal(token, Db.Call("GetExhibitionById", ("Id", ex)).Rows[0]["Name"]);
        Assert.Equal(token, Db.Call("GetActivityById", ("Id", ac)).Rows[0]["Name"]);
    }

    [Fact]
    public void MemberWithoutARightIsSentToMemberHome()
    {
        var (site, _) = Member(ex: false, ac: true);
        // A member who lacks a right is sent from that area's pages to member home.
        site.Get("User/ExhibitionEdit.aspx");
        Assert.EndsWith("/User/Default.aspx", site.Path);
        (site, _) = Member(ex: true, ac: false);
        site.Get("User/ActivityList.aspx");
        Assert.EndsWith("/User/Default.aspx", site.Path);
    }
}
