/*
 * Calls the paging, owner-filter and save procedures directly through Db, with a random owner id
 * in 100000–899999 and owner + 1 as a second owner, so other tests' rows don't count.
 */
using Xunit;

namespace BrideTia.Tests;

/// <summary>The stored procedures' rules that the list and edit pages rest on.</summary>
public class ProcedureTests
{
    [Fact]
    public void GetExhibitionsPagesNewestFirstWithTotalCountAndFilters()
    {
        var token = Db.Unique("分页");
        int owner = Random.Shared.Next(100000, 900000);
        var ids = Enumerable.Range(1, 5).Select(i => Db.SaveExhibition(token + i, createBy: owner)).ToList();
        Db.SaveExhibition(token + "他人", createBy: owner + 1);

        // The five ids are saved oldest to newest. Newest first with a page size of 2 puts ids[4]
        // and ids[3] on page 1 and ids[2] and ids[1] on page 2, and TotalCount is 5 because the
        // other owner's row is left out.
        var page2 = Db.Call("GetExhibitions", ("Keyword", token), ("CreateBy", owner), ("PageIndex", 2), ("PageSize", 2));
        Assert.Equal(new[] { ids[2], ids[1] }, page2.Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToInt32(r["Id"])));
        Assert.Equal(5, Convert.ToInt32(page2.Rows[0]["TotalCount"]));

        // CreateBy 0 applies no owner filter, so both owners' six rows match.
        var all = Db.Call("GetExhibitions", ("Keyword", token), ("CreateBy", 0), ("PageIndex", 1), ("PageSize", 10));
        Assert.Equal(6, all.Rows.Count);
        // An empty keyword applies no name filter, so the total is the owner's five rows.
        var any = Db.Call("GetExhibitions", ("Keyword", ""), ("CreateBy", owner), ("PageIndex", 1), ("PageSize", 10));
        Assert.Equal(5, Convert.ToInt32(any.Rows[0]["TotalCount"]));
    }

    [Fact]
    public void GetActivitiesFiltersByOwner()
    {
        var token = Db.Unique("活动分页");
        int owner = Random.Shared.Next(100000, 900000);
        int mine = Db.SaveActivity(token, createBy: owner);
        Db.SaveActivity(token + "他人", createBy: owner + 1);

        var rows = Db.Call("GetActivities", ("Keyword", token), ("CreateBy", owner), ("PageIndex", 1), ("PageSize", 10));
        Assert.Equal(mine, Convert.ToInt32(Assert.Single(rows.Rows.Cast<System.Data.DataRow>())["Id"]));
    }

    [Fact]
    public void SaveUpdatesTheRowAndKeepsItsCreateBy()
    {
        int ex = Db.SaveExhibition(Db.Unique("原名"), createBy: 420042);
        // Saving with an existing id updates that row and returns the same id; CreateBy 0 on
        // update leaves the stored owner 420042.
        Assert.Equal(ex, Db.SaveExhibition("新名", createBy: 0, id: ex));
        var row = Db.Call("GetExhibitionById", ("Id", ex)).Rows[0];
        Assert.Equal("新名", row["Name"]);
        Assert.Equal(420042, Convert.ToInt32(row["CreateBy"]));

        int ac = Db.SaveActivity(Db.Unique("活动原名"), createBy: 430043);
        Db.SaveActivity("活动新名", createBy: 0, id: ac);
        Assert.Equal(430043, Convert.ToInt32(Db.Call("GetActivityById", ("Id", ac)).Rows[0]["CreateBy"]));
    }
}
