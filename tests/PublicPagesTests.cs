/*
 * Checks the public pages as an anonymous visitor, using rows from Db whose defaults are shown,
 * recommended and dated in 2030. Each test adds rows under unique names, some hidden with status 0
 * or left unrecommended, and asserts which names a page shows or leaves out, along with date texts
 * and status labels.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace BrideTia.Tests;

public class PublicPagesTests
{
    /// <summary>
    /// xUnit makes a new class instance per test, so each test has its own cookie session.
    /// </summary>
    private readonly Site site = new();

    [Fact]
    public void HomeShowsRecommendedShownItemsWithLinks()
    {
        var ex = Db.Unique("首页展"); var hiddenEx = Db.Unique("隐藏展"); var plainEx = Db.Unique("普通展");
        var ac = Db.Unique("首页活动");
        // Only shown and recommended rows reach the home page; the hidden and plain rows are saved
        // to test that filter.
        int exId = Db.SaveExhibition(ex);
        Db.SaveExhibition(hiddenEx, status: 0);
        Db.SaveExhibition(plainEx, recommend: false);
        int acId = Db.SaveActivity(ac);

        var html = site.Get("Default.aspx");
        Assert.Contains($"ExhibitionDetail.aspx?id={exId}\">", html);
        Assert.Contains(ex, html);
        // The range drops the end year: 2030-05-01 to 2030-05-03 shows as 2030-05-01 至 05-03.
        Assert.Contains("2030-05-01 至 05-03", html);
        Assert.Contains($"ActivityDetail.aspx?id={acId}\">", html);
        Assert.DoesNotContain(hiddenEx, html);
        Assert.DoesNotContain(plainEx, html);
        Assert.DoesNotContain("暂无推荐", html);
    }

    [Fact]
    public void ExhibitionsPageListsRecommendedWithStatus()
    {
        var name = Db.Unique("展会页"); var hidden = Db.Unique("展会页隐藏");
        Db.SaveExhibition(name);
        Db.SaveExhibition(hidden, status: 0);

        var html = site.Get("Exhibitions.aspx");
        // A start date in 2030 lies ahead, so the label is the coming one, followed by the date
        // range.
        Assert.Matches($"class=\"coming\">即将开展</span>\\s*<span>2030-05-01 至 05-03</span>", html);
        Assert.Contains(name, html);
        // An empty Banner shows a placeholder block instead of an image.
        Assert.Contains("<div class=\"timg ph\">展</div>", html);
        Assert.DoesNotContain(hidden, html);
    }

    [Fact]
    public void ActivitiesPageListsRecommendedWithStatus()
    {
        var name = Db.Unique("活动页"); var hidden = Db.Unique("活动页隐藏"); var running = Db.Unique("活动页进行");
        Db.SaveActivity(name);
        Db.SaveActivity(hidden, status: 0);
        // A range from yesterday to tomorrow holds today, so this row gets the ongoing label.
        Db.SaveActivity(running, start: DateTime.Today.AddDays(-1), end: DateTime.Today.AddDays(1));

        var html = site.Get("Activities.aspx");
        Assert.Contains(name, html);
        Assert.Matches("class=\"coming\">即将开始</span>\\s*<span>2030-06-01</span>", html);
        Assert.Matches(running + "</b></a>\\s*<span class=\"ongoing\">进行中</span>", html);
        Assert.DoesNotContain(hidden, html);
    }

    [Fact]
    public void ExhibitionDetailShowsItsStringsAndRegistrationOrNotFound()
    {
        var name = Db.Unique("详情展");
        // The address holds a backslash, an ampersand and an apostrophe, which must survive both
        // HTML and JavaScript quoting in the register button.
        var regUrl = "https://reg.example/a\\b?c=1&d=it's";
        int id = Db.SaveExhibition(name, regUrl: regUrl);

        var html = site.Get($"ExhibitionDetail.aspx?id={id}");
        Assert.Contains($"<title>{name}</title>", html);
        Assert.Contains("<p>介绍</p>", html);
        Assert.Contains("会展中心", html);
        // This undoes the attribute's HTML encoding, takes the single-quoted literal with its
        // backslash escapes, and unescapes it to compare with the saved text.
        var onclick = WebUtility.HtmlDecode(Regex.Match(html, "onclick=\"([^\"]*)\"").Groups[1].Value);
        var literal = Regex.Match(onclick, "^window\\.open\\('((?:[^'\\\\]|\\\\.)*)'\\)$");
        Assert.Equal(regUrl, Regex.Unescape(literal.Groups[1].Value));
        Assert.DoesNotContain("展会不存在", html);

        Assert.Contains("展会不存在", site.Get("ExhibitionDetail.aspx?id=999999"));
        // A non-numeric id gets the same not-found text as an unknown one.
        Assert.Contains("展会不存在", site.Get("ExhibitionDetail.aspx?id=abc"));
    }

    [Fact]
    public void ActivityDetailShowsItsStringsOrNotFound()
    {
        var name = Db.Unique("详情活动");
        int id = Db.SaveActivity(name, start: DateTime.Today.AddDays(-1), end: DateTime.Today.AddDays(1));

        var html = site.Get($"ActivityDetail.aspx?id={id}");
        Assert.Contains($"<h1>{name}</h1>", html);
        Assert.Contains("<p><span>进行中</span>", html);
        Assert.Contains("<p>活动介绍</p>", html);
        // With no RegUrl saved, there is no register button.
        Assert.DoesNotContain("window.open", html);
        Assert.Contains("活动不存在", site.Get("ActivityDetail.aspx?id=999999"));
    }

    [Fact]
    public void SearchFindsShownItemsByKeywordElseEmptyMessages()
    {
        var token = Db.Unique("搜");
        // Search also lists shown rows that are not recommended, but leaves out hidden ones.
        Db.SaveExhibition(token + "展", recommend: false);
        Db.SaveExhibition(token + "隐藏", status: 0);
        Db.SaveActivity(token + "活动", recommend: false);

        // The keyword has Chinese characters, so it is escaped into the query string.
        var html = site.Get("Search.aspx?kw=" + Uri.EscapeDataString(token));
        Assert.Contains($"“{token}”的搜索结果", html);
        Assert.Contains(token + "展", html);
        Assert.Contains(token + "活动", html);
        Assert.DoesNotContain(token + "隐藏", html);

        // A keyword that matches nothing gives the empty message for both sections, plus the hint.
        html = site.Get("Search.aspx?kw=" + Db.Unique("无"));
        Assert.Contains("未找到相关展会", html);
        Assert.Contains("未找到相关活动", html);
        Assert.Contains("换个关键词试试", html);
    }
}
