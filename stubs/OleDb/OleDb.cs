// Stand-in for System.Data.OleDb, which Mono lacks: the members that MyModule and Myclass call,
// over SQLite through Mono.Data.Sqlite. It is compiled into DataClass only off Windows; a Windows
// build keeps the real OLE DB. The SQL the library sends stays as written and is bridged here:
// parameters bind by position whether marked ? or @name, SELECT @@IDENTITY gives the last insert's
// id on the connection, and "int identity(1,1) primary key" becomes an auto-numbered key.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public static class OleDbSchemaGuid
    {
        public static readonly Guid Columns = new Guid("c8b52214-5cf3-11ce-ade5-00aa0044773d");
    }

    public sealed class OleDbConnection : IDisposable
    {
        private readonly string connectionString;

        public OleDbConnection(string connectionString)
        {
            this.connectionString = connectionString;
        }

        internal SqliteConnection Inner { get; private set; }

        public ConnectionState State
        {
            get { return Inner == null ? ConnectionState.Closed : Inner.State; }
        }

        /// <summary>
        /// Opens the file named by Data Source; as with Jet, a file that does not exist fails.
        /// </summary>
        public void Open()
        {
            // Provider and every other keyword are ignored; only Data Source is used.
            string file = null;
            foreach (string part in (connectionString ?? "").Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(0, eq).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                    file = part.Substring(eq + 1).Trim();
            }
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                throw new InvalidOperationException("Could not find file '" + file + "'.");
            Inner = new SqliteConnection("Data Source=" + file);
            Inner.Open();
        }

        public void Close()
        {
            if (Inner != null)
                Inner.Close();
        }

        public void Dispose()
        {
            if (Inner != null)
                Inner.Dispose();
        }

        public OleDbTransaction BeginTransaction()
        {
            // Before Open, Inner is null, so this throws NullReferenceException, where
            // OleDbConnection throws InvalidOperationException.
            return new OleDbTransaction(this, Inner.BeginTransaction());
        }

        /// <summary>
        /// Columns only, with the restrictions {catalog, schema, table, column}.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            if (schema != OleDbSchemaGuid.Columns)
                throw new NotSupportedException("Only OleDbSchemaGuid.Columns is supported.");
            // The table restriction must be given, since a null name fails at Replace, whereas in
            // OLE DB a null restriction matches any table. Only TABLE_NAME and COLUMN_NAME are
            // returned, while OLE DB gives the full set of schema columns, such as DATA_TYPE.
            string table = restrictions[2] as string;
            string column = restrictions.Length > 3 ? restrictions[3] as string : null;
            DataTable result = new DataTable("Columns");
            result.Columns.Add("TABLE_NAME");
            result.Columns.Add("COLUMN_NAME");
            using (SqliteCommand com = new SqliteCommand("PRAGMA table_info(\"" + table.Replace("\"", "\"\"") + "\")", Inner))
            using (IDataReader reader = com.ExecuteReader())
                while (reader.Read())
                {
                    string name = reader["name"].ToString();
                    if (column == null || name.Equals(column, StringComparison.OrdinalIgnoreCase))
                        result.Rows.Add(table, name);
                }
            return result;
        }
    }

    public sealed class OleDbTransaction : IDisposable
    {
        private readonly OleDbConnection connection;

        internal OleDbTransaction(OleDbConnection connection, SqliteTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        internal SqliteTransaction Inner { get; private set; }

        public void Commit()
        {
            Inner.Commit();
        }

        public void Rollback()
        {
            Inner.Rollback();
        }

        /// <summary>
        /// Also safe after the connection was closed, which already ended the transaction.
        /// </summary>
        public void Dispose()
        {
            if (connection.State == ConnectionState.Open)
                Inner.Dispose();
        }
    }

    public sealed class OleDbParameter
    {
        public OleDbParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public sealed class OleDbParameterCollection
    {
        internal readonly List<OleDbParameter> Items = new List<OleDbParameter>();

        public OleDbParameter Add(OleDbParameter parameter)
        {
            Items.Add(parameter);
            return parameter;
        }
    }

    public sealed class OleDbCommand : IDisposable
    {
        private static readonly Regex Identity = new Regex(@"\bint\s+identity\s*\(\s*\d+\s*,\s*\d+\s*\)\s+primary\s+key", RegexOptions.IgnoreCase);
        private static readonly Regex AtAtIdentity = new Regex(@"@@identity", RegexOptions.IgnoreCase);

        public OleDbCommand(string commandText, OleDbConnection connection)
            : this(commandText, connection, null)
        {
        }

        public OleDbCommand(string commandText, OleDbConnection connection, OleDbTransaction transaction)
        {
            CommandText = commandText;
            Connection = connection;
            Transaction = transaction;
            Parameters = new OleDbParameterCollection();
        }

        public string CommandText { get; set; }
        public OleDbConnection Connection { get; set; }
        public OleDbTransaction Transaction { get; set; }
        public OleDbParameterCollection Parameters { get; private set; }

        /// <summary>
        /// Rewrites the SQL for SQLite and binds the parameters in the order of their markers.
        /// </summary>
        internal SqliteCommand Build()
        {
            if (Connection == null || Connection.State != ConnectionState.Open)
                throw new InvalidOperationException("The connection is not open.");
            string sql = Identity.Replace(CommandText, "integer primary key autoincrement");
            sql = AtAtIdentity.Replace(sql, "last_insert_rowid()");
            StringBuilder text = new StringBuilder();
            int marker = 0;
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'' || c == '"' || c == '[')
                {
                    int end = sql.IndexOf(c == '[' ? ']' : c, i + 1);
                    if (end < 0) end = sql.Length - 1;
                    text.Append(sql, i, end - i + 1);
                    i = end;
                }
                else if (c == '?' || (c == '@' && i + 1 < sql.Length && (char.IsLetterOrDigit(sql[i + 1]) || sql[i + 1] == '_')))
                {
                    if (c == '@')
                        while (i + 1 < sql.Length && (char.IsLetterOrDigit(sql[i + 1]) || sql[i + 1] == '_')) i++;
                    text.Append("@p" + marker++);
                }
                else
                    text.Append(c);
            }
            SqliteCommand command = new SqliteCommand(text.ToString(), Connection.Inner);
            if (Transaction != null)
                command.Transaction = Transaction.Inner;
            for (int i = 0; i < marker && i < Parameters.Items.Count; i++)
                command.Parameters.Add(new SqliteParameter("@p" + i, Parameters.Items[i].Value ?? DBNull.Value));
            return command;
        }

        public object ExecuteScalar()
        {
            using (SqliteCommand command = Build())
                return command.ExecuteScalar();
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = Build())
                return command.ExecuteNonQuery();
        }

        public void Dispose()
        {
        }
    }

    public sealed class OleDbDataAdapter
    {
        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
        }

        public OleDbCommand SelectCommand { get; set; }

        /// <summary>
        /// The select connection must already be open, since Build throws otherwise, whereas
        /// OleDbDataAdapter.Fill opens a closed connection itself and closes it again afterwards.
        /// </summary>
        public int Fill(DataSet dataSet)
        {
            using (SqliteCommand command = SelectCommand.Build())
                return new SqliteDataAdapter(command).Fill(dataSet);
        }
    }
}
