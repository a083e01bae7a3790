// Stand-in for SQL Server: in-memory tables declared by a schema script, and for each table the five
// procedures that SqlManagement generates, with the behaviour of their SQL text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// A column: its name, its type (int, bigint, smallint or nvarchar) and its length for text.
    /// </summary>
    public class Column
    {
        public string Name;
        public string Type;
        public int Length;
        public bool Key;
        public bool Identity;

        /// <summary>
        /// Turns a parameter value into this column's own type; text is cut to the declared length,
        /// as a T-SQL parameter does.
        /// </summary>
        public object Convert(object value)
        {
            if (value == null || value is DBNull)
                return null;
            switch (Type)
            {
                case "int": return System.Convert.ToInt32(value);
                case "bigint": return System.Convert.ToInt64(value);
                case "smallint": return System.Convert.ToInt16(value);
                default:
                    string text = System.Convert.ToString(value);
                    return text.Length > Length ? text.Substring(0, Length) : text;
            }
        }
    }

    /// <summary>
    /// What a procedure gives back: a result set (when Columns is set) and the rows it touched.
    /// </summary>
    public class Result
    {
        public List<Column> Columns;
        public List<object[]> Rows = new List<object[]>();
        public long Count;
    }

    /// <summary>
    /// An error the server reports to the client as an ERROR token.
    /// </summary>
    public class ServerError : Exception
    {
        public int Number;

        public ServerError(int number, string message) : base(message)
        {
            Number = number;
        }
    }

    /// <summary>
    /// One table with its rows, kept in insertion (key) order.
    /// </summary>
    public class Table
    {
        public string Schema;
        public string Name;
        public List<Column> Columns = new List<Column>();
        public List<object[]> Rows = new List<object[]>();
        public int NextIdentity = 1;

        public Column Key
        {
            get { return Columns.FirstOrDefault(c => c.Key); }
        }
    }

    /// <summary>
    /// The tables of one schema script and the procedures served on them.
    /// </summary>
    public class Database
    {
        private readonly List<Table> tables = new List<Table>();

        /// <summary>
        /// Reads the CREATE TABLE statements of a script; other statements are passed over.
        /// </summary>
        public static Database FromSchema(string script)
        {
            Database db = new Database();
            // Only schema-qualified CREATE TABLE statements are read here; a table named without a
            // schema is passed over, whereas SQL Server would create it in the default schema.
            foreach (Match m in Regex.Matches(script, @"CREATE\s+TABLE\s+\[?(\w+)\]?\.\[?(\w+)\]?\s*\((.*?)\)\s*(?:GO|;|$)",
                RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                Table table = new Table { Schema = m.Groups[1].Value, Name = m.Groups[2].Value };
                foreach (string definition in SplitTopLevel(m.Groups[3].Value))
                {
                    Match c = Regex.Match(definition, @"^\s*\[?(\w+)\]?\s+(\w+)\s*(?:\(\s*(\d+)\s*\))?(.*)$", RegexOptions.Singleline);
                    string type = c.Groups[2].Value.ToLowerInvariant();
                    // Only int, bigint, smallint and nvarchar with a numeric length are accepted.
                    // nvarchar(max), other types and table-level constraints throw here, although
                    // SQL Server accepts them.
                    if (!c.Success || (type != "int" && type != "bigint" && type != "smallint" && type != "nvarchar")
                        || (type == "nvarchar" && !c.Groups[3].Success))
                        throw new ArgumentException("column not served: " + definition.Trim());
                    // Constraints other than PRIMARY KEY and IDENTITY, such as NOT NULL, CHECK or
                    // DEFAULT, are ignored, so NULLs and unchecked values are stored where SQL
                    // Server would reject them or fill a default. An IDENTITY seed and increment
                    // are ignored too, and numbering always starts at 1 and steps by 1.
                    string rest = c.Groups[4].Value.ToUpperInvariant();
                    table.Columns.Add(new Column
                    {
                        Name = c.Groups[1].Value,
                        Type = type,
                        Length = c.Groups[3].Success ? int.Parse(c.Groups[3].Value) : 0,
                        Key = rest.Contains("PRIMARY KEY"),
                        Identity = rest.Contains("IDENTITY")
                    });
                }
                db.tables.Add(table);
            }
            return db;
        }

        /// <summary>
        /// Runs a procedure by its name, [schema].{Verb}{Table}_v1 or the parameter query that
        /// SqlCommandBuilder.DeriveParameters sends.
        /// </summary>
        public Result Execute(string procedure, Dictionary<string, object> parameters)
        {
            string[] parts = procedure.Split('.').Select(p => p.Trim('[', ']')).ToArray();
            string name = parts[parts.Length - 1];
            string schema = parts.Length > 1 ? parts[parts.Length - 2] : "dbo";
            if (name.Equals("sp_procedure_params_100_managed", StringComparison.OrdinalIgnoreCase))
                return ParameterRows(Value(parameters, "@procedure_name") as string, Value(parameters, "@procedure_schema") as string ?? "dbo");

            Table table;
            string verb;
            List<Column> declared = Find(schema, name, out table, out verb);
            // Procedures need no CREATE PROCEDURE here: every table with a key answers the five
            // generated names, and any other name gets 2812 even if a real database defines it.
            if (declared == null)
                throw new ServerError(2812, string.Format("Could not find stored procedure '{0}'.", procedure));
            foreach (string given in parameters.Keys)
                if (!declared.Any(c => ("@" + c.Name).Equals(given, StringComparison.OrdinalIgnoreCase)))
                    throw new ServerError(8145, string.Format("{0} is not a parameter for procedure {1}.", given, name));
            foreach (Column c in declared)
                if (!parameters.ContainsKey("@" + c.Name))
                    throw new ServerError(201, string.Format("Procedure or function '{0}' expects parameter '@{1}', which was not supplied.", name, c.Name));

            // Each call runs under a lock on its table and takes effect at once; there is no
            // transaction to roll back, unlike SQL Server.
            lock (table)
            {
                switch (verb)
                {
                    case "GetById": return Select(table, table.Columns, r => Same(r, table, parameters));
                    case "Get": return List(table, parameters);
                    case "Insert": return Insert(table, parameters);
                    case "Update": return Update(table, parameters);
                    default: return Delete(table, parameters);
                }
            }
        }

        #region procedures
        private List<Column> Find(string schema, string name, out Table table, out string verb)
        {
            table = null;
            verb = null;
            Match m = Regex.Match(name, @"^(Get|Insert|Update|Delete)(\w+?)(ById)?_v1$", RegexOptions.IgnoreCase);
            if (!m.Success)
                return null;
            string tableName = m.Groups[2].Value;
            table = tables.FirstOrDefault(t => t.Schema.Equals(schema, StringComparison.OrdinalIgnoreCase)
                && t.Name.Equals(tableName, StringComparison.OrdinalIgnoreCase));
            verb = m.Groups[1].Value.ToLowerInvariant() switch { "get" => "Get", "insert" => "Insert", "update" => "Update", _ => "Delete" };
            if (table == null || table.Key == null || (m.Groups[3].Success && verb != "Get"))
                return null;
            if (m.Groups[3].Success)
                verb = "GetById";
            Column key = table.Key;
            switch (verb)
            {
                case "GetById":
                case "Delete": return new List<Column> { key };
                case "Update": return table.Columns;
                default: return table.Columns.Where(c => !c.Key).ToList();
            }
        }

        private Result ParameterRows(string procedure, string schema)
        {
            Result result = new Result
            {
                Columns = new List<Column>
                {
                    new Column { Name = "PARAMETER_NAME", Type = "nvarchar", Length = 128 },
                    new Column { Name = "PARAMETER_TYPE", Type = "smallint" },
                    new Column { Name = "MANAGED_DATA_TYPE", Type = "smallint" },
                    new Column { Name = "CHARACTER_MAXIMUM_LENGTH", Type = "int" },
                    new Column { Name = "TYPE_NAME", Type = "nvarchar", Length = 128 }
                }
            };
            Table table;
            string verb;
            List<Column> declared = procedure == null ? null : Find(schema, procedure, out table, out verb);
            if (declared == null)
                return result;
            // PARAMETER_TYPE 4 is the return value, 1 an input; MANAGED_DATA_TYPE is the SqlDbType.
            result.Rows.Add(new object[] { "@RETURN_VALUE", (short)4, (short)8, null, "int" });
            foreach (Column c in declared)
            {
                short managed = (short)(c.Type == "int" ? 8 : c.Type == "bigint" ? 0 : c.Type == "smallint" ? 16 : 12);
                result.Rows.Add(new object[] { "@" + c.Name, (short)1, managed, c.Type == "nvarchar" ? (object)c.Length : null, c.Type });
            }
            return result;
        }

        private static Result Select(Table table, List<Column> columns, Func<object[], bool> where)
        {
            Result result = new Result { Columns = columns };
            foreach (object[] row in table.Rows.Where(where))
                result.Rows.Add(columns.Select(c => row[table.Columns.IndexOf(c)]).ToArray());
            result.Count = result.Rows.Count;
            return result;
        }

        // Text columns compare as ISNULL(col, '') = ISNULL(@col, ISNULL(col, '')), the others as
        // (@col IS NULL OR col = @col); the key's literal keyName column follows the key.
        private static Result List(Table table, Dictionary<string, object> parameters)
        {
            List<Column> columns = new List<Column>();
            foreach (Column c in table.Columns)
            {
                columns.Add(c);
                if (c.Key)
                    columns.Add(new Column { Name = "keyName", Type = "nvarchar", Length = c.Name.Length });
            }
            Result result = Select(table, table.Columns, row => table.Columns.Where(c => !c.Key).All(c =>
            {
                object wanted = c.Convert(parameters["@" + c.Name]);
                object value = row[table.Columns.IndexOf(c)];
                if (c.Type == "nvarchar")
                    return wanted == null || TextEquals((string)value ?? "", (string)wanted);
                return wanted == null || (value != null && value.Equals(wanted));
            }));
            result.Columns = columns;
            int keyAt = columns.FindIndex(c => c.Key);
            result.Rows = result.Rows.Select(r => r.Take(keyAt + 1).Concat(new object[] { columns[keyAt].Name }).Concat(r.Skip(keyAt + 1)).ToArray()).ToList();
            return result;
        }

        private static Result Insert(Table table, Dictionary<string, object> parameters)
        {
            Column key = table.Key;
            if (!key.Identity)
                throw new ServerError(515, string.Format("Cannot insert the value NULL into column '{0}', table '{1}.{2}'.", key.Name, table.Schema, table.Name));
            object[] row = table.Columns.Select(c => c.Key ? key.Convert(table.NextIdentity++) : c.Convert(parameters["@" + c.Name])).ToArray();
            table.Rows.Add(row);
            return Select(table, table.Columns, r => r == row);
        }

        private static Result Update(Table table, Dictionary<string, object> parameters)
        {
            Result result = new Result();
            foreach (object[] row in table.Rows.Where(r => Same(r, table, parameters)))
            {
                for (int i = 0; i < table.Columns.Count; i++)
                    if (!table.Columns[i].Key)
                        row[i] = table.Columns[i].Convert(parameters["@" + table.Columns[i].Name]);
                result.Count++;
            }
            return result;
        }

        private static Result Delete(Table table, Dictionary<string, object> parameters)
        {
            return new Result { Count = table.Rows.RemoveAll(r => Same(r, table, parameters)) };
        }

        private static bool Same(object[] row, Table table, Dictionary<string, object> parameters)
        {
            Column key = table.Key;
            object wanted = key.Convert(parameters["@" + key.Name]);
            object value = row[table.Columns.IndexOf(key)];
            return wanted != null && value != null && (key.Type == "nvarchar" ? TextEquals((string)value, (string)wanted) : value.Equals(wanted));
        }
        #endregion

        #region helpers
        // The default collation compares text without case and without trailing spaces.
        private static bool TextEquals(string a, string b)
        {
            return string.Equals(a.TrimEnd(' '), b.TrimEnd(' '), StringComparison.OrdinalIgnoreCase);
        }

        private static object Value(Dictionary<string, object> parameters, string name)
        {
            object value;
            return parameters.TryGetValue(name, out value) ? value : null;
        }

        private static IEnumerable<string> SplitTopLevel(string text)
        {
            int depth = 0, start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '(') depth++;
                else if (text[i] == ')') depth--;
                else if (text[i] == ',' && depth == 0)
                {
                    yield return text.Substring(start, i - start);
                    start = i + 1;
                }
            }
            if (text.Substring(start).Trim().Length > 0)
                yield return text.Substring(start);
        }
        #endregion
    }
}
