/*
 * Provides static helpers for SQL Server Compact: building a connection string from a file path,
 * running non-query statements, upgrading a database file, reading typed column values by name,
 * and adding command parameters. AddSqlParameter writes a null value as database NULL. The getters
 * read NULL back as Guid.Empty, 0 or null, depending on which getter is used. Each RunNonQuerySQL
 * call opens and disposes its own connection, so no state is shared between calls.
 */
namespace Bible.Common.Data
{
    using System;
    using System.Data;
    using System.Data.SqlServerCe;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Collections.Generic;

    public static class SqlCeDataManagerSupport
    {
        /// <summary>
        /// Quotes the path so spaces in it stay part of the value, e.g. C:\My Data\b.sdf becomes
        /// Data Source="C:\My Data\b.sdf".
        /// </summary>
        public static string CreateConnectionString(string sourcePath)
        {
            // An empty path is rejected as well as null, both with ArgumentNullException.
            if (string.IsNullOrEmpty(sourcePath))
            {
                throw new ArgumentNullException("sourcePath");
            }

            return string.Format("Data Source=\"{0}\"", sourcePath);
        }

        // Run a database non-query such as a SQL INSERT/UPDATE/DELETE statement with the given parameter values
        public static void RunNonQuerySQL(string connectionStr, string sqlCeCommand, Collection<SqlCeParameter> parameters)
        {
            // The using block disposes the connection even if ExecuteNonQuery throws. The count of
            // affected rows is not returned to the caller.
            using (SqlCeConnection conn = new SqlCeConnection(connectionStr))
            {
                SqlCeCommand cmd = new SqlCeCommand(sqlCeCommand, conn);
                cmd.Parameters.AddRange(parameters.ToArray());
                conn.Open();
                int number_affected = cmd.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Runs the statements in list order on one connection, with no transaction. If the third
        /// of five fails, the first two stay applied and the rest never run.
        /// </summary>
        public static void RunNonQuerySQL(string connectionStr, Collection<string> sqlCeCommands)
        {
            SqlCeConnection conn = new SqlCeConnection(connectionStr);

            try
            {
                SqlCeCommand cmd = new SqlCeCommand();
                cmd.Connection = conn;
                conn.Open();
                for (int i = 0; i < sqlCeCommands.Count; i++)
                {
                    cmd.CommandText = sqlCeCommands[i];
                    cmd.ExecuteNonQuery();
                }
                conn.Close();
            }
            finally
            {
                if (conn != null) conn.Dispose();
            }
        }

        public static bool UpgradeDatabase(string sourcePath)
        {
            // This call sits outside the try, so a null or empty path throws instead of returning
            // false.
            string connectionStr = CreateConnectionString(sourcePath);
            try
            {
                SqlCeEngine engine = new SqlCeEngine(connectionStr);
                engine.Upgrade();
            }
            catch
            {
                // Any upgrade failure is reported only as false, and the exception is discarded.
                return false;
            }
            return true;
        }

        public static Guid GetGuid(SqlCeDataReader reader, string columnName)
        {
            int post = reader.GetOrdinal(columnName);
            if (reader.IsDBNull(post)) return Guid.Empty;
            return reader.GetGuid(post);
        }
        /// <summary>
        /// A NULL and a stored 0 both return 0; GetNullableInt32 keeps them apart.
        /// </summary>
        public static Int16 GetInt16(SqlCeDataReader reader, string columnName)
        {
            int post = reader.GetOrdinal(columnName);
            if (reader.IsDBNull(post)) return 0;
            return reader.GetInt16(post);
        }

        public static Int32? GetNullableInt32(SqlCeDataReader reader, string columnName)
        {
            int post = reader.GetOrdinal(columnName);
            if (reader.IsDBNull(post)) return null;
            return reader.GetInt32(post);
        }

        public static Int32 GetInt32(SqlCeDataReader reader, string columnName)
        {
            int post = reader.GetOrdinal(columnName);
            if (reader.IsDBNull(post)) return 0;
            return reader.GetInt32(post);
        }

        public static string GetString(SqlCeDataReader reader, string columnName)
        {
            int post = reader.GetOrdinal(columnName);
            if (reader.IsDBNull(post)) return null;
            return reader.GetString(post);
        }

        public static byte[] GetData(SqlCeDataReader reader, string columnName)
        {
            int post = reader.GetOrdinal(columnName);
            if (reader.IsDBNull(post)) return null;
            return (byte[])reader.GetValue(post);
        }

        public static void AddSqlParameter(SqlCeCommand command, string paramName, object value)
        {
            if (value != null)
            {
                command.Parameters.AddWithValue(paramName, value);
            }
            else
            {
                command.Parameters.AddWithValue(paramName, DBNull.Value);
            }
        }
    }
}
