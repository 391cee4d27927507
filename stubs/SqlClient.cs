// Stand-in for SQL Server's System.Data.SqlClient, which can't be had here: it holds only the
// members that BrideTia.DAL.SqlHelper calls and hands each one on to the same-named class of the
// NuGet package MySqlConnector, so that MariaDB runs the stored procedure (db/schema.sql).
// Compiled into the site's assembly, where it is taken over System.Data's types (warning CS0436).
using MySqlConnector;

namespace System.Data.SqlClient
{
    public class SqlConnection : IDisposable
    {
        internal readonly MySqlConnection Inner;

        public SqlConnection(string connectionString) { Inner = new MySqlConnection(connectionString); }

        public void Open() { Inner.Open(); }

        public void Dispose() { Inner.Dispose(); }
    }

    public class SqlCommand : IDisposable
    {
        internal readonly MySqlCommand Inner;

        public SqlCommand(string cmdText, SqlConnection connection)
        {
            Inner = new MySqlCommand(cmdText, connection.Inner);
            Parameters = new SqlParameterCollection(Inner.Parameters);
        }

        public CommandType CommandType
        {
            get { return Inner.CommandType; }
            set { Inner.CommandType = value; }
        }

        public SqlParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery() { return Inner.ExecuteNonQuery(); }

        public object ExecuteScalar() { return Inner.ExecuteScalar(); }

        public void Dispose() { Inner.Dispose(); }
    }

    public class SqlParameterCollection
    {
        private readonly MySqlParameterCollection inner;

        internal SqlParameterCollection(MySqlParameterCollection inner) { this.inner = inner; }

        public void AddRange(SqlParameter[] values)
        {
            foreach (SqlParameter p in values) inner.Add(p.Inner);
        }
    }

    public class SqlParameter
    {
        // MySqlConnector takes the type from the value; the SqlDbType only serves SQL Server.
        internal readonly MySqlParameter Inner;

        public SqlParameter(string parameterName, SqlDbType dbType) { Inner = new MySqlParameter { ParameterName = parameterName }; }

        public int Size
        {
            get { return Inner.Size; }
            set { Inner.Size = value; }
        }

        public object Value
        {
            get { return Inner.Value; }
            set { Inner.Value = value; }
        }
    }

    public class SqlDataAdapter : IDisposable
    {
        private readonly MySqlDataAdapter inner;

        public SqlDataAdapter(SqlCommand selectCommand) { inner = new MySqlDataAdapter(selectCommand.Inner); }

        public int Fill(DataTable dataTable) { return inner.Fill(dataTable); }

        public void Dispose() { inner.Dispose(); }
    }
}
