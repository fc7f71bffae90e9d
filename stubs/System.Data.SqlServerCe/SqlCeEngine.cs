// Stand-in for SQL Server Compact (System.Data.SqlServerCe) over Microsoft.Data.Sqlite:
// SqlCeEngine, which alone creates database files, and the shared file opening.
namespace System.Data.SqlServerCe
{
    using System.Data.Common;
    using System.IO;
    using Microsoft.Data.Sqlite;

    public class SqlCeEngine
    {
        private readonly string connectionString;

        public SqlCeEngine(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Creates a new, empty database file; an existing file is an error.
        /// </summary>
        public void CreateDatabase()
        {
            string path = GetDataSource(connectionString);
            if (File.Exists(path))
            {
                throw new SqlCeException(string.Format("The database file already exists. [ Data Source = {0} ]", path));
            }
            using (SqliteConnection connection = OpenFile(path, true))
            {
                try
                {
                    Run(connection, "PRAGMA user_version = 1");
                }
                catch (SqliteException exception)
                {
                    throw SqlCeException.From(exception);
                }
            }
        }

        /// <summary>
        /// A readable file is already in this engine's format, so there is nothing to change. A
        /// file that is not a database cannot be upgraded.
        /// </summary>
        public void Upgrade()
        {
            string path = GetDataSource(connectionString);
            try
            {
                using (SqliteConnection connection = OpenFile(path, false))
                {
                }
            }
            catch (SqlCeInvalidDatabaseFormatException exception)
            {
                throw new SqlCeException(string.Format("The database file cannot be upgraded: it is not a database. [ Data Source = {0} ]", path), exception);
            }
        }

        internal static string GetDataSource(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            object dataSource;
            if (!builder.TryGetValue("Data Source", out dataSource) || string.IsNullOrEmpty(dataSource as string))
            {
                throw new ArgumentException("The connection string names no Data Source.", "connectionString");
            }
            return (string)dataSource;
        }

        /// <summary>
        /// Opens the file (creating it only when asked) and reads its header, so that a missing
        /// file or one that is not a database fails here, as SQL CE's Open does.
        /// </summary>
        internal static SqliteConnection OpenFile(string path, bool create)
        {
            if (!create && !File.Exists(path))
            {
                throw new SqlCeException(string.Format("The database file cannot be found. Check the path to the database. [ Data Source = {0} ]", path));
            }

            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            builder.DataSource = path;
            builder.Mode = create ? SqliteOpenMode.ReadWriteCreate : SqliteOpenMode.ReadWrite;
            builder.ForeignKeys = true;
            builder.Pooling = false;
            SqliteConnection connection = new SqliteConnection(builder.ToString());
            try
            {
                connection.Open();
                Run(connection, "SELECT count(*) FROM sqlite_master");
            }
            catch (SqliteException exception)
            {
                connection.Dispose();
                throw SqlCeException.From(exception);
            }
            return connection;
        }

        internal static void Run(SqliteConnection connection, string sql)
        {
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }
    }
}
