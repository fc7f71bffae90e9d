/*
 * Exercises the SQL Server Compact helpers and the CSV helpers. The tests build a fresh database
 * file in a private temporary folder, create the ChapterText schema and insert rows through
 * SqlCeDataManagerSupport. They then check typed reads, primary key enforcement, rollback under an
 * uncompleted TransactionScope, and failure on a file that is not a database. xUnit builds a new
 * instance for each test, so each test gets its own folder and database, and Dispose removes them.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.SqlServerCe;
using System.IO;
using System.Transactions;
using Bible.Common.Data;
using Bible.Data.Common;
using Xunit;

namespace Bible.Tests
{
    public class DataCommonTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" form (32 hex digits, no dashes) makes the folder unique, so parallel or
        /// repeated runs never share a database.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "DataCommonTests" + Guid.NewGuid().ToString("N"));
        private readonly string connectionString;

        public DataCommonTests()
        {
            Directory.CreateDirectory(folder);
            connectionString = SqlCeDataManagerSupport.CreateConnectionString(Path.Combine(folder, "Test Source.sdf"));
        }

        public void Dispose()
        {
            // The delete is recursive, so it removes the .sdf and anything else a test wrote, such
            // as old.sdf.
            Directory.Delete(folder, true);
        }

        // A new file with the schema the way the managers make it: CREATE TABLEs, then the keys
        // as ALTER TABLE ... ADD CONSTRAINT statements.
        private void CreateSource()
        {
            // CreateDatabase fails if the file already exists, so each test calls CreateSource at
            // most once.
            new SqlCeEngine(connectionString).CreateDatabase();
            SqlCeDataManagerSupport.RunNonQuerySQL(connectionString, new Collection<string>
            {
                "CREATE TABLE [ChapterText] \r\n(\r\n  [Id] uniqueidentifier  NOT NULL  \r\n, [Text] ntext NULL  \r\n, [SequenceNo] int  NULL  \r\n, [Data] image NULL  \r\n, [Type] smallint  NULL  \r\n);",
                "ALTER TABLE [ChapterText] ADD CONSTRAINT [PK__ChapterText__00000000000000A0] PRIMARY KEY ([Id]);",
                "ALTER TABLE [ChapterText] ADD CONSTRAINT [UQ__ChapterText__0000000000000098] UNIQUE NONCLUSTERED ([Id]);",
            });
        }

        /// <summary>
        /// Every column is given as a parameter. SequenceNo is always null, which the read-back
        /// test expects, and Type is cast to short to fit the smallint column.
        /// </summary>
        private void Insert(Guid id, string text, object data)
        {
            SqlCeDataManagerSupport.RunNonQuerySQL(connectionString,
                "INSERT INTO ChapterText (Id, Text, SequenceNo, Data, Type) VALUES (@Id, @Text, @SequenceNo, @Data, @Type)",
                new Collection<SqlCeParameter>
                {
                    new SqlCeParameter("@Id", id), new SqlCeParameter("@Text", text), new SqlCeParameter("@SequenceNo", null),
                    new SqlCeParameter("@Data", data), new SqlCeParameter("@Type", (short)4),
                });
        }

        /// <summary>
        /// Counts rows by reading every Id, so the result reflects what is actually committed once
        /// any transaction scope has ended.
        /// </summary>
        private int CountRows()
        {
            int rows = 0;
            using (SqlCeConnection connection = new SqlCeConnection(connectionString))
            {
                connection.Open();
                using (SqlCeDataReader reader = new SqlCeCommand("SELECT Id FROM ChapterText", connection).ExecuteReader())
                {
                    while (reader.Read()) rows++;
                }
            }
            return rows;
        }

        [Fact]
        public void ParseStringKeepsQuotedPhrasesTogether()
        {
            // A quoted phrase becomes one term without its quotes, and the unquoted words split on
            // spaces: "\"grace of God\" faith hope" gives three terms.
            Assert.Equal(new[] { "grace of God", "faith", "hope" }, CsvOperation.ParseString("\"grace of God\" faith hope"));
        }

        [Fact]
        public void CsvFieldsKeepTheirQuotesDelimitersAndPlaces()
        {
            var csv = new CsvOperation();
            // The comma inside quotes stays in the field, and the empty field between ",," is kept
            // as "", so fields keep their positions.
            Assert.Equal(new[] { "a,b", "", "c" }, csv.fromCSV("\"a,b\",,c", '"', ','));
            Assert.Equal(new[] { "a,b", "c" }, csv.fromCSV("'a,b',c", '\'', ','));
            // Text written by toCSV with the same quote and delimiter parses back to the same
            // fields, comma included.
            Assert.Equal(new[] { "a,b", "c" }, csv.fromCSV(csv.toCSV(new[] { "a,b", "c" }, '"', ','), '"', ','));
        }

        [Fact]
        public void SchemaInsertAndReadBackThroughSupport()
        {
            CreateSource();
            Guid id = Guid.NewGuid();
            Insert(id, "In the beginning", new byte[] { 1, 2, 3 });

            using (SqlCeConnection connection = new SqlCeConnection(connectionString))
            {
                SqlCeCommand command = new SqlCeCommand("SELECT Id, Text, SequenceNo, Data, Type FROM ChapterText WHERE Id=@Id", connection);
                // The Id goes in as a parameter, not as text in the SQL, so the GUID compares as
                // uniqueidentifier.
                SqlCeDataManagerSupport.AddSqlParameter(command, "@Id", id);
                connection.Open();
                using (SqlCeDataReader reader = command.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal(id, SqlCeDataManagerSupport.GetGuid(reader, "Id"));
                    Assert.Equal("In the beginning", SqlCeDataManagerSupport.GetString(reader, "Text"));
                    Assert.Null(SqlCeDataManagerSupport.GetNullableInt32(reader, "SequenceNo"));
                    Assert.Equal(new byte[] { 1, 2, 3 }, SqlCeDataManagerSupport.GetData(reader, "Data"));
                    // The typed getters map each column to its .NET type: a uniqueidentifier to a
                    // Guid, NULL to a null int, and image to the same byte array.
                    Assert.Equal(4, SqlCeDataManagerSupport.GetInt16(reader, "Type"));
                }
            }

            // The primary key added by ALTER TABLE refuses a second row with the same Id.
            Assert.Throws<SqlCeException>(() => Insert(id, "again", DBNull.Value));
        }

        [Fact]
        public void ScopeNotCompletedLeavesNothingWritten()
        {
            CreateSource();
            Guid kept = Guid.NewGuid();
            Insert(kept, "kept", DBNull.Value);

            // Disposing the scope without calling Complete() rolls back both the DELETE of kept
            // and the later insert.
            using (new TransactionScope())
            {
                // Each call opens and closes its own connection; only Complete() may commit them.
                SqlCeDataManagerSupport.RunNonQuerySQL(connectionString, "DELETE ChapterText WHERE Id=@Id",
                    new Collection<SqlCeParameter> { new SqlCeParameter("@Id", kept) });
                Insert(Guid.NewGuid(), "dropped", DBNull.Value);
            }

            // One row, kept, proves the delete was undone and the "dropped" row never committed.
            Assert.Equal(1, CountRows());
        }

        [Fact]
        public void UpgradeDatabaseFailsOnAFileThatIsNotADatabase()
        {
            string path = Path.Combine(folder, "old.sdf");
            // 4096 'x' characters make a file of plausible size that holds no valid database
            // header.
            File.WriteAllText(path, new string('x', 4096));

            Assert.Throws<SqlCeInvalidDatabaseFormatException>(() => SqlCeDataManagerSupport.RunNonQuerySQL(
                SqlCeDataManagerSupport.CreateConnectionString(path), new Collection<string> { "DELETE BibleVerse" }));
            // UpgradeDatabase reports this failure as false instead of throwing.
            Assert.False(SqlCeDataManagerSupport.UpgradeDatabase(path));
        }
    }
}
