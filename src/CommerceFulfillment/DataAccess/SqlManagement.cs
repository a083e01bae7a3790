/*
 * Generates a table's five data-access stored procedures from its SMO metadata, named to match
 * what SqlStoredProcedureDataAccess calls: Get{table}ById_v{n}, Get{table}_v{n},
 * Insert{table}_v{n}, Update{table}_v{n} and Delete{table}_v{n}. CreateStoredProcedures opens one
 * connection from ConnectionString and reads the table's columns through SMO over it. It builds
 * the key's parameter declaration and WHERE clause from the first primary-key column and hands
 * them, with the columns, to the private generators. Each generator drops any existing procedure
 * of its name in the schema, then runs a separate CREATE PROCEDURE assembled by string
 * concatenation. Without a key, only the list procedure is created.
 */
using CommerceFulfillment.Entity;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace CommerceFulfillment.DataAccess
{
    /// <summary>
    /// Holds only a connection string; each CreateStoredProcedures call opens and disposes its own
    /// connection, so an instance keeps no open resources between calls.
    /// </summary>
    public class SqlManagement
    {
        #region member
        private string connString;

        /// <summary>
        /// Must be set before CreateStoredProcedures, which opens a SqlConnection with it; that
        /// login needs rights to drop and create procedures in the target schema.
        /// </summary>
        public string ConnectionString
        {
            get { return connString; }
            set { connString = value; }
        }
        #endregion

        #region public
        /// <summary>
        /// Creates Stored Procedures for inserting, updating, deleting and selecting by id using naming conventions compatible 
        /// with the generic data access patterns using in the SqlStoredProcedureDataAccess class
        /// </summary>
        public void CreateStoredProcedures(string databaseName, string tableName, string schema)
        {
            // Version 1 yields names ending in _v1, the version SqlStoredProcedureDataAccess sets
            // in its constructor.
            CreateStoredProcedures(databaseName, tableName, schema, 1);
        }

        /// <summary>
        /// Creates Stored Procedures for inserting, updating, deleting and selecting by id using naming conventions compatible 
        /// with the generic data access patterns using in the SqlStoredProcedureDataAccess class
        /// </summary>
        public void CreateStoredProcedures(string databaseName, string tableName, string schema, short version)
        {
            SqlConnection conn = null;

            try
            {
                conn = new SqlConnection(ConnectionString);
                conn.Open();

                // SMO is given the already open connection, so metadata reads and the generated
                // DDL all run on that one connection, which the finally block disposes.
                ServerConnection sConn = new ServerConnection(conn);
                Server ss = new Server(sConn);
                // The existing database is taken from the server's collection and refreshed, so it
                // reads the current table and column metadata over the caller's connection.
                Database db = ss.Databases[databaseName];
                db.Refresh();

                ColumnCollection flds = null;

                // The table is matched on name and schema together. If nothing matches, flds stays
                // null and the Cast below throws, so the table must exist before generation.
                foreach (Table t in db.Tables)
                {
                    if (t.Name == tableName && t.Schema == schema)
                    {
                        flds = t.Columns;
                    }
                }

                // Both queries are deferred and re-run over the columns each time Count or First
                // is called. keys gathers primary-key columns; fields keeps non-key columns usable
                // as list filters, leaving out full-text-indexed, sparse and uniqueidentifier
                // columns.
                var keys = from fld in flds.Cast<Column>()
                           where fld.InPrimaryKey
                           select fld;
                var fields = from fld in flds.Cast<Column>()
                             where ! fld.InPrimaryKey && !fld.IsFullTextIndexed && !fld.IsSparse &&
                             fld.DataType.Name != "uniqueidentifier"
                             select fld;

                string keyFieldWhereClause = string.Empty;
                string keyFieldDeclaration = string.Empty;

                if (keys != null && keys.Count() > 0)
                {
                    // Only the first key column is used, so a composite key yields a one-column
                    // clause. For a key Id of type int this gives "Id = @Id" here and "@Id int"
                    // below.
                    keyFieldWhereClause = string.Format("{0} = @{0}", keys.First().Name);

                    // Contains("char") catches char, nchar, varchar and nvarchar, which need a
                    // length in their declaration, e.g. "@Code varchar(20)".
                    if (keys.First().DataType.Name.Contains("char"))
                    {
                        keyFieldDeclaration = string.Format("@{0} {1}({2})", keys.First().Name, keys.First().DataType.Name,
                                                        MaximumLength(keys.First().DataType));
                    }
                    else
                    {
                        keyFieldDeclaration = string.Format("@{0} {1}", keys.First().Name, keys.First().DataType.Name);

                    }
                    // Get-by-id is generated only when a key exists, since its WHERE clause is the
                    // key clause.
                    CreateGetStoredProcedure(conn, schema, tableName, version, keys.First().Name, keyFieldDeclaration, keyFieldWhereClause,
                        flds);
                }

                // The list procedure needs no key, so it is generated for every table that was
                // found.
                CreateListStoredProcedure(conn, schema, tableName, version, flds, fields.ToList());

                // An empty WHERE clause would produce a DELETE with no condition, and Insert reads
                // the new key back by its name, so both are only generated when a key exists.
                if (!string.IsNullOrEmpty(keyFieldWhereClause))
                {
                    CreateDeleteProcedure(conn, schema, tableName, version, keyFieldDeclaration, keyFieldWhereClause);
                    CreateInsertStoredProcedure(conn, schema, tableName, version, keys.First().Name, flds);
                }

                // Update is called even without a key: it drops any existing procedure of its name
                // and recreates it only when keyFieldWhereClause is non-empty.
                CreateUpdateStoredProcedure(conn, schema, tableName, version, keyFieldDeclaration, keyFieldWhereClause, flds);
            }
            finally
            {
                if (conn != null) conn.Dispose();
            }
        }
        #endregion

        #region private
        private void CreateDeleteProcedure(SqlConnection conn, string schema, string tableName, short version, string keyFieldDeclaration, string keyFieldWhereClause)
        {
            StringBuilder sb;
            SqlCommand cmd = null;

            try
            {
                // The table name goes into the procedure name unchanged, so table Item with
                // version 2 gives DeleteItem_v2, the name SqlStoredProcedureDataAccess.Delete
                // builds from its type name.
                string procName = string.Format("Delete{0}_v{1}", tableName, version);
                sb = new StringBuilder();
                // The existence check passes schema and procedure name as SQL parameters, while
                // the DROP statement has them placed directly into the text.
                sb.Append("if exists(select ROUTINE_NAME from INFORMATION_SCHEMA.ROUTINES ");
                sb.Append(" WHERE ROUTINE_SCHEMA = @schema AND ROUTINE_NAME = @procName");
                sb.Append(")\r\nBEGIN\r\nDROP PROCEDURE [");
                sb.Append(schema);
                sb.Append("].");
                sb.Append(procName);
                sb.Append("\r\nEND\r\n");

                // The drop runs as its own batch because CREATE PROCEDURE must be the first
                // statement in a batch, so the create goes out as a second command on the same
                // connection.
                cmd = new SqlCommand(sb.ToString(), conn);
                cmd.Parameters.AddWithValue("@schema", schema);
                cmd.Parameters.AddWithValue("@procName", procName);
                cmd.ExecuteNonQuery();

                sb = new StringBuilder();
                sb.Append("CREATE PROCEDURE [");
                sb.Append(schema);
                sb.Append("].");
                sb.Append(procName);
                sb.Append("\r\n");
                sb.Append(keyFieldDeclaration);
                sb.Append("\r\nAS\r\nDELETE [");
                sb.Append(schema);
                sb.Append("].[");
                sb.Append(tableName);
                sb.Append("]\r\nWHERE ");
                sb.Append(keyFieldWhereClause);
                sb.Append("\r\n");

                cmd = new SqlCommand(sb.ToString(), conn);
                cmd.ExecuteNonQuery();
            }
            finally
            {
                if (cmd != null) cmd.Dispose();
            }
        }

        private void CreateGetStoredProcedure(SqlConnection conn, string schema, string tableName, short version, string keyFieldName, string keyFieldDeclaration, string keyFieldWhereClause, 
            ColumnCollection fields)
        {
            StringBuilder sb;
            SqlCommand cmd = null;
            try
            {
                string procName = string.Format("Get{0}ById_v{1}", tableName, version);
                sb = new StringBuilder();
                sb.Append("if exists(select ROUTINE_NAME from INFORMATION_SCHEMA.ROUTINES ");
                sb.Append(" WHERE ROUTINE_SCHEMA = @schema AND ROUTINE_NAME = @procName");
                sb.Append(")\r\nBEGIN\r\nDROP PROCEDURE [");
                sb.Append(schema);
                sb.Append("].");
                sb.Append(procName);
                sb.Append("\r\nEND\r\n");

                cmd = new SqlCommand(sb.ToString(), conn);
                cmd.Parameters.AddWithValue("@schema", schema);
                cmd.Parameters.AddWithValue("@procName", procName);
                cmd.ExecuteNonQuery();
                sb = new StringBuilder();
                sb.Append("CREATE PROCEDURE [");
                sb.Append(schema);
                sb.Append("].");
                sb.Append(procName);
                sb.Append("\r\n");
                sb.Append(keyFieldDeclaration);
                sb.Append("\r\nAS\r\nSELECT ");
                // Columns are written in SMO collection order, e.g. "[Id] , [Name] "; the space
                // after each bracket is only whitespace.
                for (int i = 0; i < fields.Count; i++)
                {
                    if (i > 0) sb.Append(", ");
                    sb.Append("[");
                    sb.Append(fields[i].Name);
                    sb.Append("] ");
                }
                sb.Append("\r\nFROM [");
                sb.Append(schema);
                sb.Append("].[");
                sb.Append(tableName);
                sb.Append("]\r\nWHERE ");
                sb.Append(keyFieldWhereClause);
                sb.Append("\r\n");
                
                cmd = new SqlCommand(sb.ToString(), conn);
                cmd.ExecuteNonQuery();
            }
            finally
            {
                if (cmd != null) cmd.Dispose();
            }
        }

        /// <summary>
        /// Builds Insert{table}_v{version}. Non-key columns become parameters and are inserted, key
        /// columns become local variables, and after the insert the key variable takes
        /// SCOPE_IDENTITY() and the new row is selected. SqlStoredProcedureDataAccess.Insert copies
        /// that row's columns back into the entity it was given.
        /// </summary>
        private void CreateInsertStoredProcedure(SqlConnection conn, string schema, string tableName, short version, string keyFieldName,
            ColumnCollection fields)
        {
            StringBuilder sb;
            SqlCommand cmd = null;

            try
            {
                string procName = string.Format("Insert{0}_v{1}", tableName, version);
                sb = new StringBuilder();
                sb.Append("if exists(select ROUTINE_NAME from INFORMATION_SCHEMA.ROUTINES ");
                sb.Append(" WHERE ROUTINE_SCHEMA = @schema AND ROUTINE_NAME = @procName");
                sb.Append(")\r\nBEGIN\r\nDROP PROCEDURE ");
                sb.Append(schema);
                sb.Append(".");
                sb.Append(procName);
                sb.Append("\r\nEND\r\n");

                cmd = new SqlCommand(sb.ToString(), conn);
                cmd.Parameters.AddWithValue("@schema", schema);
                cmd.Parameters.AddWithValue("@procName", procName);
                cmd.ExecuteNonQuery();

                // With no columns the procedure is only dropped, not recreated.
                if (fields.Count > 0)
                {
                    sb = new StringBuilder();
                    sb.Append("CREATE PROCEDURE [");
                    sb.Append(schema);
                    sb.Append("].");
                    sb.Append(procName);
                    sb.Append("\r\n");

                    // Key declarations are collected apart because they follow AS as DECLARE
                    // statements instead of appearing in the parameter list.
                    StringBuilder selectKeys = new StringBuilder();

                    for (int i = 0; i < fields.Count; i++)
                    {
                        if (!fields[i].InPrimaryKey)
                        {
                            sb.Append("@");
                            sb.Append(fields[i].Name);
                            sb.Append(" ");

                            if (fields[i].DataType.Name.Contains("char"))
                            {
                                sb.Append(string.Format("{0}({1})", fields[i].DataType.Name, MaximumLength(fields[i].DataType)));
                            }
                            else
                            {
                                sb.Append(fields[i].DataType.Name);
                            }

                            // A separator follows only when a non-key column comes later, so a key
                            // column in last place leaves no trailing comma. The same applies to
                            // the two loops below.
                            if (NonKeyColumnFollows(fields, i)) sb.Append(", ");
                        }
                        else
                        {
                            selectKeys.Append("\r\nDECLARE @");
                            selectKeys.Append(fields[i].Name);
                            selectKeys.Append(" ");

                            if (fields[i].DataType.Name.Contains("char"))
                            {
                                selectKeys.Append(string.Format("{0}({1})", fields[i].DataType.Name, MaximumLength(fields[i].DataType)));
                            }
                            else
                            {
                                selectKeys.Append(fields[i].DataType.Name);
                            }
                        }
                    }

                    // For columns Id (key, int) and Name varchar(50), the text up to here is
                    // "@Name varchar(50)\r\nAS\r\nDECLARE @Id int".
                    sb.Append("\r\nAS");
                    sb.Append(selectKeys.ToString());
                    sb.Append("\r\nINSERT INTO [");
                    sb.Append(schema);
                    sb.Append("].[");
                    sb.Append(tableName);
                    sb.Append("]");
                    sb.Append(" (");

                    for (int i = 0; i < fields.Count; i++)
                    {
                        if (!fields[i].InPrimaryKey)
                        {
                            sb.Append("[");
                            sb.Append(fields[i].Name);
                            sb.Append("]");

                            if (NonKeyColumnFollows(fields, i)) sb.Append(", ");
                        }
                    }
                    sb.Append(")\r\nvalues (");

                    for (int i = 0; i < fields.Count; i++)
                    {
                        if (!fields[i].InPrimaryKey)
                        {
                            sb.Append("@");
                            sb.Append(fields[i].Name);
                            if (NonKeyColumnFollows(fields, i)) sb.Append(", ");
                        }
                    }
                    // SCOPE_IDENTITY() returns the identity value generated in the current scope,
                    // so the key variable holds the new row's key for the closing SELECT.
                    sb.Append(") \r\nselect @");
                    sb.Append(keyFieldName);
                    sb.Append(" = SCOPE_IDENTITY()\r\n");
                    sb.Append("SELECT * FROM [");
                    sb.Append(schema);
                    sb.Append("].[");
                    sb.Append(tableName);
                    sb.Append("]\r\nWHERE ");
                    sb.Append(keyFieldName);
                    sb.Append(" = @");
                    sb.Append(keyFieldName);

                    cmd = new SqlCommand(sb.ToString(), conn);
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                if (cmd != null) cmd.Dispose();
            }
        }

        /// <summary>
        /// Creates stored procedures for gettong a List of Entites with Search functionality.
        /// This Procuedure inseted accepts a limited set of search fields
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="schema"></param>
        /// <param name="tableName"></param>
        /// <param name="fields"></param>
        /// <param name="filterFields"></param>
        private void CreateListStoredProcedure(SqlConnection conn, string schema, string tableName, short version,
            ColumnCollection fields, List<Column> filterFields)
        {
            StringBuilder sb;
            SqlCommand cmd = null;
            try
            {
                // query collects the WHERE conditions and inParams the matching parameter list;
                // both grow together, one entry per filter column.
                string query = string.Empty;
                string inParams = string.Empty;
                if (filterFields != null && filterFields.Count > 0)
                {
                    foreach (Column fld in filterFields)
                    {
                        if (!string.IsNullOrEmpty(query))
                        {
                            query += " AND ";
                        }

                        // text and ntext can't be compared with =, so they are compared, and
                        // their filter declared, as varchar(max) and nvarchar(max).
                        string filterType = fld.DataType.Name.Replace("text", "varchar");
                        // Example: an ntext column Notes gives filterType "nvarchar" and column
                        // "CAST(Notes AS nvarchar(max))"; other types keep the plain column name.
                        string column = fld.DataType.Name.Contains("text") ? string.Format("CAST({0} AS {1}(max))", fld.Name, filterType) : fld.Name;

                        if (fld.DataType.Name.Contains("char") || fld.DataType.Name.Contains("text"))
                        {
                            // With @Name NULL the right side falls back to the column's own value,
                            // so every row passes. A NULL column compares as '', so @Name = ''
                            // matches both empty and NULL values, while @Name = 'abc' matches only
                            // 'abc'.
                            query += string.Format("ISNULL({1}, '') = ISNULL(@{0}, ISNULL({1}, ''))", fld.Name, column);
                            
                        }
                        else
                        {
                            // For non-text columns a NULL parameter leaves the filter off, so rows
                            // whose column is NULL are kept too.
                            query += string.Format("(@{0} IS NULL OR {0} = @{0}) ", fld.Name);
                        }

                        if (!string.IsNullOrEmpty(inParams))
                        {
                            inParams += ", ";
                        }

                        if (fld.DataType.Name.Contains("char") || fld.DataType.Name.Contains("text"))
                        {
                            // Text types include "text" here, unlike the other generators; a text
                            // or ntext filter is declared as varchar(max) or nvarchar(max).
                            inParams += string.Format("@{0} {1}({2})", fld.Name, 
                                    filterType, fld.DataType.Name.Contains("text") ? "max" : MaximumLength(fld.DataType));
                        }
                        else
                        {
                            // Non-text filters keep the column's type unchanged, e.g. "@Quantity
                            // int".
                            inParams += string.Format("@{0} {1}", fld.Name, fld.DataType.Name);
                        }
                    }
                }

                // Differs from the by-id name only by the missing ById; it is the name
                // SqlStoredProcedureDataAccess.List calls.
                string procName = string.Format("Get{0}_v{1}", tableName, version);
                sb = new StringBuilder();
                sb.Append("if exists(select ROUTINE_NAME from INFORMATION_SCHEMA.ROUTINES ");
                sb.Append(" WHERE ROUTINE_SCHEMA = @schema AND ROUTINE_NAME = @procName");
                sb.Append(")\r\nBEGIN\r\nDROP PROCEDURE [");
                sb.Append(schema);
                sb.Append("].");
                sb.Append(procName);
                sb.Append("\r\nEND\r\n");

                cmd = new SqlCommand(sb.ToString(), conn);
                cmd.Parameters.AddWithValue("@schema", schema);
                cmd.Parameters.AddWithValue("@procName", procName);
                cmd.ExecuteNonQuery();

                sb = new StringBuilder();
                sb.Append("CREATE PROCEDURE [");
                sb.Append(schema);
                sb.Append("].");
                sb.Append(procName);
                sb.Append("\r\n");
                // A table with no filter columns gets a procedure with no parameters.
                sb.Append(inParams);
                sb.Append("\r\nAS\r\nSELECT ");

                for (int i = 0; i < fields.Count; i++)
                {
                    if (i > 0) sb.Append(", ");
                    sb.Append("[");
                    sb.Append(fields[i].Name);
                    sb.Append("] ");

                    // Each key column is followed by a constant column keyName holding the key's
                    // name, e.g. "[Id] , 'Id' AS keyName". SqlStoredProcedureDataAccess.List skips
                    // it unless T has a property named keyName.
                    if (fields[i].InPrimaryKey)
                    {
                        sb.Append(", '");
                        sb.Append(fields[i].Name);
                        sb.Append("' AS keyName");
                    }
                }
                sb.Append("\r\nFROM [");
                sb.Append(schema);
                sb.Append("].[");
                sb.Append(tableName);
                sb.Append("] ");
                // Without filter conditions no WHERE is written and every row is returned.
                if (!string.IsNullOrEmpty(query))
                {
                    sb.Append("\r\nWHERE ");
                    sb.Append(query);
                }
                sb.Append("\r\n");

                cmd = new SqlCommand(sb.ToString(), conn);
                cmd.ExecuteNonQuery();
            }
            finally
            {
                if (cmd != null) cmd.Dispose();
            }
        }

        private void CreateUpdateStoredProcedure(SqlConnection conn, string schema, string tableName, short version, 
            string keyFieldDeclaration, string keyFieldWhereClause, ColumnCollection fields)
        {
            StringBuilder sb;
            SqlCommand cmd = null;

            try
            {
                string procName = string.Format("Update{0}_v{1}", tableName, version);
                sb = new StringBuilder();
                sb.Append("if exists(select ROUTINE_NAME from INFORMATION_SCHEMA.ROUTINES ");
                sb.Append(" WHERE ROUTINE_SCHEMA = @schema AND ROUTINE_NAME = @procName");
                sb.Append(")\r\nBEGIN\r\nDROP PROCEDURE ");
                sb.Append(schema);
                sb.Append(".");
                sb.Append(procName);
                sb.Append("\r\nEND\r\n");

                cmd = new SqlCommand(sb.ToString(), conn);
                cmd.Parameters.AddWithValue("@schema", schema);
                cmd.Parameters.AddWithValue("@procName", procName);
                cmd.ExecuteNonQuery();

                // Without a key clause the UPDATE would have no WHERE, so in that case only the
                // drop above takes effect.
                if (fields.Count > 0 && !string.IsNullOrEmpty(keyFieldWhereClause))
                {
                    sb = new StringBuilder();
                    sb.Append("CREATE PROCEDURE [");
                    sb.Append(schema);
                    sb.Append("].");
                    sb.Append(procName);
                    sb.Append("\r\n");

                    for (int i = 0; i < fields.Count; i++)
                    {
                        sb.Append("@");
                        sb.Append(fields[i].Name);
                        sb.Append(" ");

                        if (fields[i].DataType.Name.Contains("char"))
                        {
                            sb.Append(string.Format("{0}({1})", fields[i].DataType.Name, MaximumLength(fields[i].DataType)));
                        }
                        else
                        {
                            sb.Append(fields[i].DataType.Name);
                        }

                        // Every column is declared here, so the separator depends only on
                        // position: none follows the last.
                        if (i < fields.Count - 1) sb.Append(", ");
                    }
                    sb.Append("\r\nAS\r\nupdate [");
                    sb.Append(schema);
                    sb.Append("].[");
                    sb.Append(tableName);
                    sb.Append("]\r\nSET ");

                    for (int i = 0; i < fields.Count; i++)
                    {
                        if (!fields[i].InPrimaryKey)
                        {
                            sb.Append("[");
                            sb.Append(fields[i].Name);
                            sb.Append("]=@");
                            sb.Append(fields[i].Name);

                            // As in insert, no trailing comma when the last column is a key.
                            if (NonKeyColumnFollows(fields, i)) sb.Append(", ");
                        }
                    }
                    sb.Append("\r\nWHERE ");
                    sb.Append(keyFieldWhereClause);
                    sb.Append("\r\n");

                    cmd = new SqlCommand(sb.ToString(), conn);
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                if (cmd != null) cmd.Dispose();
            }
        }

        /// <summary>
        /// Whether a non-key column comes after position i, so that a separator is due.
        /// </summary>
        private static bool NonKeyColumnFollows(ColumnCollection fields, int i)
        {
            // With columns Name, Id (key) and i = 0, Skip(1) leaves only Id, a key, so the result
            // is false and no comma follows Name; with Name, Id, Price it is true.
            return fields.Cast<Column>().Skip(i + 1).Any(f => !f.InPrimaryKey);
        }

        /// <summary>
        /// The length written in a char type's declaration. SMO reports the length of a (max)
        /// column as -1, which T-SQL writes as max.
        /// </summary>
        private static string MaximumLength(DataType dataType)
        {
            // Example: a varchar(50) column gives "50"; a varchar(max) column gives "max".
            return dataType.MaximumLength == -1 ? "max" : dataType.MaximumLength.ToString();
        }
        #endregion
    }
}
