using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Web;
using CommerceFulfillment.Entity;

namespace CommerceFulfillment.DataAccess
{
    /// <summary>
    /// Generic data layer that calls stored procedures named [schema].{Verb}{TypeName}_v{version}.
    /// It fills T by matching result column names exactly to public property names.
    /// </summary>
    public class SqlStoredProcedureDataAccess<T> : IDataAccess<T>
        where T : class, new()

    { 
        #region memebers
        private string connString;
        private string tableName;
        private string schemaName;
        private short version;
        #endregion

        #region contructors
        public SqlStoredProcedureDataAccess()
        {
            VersionNumber = 1;
            // Throws if the "CommerceFulfillment" connection string is missing from config.
            ConnectionString = ConfigurationManager.ConnectionStrings["CommerceFulfillment"].ConnectionString;

            // Schema, table (the entity's type name) and version are fixed here and can't be
            // changed from outside, so the procedures must exist as Config.*_v1.
            SchemaName = "Config";
            TableName = typeof(T).Name;
        }
        #endregion

        #region properties
        private string ConnectionString
        {
            get { return connString; }
            set { connString = value; }
        }

        private string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }

        private string SchemaName
        {
            get { return schemaName; }
            set { schemaName = value; }
        }

        private short VersionNumber
        {
            get { return version; }
            set { version = value; }
        }
        #endregion

        #region public
        /// <summary>
        /// Deletes an entity from the database by ID.
        /// 
        /// Convention Dependencies:
        /// [schema].Delete[TableName]_v# - defines the database stored procedure to use. Must accepts
        /// taking incoming @Id parameter
        /// </summary>
        /// <param name="id"></param>
        public void Delete(long id)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try
            {
                string storedProc = string.Format("{0}.Delete{1}_v{2}", SchemaName, TableName, VersionNumber);
                conn = new SqlConnection(ConnectionString);
                conn.Open();

                cmd = new SqlCommand(storedProc, conn);
                cmd.CommandType = CommandType.StoredProcedure;

                // DeriveParameters makes an extra call to the server to read the procedure's
                // parameter list each time. Parameter names then come from the procedure itself.
                SqlCommandBuilder.DeriveParameters(cmd);

                // Throws if the procedure has no parameter named @Id.
                cmd.Parameters["@Id"].Value = id;

                cmd.ExecuteNonQuery();
            }
            finally
            {
                if (cmd != null) cmd.Dispose();
                if (conn != null) conn.Dispose();
            }
        }
        /// <summary>
        /// Returns a single instance of the Entity based on an ID call 
        /// 
        /// Convention Dependencies: 
        /// [schema].Get[TableName]ById_v# - taking incoming @Id parameter
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public T Get(long id)
        {
            T item = default(T);
            SqlConnection conn = null;
            SqlCommand cmd = null;
            SqlDataReader rdr = null;

            try
            {
                string storedProc = string.Format("{0}.Get{1}ById_v{2}", SchemaName, TableName, VersionNumber);
                conn = new SqlConnection(ConnectionString);
                conn.Open();

                cmd = new SqlCommand(storedProc, conn);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlCommandBuilder.DeriveParameters(cmd);
                cmd.Parameters["@Id"].Value = id;
                

                rdr = cmd.ExecuteReader();
                if (rdr.Read())
                {
                    item = new T();
                    Type t = typeof(T);
                    for (int i = 0; i < rdr.FieldCount; i++)
                    {
                        // As in List, a column with no matching property is skipped.
                        PropertyInfo pi = t.GetProperty(rdr.GetName(i));

                        if (!rdr.IsDBNull(i) && pi != null)
                        {
                            pi.SetValue(item, rdr.GetValue(i), null);
                        }
                     }
                }
            } 
            finally
            {
                if (rdr != null) rdr.Dispose();
                if (cmd != null) cmd.Dispose();
                if (conn != null) conn.Dispose();
            }

            return item;
        }

        /// <summary>
        /// Inserts an Entity into the Database, updating the ID that comes back.
        /// </summary>
        /// <param name="newItem"></param>
        /// <returns></returns>
        public T Insert(T newItem)
        {           
            T item = newItem;
            SqlConnection conn = null;
            SqlCommand cmd = null;
            SqlDataReader rdr = null;

            try
            {
                string storedProc = string.Format("{0}.Insert{1}_v{2}",
                    SchemaName, TableName, VersionNumber);
                conn = new SqlConnection(ConnectionString);
                conn.Open();

                cmd = new SqlCommand(storedProc, conn);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlCommandBuilder.DeriveParameters(cmd);

                //initialize all the parameters to DBNull values first
                foreach (var p in cmd.Parameters)
                {
                    SqlParameter input = (SqlParameter)p;
                    if (input.Direction == ParameterDirection.Input)
                    {
                        input.Value = DBNull.Value;
                    }
                }

                //load up the parameters with values from Entity
                Type t = typeof(T);
                PropertyInfo[] pis = t.GetProperties();
                foreach (PropertyInfo pi in pis)
                {
                    if (cmd.Parameters.Contains(string.Format("@{0}", pi.Name)))
                    {
                        Object val = pi.GetValue(newItem, null);

                        if (val != null)
                        {
                            SqlParameter param = cmd.Parameters[string.Format("@{0}", pi.Name)];
                            // Boolean values go through their string form. A value whose text
                            // doesn't parse as true or false becomes false.
                            if (param.DbType == DbType.Boolean)
                            {
                                Boolean boolval = false;
                                Boolean.TryParse(val.ToString(), out boolval);
                                param.Value = boolval;
                            }
                            else
                            {
                                param.Value = val;
                            }
                        }
                    }
                }

                //execute the query, results may come back to include an ID value
                rdr = cmd.ExecuteReader();
                if (rdr.Read())
                {
                    for (short i = 0; i < rdr.FieldCount; i++)
                    {
                        PropertyInfo pi = t.GetProperty(rdr.GetName(i));

                        if (!rdr.IsDBNull(i) && pi != null)
                        {
                            pi.SetValue(item, rdr.GetValue(i), null);
                        }

                    }
                }
            }
            finally
            {
                if (rdr != null) rdr.Dispose();
                if (cmd != null) cmd.Dispose();
                if (conn != null) conn.Dispose();
            }

            return item;
        }

        /// <summary>
        /// Returns a list of Entity instances optionallyl based on a list of filters.
        /// 
        /// Convention Dependencies:
        /// [schema].Get[TableName]_v# - a list of Entites, using optional in parameters 
        /// that map to field names.
        /// </summary>
        /// <param name="filters"></param>
        /// <returns></returns>
        public Collection<T> List(Dictionary<string, object> filters)
        {
            Collection<T> list = new Collection<T>();

            SqlConnection conn = null;
            SqlCommand cmd = null;
            SqlDataReader rdr = null;

            try
            {
                string storedProc = string.Format("{0}.Get{1}_v{2}", SchemaName, TableName, VersionNumber);
                conn = new SqlConnection(ConnectionString);
                conn.Open();

                cmd = new SqlCommand(storedProc, conn);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlCommandBuilder.DeriveParameters(cmd);

                //initialize all the parameters to DBNull values first
                foreach (var p in cmd.Parameters)
                {
                    SqlParameter input = (SqlParameter)p;
                    if (input.Direction == ParameterDirection.Input)
                    {
                        input.Value = DBNull.Value;
                    }
                }

                //load up the parameters with values from Entity
                if (filters != null)
                {
                    foreach (var kvp in filters)
                    {
                        // Filter keys must match procedure parameter names, which are the column
                        // names. Unknown keys and null values are ignored, and a null value leaves
                        // that filter off.
                        if (cmd.Parameters.Contains(string.Format("@{0}", kvp.Key)))
                        {
                            if (kvp.Value != null)
                                cmd.Parameters[string.Format("@{0}", kvp.Key)].Value = kvp.Value;
                        }
                    }
                }

                rdr = cmd.ExecuteReader();
               
                while(rdr.Read())
                {
                    T item = new T();
                    Type t = typeof(T);
                    for (short i = 0; i < rdr.FieldCount; i++)
                    {
                       
                        PropertyInfo pi = t.GetProperty(rdr.GetName(i));

                        if (!rdr.IsDBNull(i) && pi != null)
                        {
                            pi.SetValue(item, rdr.GetValue(i), null);
                        }

                    }
                    list.Add(item);
                }
            }
            finally
            {
                if (rdr != null) rdr.Dispose();
                if (cmd != null) cmd.Dispose();
                if (conn != null) conn.Dispose();
            }

            return list;
        }

        /// <summary>
        /// Updates a single instance of an Entity passed as a parameter
        /// 
        /// Convention Dependencies:
        /// [schema].Update[TableName]_v# - defines the database stored procedure to use. Must accepts
        /// taking incoming parameters that map to field names
        /// </summary>
        /// <param name="updatedItem"></param>
        public void Update(T updatedItem, string[] modifiedPropertyNames)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            // A property left out of modifiedPropertyNames is sent with its stored value, so its
            // column keeps it; the stored row is read before this method opens its own connection.
            T stored = modifiedPropertyNames == null ? null : Get(Convert.ToInt64(typeof(T).GetProperty("Id").GetValue(updatedItem, null)));

            try
            {
                string storedProc = string.Format("{0}.Update{1}_v{2}",
                    SchemaName, TableName, VersionNumber);
                conn = new SqlConnection(ConnectionString);
                conn.Open();

                cmd = new SqlCommand(storedProc, conn);
                cmd.CommandType = CommandType.StoredProcedure;

                SqlCommandBuilder.DeriveParameters(cmd);

                //initialize all the parameters to DBNull values first
                foreach (var p in cmd.Parameters)
                {
                    SqlParameter input = (SqlParameter)p;
                    if (input.Direction == ParameterDirection.Input)
                    {
                        input.Value = DBNull.Value;
                    }
                }

                //load up the parameters with values from Entity
                Type t = typeof(T);
                PropertyInfo[] pis = t.GetProperties();
                foreach (PropertyInfo pi in pis)
                {
                    if (cmd.Parameters.Contains(string.Format("@{0}", pi.Name)))
                    {
                        Object val = pi.GetValue(stored != null && !modifiedPropertyNames.Contains(pi.Name) ? stored : updatedItem, null);

                        if (val != null)
                        {
                            cmd.Parameters[string.Format("@{0}", pi.Name)].Value = val;
                        }
                    }
                }

                cmd.ExecuteNonQuery();
            }
            finally
            {
                if (cmd != null) cmd.Dispose();
                if (conn != null) conn.Dispose();
            }
        }
        #endregion

    }
}
