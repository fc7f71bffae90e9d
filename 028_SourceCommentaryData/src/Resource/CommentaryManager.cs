/*
 * Finds, reads and writes commentaries stored as SQL Server Compact files with the .cm extension.
 * Each file holds one Commentary row that describes the commentary, Comment rows with text and a
 * header, and CommentLocation rows that tie each comment to one or more verse ranges. Each
 * database method opens its own connection per call. Saving commentary info, saving a comment and
 * deleting a comment each run inside a TransactionScope, so a failure part way through rolls back.
 * Each read and write method catches an invalid-format error once, upgrades the file through
 * SqlCeDataManagerSupport.UpgradeDatabase and calls itself again with upgradeIfOld set to false,
 * so it retries at most one time.
 */
using System;
using System.Data.SqlServerCe;
using System.IO;
using System.Transactions;
using Bible.Common.Data;
using Bible.Data.Common;
using Source.BibleData;
using System.Collections.ObjectModel;
using Source.CommentaryData.Properties;

namespace Source.CommentaryData.Resource
{
    internal class CommentaryManager
    {
        /// <summary>
        /// Collects a CommentaryInfo for each .cm file found under the given directories, including
        /// their subdirectories. A null list gives an empty collection, and paths that are not
        /// existing directories are skipped. A file whose Commentary table has no row makes
        /// ReadCommentaryInfo return null, and that file is left out. A SourceReadingException from
        /// any file is not caught here, so it ends the whole scan.
        /// </summary>
        internal static ObservableCollection<CommentaryInfo> GetAvailalbeCommentaries(Collection<string> SearchPaths) 
        {
            ObservableCollection<CommentaryInfo> SourceCollection = new ObservableCollection<CommentaryInfo>();
            if (SearchPaths != null) 
            {
                foreach (var path in SearchPaths)
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(path);
                    if (dirInfo.Exists) 
                    {
                       FileInfo[] Files =  dirInfo.GetFiles("*.cm", SearchOption.AllDirectories);
                       foreach (FileInfo file in Files)
                       {
                           CommentaryInfo commentaryInfo = ReadCommentaryInfo(file.FullName);
                           if (commentaryInfo != null) 
                           {
                               SourceCollection.Add(commentaryInfo);
                           }
                       }
                    }
                }
            }
            return SourceCollection;
        }

        /// <summary>
        /// Reads the descriptive row of one commentary file. Only the first row returned is used,
        /// and an empty Commentary table leaves info null, so the method returns null. On an
        /// invalid-format error the file is upgraded and read again with upgradeIfOld false. On
        /// that second call a format error, like any other SqlCeException, is rethrown as a
        /// SourceReadingException.
        /// </summary>
        private static CommentaryInfo ReadCommentaryInfo(string filePath, bool upgradeIfOld = true)
        {
            string ConnectionString = "Data source=" + filePath;
            CommentaryInfo info = null;

            const string SQL = @"SELECT Name,ShortName, Language FROM Commentary";

            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(ConnectionString))
                {
                    SqlCeCommand command = new SqlCeCommand(SQL, connection);

                    connection.Open();

                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {

                        if (reader.Read())
                        {
                            info = new CommentaryInfo(filePath) {
                                Name = reader.GetString(reader.GetOrdinal("Name")),
                                ShortName = reader.GetString(reader.GetOrdinal("ShortName")),
                                Language = reader.GetString(reader.GetOrdinal("Language"))
                            };
                            // A missing language becomes an empty string, so info returned from
                            // here carries an empty string rather than null in Language.
                            if (info.Language == null) {
                                info.Language = string.Empty;
                            }
                        }
                    }
                    connection.Close();
                }
            }
            catch (SqlCeInvalidDatabaseFormatException exception)
            {
                if (upgradeIfOld)
                {
                    SqlCeDataManagerSupport.UpgradeDatabase(filePath);
                    return ReadCommentaryInfo(filePath, false);
                }
                else {
                    throw new SourceReadingException(Resources.CouldNotReadCommentaryInformationError, exception);
                }

            }
            catch (SqlCeException exception)
            {
                throw new SourceReadingException(Resources.CouldNotReadCommentaryInformationError, exception);
            }
            
            return info;
        }
        
        /// <summary>
        /// Writes the descriptive row of a commentary and returns the same object on success. The
        /// file and its tables are created first when the file does not exist. If the file has an
        /// old format, it is upgraded and the write is tried once more. A second format error makes
        /// the method return null, while other errors propagate to the caller.
        /// </summary>
        internal static CommentaryInfo SaveCommentaryInfo(CommentaryInfo commentaryInformation, bool upgradeIfOld = true) 
        {
            if (commentaryInformation == null) 
            {
                throw new ArgumentNullException("commentaryInformation");
            }

            //if dabase not exists - create it
            DoesDbExist(commentaryInformation.SourcePath);

            //Insert new commentary information
            try
            {
                // The delete and the insert share one transaction, and the connection is opened
                // inside the scope so its commands join it. If the insert fails, scope.Complete is
                // not reached and the delete is rolled back.
                using (TransactionScope scope = new TransactionScope())
                {
                    string connectionString = SqlCeDataManagerSupport.CreateConnectionString(commentaryInformation.SourcePath);
                    using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                    {
                        // The whole table is cleared before the insert so that it holds a single
                        // row, the one ReadCommentaryInfo reads back.
                        const string SQL = @"DELETE Commentary";
                        SqlCeCommand command = new SqlCeCommand(SQL, connection);
                        connection.Open();
                        command.ExecuteNonQuery();

                        command.CommandText = "INSERT INTO Commentary (Name, ShortName, Language) VALUES ( @1, @2, @3)";
                        command.Parameters.Clear();
                        SqlCeDataManagerSupport.AddSqlParameter(command, "@1", commentaryInformation.Name);
                        SqlCeDataManagerSupport.AddSqlParameter(command, "@2", commentaryInformation.ShortName);
                        SqlCeDataManagerSupport.AddSqlParameter(command, "@3", commentaryInformation.Language);
                        command.ExecuteNonQuery();
                        connection.Close();
                        scope.Complete();
                    }
                }

                return commentaryInformation;
            }
            catch (SqlCeInvalidDatabaseFormatException)
            {
                if (upgradeIfOld)
                {
                    SqlCeDataManagerSupport.UpgradeDatabase(commentaryInformation.SourcePath);
                    return SaveCommentaryInfo(commentaryInformation,false);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the comments whose stored ranges cover commentLocation. Rows come ordered by
        /// range start and then CommentId. Consecutive rows with the same CommentId are folded into
        /// one Comment, whose Location holds only the ranges that matched the query, not every
        /// range stored for that comment. After an upgrade retry, a second format error returns
        /// null rather than an empty collection. sourcePath is not checked, and a missing file is
        /// not created.
        /// </summary>
        internal static Collection<Comment> GetCommentFor(string sourcePath, VerseNumber commentLocation, bool upgradeIfOld = true) 
        {
            if (commentLocation == null)
            {
                throw new ArgumentNullException("commentLocation");
            }
            Collection<Comment> commentCollection = new Collection<Comment>();

            string ConnectionString = SqlCeDataManagerSupport.CreateConnectionString(sourcePath);

            string SQL;
            // Example for book 40, chapter 5. With verse 3, a range from 40:4 to 40:6:10 matches,
            // because its first chapter is before 5 and its last is after 5, so no verse bound is
            // compared. A range from 40:5:10 to 40:5:20 does not match, since 10 is greater than
            // 3. With no verse, a range from 40:5:30 to 41:1 matches, because its first chapter
            // equals 5 and its last book comes later.
            if (commentLocation.Verse.HasValue)
            {
                // A NULL FromVerse or ToVerse marks a range open at that end, so whole-chapter
                // comments match any verse in the chapter. Verses count only in the range's first
                // and last chapter.
                SQL = @"SELECT cl.FromBook, cl.FromChapter, cl.FromVerse, cl.ToBook, cl.ToChapter, cl.ToVerse, cl.CommentId, c.Text, c.Header FROM CommentLocation cl JOIN Comment c ON cl.CommentId = c.CommentId WHERE (cl.FromBook < @Book OR (cl.FromBook = @Book AND (cl.FromChapter < @Chapter OR (cl.FromChapter = @Chapter AND (cl.FromVerse <= @Verse OR cl.FromVerse IS NULL))))) AND (cl.ToBook > @Book OR (cl.ToBook = @Book AND (cl.ToChapter > @Chapter OR (cl.ToChapter = @Chapter AND (cl.ToVerse >= @Verse OR cl.ToVerse IS NULL))))) ORDER BY cl.FromBook, cl.FromChapter, cl.FromVerse, cl.CommentId";
            }
            else 
            {
                // Without a verse, every location overlapping the book and chapter matches,
                // whatever its verse bounds. Chapters count only in the range's first and last book.
                SQL = @"SELECT cl.FromBook, cl.FromChapter, cl.FromVerse, cl.ToBook, cl.ToChapter, cl.ToVerse, cl.CommentId, c.Text, c.Header FROM CommentLocation cl JOIN Comment c ON cl.CommentId = c.CommentId WHERE (cl.FromBook < @Book OR (cl.FromBook = @Book AND cl.FromChapter <= @Chapter)) AND (cl.ToBook > @Book OR (cl.ToBook = @Book AND cl.ToChapter >= @Chapter)) ORDER BY cl.FromBook, cl.FromChapter, cl.FromVerse, cl.CommentId";
            }

            try {
                using (SqlCeConnection connection = new SqlCeConnection(ConnectionString))
                {
                    SqlCeCommand command = new SqlCeCommand(SQL, connection);
                    SqlCeDataManagerSupport.AddSqlParameter(command, "@Book", commentLocation.Book);
                    SqlCeDataManagerSupport.AddSqlParameter(command, "@Chapter", commentLocation.Chapter);
                    // @Verse is added only when the location has a verse, because only the query
                    // chosen for that case refers to it.
                    if (commentLocation.Verse.HasValue)
                    {
                        SqlCeDataManagerSupport.AddSqlParameter(command, "@Verse", commentLocation.Verse);
                    }
                    connection.Open();
                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        Comment comment = null;
                        Guid OldCommentId = Guid.Empty;
                        while (reader.Read())
                        {
                            Guid CurCommentId = reader.GetGuid(reader.GetOrdinal("CommentId"));
                            // OldCommentId keeps the id of the previous row. A row with a
                            // different id opens a new Comment and adds it to the result, and the
                            // rows after it with the same id add their ranges to that Comment.
                            if (OldCommentId != CurCommentId)
                            {
                                OldCommentId = CurCommentId;
                                comment = new Comment();
                                comment.CommentId = CurCommentId;
                                commentCollection.Add(comment);
                                comment.CommentText = reader.GetString(reader.GetOrdinal("Text"));
                                comment.CommentTitle = reader.GetString(reader.GetOrdinal("Header"));
                                comment.Location = new VerseRangeCollection();
                            }
                            // The bounds are read as nullable ints, so an open FromVerse or
                            // ToVerse comes back as a VerseNumber with no verse.
                            VerseNumber from = new VerseNumber(SqlCeDataManagerSupport.GetNullableInt32(reader, "FromBook"), SqlCeDataManagerSupport.GetNullableInt32(reader, "FromChapter"), SqlCeDataManagerSupport.GetNullableInt32(reader, "FromVerse"));
                            VerseNumber to = new VerseNumber(SqlCeDataManagerSupport.GetNullableInt32(reader, "ToBook"), SqlCeDataManagerSupport.GetNullableInt32(reader, "ToChapter"), SqlCeDataManagerSupport.GetNullableInt32(reader, "ToVerse"));
                            comment.Location.Add(new VerseRange(from, to));
                        }
                    }
                    connection.Close();
                }
            } catch (SqlCeInvalidDatabaseFormatException) 
            {
                if (upgradeIfOld)
                {
                    SqlCeDataManagerSupport.UpgradeDatabase(sourcePath);
                    return GetCommentFor(sourcePath,commentLocation,false);
                }
                else {
                    return null;
                }
            }
            return commentCollection;
        }

        /// <summary>
        /// Stores a comment with all its ranges and replaces any stored version with the same id. A
        /// comment with no ranges or no text is rejected before any connection is made. An empty
        /// CommentId is replaced by a new Guid that is written back into the passed object, so the
        /// caller can read the new id afterwards. A non-empty id with no stored rows is simply
        /// inserted under that id. The file is not created if it is missing.
        /// </summary>
        internal static void AddOrUpdateComment(string sourcePath, Comment comment, bool upgradeIfOld = true)
        {
            if (comment.Location == null || comment.Location.Count == 0)
            {
                throw new ArgumentException(Resources.CommentLocationNotDefinedError);
            }
            if (string.IsNullOrEmpty(comment.CommentText))
            {
                throw new ArgumentException(Resources.CommentTextNotDefinedError);
            }
            try
            {
                string conectionString = SqlCeDataManagerSupport.CreateConnectionString(sourcePath);

                // The old rows are removed and the new ones inserted in one transaction, so an
                // error part way through rolls back to the previous comment instead of leaving it
                // without text or ranges.
                using (TransactionScope transactionScope = new TransactionScope())
                {
                    using (SqlCeConnection connection = new SqlCeConnection(conectionString))
                    {
                        SqlCeCommand command = new SqlCeCommand();
                        command.Connection = connection;
                        connection.Open();
                        if (comment.CommentId == Guid.Empty)
                        {
                            comment.CommentId = Guid.NewGuid();
                        }
                        else
                        {
                            // Location rows are deleted before the comment row they refer to. The
                            // same @1 parameter serves both statements.
                            command.Parameters.Clear();
                            SqlCeDataManagerSupport.AddSqlParameter(command, "@1", comment.CommentId);
                            command.CommandText = "DELETE CommentLocation WHERE CommentId = @1";
                            command.ExecuteNonQuery();
                            command.CommandText = "DELETE Comment WHERE CommentId = @1";
                            command.ExecuteNonQuery();
                        }
                        command.CommandText = "INSERT INTO Comment (CommentId, Text, Header) VALUES ( @1, @2, @3)";
                        command.Parameters.Clear();
                        SqlCeDataManagerSupport.AddSqlParameter(command, "@1", comment.CommentId);
                        SqlCeDataManagerSupport.AddSqlParameter(command, "@2", comment.CommentText);
                        // A missing title is stored as an empty string.
                        SqlCeDataManagerSupport.AddSqlParameter(command, "@3", string.IsNullOrEmpty(comment.CommentTitle) ? "" : comment.CommentTitle);
                        command.ExecuteNonQuery();

                        // The insert text is set once and the parameters are rebuilt for each
                        // range, so one CommentLocation row is written per VerseRange, all under
                        // the same CommentId.
                        command.CommandText = "INSERT INTO CommentLocation (FromBook, FromChapter, FromVerse, ToBook, ToChapter, ToVerse, CommentId) VALUES ( @1, @2, @3, @4, @5, @6, @7)";
                        foreach (VerseRange range in comment.Location)
                        {
                            command.Parameters.Clear();
                            SqlCeDataManagerSupport.AddSqlParameter(command, "@1", range.VerseFrom.Book);
                            SqlCeDataManagerSupport.AddSqlParameter(command, "@2", range.VerseFrom.Chapter);
                            SqlCeDataManagerSupport.AddSqlParameter(command, "@3", range.VerseFrom.Verse);
                            SqlCeDataManagerSupport.AddSqlParameter(command, "@4", range.VerseTo.Book);
                            SqlCeDataManagerSupport.AddSqlParameter(command, "@5", range.VerseTo.Chapter);
                            SqlCeDataManagerSupport.AddSqlParameter(command, "@6", range.VerseTo.Verse);
                            SqlCeDataManagerSupport.AddSqlParameter(command, "@7", comment.CommentId);
                            command.ExecuteNonQuery();
                        }
                        connection.Close();
                    }
                    transactionScope.Complete();
                }
            }
            catch (SqlCeInvalidDatabaseFormatException)
            {
                // After the upgrade the method calls itself once more. A second format error on
                // that call is caught there, and the method returns without saving.
                if (upgradeIfOld)
                {
                    SqlCeDataManagerSupport.UpgradeDatabase(sourcePath);
                    AddOrUpdateComment(sourcePath, comment, false);
                }
            }
        }

        /// <summary>
        /// Removes a comment and all its ranges in one transaction. Guid.Empty is rejected with
        /// ArgumentNullException, and an id with no stored rows deletes nothing and raises no
        /// error. A format error leads to one upgrade and one retry, and a second format error is
        /// caught and the method returns quietly.
        /// </summary>
        internal static void DeleteComment(string sourcePath, Guid commentId, bool upgradeIfOld = true)
        {
            if (commentId == Guid.Empty)
            {
                throw new ArgumentNullException("commentId");
            }

            string conectionString = SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
            try
            {
                using (TransactionScope transactionScope = new TransactionScope())
                {
                    using (SqlCeConnection connection = new SqlCeConnection(conectionString))
                    {
                        SqlCeCommand command = new SqlCeCommand();
                        command.Connection = connection;
                        connection.Open();
                        command.Parameters.Clear();
                        SqlCeDataManagerSupport.AddSqlParameter(command, "@1", commentId);
                        command.CommandText = "DELETE CommentLocation WHERE CommentId = @1";
                        command.ExecuteNonQuery();
                        command.CommandText = "DELETE Comment WHERE CommentId = @1";
                        command.ExecuteNonQuery();
                        connection.Close();
                    }
                    transactionScope.Complete();
                }
            }
            catch (SqlCeInvalidDatabaseFormatException)
            {
                if (upgradeIfOld)
                {
                    SqlCeDataManagerSupport.UpgradeDatabase(sourcePath);
                    DeleteComment(sourcePath, commentId, false);
                }
            }
        }

        /// <summary>
        /// Makes sure a commentary file exists at sourcePath. When the file is missing, it creates
        /// the directory and an empty database with the schema; an existing file is left as it is.
        /// It returns the connection string, which SaveCommentaryInfo does not use.
        /// </summary>
        private static string DoesDbExist(string sourcePath)
        {
            if (string.IsNullOrEmpty(sourcePath))
            {
                throw new ArgumentNullException("sourcePath");
            }

            if (!File.Exists(sourcePath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(sourcePath));
                CreateNewDatabase(SqlCeDataManagerSupport.CreateConnectionString(sourcePath));
            }

            return SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
        }

        /// <summary>
        /// Creates the database file named by the connection string, then its three tables in a
        /// single call to RunNonQuerySQL. CommentLocation requires a book and a chapter at both
        /// ends but allows null verses, which lets a range start or end on a chapter boundary.
        /// Failures while the tables are created are wrapped in a SourceReadingException, while a
        /// failure in CreateDatabase itself is thrown as it is.
        /// </summary>
        private static void CreateNewDatabase(string connectionString)
        {
            SqlCeEngine engine = new SqlCeEngine(connectionString);
            engine.CreateDatabase();

            Collection<string> SQLCommands = new Collection<string>();

            SQLCommands.Add(
"CREATE TABLE [Comment] \r\n(\r\n  [CommentId] uniqueidentifier  NULL  \r\n, [Text] ntext NULL  \r\n, [Header] ntext NULL  \r\n);");
            SQLCommands.Add(
"CREATE TABLE [Commentary] \r\n(\r\n  [Name] nvarchar(500) NULL  \r\n, [ShortName] nvarchar(100) NULL  \r\n, [Language] nvarchar(100) NULL  \r\n);");
            SQLCommands.Add(
"CREATE TABLE [CommentLocation] \r\n(\r\n  [CommentId] uniqueidentifier  NULL  \r\n, [FromBook] int  NOT NULL  \r\n, [FromChapter] int  NOT NULL  \r\n, [FromVerse] int  NULL  \r\n, [ToBook] int  NOT NULL  \r\n, [ToChapter] int  NOT NULL  \r\n, [ToVerse] int  NULL  \r\n);");

            try
            {
                SqlCeDataManagerSupport.RunNonQuerySQL(connectionString, SQLCommands);
            }
            catch (Exception exception)
            {
                throw new SourceReadingException("Commentary source creation error", exception);
            }

        }
    }
}
