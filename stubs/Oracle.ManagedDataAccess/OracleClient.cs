// Stand-in for the Oracle database server, which cannot run on these machines. These are the
// Oracle.ManagedDataAccess.Client classes and members that the library calls; they hand the work to MariaDB
// running in Oracle mode (stubs/oracle-db/start) through the MySqlConnector package, and keep the ODP.NET
// behaviours the library relies on: ODP.NET connection strings, :name placeholders bound by position unless
// BindByName is set, array binding, stored procedure calls, the connection's open transaction, OracleException.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MySqlConnector;

namespace Oracle.ManagedDataAccess.Client
{
    /// <summary>
    /// OracleDbType is never read by OracleCommand.Build: each value is sent with its own .NET
    /// type, whereas ODP.NET converts values to the declared Oracle type.
    /// </summary>
    public enum OracleDbType { Char, NChar, Varchar2, Double, Int32, Int64, Date }

    /// <summary>
    /// This class derives from Exception, whereas ODP.NET's OracleException derives from
    /// DbException, so a catch of DbException does not catch it here.
    /// </summary>
    public sealed class OracleException : Exception
    {
        internal OracleException(int number, string message, Exception inner = null) : base(message, inner)
        {
            Number = number;
            HResult = -2147467259;
        }

        public int Number { get; }
        public int ErrorCode => HResult;
    }

    public sealed class OracleConnection : IDisposable
    {
        private MySqlConnection _inner;

        public OracleConnection(string connectionString) { ConnectionString = connectionString; }

        /// <summary>The ODP.NET form: User Id=…;Password=…;Data Source=host:port/database.</summary>
        public string ConnectionString { get; set; }

        public ConnectionState State => _inner?.State ?? ConnectionState.Closed;

        internal MySqlConnection Inner => _inner;

        public void Open()
        {
            if (State == ConnectionState.Open) return;
            var builder = new MySqlConnectionStringBuilder { AllowUserVariables = true, IgnoreCommandTransaction = true, Pooling = false };
            // Only User Id, Password and a host:port/database Data Source are read here, and any
            // other key is ignored. ODP.NET also acts on other keys, such as Pooling, and on TNS
            // aliases as Data Source.
            foreach (string part in (ConnectionString ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                if (eq < 0) continue;
                string key = part.Substring(0, eq).Trim().ToLowerInvariant().Replace(" ", "");
                string value = part.Substring(eq + 1).Trim();
                if (key == "userid") builder.UserID = value;
                else if (key == "password") builder.Password = value;
                else if (key == "datasource")
                {
                    string[] hostAndName = value.Split('/');
                    string[] hostAndPort = hostAndName[0].Split(':');
                    builder.Server = hostAndPort[0];
                    if (hostAndPort.Length > 1) builder.Port = uint.Parse(hostAndPort[1]);
                    if (hostAndName.Length > 1) builder.Database = hostAndName[1];
                }
            }
            _inner = new MySqlConnection(builder.ConnectionString);
            Run(() => _inner.Open());
        }

        public void Close() => _inner?.Close();

        public void Dispose()
        {
            _inner?.Dispose();
            _inner = null;
        }

        public OracleTransaction BeginTransaction()
        {
            if (State != ConnectionState.Open) throw new InvalidOperationException("Connection must be open");
            return new OracleTransaction(this, Run(() => _inner.BeginTransaction(IsolationLevel.ReadCommitted)));
        }

        public OracleCommand CreateCommand() => new OracleCommand { Connection = this };

        internal static T Run<T>(Func<T> work)
        {
            try { return work(); }
            catch (MySqlException e) { throw new OracleException(e.Number, e.Message, e); }
        }

        internal static void Run(Action work) => Run(() => { work(); return 0; });
    }

    public sealed class OracleTransaction : IDisposable
    {
        private MySqlTransaction _inner;

        internal OracleTransaction(OracleConnection connection, MySqlTransaction inner)
        {
            Connection = connection;
            _inner = inner;
        }

        /// <summary>Null once the transaction is committed or rolled back, as in ODP.NET.</summary>
        public OracleConnection Connection { get; private set; }

        public void Commit() { OracleConnection.Run(() => _inner.Commit()); Connection = null; }
        public void Rollback() { OracleConnection.Run(() => _inner.Rollback()); Connection = null; }
        public void Dispose() { _inner?.Dispose(); _inner = null; Connection = null; }
    }

    public sealed class OracleParameter : IDisposable
    {
        public OracleParameter(string name, object value) { ParameterName = name; Value = value; }
        public OracleParameter(string name, OracleDbType type) { ParameterName = name; OracleDbType = type; }
        public OracleParameter(string name, OracleDbType type, int size) : this(name, type) { Size = size; }
        public OracleParameter(string name, OracleDbType type, ParameterDirection direction) : this(name, type) { Direction = direction; }
        public OracleParameter(string name, OracleDbType type, int size, ParameterDirection direction) : this(name, type, size) { Direction = direction; }
        public OracleParameter(string name, OracleDbType type, object value, ParameterDirection direction) : this(name, type, direction) { Value = value; }

        public string ParameterName { get; set; }
        public object Value { get; set; }
        public OracleDbType OracleDbType { get; set; }
        public ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public int Size { get; set; }

        public void Dispose() { }
    }

    public sealed class OracleParameterCollection : IEnumerable<OracleParameter>
    {
        private readonly List<OracleParameter> _items = new List<OracleParameter>();

        public int Count => _items.Count;
        public OracleParameter this[int index] => _items[index];

        public OracleParameter Add(OracleParameter parameter) { _items.Add(parameter); return parameter; }
        public OracleParameter Add(string name, object value) => Add(new OracleParameter(name, value));
        public void AddRange(OracleParameter[] parameters) => _items.AddRange(parameters);
        public void Clear() => _items.Clear();

        internal OracleParameter Find(string name)
        {
            string key = name.TrimStart(':');
            return _items.FirstOrDefault(p => string.Equals((p.ParameterName ?? "").TrimStart(':'), key, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator<OracleParameter> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }

    public sealed class OracleCommand : IDisposable
    {
        public OracleCommand() { }
        public OracleCommand(string commandText, OracleConnection connection) { CommandText = commandText; Connection = connection; }

        public string CommandText { get; set; }
        public OracleConnection Connection { get; set; }
        public OracleTransaction Transaction { get; set; }
        public CommandType CommandType { get; set; } = CommandType.Text;
        public bool BindByName { get; set; }
        public int ArrayBindCount { get; set; }
        public OracleParameterCollection Parameters { get; } = new OracleParameterCollection();

        public int ExecuteNonQuery()
        {
            int rows = 0;
            for (int i = 0; i < Math.Max(ArrayBindCount, 1); i++)
            {
                using (MySqlCommand command = Build(ArrayBindCount > 0 ? i : -1))
                    rows += OracleConnection.Run(() => command.ExecuteNonQuery());
            }
            return rows;
        }

        public object ExecuteScalar()
        {
            using (MySqlCommand command = Build(-1))
                return Number(OracleConnection.Run(() => command.ExecuteScalar()));
        }

        /// <summary>ODP.NET gives every Oracle NUMBER (columns, literals, sums, counts) as decimal.</summary>
        internal static bool IsNumber(Type type) => Type.GetTypeCode(type) is >= TypeCode.SByte and <= TypeCode.Double;

        internal static object Number(object value) => value != null && IsNumber(value.GetType()) ? Convert.ToDecimal(value) : value;

        public void Dispose() { }

        /// <summary>The MariaDB command for this one: the SQL made MariaDB's, placeholders bound, element
        /// <paramref name="arrayIndex"/> of each array-bound value (or the plain values when it is -1).</summary>
        internal MySqlCommand Build(int arrayIndex)
        {
            if (Connection?.Inner == null || Connection.State != ConnectionState.Open)
                throw new InvalidOperationException("Connection must be open for this operation");
            var command = new MySqlCommand { Connection = Connection.Inner };
            if (CommandType == CommandType.StoredProcedure)
            {
                // Every parameter is passed into the CALL as an input value whatever its
                // Direction, and nothing is read back afterwards. ODP.NET, by contrast, sets the
                // Value of output and return parameters after the call.
                command.CommandText = "CALL " + CommandText + "(" + string.Join(",", Parameters.Select((p, i) => "@p" + i)) + ")";
                for (int i = 0; i < Parameters.Count; i++) command.Parameters.AddWithValue("@p" + i, ValueOf(Parameters[i], arrayIndex));
                return command;
            }
            if (CommandText.Contains("(...)"))
                throw new OracleException(936, "ORA-00936: the statement's text is elided as (...) in this build: " + CommandText);
            string sql = OracleSql.ToMariaDb(CommandText);
            var text = new System.Text.StringBuilder();
            int last = 0, position = 0;
            foreach ((int start, int length, string name) in OracleSql.Placeholders(sql))
            {
                // With BindByName off, placeholders past the last parameter are looked up by name
                // here. ODP.NET binds strictly by position and reports unbound variables instead.
                OracleParameter parameter = !BindByName && position < Parameters.Count ? Parameters[position] : Parameters.Find(name);
                if (parameter == null) throw new OracleException(1008, "ORA-01008: not all variables bound (:" + name + ")");
                text.Append(sql, last, start - last).Append("@p").Append(position);
                command.Parameters.AddWithValue("@p" + position, ValueOf(parameter, arrayIndex));
                last = start + length;
                position++;
            }
            command.CommandText = text.Append(sql, last, sql.Length - last).ToString();
            return command;
        }

        private static object ValueOf(OracleParameter parameter, int arrayIndex)
        {
            object value = parameter.Value;
            if (arrayIndex >= 0 && value is Array array && !(value is byte[])) value = array.GetValue(arrayIndex);
            return value ?? DBNull.Value;
        }
    }

    public sealed class OracleDataAdapter : IDisposable
    {
        public OracleDataAdapter(OracleCommand selectCommand) { SelectCommand = selectCommand; }
        public OracleDataAdapter(string selectCommandText, OracleConnection connection) { SelectCommand = new OracleCommand(selectCommandText, connection); }
        public OracleDataAdapter(string selectCommandText, string connectionString)
        {
            SelectCommand = new OracleCommand(selectCommandText, new OracleConnection(connectionString));
        }

        public OracleCommand SelectCommand { get; set; }

        public int Fill(DataSet dataSet) => Fill(dataSet.Tables["Table"] ?? dataSet.Tables.Add("Table"));

        /// <summary>Reads the rows as MariaDB gives them, then adds them to <paramref name="table"/> with its
        /// numbers as decimal columns.</summary>
        public int Fill(DataTable table)
        {
            OracleConnection connection = SelectCommand.Connection;
            bool opened = connection.State != ConnectionState.Open;
            if (opened) connection.Open();
            try
            {
                using (MySqlCommand command = SelectCommand.Build(-1))
                using (var adapter = new MySqlDataAdapter(command))
                using (var read = new DataTable())
                {
                    int rows = OracleConnection.Run(() => adapter.Fill(read));
                    foreach (DataColumn column in read.Columns)
                        if (!table.Columns.Contains(column.ColumnName))
                            table.Columns.Add(column.ColumnName, OracleCommand.IsNumber(column.DataType) ? typeof(decimal) : column.DataType);
                    foreach (DataRow row in read.Rows)
                    {
                        DataRow added = table.NewRow();
                        foreach (DataColumn column in read.Columns) added[column.ColumnName] = row[column];
                        table.Rows.Add(added);
                        added.AcceptChanges();
                    }
                    return rows;
                }
            }
            finally
            {
                if (opened) connection.Close();
            }
        }

        public void Dispose() { }
    }
}
