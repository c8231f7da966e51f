// Stand-in for System.Data.OleDb. Jet (Access) exists only on Windows and Mono's OleDb throws
// NotImplementedException, so this opens the file named by "Data Source=" as a SQLite database
// through Mono.Data.Sqlite. It binds "?" by position, as OleDb does, and runs Jet's
// "SELECT top N ..." as "... LIMIT N". Only the members the blog calls are here.
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal readonly SqliteConnection Connection;

        public OleDbConnection(string connectionString)
        {
            string file = Regex.Match(connectionString, "Data Source=([^;]*)").Groups[1].Value;
            Connection = new SqliteConnection("Data Source=" + file + ";Version=3");
        }

        public void Open() { Connection.Open(); }

        public void Close() { Connection.Close(); }
    }

    public class OleDbParameterCollection
    {
        private readonly SqliteCommand command;

        internal OleDbParameterCollection(SqliteCommand command) { this.command = command; }

        // OleDb binds by position and ignores the name.
        public void AddWithValue(string parameterName, object value)
        {
            command.Parameters.Add(new SqliteParameter { Value = value });
        }
    }

    public class OleDbCommand
    {
        private readonly SqliteCommand command;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            string sql = Regex.Replace(cmdText, @"^\s*SELECT\s+top\s+(\d+)\s+(.*)$", "SELECT $2 LIMIT $1",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            command = new SqliteCommand(sql, connection.Connection);
            Parameters = new OleDbParameterCollection(command);
        }

        public OleDbParameterCollection Parameters { get; private set; }

        public OleDbDataReader ExecuteReader() { return new OleDbDataReader(command.ExecuteReader()); }

        public int ExecuteNonQuery() { return command.ExecuteNonQuery(); }
    }

    public class OleDbDataReader
    {
        private readonly SqliteDataReader reader;

        internal OleDbDataReader(SqliteDataReader reader) { this.reader = reader; }

        public bool HasRows { get { return reader.HasRows; } }

        public bool Read() { return reader.Read(); }

        // Jet matches column names without regard to case.
        public object this[string name]
        {
            get
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    if (string.Equals(reader.GetName(i), name, StringComparison.OrdinalIgnoreCase))
                    {
                        return reader.GetValue(i);
                    }
                }
                throw new IndexOutOfRangeException(name);
            }
        }

        public void Close() { reader.Close(); }
    }
}
