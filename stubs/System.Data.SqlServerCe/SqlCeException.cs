// Stand-in for SQL Server Compact (System.Data.SqlServerCe) over Microsoft.Data.Sqlite:
// the exceptions the callers catch.
namespace System.Data.SqlServerCe
{
    using System.Data.Common;
    using Microsoft.Data.Sqlite;

    /// <summary>
    /// Every database error of this engine surfaces as this type.
    /// </summary>
    public class SqlCeException : DbException
    {
        private const int SQLITE_NOTADB = 26;

        public SqlCeException(string message) : base(message) { }

        public SqlCeException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Translates a SQLite error; "file is not a database" becomes the format exception.
        /// </summary>
        internal static SqlCeException From(SqliteException exception)
        {
            if (exception.SqliteErrorCode == SQLITE_NOTADB)
            {
                return new SqlCeInvalidDatabaseFormatException(exception.Message, exception);
            }
            return new SqlCeException(exception.Message, exception);
        }
    }

    /// <summary>
    /// The file is not a database this engine can read.
    /// </summary>
    public class SqlCeInvalidDatabaseFormatException : SqlCeException
    {
        public SqlCeInvalidDatabaseFormatException(string message, Exception innerException) : base(message, innerException) { }
    }
}
