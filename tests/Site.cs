/*
 * Site plays a Web Forms visitor. Get and Post go through Send, which records the final Path and
 * Html, and Post, Click, Value and Href all read that last page, so they only work after a Get.
 * Post rebuilds the form's fields from the HTML with regexes, applies changes keyed by control ID
 * after mapping them to posted names, and sends multipart data to the form's action. The cookie
 * container keeps the session across calls. Db opens a connection per call and returns each
 * procedure's result set as a DataTable.
 */
using System.Data;
using System.Net;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace BrideTia.Tests;

/// <summary>A visitor of the running site: keeps its cookies and the last page's form.</summary>
public class Site
{
    public static readonly string Url = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080/";
    /// <summary>
    /// Cookies carry the session and the login across requests, and relative paths resolve against
    /// Url.
    /// </summary>
    private readonly HttpClient http = new(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Url) };
    public string Html { get; private set; } = "";
    public string Path { get; private set; } = "";

    public string Get(string path) => Send(new HttpRequestMessage(HttpMethod.Get, path));

    /// <summary>Posts the last page's form to its action, with the given fields (by control ID) changed.</summary>
    public string Post(params (string id, string value)[] changes) => Post(null, changes);

    public string Post((string id, byte[] data, string fileName)? file, params (string id, string value)[] changes)
    {
        var fields = Fields(Html);
        // A change for txtName lands on whatever name the page posts it under, such as
        // x$y$txtName.
        foreach (var (id, value) in changes) fields[NameOf(id)] = value;
        var form = new MultipartFormDataContent();
        foreach (var f in fields) form.Add(new StringContent(f.Value), f.Key);
        if (file is { } fu) form.Add(new ByteArrayContent(fu.data), NameOf(fu.id), fu.fileName);
        // The action is relative and HTML-encoded, so it is decoded and then resolved against the
        // current Path.
        var action = WebUtility.HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
        return Send(new HttpRequestMessage(HttpMethod.Post, new Uri(new Uri(http.BaseAddress, Path), action)) { Content = form });
    }

    /// <summary>Clicks a button (by control ID), or a link button, through __EVENTTARGET.</summary>
    public string Click(string id, params (string id, string value)[] changes)
    {
        var name = NameOf(id);
        // Link buttons post their name in __EVENTTARGET; plain buttons post their own name with
        // any value.
        var isLink = Html.Contains("__doPostBack(&#39;" + name + "&#39;");
        return Post(changes.Append(isLink ? ("__EVENTTARGET", name) : (id, "x")).ToArray());
    }

    /// <summary>The first link on the page whose address starts with the given text.</summary>
    public string Href(string start) =>
        WebUtility.HtmlDecode(Regex.Match(Html, "href=\"(" + Regex.Escape(start) + "[^\"]*)\"").Groups[1].Value);

    /// <summary>
    /// The id may carry one naming-container prefix ending in an underscore; a missing input gives
    /// an empty string.
    /// </summary>
    public string Value(string id) => WebUtility.HtmlDecode(Regex.Match(
        Regex.Match(Html, "<input[^>]*id=\"(\\w+_)?" + id + "\"[^>]*>").Value, "value=\"([^\"]*)\"").Groups[1].Value);

    /// <summary>
    /// Names starting with __ are already posted names. Otherwise the first name attribute or
    /// postback target ending in the id, with any $-separated prefixes, is used, and failing that
    /// the id itself.
    /// </summary>
    private string NameOf(string id) => id.StartsWith("__") ? id :
        Regex.Match(Html, "(?:name=\"|__doPostBack\\(&#39;)((?:\\w+\\$)*" + id + ")[\"&]") is { Success: true } m ? m.Groups[1].Value : id;

    private string Send(HttpRequestMessage req)
    {
        var res = http.Send(req);
        // Taken from the response's request, so after redirects it is the page actually reached.
        Path = res.RequestMessage.RequestUri.PathAndQuery;
        Html = res.Content.ReadAsStringAsync().Result;
        // Html is set before the throw, and the message carries the error page's body.
        if (!res.IsSuccessStatusCode) throw new HttpRequestException((int)res.StatusCode + " " + Path + "\n" + Html);
        return Html;
    }

    private static Dictionary<string, string> Fields(string html)
    {
        var fields = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(html, "<input([^>]*)>"))
        {
            string Attr(string a) => WebUtility.HtmlDecode(Regex.Match(m.Groups[1].Value, "\\b" + a + "=\"([^\"]*)\"").Groups[1].Value);
            var type = Attr("type");
            // As a browser does, this leaves out submit buttons, file inputs and unchecked
            // checkboxes; checked checkboxes send on.
            if (type is "submit" or "file" || (type == "checkbox" && !m.Value.Contains("checked"))) continue;
            fields[Attr("name")] = type == "checkbox" ? "on" : Attr("value");
        }
        foreach (Match m in Regex.Matches(html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>([^<]*)</textarea>"))
            fields[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\r', '\n'));
        // This takes the option marked selected, matched only with selected written before value,
        // or else the first option's value, as a browser would.
        foreach (Match m in Regex.Matches(html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            fields[m.Groups[1].Value] = Regex.Match(m.Groups[2].Value, "selected=\"selected\" value=\"([^\"]*)\"") is { Success: true } s
                ? s.Groups[1].Value : Regex.Match(m.Groups[2].Value, "value=\"([^\"]*)\"").Groups[1].Value;
        // Inputs without a name end up under the empty key, which is dropped.
        fields.Remove("");
        return fields;
    }
}

/// <summary>Makes test data through the stored procedures that the data layer calls.</summary>
public static class Db
{
    public static readonly string Conn = Environment.GetEnvironmentVariable("BRIDETIA_DB")
        ?? "Server=127.0.0.1;Port=3316;Database=bridetia;User ID=bridetia;Password=bridetia;CharSet=utf8mb4";

    /// <summary>
    /// Eight hex digits from a new GUID keep names distinct across tests and runs.
    /// </summary>
    public static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..8];

    /// <summary>The uppercase hex MD5 that the login pages store and compare.</summary>
    public static string Md5(string password) =>
        Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(password)));

    public static DataTable Call(string proc, params (string name, object value)[] ps)
    {
        using var conn = new MySqlConnection(Conn);
        conn.Open();
        using var cmd = new MySqlCommand(proc, conn) { CommandType = CommandType.StoredProcedure };
        // Null becomes DBNull so the procedure gets SQL NULL, as for an activity with no end date.
        foreach (var (name, value) in ps) cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
        var dt = new DataTable();
        using (var r = cmd.ExecuteReader()) dt.Load(r);
        return dt;
    }

    /// <summary>
    /// The defaults make a shown, recommended row with order 999 and owner 0; id 0 creates a row
    /// and an existing id updates it. Returns the first result cell, the row's id.
    /// </summary>
    public static int SaveExhibition(string name, int status = 1, bool recommend = true, int order = 999, int createBy = 0, int id = 0, string regUrl = "") =>
        Convert.ToInt32(Call("SaveExhibition", ("Id", id), ("Name", name), ("Category", "展会"), ("StartDate", new DateTime(2030, 5, 1)),
            ("EndDate", new DateTime(2030, 5, 3)), ("Location", "会展中心"), ("Banner", ""), ("Summary", "简介"), ("Content", "<p>介绍</p>"),
            ("ScheduleHtml", ""), ("ActivityHtml", ""), ("Contact", "联系人"), ("RegUrl", regUrl), ("ActivityRegUrl", ""),
            ("IsRecommend", recommend), ("RecommendOrder", order), ("Status", status), ("CreateBy", createBy)).Rows[0][0]);

    /// <summary>
    /// StartDate defaults to 2030-06-01 and EndDate stays null unless given; the return value is
    /// again the row's id.
    /// </summary>
    public static int SaveActivity(string name, int status = 1, bool recommend = true, int createBy = 0, int id = 0, DateTime? start = null, DateTime? end = null) =>
        Convert.ToInt32(Call("SaveActivity", ("Id", id), ("Name", name), ("Category", "活动"), ("StartDate", start ?? new DateTime(2030, 6, 1)),
            ("EndDate", end), ("Location", "报告厅"), ("Banner", ""), ("Summary", ""), ("Content", "<p>活动介绍</p>"), ("ScheduleHtml", ""),
            ("Contact", ""), ("RegUrl", ""), ("IsRecommend", recommend), ("RecommendOrder", 999), ("Status", status), ("CreateBy", createBy)).Rows[0][0]);
}
