/*
 * Reads and writes exhibitions, activities, admins and users through stored procedures, with every
 * database call going through SqlHelper, which opens a new connection per call and builds typed
 * parameters that turn null into DBNull. ExhibitionDb and ActivityDb mirror each other: list and
 * lookup calls fill a DataTable, then Map and MapRow turn rows into objects and fill defaults for
 * NULL columns, while paging calls hand back the raw DataTable. Save sends every field and returns
 * the procedure's scalar, or 0 when there is none. Login checks pass when the validation procedure
 * returns at least one row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace BrideTia.DAL
{
    /// <summary>
    /// Row shape for one activity, filled by ActivityDb.MapRow and sent by ActivityDb.Save.
    /// CreateBy is read back from rows, but Save takes the creator from its own argument, not from
    /// this property.
    /// </summary>
    public class Activity
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string Location { get; set; }
        public string Banner { get; set; }
        public string Summary { get; set; }
        public string Content { get; set; }
        public string ScheduleHtml { get; set; }
        public string Contact { get; set; }
        public string RegUrl { get; set; }
        public bool IsRecommend { get; set; }
        public int RecommendOrder { get; set; }
        public int Status { get; set; }
        public int CreateBy { get; set; }

        /// <summary>
        /// Gives StartDate as year-month-day text, or an empty string when StartDate is null;
        /// EndDate plays no part.
        /// </summary>
        public string DateText
        {
            get { return StartDate.HasValue ? StartDate.Value.ToString("yyyy-MM-dd") : ""; }
        }
    }

    public class ExhibitionDb
    {
        /// <summary>
        /// Runs GetRecommendExhibitions with no parameters and maps each returned row, so an empty
        /// result gives an empty list, not null.
        /// </summary>
        public static List<Exhibition> GetRecommend()
        {
            DataTable dt = SqlHelper.ExecuteDataTable("GetRecommendExhibitions");
            return Map(dt);
        }

        /// <summary>
        /// Passes createBy 0 to GetPageByUser; what 0 selects is decided inside the GetExhibitions
        /// procedure.
        /// </summary>
        public static DataTable GetPage(string keyword, int pageIndex, int pageSize)
        {
            return GetPageByUser(keyword, 0, pageIndex, pageSize);
        }

        /// <summary>
        /// Returns the unmapped DataTable, so callers read columns by name; a null keyword reaches
        /// the procedure as DBNull through SqlHelper.In.
        /// </summary>
        public static DataTable GetPageByUser(string keyword, int createBy, int pageIndex, int pageSize)
        {
            return SqlHelper.ExecuteDataTable("GetExhibitions",
                SqlHelper.In("@Keyword", keyword, SqlDbType.NVarChar, 100),
                SqlHelper.In("@CreateBy", createBy, SqlDbType.Int),
                SqlHelper.In("@PageIndex", pageIndex, SqlDbType.Int),
                SqlHelper.In("@PageSize", pageSize, SqlDbType.Int));
        }

        /// <summary>
        /// Same mapping as GetRecommend, but the rows come from GetSearchExhibitions filtered by
        /// keyword.
        /// </summary>
        public static List<Exhibition> Search(string keyword)
        {
            DataTable dt = SqlHelper.ExecuteDataTable("GetSearchExhibitions",
                SqlHelper.In("@Keyword", keyword, SqlDbType.NVarChar, 100));
            return Map(dt);
        }

        /// <summary>
        /// Only the first returned row is used; when no row comes back the result is null, so
        /// callers must check before reading fields.
        /// </summary>
        public static Exhibition GetById(int id)
        {
            DataRow r = SqlHelper.ExecuteDataRow("GetExhibitionById",
                SqlHelper.In("@Id", id, SqlDbType.Int));
            return r == null ? null : MapRow(r);
        }

        /// <summary>
        /// Saves with creator 0.
        /// </summary>
        public static int Save(Exhibition e)
        {
            return Save(e, 0);
        }

        /// <summary>
        /// Sends Id along with every field, and SaveExhibition decides what that Id means. The -1
        /// sizes are never applied, because In sets Size only for positive values, so those text
        /// parameters take their size from the value. A null scalar, meaning no result set, becomes
        /// 0.
        /// </summary>
        public static int Save(Exhibition e, int createBy)
        {
            object r = SqlHelper.ExecuteScalar("SaveExhibition",
                SqlHelper.In("@Id", e.Id, SqlDbType.Int),
                SqlHelper.In("@Name", e.Name, SqlDbType.NVarChar, 200),
                SqlHelper.In("@Category", e.Category, SqlDbType.NVarChar, 50),
                SqlHelper.In("@StartDate", e.StartDate, SqlDbType.DateTime),
                SqlHelper.In("@EndDate", e.EndDate, SqlDbType.DateTime),
                SqlHelper.In("@Location", e.Location, SqlDbType.NVarChar, 200),
                SqlHelper.In("@Banner", e.Banner, SqlDbType.NVarChar, 500),
                SqlHelper.In("@Summary", e.Summary, SqlDbType.NVarChar, 1000),
                SqlHelper.In("@Content", e.Content, SqlDbType.NVarChar, -1),
                SqlHelper.In("@ScheduleHtml", e.ScheduleHtml, SqlDbType.NVarChar, -1),
                SqlHelper.In("@ActivityHtml", e.ActivityHtml, SqlDbType.NVarChar, -1),
                SqlHelper.In("@Contact", e.Contact, SqlDbType.NVarChar, 1000),
                SqlHelper.In("@RegUrl", e.RegUrl, SqlDbType.NVarChar, 500),
                SqlHelper.In("@ActivityRegUrl", e.ActivityRegUrl, SqlDbType.NVarChar, 500),
                SqlHelper.In("@IsRecommend", e.IsRecommend, SqlDbType.Bit),
                SqlHelper.In("@RecommendOrder", e.RecommendOrder, SqlDbType.Int),
                SqlHelper.In("@Status", e.Status, SqlDbType.Int),
                SqlHelper.In("@CreateBy", createBy, SqlDbType.Int));
            return r == null ? 0 : Convert.ToInt32(r);
        }

        /// <summary>
        /// The affected-row count returned by ExecuteNonQuery is discarded, so deleting an id with
        /// no match goes unnoticed.
        /// </summary>
        public static void Delete(int id)
        {
            SqlHelper.ExecuteNonQuery("DeleteExhibition",
                SqlHelper.In("@Id", id, SqlDbType.Int));
        }

        /// <summary>
        /// Keeps the row order of the table, so list order is whatever order the procedure returns.
        /// </summary>
        private static List<Exhibition> Map(DataTable dt)
        {
            List<Exhibition> list = new List<Exhibition>();
            foreach (DataRow r in dt.Rows) list.Add(MapRow(r));
            return list;
        }

        /// <summary>
        /// Each named column must exist in the result set, or the DataRow indexer throws
        /// ArgumentException. Id is converted without a DBNull check, while a NULL Name or Category
        /// becomes "" through DBNull.ToString. Other NULL defaults are null dates, "" text,
        /// IsRecommend false, RecommendOrder 999, Status 1 and CreateBy 0.
        /// </summary>
        private static Exhibition MapRow(DataRow r)
        {
            return new Exhibition
            {
                Id = Convert.ToInt32(r["Id"]),
                Name = r["Name"].ToString(),
                Category = r["Category"].ToString(),
                StartDate = r["StartDate"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(r["StartDate"]),
                EndDate = r["EndDate"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(r["EndDate"]),
                Location = r["Location"] == DBNull.Value ? "" : r["Location"].ToString(),
                Banner = r["Banner"] == DBNull.Value ? "" : r["Banner"].ToString(),
                Summary = r["Summary"] == DBNull.Value ? "" : r["Summary"].ToString(),
                Content = r["Content"] == DBNull.Value ? "" : r["Content"].ToString(),
                ScheduleHtml = r["ScheduleHtml"] == DBNull.Value ? "" : r["ScheduleHtml"].ToString(),
                ActivityHtml = r["ActivityHtml"] == DBNull.Value ? "" : r["ActivityHtml"].ToString(),
                Contact = r["Contact"] == DBNull.Value ? "" : r["Contact"].ToString(),
                RegUrl = r["RegUrl"] == DBNull.Value ? "" : r["RegUrl"].ToString(),
                ActivityRegUrl = r["ActivityRegUrl"] == DBNull.Value ? "" : r["ActivityRegUrl"].ToString(),
                IsRecommend = r["IsRecommend"] != DBNull.Value && Convert.ToBoolean(r["IsRecommend"]),
                RecommendOrder = r["RecommendOrder"] == DBNull.Value ? 999 : Convert.ToInt32(r["RecommendOrder"]),
                Status = r["Status"] == DBNull.Value ? 1 : Convert.ToInt32(r["Status"]),
                CreateBy = r["CreateBy"] == DBNull.Value ? 0 : Convert.ToInt32(r["CreateBy"])
            };
        }
    }

    /// <summary>
    /// Same calls and mapping as ExhibitionDb, run against the activity procedures and without the
    /// ActivityHtml and ActivityRegUrl fields.
    /// </summary>
    public class ActivityDb
    {
        /// <summary>
        /// Maps every row of GetRecommendActivities; no rows gives an empty list.
        /// </summary>
        public static List<Activity> GetRecommend()
        {
            return Map(SqlHelper.ExecuteDataTable("GetRecommendActivities"));
        }

        /// <summary>
        /// Passes createBy 0 to GetPageByUser, leaving its meaning to the GetActivities procedure.
        /// </summary>
        public static DataTable GetPage(string keyword, int pageIndex, int pageSize)
        {
            return GetPageByUser(keyword, 0, pageIndex, pageSize);
        }

        public static DataTable GetPageByUser(string keyword, int createBy, int pageIndex, int pageSize)
        {
            return SqlHelper.ExecuteDataTable("GetActivities",
                SqlHelper.In("@Keyword", keyword, SqlDbType.NVarChar, 100),
                SqlHelper.In("@CreateBy", createBy, SqlDbType.Int),
                SqlHelper.In("@PageIndex", pageIndex, SqlDbType.Int),
                SqlHelper.In("@PageSize", pageSize, SqlDbType.Int));
        }

        /// <summary>
        /// Keyword search through GetSearchActivities, mapped the same way as GetRecommend.
        /// </summary>
        public static List<Activity> Search(string keyword)
        {
            return Map(SqlHelper.ExecuteDataTable("GetSearchActivities",
                SqlHelper.In("@Keyword", keyword, SqlDbType.NVarChar, 100)));
        }

        /// <summary>
        /// Returns null when no row matches the id.
        /// </summary>
        public static Activity GetById(int id)
        {
            DataRow r = SqlHelper.ExecuteDataRow("GetActivityById",
                SqlHelper.In("@Id", id, SqlDbType.Int));
            return r == null ? null : MapRow(r);
        }

        public static int Save(Activity a)
        {
            return Save(a, 0);
        }

        /// <summary>
        /// Sends all fields, but creator identity comes from createBy, not a.CreateBy. A null
        /// scalar becomes 0, and the -1 sizes are ignored by In just as in ExhibitionDb.Save.
        /// </summary>
        public static int Save(Activity a, int createBy)
        {
            object r = SqlHelper.ExecuteScalar("SaveActivity",
                SqlHelper.In("@Id", a.Id, SqlDbType.Int),
                SqlHelper.In("@Name", a.Name, SqlDbType.NVarChar, 200),
                SqlHelper.In("@Category", a.Category, SqlDbType.NVarChar, 50),
                SqlHelper.In("@StartDate", a.StartDate, SqlDbType.DateTime),
                SqlHelper.In("@EndDate", a.EndDate, SqlDbType.DateTime),
                SqlHelper.In("@Location", a.Location, SqlDbType.NVarChar, 200),
                SqlHelper.In("@Banner", a.Banner, SqlDbType.NVarChar, 500),
                SqlHelper.In("@Summary", a.Summary, SqlDbType.NVarChar, 1000),
                SqlHelper.In("@Content", a.Content, SqlDbType.NVarChar, -1),
                SqlHelper.In("@ScheduleHtml", a.ScheduleHtml, SqlDbType.NVarChar, -1),
                SqlHelper.In("@Contact", a.Contact, SqlDbType.NVarChar, 1000),
                SqlHelper.In("@RegUrl", a.RegUrl, SqlDbType.NVarChar, 500),
                SqlHelper.In("@IsRecommend", a.IsRecommend, SqlDbType.Bit),
                SqlHelper.In("@RecommendOrder", a.RecommendOrder, SqlDbType.Int),
                SqlHelper.In("@Status", a.Status, SqlDbType.Int),
                SqlHelper.In("@CreateBy", createBy, SqlDbType.Int));
            return r == null ? 0 : Convert.ToInt32(r);
        }

        /// <summary>
        /// The affected-row count is dropped.
        /// </summary>
        public static void Delete(int id)
        {
            SqlHelper.ExecuteNonQuery("DeleteActivity",
                SqlHelper.In("@Id", id, SqlDbType.Int));
        }

        private static List<Activity> Map(DataTable dt)
        {
            List<Activity> list = new List<Activity>();
            foreach (DataRow r in dt.Rows) list.Add(MapRow(r));
            return list;
        }

        /// <summary>
        /// NULL columns get the same defaults as ExhibitionDb.MapRow: RecommendOrder 999, Status 1,
        /// CreateBy 0, IsRecommend false.
        /// </summary>
        private static Activity MapRow(DataRow r)
        {
            return new Activity
            {
                Id = Convert.ToInt32(r["Id"]),
                Name = r["Name"].ToString(),
                Category = r["Category"].ToString(),
                StartDate = r["StartDate"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(r["StartDate"]),
                EndDate = r["EndDate"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(r["EndDate"]),
                Location = r["Location"] == DBNull.Value ? "" : r["Location"].ToString(),
                Banner = r["Banner"] == DBNull.Value ? "" : r["Banner"].ToString(),
                Summary = r["Summary"] == DBNull.Value ? "" : r["Summary"].ToString(),
                Content = r["Content"] == DBNull.Value ? "" : r["Content"].ToString(),
                ScheduleHtml = r["ScheduleHtml"] == DBNull.Value ? "" : r["ScheduleHtml"].ToString(),
                Contact = r["Contact"] == DBNull.Value ? "" : r["Contact"].ToString(),
                RegUrl = r["RegUrl"] == DBNull.Value ? "" : r["RegUrl"].ToString(),
                IsRecommend = r["IsRecommend"] != DBNull.Value && Convert.ToBoolean(r["IsRecommend"]),
                RecommendOrder = r["RecommendOrder"] == DBNull.Value ? 999 : Convert.ToInt32(r["RecommendOrder"]),
                Status = r["Status"] == DBNull.Value ? 1 : Convert.ToInt32(r["Status"]),
                CreateBy = r["CreateBy"] == DBNull.Value ? 0 : Convert.ToInt32(r["CreateBy"])
            };
        }
    }

    public class AdminDb
    {
        /// <summary>
        /// md5Password is passed through unchanged. The result is true when ValidateAdmin returns
        /// any row, and no column of that row is read.
        /// </summary>
        public static bool Validate(string userName, string md5Password)
        {
            DataRow r = SqlHelper.ExecuteDataRow("ValidateAdmin",
                SqlHelper.In("@UserName", userName, SqlDbType.NVarChar, 50),
                SqlHelper.In("@Password", md5Password, SqlDbType.NVarChar, 128));
            return r != null;
        }
    }

    /// <summary>
    /// Password is only filled by callers before Register; Validate never sets it.
    /// </summary>
    public class AppUser
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public string NickName { get; set; }
        public string Password { get; set; }
        public bool CanExhibition { get; set; }
        public bool CanActivity { get; set; }
    }

    public class UserDb
    {
        /// <summary>
        /// Returns the procedure's scalar as an int, or -1 when there is none; any other value's
        /// meaning is set inside RegisterUser.
        /// </summary>
        public static int Register(AppUser u)
        {
            object result = SqlHelper.ExecuteScalar("RegisterUser",
                SqlHelper.In("@UserName", u.UserName, SqlDbType.NVarChar, 100),
                SqlHelper.In("@NickName", u.NickName, SqlDbType.NVarChar, 50),
                SqlHelper.In("@Password", u.Password, SqlDbType.NVarChar, 128),
                SqlHelper.In("@CanExhibition", u.CanExhibition, SqlDbType.Bit),
                SqlHelper.In("@CanActivity", u.CanActivity, SqlDbType.Bit));
            return result == null ? -1 : Convert.ToInt32(result);
        }

        /// <summary>
        /// Returns null when ValidateUser gives no row. Otherwise it builds an AppUser from the
        /// first row, leaving Password unset, and NULL permission flags become false.
        /// </summary>
        public static AppUser Validate(string userName, string md5Password)
        {
            DataRow r = SqlHelper.ExecuteDataRow("ValidateUser",
                SqlHelper.In("@UserName", userName, SqlDbType.NVarChar, 100),
                SqlHelper.In("@Password", md5Password, SqlDbType.NVarChar, 128));
            if (r == null) return null;
            return new AppUser
            {
                Id = Convert.ToInt32(r["Id"]),
                UserName = r["UserName"].ToString(),
                NickName = r["NickName"] == DBNull.Value ? "" : r["NickName"].ToString(),
                CanExhibition = r["CanExhibition"] != DBNull.Value && Convert.ToBoolean(r["CanExhibition"]),
                CanActivity = r["CanActivity"] != DBNull.Value && Convert.ToBoolean(r["CanActivity"])
            };
        }
    }

    /// <summary>
    /// Each helper opens its own connection and disposes it before returning, so no connection or
    /// transaction is shared between calls.
    /// </summary>
    public static class SqlHelper
    {
        /// <summary>
        /// Looked up from configuration on each access. If there is no "BrideTiaDB" entry, the
        /// indexer yields null and reading ConnectionString throws NullReferenceException.
        /// </summary>
        public static string ConnString
        {
            get { return System.Configuration.ConfigurationManager.ConnectionStrings["BrideTiaDB"].ConnectionString; }
        }

        /// <summary>
        /// The connection is opened before Fill, so the adapter leaves it open and the using blocks
        /// close it. The filled DataTable is disconnected and stays usable after that.
        /// </summary>
        public static DataTable ExecuteDataTable(string procName, params SqlParameter[] ps)
        {
            using (SqlConnection conn = new SqlConnection(ConnString))
            using (SqlCommand cmd = new SqlCommand(procName, conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                // A SqlParameter can belong to only one parameter collection, so each call needs
                // newly built parameters, as In creates them.
                if (ps != null) cmd.Parameters.AddRange(ps);
                conn.Open();
                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    return dt;
                }
            }
        }

        /// <summary>
        /// Extra rows are ignored, and an empty table gives null.
        /// </summary>
        public static DataRow ExecuteDataRow(string procName, params SqlParameter[] ps)
        {
            DataTable dt = ExecuteDataTable(procName, ps);
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        /// <summary>
        /// Returns the count reported by ExecuteNonQuery.
        /// </summary>
        public static int ExecuteNonQuery(string procName, params SqlParameter[] ps)
        {
            using (SqlConnection conn = new SqlConnection(ConnString))
            using (SqlCommand cmd = new SqlCommand(procName, conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                if (ps != null) cmd.Parameters.AddRange(ps);
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the procedure yields no rows.
        /// </summary>
        public static object ExecuteScalar(string procName, params SqlParameter[] ps)
        {
            using (SqlConnection conn = new SqlConnection(ConnString))
            using (SqlCommand cmd = new SqlCommand(procName, conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                if (ps != null) cmd.Parameters.AddRange(ps);
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// With the default size 0, or with any non-positive size such as -1, Size is left unset
        /// and the provider sizes the parameter from its value.
        /// </summary>
        public static SqlParameter In(string name, object value, SqlDbType type, int size = 0)
        {
            SqlParameter p = new SqlParameter(name, type);
            if (size > 0) p.Size = size;
            // Null and DBNull both become DBNull. A DateTime? with no value boxes to null, so an
            // empty StartDate is sent as DBNull.
            p.Value = (value == null || value == DBNull.Value) ? DBNull.Value : value;
            return p;
        }
    }
}
