// Stand-in for SQL Server Compact (System.Data.SqlServerCe) over Microsoft.Data.Sqlite:
// SqlCeDataReader, reading SQL CE column types (uniqueidentifier, datetime, smallint, ...) from
// the values SQLite stores.
namespace System.Data.SqlServerCe
{
    using Microsoft.Data.Sqlite;

    public class SqlCeDataReader : IDisposable
    {
        private readonly SqliteCommand command;
        private readonly SqliteDataReader reader;

        internal SqlCeDataReader(SqliteCommand command, SqliteDataReader reader)
        {
            this.command = command;
            this.reader = reader;
        }

        /// <summary>
        /// Results are never nested.
        /// </summary>
        public int Depth
        {
            get { return 0; }
        }

        public bool Read()
        {
            try
            {
                return reader.Read();
            }
            catch (SqliteException exception)
            {
                throw SqlCeException.From(exception);
            }
        }

        public int GetOrdinal(string name)
        {
            return reader.GetOrdinal(name);
        }

        public bool IsDBNull(int ordinal)
        {
            return reader.IsDBNull(ordinal);
        }

        /// <summary>
        /// Guids are stored as text; a 16-byte blob reads too.
        /// </summary>
        public Guid GetGuid(int ordinal)
        {
            return reader.GetGuid(ordinal);
        }

        public short GetInt16(int ordinal)
        {
            return reader.GetInt16(ordinal);
        }

        public int GetInt32(int ordinal)
        {
            return reader.GetInt32(ordinal);
        }

        public string GetString(int ordinal)
        {
            return reader.GetString(ordinal);
        }

        /// <summary>
        /// Like SQL CE, a uniqueidentifier column comes back as a Guid and a datetime column as a
        /// DateTime; NULL is DBNull.Value.
        /// </summary>
        public object GetValue(int ordinal)
        {
            if (reader.IsDBNull(ordinal)) return DBNull.Value;

            string declaredType = reader.GetDataTypeName(ordinal).ToLowerInvariant();
            if (declaredType == "uniqueidentifier") return reader.GetGuid(ordinal);
            if (declaredType == "datetime") return reader.GetDateTime(ordinal);
            return reader.GetValue(ordinal);
        }

        public void Dispose()
        {
            reader.Dispose();
            command.Dispose();
        }
    }
}
