/*
 * Drives the admin pages over HTTP through Site and sets up or checks rows through Db's
 * stored-procedure calls. SignedIn creates a fresh admin and logs in, so each test has its own
 * session cookies. Names come from Db.Unique, so rows from other tests or earlier runs on the same
 * database don't match a test's keyword searches. Each delete check first sends a delete request
 * without the session token and expects the row to survive. It then follows the page's own link,
 * which carries the token, and expects the row to be gone.
 */
using MySqlConnector;
using Xunit;

namespace BrideTia.Tests;

public class AdminTests
{
    /// <summary>
    /// Bytes posted as an uploaded banner file; the tests check only the pattern of the stored file
    /// name.
    /// </summary>
    private static readonly byte[] Gif = Convert.FromBase64String("R0lGODlhAQABAAAAACw=");

    /// <summary>An admin row as the README has an operator add it; the password is "admin123".</summary>
    private static string NewAdmin()
    {
        var name = Db.Unique("admin");
        using var conn = new MySqlConnection(Db.Conn);
        conn.Open();
        using var cmd = new MySqlCommand("INSERT INTO Admins (UserName, Password) VALUES (@u, @p)", conn);
        cmd.Parameters.AddWithValue("@u", name);
        cmd.Parameters.AddWithValue("@p", Db.Md5("admin123"));
        cmd.ExecuteNonQuery();
        return name;
    }

    private static Site SignedIn()
    {
        var site = new Site();
        site.Get("Admin/Login.aspx");
        // Click posts the login form and HttpClient follows the redirect, so Path is the page
        // reached after a successful login.
        site.Click("btnLogin", ("txtUser", NewAdmin()), ("txtPass", "admin123"));
        Assert.EndsWith("/Admin/ExhibitionList.aspx", site.Path);
        return site;
    }

    [Fact]
    public void LoginRefusesEmptyFieldsAndAWrongPassword()
    {
        var site = new Site();
        site.Get("Admin/Login.aspx");
        // An empty password gets the fill-in message. The next click reposts the returned page's
        // form with a password one character short of admin123.
        site.Click("btnLogin", ("txtUser", NewAdmin()), ("txtPass", ""));
        Assert.Contains("请输入用户名和密码", site.Html);
        site.Click("btnLogin", ("txtUser", NewAdmin()), ("txtPass", "admin12"));
        Assert.Contains("用户名或密码错误", site.Html);
        Assert.EndsWith("/Admin/ExhibitionList.aspx", SignedIn().Path);
    }

    [Fact]
    public void SignedOutVisitorIsLedToTheLoginPage()
    {
        var site = new Site();
        site.Get("Admin/ActivityList.aspx");
        Assert.StartsWith("/Admin/Login.aspx?ReturnUrl=", site.Path);
        site.Get("Admin/ExhibitionEdit.aspx");
        Assert.StartsWith("/Admin/Login.aspx", site.Path);
    }

    [Fact]
    public void ExhibitionListSearchesPagesAndDeletes()
    {
        var site = SignedIn();
        var token = Db.Unique("后台展");
        // Twelve rows named token00 to token11 are saved in that order, so ids[5] is the row named
        // token05.
        var ids = Enumerable.Range(0, 12).Select(i => Db.SaveExhibition(token + i.ToString("00"))).ToList();

        site.Click("btnSearch", ("txtKw", token));
        // Twelve rows fill two pages, with token11 on page 1 and token01 on page 2, which shows
        // the list is newest first.
        Assert.Contains("第 1 / 2 页 &#183; 共 12 条", site.Html);
        Assert.Contains(token + "11", site.Html);
        Assert.DoesNotContain(token + "01", site.Html);
        site.Click("btnNext");
        Assert.Contains("第 2 / 2 页", site.Html);
        Assert.Contains(token + "01", site.Html);
        Assert.DoesNotContain(token + "11", site.Html);
        site.Click("btnPrev");
        Assert.Contains("第 1 / 2 页", site.Html);

        // The link is read before the bare request. The trailing ampersand requires more query
        // text after the id, where the token sits.
        var link = site.Href($"ExhibitionList.aspx?del={ids[5]}&");
        site.Get($"Admin/ExhibitionList.aspx?del={ids[5]}");
        // The request without a token left the row in place; only the link's request below deletes
        // it.
        Assert.Equal(1, Db.Call("GetExhibitionById", ("Id", ids[5])).Rows.Count);
        Assert.Contains("展会已删除", site.Get("Admin/" + link));
        Assert.Equal(0, Db.Call("GetExhibitionById", ("Id", ids[5])).Rows.Count);
    }

    [Fact]
    public void RecommendedExhibitionShowsOnHomeInOrderUntilHidden()
    {
        var site = SignedIn();
        var first = Db.Unique("推荐一"); var second = Db.Unique("推荐二");
        // Second is saved before first, but first gets the lower order (-2 against -1), and the
        // home page check below expects first to be listed earlier.
        foreach (var (name, order) in new[] { (second, "-1"), (first, "-2") })
        {
            site.Get("Admin/ExhibitionEdit.aspx");
            // Post is used rather than Click because the banner file goes along; btnSave is sent
            // as a plain field so it counts as the clicked button.
            site.Post(("fuBanner", Gif, "a.gif"), ("btnSave", "x"), ("txtName", name), ("ddRecommend", "1"), ("txtOrder", order));
            Assert.EndsWith("/Admin/ExhibitionList.aspx", site.Path);
        }
        var home = new Site().Get("Default.aspx");
        Assert.True(home.IndexOf(first) >= 0 && home.IndexOf(first) < home.IndexOf(second));
        // The uploaded banner is stored as ex_ plus twelve word characters, keeping the .gif
        // extension.
        Assert.Matches("src=\"/uploads/ex_\\w{12}\\.gif\"", home);

        // CreateBy 0 searches rows of any owner, and the unique keyword leaves one row, whose Id
        // is read.
        int id = Convert.ToInt32(Db.Call("GetExhibitions", ("Keyword", second), ("CreateBy", 0), ("PageIndex", 1), ("PageSize", 1)).Rows[0]["Id"]);
        site.Get($"Admin/ExhibitionEdit.aspx?id={id}");
        Assert.Equal("-1", site.Value("txtOrder"));
        // Saving with status 0 hides this row from the home page, while the other recommended row
        // stays.
        site.Click("btnSave", ("ddStatus", "0"));
        Assert.DoesNotContain(second, new Site().Get("Default.aspx"));
        Assert.Contains(first, new Site().Get("Default.aspx"));
    }

    [Fact]
    public void ActivityListShowsAllRowsAndAnActivityIsEdited()
    {
        var site = SignedIn();
        var token = Db.Unique("后台活动");
        // One row has a made-up owner and the other the default owner 0; the admin list below
        // counts both.
        int id = Db.SaveActivity(token, recommend: false, createBy: 700007);
        Db.SaveActivity(token + "乙");

        site.Get("Admin/ActivityList.aspx");
        site.Click("btnSearch", ("txtKw", token));
        Assert.Contains("共 2 条", site.Html);
        Assert.Contains("2030-06-01", site.Html);

        site.Get($"Admin/ActivityEdit.aspx?id={id}");
        Assert.Equal(token, site.Value("txtName"));
        // The upload button alone stores the file and writes its path, with an ac_ prefix, into
        // the hidden hfBanner field.
        site.Post(("fuBanner", Gif, "b.gif"), ("btnUploadBanner", "x"));
        Assert.Matches("^/uploads/ac_\\w{12}\\.gif$", site.Value("hfBanner"));
        // Saving an existing row changes its name and order but keeps its CreateBy, as checked
        // below.
        site.Click("btnSave", ("txtName", token + "改"), ("ddRecommend", "1"), ("txtOrder", "3"));
        Assert.Contains("活动已更新", site.Html);
        var row = Db.Call("GetActivityById", ("Id", id)).Rows[0];
        Assert.Equal(token + "改", row["Name"]);
        Assert.Equal(3, Convert.ToInt32(row["RecommendOrder"]));
        Assert.Equal(700007, Convert.ToInt32(row["CreateBy"]));
        Assert.Contains(token + "改", new Site().Get("Activities.aspx"));

        site.Get("Admin/ActivityEdit.aspx");
        // On a new activity the first save creates the row and the page stays. The second save
        // updates that same row, so the keyword search finds exactly one row.
        site.Click("btnSave", ("txtName", token + "新"));
        Assert.Contains("活动已创建并保存", site.Html);
        site.Click("btnSave", ("txtSummary", "再次保存"));
        Assert.Contains("活动已更新", site.Html);
        var created = Db.Call("GetActivities", ("Keyword", token + "新"), ("CreateBy", 0), ("PageIndex", 1), ("PageSize", 10));
        Assert.Equal("再次保存", Assert.Single(created.Rows.Cast<System.Data.DataRow>())["Summary"]);

        site.Get("Admin/ActivityList.aspx");
        site.Click("btnSearch", ("txtKw", token));
        var link = site.Href($"ActivityList.aspx?del={id}&");
        site.Get($"Admin/ActivityList.aspx?del={id}");
        Assert.Equal(1, Db.Call("GetActivityById", ("Id", id)).Rows.Count);
        Assert.Contains("活动已删除", site.Get("Admin/" + link));
        Assert.Equal(0, Db.Call("GetActivityById", ("Id", id)).Rows.Count);
    }

    [Fact]
    public void LogoutClosesTheAdminPages()
    {
        var site = SignedIn();
        site.Get("Admin/Logout.aspx");
        Assert.StartsWith("/Admin/Login.aspx", site.Path);
        site.Get("Admin/ExhibitionList.aspx");
        Assert.StartsWith("/Admin/Login.aspx", site.Path);
    }
}
