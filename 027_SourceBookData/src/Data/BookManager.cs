using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Data.SqlServerCe;
using System.Data;
using System.Linq;
using System.Text;
using System.Transactions;
using Bible.Common.Data;
using Bible.Data.Common;
using Source.BookData.Properties;

namespace Source.BookData.Data
{
    /// <summary>
    /// Manages data access for the book data module.
    /// </summary> 
    public static class BookManager
    {
        #region Name uniqueness checking

        /// <summary>
        /// Reads the info contained in all sources which are available (*.bk files) and
        /// returns a collection containing those infos.
        /// </summary>
        internal static Collection<BookInfo> FindAvailableBooks(Collection<string> searchPaths)
        {
            // The collection to be returned
            Collection<BookInfo> availableBooks = new Collection<BookInfo>();

            // If any search paths are specified
            if (searchPaths != null)
            {
                // Find info in all books we can find
                foreach (string path in searchPaths)
                {
                    // Create a directory object using the given search path
                    DirectoryInfo directory = new DirectoryInfo(path);

                    // If directory is OK
                    if (directory.Exists)
                    {
                        // Open each book one by one and read the information
                        // from their BookInfo table
                        FileInfo[] files = directory.GetFiles("*.bk",
                            SearchOption.AllDirectories);

                        // Go through all files
                        foreach (FileInfo file in files)
                        {
                            // Read the book information
                            BookInfo book = ReadBookInfo(file.FullName, true);

                            // If book info successfully read
                            if (book != null)
                            {
                                // Append to list of available books
                                availableBooks.Add(book);
                            }
                        }
                    }
                }
            }

            // Returns the books
            return availableBooks;
        }
        #endregion

        #region Remove book source

        /// <summary>
        /// Deletes the source file that has a name equal to the given value.
        /// </summary>
        /// <param name="searchPaths">A collection of strings for the locations to search for book sources</param>
        /// <param name="name">The problematic source file</param>
        internal static void DeleteSourceFile(Collection<string> searchPaths, string name)
        {
            // If any search paths are specified
            if (searchPaths != null)
            {
                // Every search path is searched recursively, so a file with the same name in
                // several folders is deleted from all of them.
                foreach (string path in searchPaths)
                {
                    // Create a directory object using the given search path
                    DirectoryInfo directory = new DirectoryInfo(path);

                    // If directory is OK
                    if (directory.Exists)
                    {
                        // Open each file in directory
                        FileInfo[] files = directory.GetFiles(string.Format("{0}.bk", name),
                            SearchOption.AllDirectories);

                        // Go through all files
                        foreach (FileInfo file in files)
                        {
                            // A file pattern with a three-letter extension can also match longer
                            // extensions and short file names. This exact, case-insensitive
                            // comparison makes sure only "<name>.bk" itself is deleted.
                            if (Path.GetFileName(file.FullName).Equals(string.Format("{0}.bk", name),
                                StringComparison.OrdinalIgnoreCase))
                            {
                                // Try to delete it
                                try
                                {
                                    // If a delete fails, the error is ignored and the loop goes on
                                    // to the remaining matches. A file that cannot be deleted
                                    // stays where it is without any signal to the caller.
                                    File.Delete(file.FullName);
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
        }
        
        #endregion

        #region Read book information

        /// <summary>
        /// Reads general reference book information.
        /// </summary>
        /// <param name="upgradeIfOld">If true, will try to upgrade the database if it is found to be an old version</param>
        static BookInfo ReadBookInfo(string filePath, bool upgradeIfOld = true)
        {
            // Get connection string
            string connectionString = SqlCeDataManagerSupport.CreateConnectionString(filePath);

            // The book found
            BookInfo book = null;

            // CUSTOMIZATION POINT>>> Add additional field names based on the Data.Common.BookData
            // structure if necessary
            string sqlText = "SELECT Title, Subtitle, ShortName, Authors, Publisher, PublishedDate, Copyright, Language" + " FROM BookInfo";

            // Connection instantiation should be within a using block so that it will be disposed after the operation.
            try
            {
                using (SqlCeConnection connection =
                    new SqlCeConnection(connectionString))
                {
                    // Prepare the command
                    SqlCeCommand cmd = new SqlCeCommand(sqlText, connection);
                    // Open the connection
                    connection.Open();

                    // Connection instantiation should be within a using block so that it will be disposed after the operation.
                    using (SqlCeDataReader reader = cmd.ExecuteReader())
                    {
                        // Read the data
                        if (reader.Read())
                        {
                            // Instantiate the book found
                            book = new BookInfo(filePath);

                            // CUSTOMIZATION POINT>>> Add additional fields based on the Data.Common.BookData
                            // structure if necessary
                            book.Title = SqlCeDataManagerSupport.GetString(reader, "Title");
                            book.Subtitle = SqlCeDataManagerSupport.GetString(reader, "Subtitle");
                            book.ShortName = SqlCeDataManagerSupport.GetString(reader, "ShortName");
                            book.Authors = SqlCeDataManagerSupport.GetString(reader, "Authors");
                            book.Publisher = SqlCeDataManagerSupport.GetString(reader, "Publisher");
                            book.PublishedDate = SqlCeDataManagerSupport.GetString(reader, "PublishedDate");
                            book.Copyright = SqlCeDataManagerSupport.GetString(reader, "Copyright");
                            book.Language = SqlCeDataManagerSupport.GetString(reader, "Language");

                            // Empty string instead of null is needed for the full text indexing
                            if (book.Language == null)
                            {
                                book.Language = string.Empty;
                            }
                        }
                    }

                    // Done
                    connection.Close();
                }
            }
            catch (SqlCeInvalidDatabaseFormatException)
            {
                // Conversion needed
                if (upgradeIfOld)
                {
                    SqlCeDataManagerSupport.UpgradeDatabase(filePath);

                    // Each call allows only one upgrade attempt. The retry passes false, so if the
                    // file is still in an old format after upgrading, the second call catches the
                    // format error again and returns null instead of looping.
                    return ReadBookInfo(filePath, false);
                }
            }
            catch (SqlCeException ex)
            {
                // Simply throw our own, more appropriate exception
                throw new SourceReadingException("Could not read DictionaryInfo source.", ex);
            }

            // This is null when the BookInfo table has no row, or when the format is old and
            // upgrading was not allowed. FindAvailableBooks skips null results, so such files are
            // left out of the list.
            return book;
        }
        #endregion

        #region Save/update BookInfo
        /// <summary>
        /// Saves book information to the database specified in the file path.
        /// </summary>
        internal static BookInfo SaveBookInfo(BookInfo bookInformation)
        {
            // A null argument is rejected before any file or database is created.
            if (bookInformation == null)
            {
                throw new ArgumentNullException("bookInformation");
            }

            // This creates the database and its tables when the file is missing, so the connection
            // below can open on a new book.
            DoesDbExist(bookInformation.SourcePath);

            // The delete and the insert commit together. A failed insert leaves the earlier
            // BookInfo row in place rather than an empty table.
            using (TransactionScope scope = new TransactionScope())
            {
                // Get connection, deferred open
                string connectionString =
                    SqlCeDataManagerSupport.CreateConnectionString(bookInformation.SourcePath);

                using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                {
                    // Prepare the command text for update
                    string sqlText = "DELETE BookInfo";

                    SqlCeCommand cmd = new SqlCeCommand(sqlText, connection);
                    // BookInfo is kept to a single row by deleting every row before inserting. The
                    // UNIQUE constraints on Title and ShortName would otherwise reject saving the
                    // same book again.
                    connection.Open();

                    // Update old information always
                    cmd.ExecuteNonQuery();

                    // Prepare the insert command
                    // CUSTOMIZATION POINT>>> Add additional fields
                    cmd.CommandText = "INSERT INTO BookInfo (Title, Subtitle, ShortName, Authors, Publisher," +
                        " PublishedDate, Copyright, Language) VALUES" +
                        " ( @Title, @Subtitle, @ShortName, @Authors, @Publisher," +
                        " @PublishedDate, @Copyright, @Language)";
                    
                    // Clear params
                    cmd.Parameters.Clear();
                    SqlCeDataManagerSupport.AddSqlParameter(cmd, "@Title", bookInformation.Title);
                    SqlCeDataManagerSupport.AddSqlParameter(cmd, "@Subtitle", bookInformation.Subtitle);
                    SqlCeDataManagerSupport.AddSqlParameter(cmd, "@ShortName", bookInformation.ShortName);
                    SqlCeDataManagerSupport.AddSqlParameter(cmd, "@Authors", bookInformation.Authors);
                    SqlCeDataManagerSupport.AddSqlParameter(cmd, "@Publisher", bookInformation.Publisher);
                    SqlCeDataManagerSupport.AddSqlParameter(cmd, "@PublishedDate", bookInformation.PublishedDate);
                    SqlCeDataManagerSupport.AddSqlParameter(cmd, "@Copyright", bookInformation.Copyright);
                    SqlCeDataManagerSupport.AddSqlParameter(cmd, "@Language", bookInformation.Language);

                    // Execute
                    cmd.ExecuteNonQuery();

                    // Complete transaction to commit changes
                    scope.Complete();

                    // Done
                    connection.Close();
                }

                // Return the added info
                return bookInformation;
            }
        }

        #endregion

        #region Delete BookChapter

        /// <summary>
        /// Deletes the book chapter and all sections found in it forever.
        /// </summary>
        /// <param name="sourcePath">The inner chapter's parent book's source file path</param>
        /// <param name="chapterId">The ID of the chapter to delete</param>
        internal static void DeleteBookChapter(string sourcePath, Guid chapterId)
        {
            // Get connection string
            string connectionString = SqlCeDataManagerSupport.CreateConnectionString(sourcePath);

            // Both deletes commit together, so a chapter is never left without its texts or its
            // texts without a chapter.
            using (TransactionScope scope = new TransactionScope())
            {
                // Connection instantiation should be within a using block so that it will be disposed after the operation.
                using (SqlCeConnection connection =
                    new SqlCeConnection(connectionString))
                {
                    // Prepare the command text for deleting book chapter sections
                    string sqlText = "DELETE ChapterText WHERE BookChapterId=@Id";

                    // Prepare the command
                    SqlCeCommand cmd = new SqlCeCommand(sqlText, connection);
                    // Both statements reuse this parameter. Texts are deleted first because of the
                    // foreign key from ChapterText to BookChapter.
                    SqlCeDataManagerSupport.AddSqlParameter(cmd, "@Id", chapterId);
                    connection.Open();

                    // Delete the content
                    cmd.ExecuteNonQuery();

                    // Prepare update command to delete book chapter info
                    cmd.CommandText = "DELETE BookChapter WHERE Id=@Id";
                    cmd.ExecuteNonQuery();
                    connection.Close();

                    // Complete scope to commit changes
                    scope.Complete();
                }
            }
        }

        #endregion

        #region Save Book Chapter

        /// <summary>
        /// Saves a book chapter (BookChapter) and all sections (<see cref="ChapterText"/>)
        /// inside that chapter. If it is a new chapter, all chapter' text content should
        /// be added with ChapterAddText. Also adds it to the database.
        /// </summary>
        internal static void SaveBookChapter(BookChapter bookChapter)
        {
            // Argument checking
            if (bookChapter == null)
            {
                // A null chapter is rejected before any database work starts.
                throw new ArgumentNullException("bookChapter");
            }

            if (bookChapter.ParentBook == null)
            {
                // The parent book supplies the database path, so a chapter without a book cannot
                // be saved.
                throw new ArgumentException("This chapter does not belong to any books. Add it to a book before " +
                    "saving it.");
            }


            // RequiresNew keeps this save out of any transaction the caller already has.
            // Serializable isolation keeps the read of the sequence number and the
            // delete-and-reinsert that follows from mixing with another save of the same book.
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.RequiresNew,
                new TransactionOptions() { IsolationLevel = System.Transactions.IsolationLevel.Serializable }))
            {
                // Get connection
                string connectionString =
                    SqlCeDataManagerSupport.CreateConnectionString(bookChapter.ParentBook.SourcePath);

                using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                {
                    // We need to execute some queries here
                    SqlCeCommand cmd = new SqlCeCommand();
                    // This stays 0 when the SELECT returns no row, for example when a non-empty Id
                    // is not found in BookChapter.
                    int sequenceNo = 0;

                    // Assign connection
                    cmd.Connection = connection;
                    connection.Open();

                    // It's a new chapter, because we don't have an old ID
                    if (bookChapter.Id == Guid.Empty)
                    {
                        // Set a new ID so that we can generate the id column
                        bookChapter.Id = Guid.NewGuid();

                        // Determine the sequence number of the new chapter (max. + 1)
                        cmd.CommandText = "SELECT MAX(SequenceNo)+1 as SequenceNo FROM BookChapter";
                    }
                    // It is an existing chapter
                    else
                    {
                        // Get the sequence number
                        cmd.CommandText = "SELECT SequenceNo FROM BookChapter WHERE Id=@Id";
                        SqlCeDataManagerSupport.AddSqlParameter(cmd, "@Id", bookChapter.Id);
                    }

                    using (SqlCeDataReader reader = cmd.ExecuteReader())
                    {
                        // Read the sequence number
                        while (reader.Read())
                        {
                            // A new chapter goes after the current last one. Chapters numbered 0,
                            // 1 and 2 give the new chapter 3. An existing chapter keeps its own
                            // stored number, so re-saving it does not move it.
                            sequenceNo = SqlCeDataManagerSupport.GetInt32(reader, "SequenceNo");
                        }
                    }

                    // Delete existing data for the chapter first
                    cmd.Parameters.Clear();
                    // Texts must be removed before their chapter because ChapterText.BookChapterId
                    // has a foreign key to BookChapter.Id.
                    cmd.CommandText = "DELETE ChapterText WHERE BookChapterId=@Id";
                    SqlCeDataManagerSupport.AddSqlParameter(cmd, "@Id", bookChapter.Id);
                    cmd.ExecuteNonQuery();

                    // The old chapter row has to be gone before the insert below. Otherwise the
                    // reused Id would break the primary key, and the kept SequenceNo would break
                    // the UNIQUE constraint on SequenceNo.
                    cmd.CommandText = "DELETE BookChapter WHERE Id=@Id";
                    cmd.ExecuteNonQuery();

                    // Always execute insert first. Prepare insert command
                    // CUSTOMIZATION POINT>>> Add additional fields or tables, if any
                    cmd.CommandText = "INSERT INTO BookChapter (Id, Title, Subtitle, ChapterSummary," +
                        " ChapterAuthors, StartingPageNo, SequenceNo) VALUES" +
                        " ( @Id, @Title, @Subtitle, @ChapterSummary," +
                        " @ChapterAuthors, @StartingPageNo, @SequenceNo)";

                    // Insert the general info first
                    // Clear params
                    cmd.Parameters.Clear();
                    SqlCeDataManagerSupport.AddSqlParameter(cmd, "@Id", bookChapter.Id);
                    SqlCeDataManagerSupport.AddSqlParameter(cmd, "@Title", bookChapter.Title);
                    SqlCeDataManagerSupport.AddSqlParameter(cmd, "@Subtitle", bookChapter.Subtitle);
                    SqlCeDataManagerSupport.AddSqlParameter(cmd, "@ChapterSummary", bookChapter.ChapterSummary);
                    SqlCeDataManagerSupport.AddSqlParameter(cmd, "@ChapterAuthors", bookChapter.ChapterAuthors);
                    SqlCeDataManagerSupport.AddSqlParameter(cmd, "@StartingPageNo", bookChapter.StartingPageNo);
                    SqlCeDataManagerSupport.AddSqlParameter(cmd, "@SequenceNo", sequenceNo);
                    cmd.ExecuteNonQuery();

                    // Prepare insert command
                    cmd.CommandText = "INSERT INTO ChapterText (Id, Text, SequenceNo, Data, Type, BookChapterId)" +
                        " VALUES ( @Id, @Text, @SequenceNo, @Data, @Type, @BookChapterId)";

                    // Insert the chapter texts
                    int itemNo = 0;

                    // Text sequence numbers are rewritten as 1..n in collection order, and the
                    // item's own SequenceNo is ignored. Three items are stored as 1, 2 and 3 even
                    // if they were read back as 5, 9 and 12.
                    foreach (ChapterText item in bookChapter.TextItems)
                    {
                        // Increase
                        itemNo++;

                        // Clear params
                        cmd.Parameters.Clear();

                        // Create a new ID if needed
                        if (item.Id.Equals(Guid.Empty))
                        {
                            // The new Id is written back to the item, so later saves reuse it
                            // instead of creating another row identity.
                            item.Id = Guid.NewGuid();
                        }

                        SqlCeDataManagerSupport.AddSqlParameter(cmd, "@Id", item.Id);
                        SqlCeDataManagerSupport.AddSqlParameter(cmd, "@Text", item.Text);
                        SqlCeDataManagerSupport.AddSqlParameter(cmd, "@SequenceNo", itemNo);
                        SqlCeDataManagerSupport.AddSqlParameter(cmd, "@Data", item.Data);
                        // Type is stored as smallint. ReadChapterSections reads it back with
                        // GetInt16 and casts it to BookTextType.
                        SqlCeDataManagerSupport.AddSqlParameter(cmd, "@Type", (Int16)item.Type);
                        // Each row is linked through the item's parent chapter. The delete above
                        // only removed rows stored under bookChapter.Id.
                        SqlCeDataManagerSupport.AddSqlParameter(cmd, "@BookChapterId", item.ParentChapter.Id);
                        // Execute
                        cmd.ExecuteNonQuery();
                    }


                    // Done
                    connection.Close();

                    // Commit changes
                    scope.Complete();
                }
            }
        }
        #endregion

        #region Get book chapters
        /// <summary>
        /// Retrieves all chapters in a book, including the actual chapter content.
        /// </summary>
        internal static void GetAllChapters(BookInfo book)
        {
            // Get connection string
            string connectionString = SqlCeDataManagerSupport.CreateConnectionString(book.SourcePath);

            // CUSTOMIZATION POINT>>> Add additional fields based on the BookChapter structure if necessary
            string sqlText = "SELECT Id, Title, Subtitle, ChapterSummary, ChapterAuthors, StartingPageNo, " +
                "SequenceNo" + " FROM BookChapter ORDER BY SequenceNo ASC";

            // Connection instantiation should be within a using block so that it will be disposed after the operation.
            try
            {
                // Chapters are appended to book.Chapters without clearing it, so calling this
                // twice adds every chapter twice.
                using (SqlCeConnection connection =
                    new SqlCeConnection(connectionString))
                {
                    // Prepare the command
                    SqlCeCommand cmd = new SqlCeCommand(sqlText, connection);
                    // Open connection
                    connection.Open();

                    // Connection instantiation should be within a using block so that it will be disposed after the operation.
                    using (SqlCeDataReader reader = cmd.ExecuteReader())
                    {
                        // Loaded chapters get their 0-based position in SequenceNo, not the stored
                        // value. Stored numbers 1, 4 and 7 become 0, 1 and 2.
                        int sequenceBase = 0;

                        // Read the data
                        while (reader.Read())
                        {
                            // CUSTOMIZATION POINT>>> Add additional fields based on the BookChapter
                            // structure if necessary
                            BookChapter chapter =
                                new BookChapter(SqlCeDataManagerSupport.GetGuid(reader, "Id"));
                            chapter.Title = SqlCeDataManagerSupport.GetString(reader, "Title");
                            chapter.Subtitle = SqlCeDataManagerSupport.GetString(reader, "Subtitle");
                            chapter.ChapterSummary = SqlCeDataManagerSupport.GetString(reader, "ChapterSummary");
                            chapter.ChapterAuthors = SqlCeDataManagerSupport.GetString(reader, "ChapterAuthors");
                            chapter.StartingPageNo = SqlCeDataManagerSupport.GetInt32(reader, "StartingPageNo");
                            // Only this in-memory number changes. The stored SequenceNo is not
                            // updated.
                            chapter.SequenceNo = sequenceBase;

                            // Add the chapter to the book
                            book.Chapters.Add(chapter);

                            // Increase sequence base
                            sequenceBase++;
                        }
                    }
                    // Done
                    connection.Close();
                }
            }
            catch (SqlCeException ex)
            {
                // Simply throw our own, more appropriate exception
                throw new SourceReadingException(Resources.CouldNotReadBookChaptersError, ex);
            }
        }
        #endregion

        #region Search
        /// <summary>
        /// Searches a portion of the book for the specified string.
        /// </summary>
        internal static Collection<ChapterText> Search(BookSearchParameters searchParam)
        {
            // The collection containing all the matching parameters to be returned
            Collection<ChapterText> chapterTexts = new Collection<ChapterText>();

            // Search each book
            foreach (BookInfo book in searchParam.BooksToSearch)
            {
                // First create source file connection string
                string sourceFileConnectionString = SqlCeDataManagerSupport.
                    CreateConnectionString(book.SourcePath);

                // Determine the words to search in array form
                string[] words = CsvOperation.ParseString(searchParam.FindWhat);

                // CUSTOMIZATION POINT>>> Can be standardized as in this case
                string connectionString = SqlCeDataManagerSupport.CreateConnectionString(sourceFileConnectionString);

                using (SqlCeConnection connection = new SqlCeConnection(sourceFileConnectionString))
                {
                    SqlCeCommand cmd = new SqlCeCommand();
                    StringBuilder statement = new StringBuilder("SELECT CT.Id, CT.Text, CT.SequenceNo, " +
                        "CT.Data, CT.DataName, CT.Type, CT.BookChapterId FROM ChapterText CT " +
                        "JOIN BookChapter BC ON CT.BookChapterId=BC.Id WHERE (");

                    // Build search words statement
                    int wordNo = 0;

                    // Parameters are numbered by wordNo, not by i, so skipped blank words leave no
                    // gaps. For "a, ,b" the parameters are @0 and @1.
                    for (int i = 0; i < words.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(words[i].Trim()))
                        {
                            // Append item - LIKE %<word>%
                            statement.AppendFormat("CT.Text LIKE @{0} OR ", wordNo);

                            // Remove regex-type chars from query and append parameter
                            string query = words[i].Trim().Replace("%", "");
                            // The LIKE wildcards and the user wildcard symbols are stripped, so
                            // each word is matched as a plain substring. "ab*c" is searched as
                            // "%abc%".
                            query = query.Replace("*", "");
                            query = query.Replace("_", "");
                            query = query.Replace("?", "");
                            SqlCeDataManagerSupport.AddSqlParameter(cmd, "@" + wordNo.ToString(), string.Format("%{0}%", query));

                            // Increase
                            wordNo++;
                        }
                    }
                    // This removes the trailing " OR " (four characters) left by the last appended
                    // word. Without a word nothing is searched in this book.
                    if (wordNo > 0)
                    {
                        // Get rid of the last " OR" clause
                        statement.Length = statement.Length - 4;
                    }
                    else
                        continue;

                    // Append and also filter by paragraph type
                    statement.Append(") ");
                    // Only paragraph texts are returned, ordered by chapter and then by position
                    // within the chapter.
                    statement.AppendFormat("AND CT.Type = {0} ORDER BY BC.SequenceNo ASC, CT.SequenceNo ASC",
                        (Int16)BookTextType.Paragraph);

                    // Finish preparing the command
                    cmd.Connection = connection;
                    cmd.CommandText = statement.ToString();

                    // Open the connection
                    connection.Open();

                    // Read results
                    using (SqlCeDataReader reader = cmd.ExecuteReader())
                    {
                        ChapterText textItem = null;

                        while (reader.Read())
                        {
                            // Read the text of each item
                            string text = SqlCeDataManagerSupport.GetString(reader, "Text");

                            // Prepare a new item, and set its parent chapter equal to the source file
                            // CUSTOMIZATION POINT>>> Can generalize from here on to be the same for all
                            textItem = new ChapterText(SqlCeDataManagerSupport.GetGuid(reader, "Id"))
                                {
                                    ParentChapter = book.Chapters.FirstOrDefault(c => c.Id.Equals(
                                        SqlCeDataManagerSupport.GetGuid(reader, "BookChapterId")))
                                };

                            // Assign the data
                            textItem.Text = text;
                            textItem.Data = SqlCeDataManagerSupport.GetData(reader, "Data");
                            textItem.DataName = SqlCeDataManagerSupport.GetString(reader, "DataName");
                            // Type is not read here. Every result is a paragraph because of the
                            // filter in the query.
                            textItem.SequenceNo = SqlCeDataManagerSupport.GetInt32(reader, "SequenceNo");

                            // Add it to the list
                            chapterTexts.Add(textItem);
                        }
                    }

                    // Done
                    connection.Close();
                }
            }

            // Return the found results
            return chapterTexts;
        }

        /// <summary>
        /// Subtitutes wildcard characters of the search string with
        /// representing regular expression strings.
        /// </summary>
        static string PrepareSelectRegEx(string findWhat)
        {
            // Need to substitute the wildcard characters as they are not supported by .NET regex
            findWhat = findWhat.Replace("*", "[\\w\\d]*");
            // "*" and "%" become runs of word characters. "a*b" becomes "a[\w\d]*b".
            findWhat = findWhat.Replace("%", "[\\w\\d]*");
            findWhat = findWhat.Replace("?", "\\w?|\\d?");
            // "?" and "_" become an optional single character written as an alternation. "a?b"
            // becomes "a\w?|\d?b".
            findWhat = findWhat.Replace("_", "\\w?|\\d?");

            return findWhat;
        }
        #endregion

        #region Read chapter sections
        /// <summary>
        /// Returns all text sections contained in the specified chapter.
        /// </summary>
        internal static ChapterTextCollection ReadChapterSections(BookChapter chapter)
        {
            // Determine the settings based on the parameters
            string sourceFileConnectionString = chapter.ParentBook.SourcePath;
            Guid chapterId = chapter.Id;

            // CUSTOMIZATION POINT>>> Add additional fields based on the Data.Common.BookData
            // structure if necessary
            string connectionString = SqlCeDataManagerSupport.CreateConnectionString(sourceFileConnectionString);
            ChapterTextCollection sections = new ChapterTextCollection(chapter);
            // Texts are returned in their stored SequenceNo order, which SaveBookChapter writes as
            // 1..n.
            string sqlText = "SELECT Id, Text, SequenceNo, Data, DataName, Type" +
                " FROM ChapterText WHERE BookChapterId=@BookChapterId ORDER BY SequenceNo ASC";

            // Connection instantiation should be within a using block so that it will be disposed after the operation.
            try
            {
                using (SqlCeConnection connection =
                    new SqlCeConnection(connectionString))
                {
                    // Prepare the command
                    SqlCeCommand cmd = new SqlCeCommand(sqlText, connection);
                    // Prepare the parameters
                    SqlCeDataManagerSupport.AddSqlParameter(cmd, "@BookChapterId", chapterId);
                    connection.Open();

                    // Connection instantiation should be within a using block so that it will be disposed after the operation.
                    using (SqlCeDataReader reader = cmd.ExecuteReader())
                    {
                        // Read the data
                        while (reader.Read())
                        {
                            // CUSTOMIZATION POINT>>> Add additional fields based on the BookChapterText structure if necessary
                            ChapterText chapterText = new ChapterText(SqlCeDataManagerSupport.GetGuid(reader, "Id"));
                            chapterText.Text = SqlCeDataManagerSupport.GetString(reader, "Text");
                            chapterText.Data = SqlCeDataManagerSupport.GetData(reader, "Data");
                            chapterText.DataName = SqlCeDataManagerSupport.GetString(reader, "DataName");
                            // The smallint column is cast back to the enum. This matches the Int16
                            // value written by SaveBookChapter.
                            chapterText.Type = (BookTextType)SqlCeDataManagerSupport.GetInt16(reader, "Type");
                            chapterText.SequenceNo = SqlCeDataManagerSupport.GetInt32(reader, "SequenceNo");

                            // Add the sections
                            sections.Add(chapterText);
                        }
                    }

                    // Done
                    connection.Close();
                }
            }
            catch (SqlCeException ex)
            {
                // Simply throw our own, more appropriate exception
                throw new SourceReadingException(Resources.CouldNotReadBookChapterSectionsError, ex);
            }

            // Return the sections collection
            return sections;
        }
        #endregion

        #region Check if database already exists

        /// <summary>
        /// Checks if the database at the given source path exists. If it does not,
        /// creates it and initializes it with the necessary tables.
        /// </summary>
        /// <returns>The created or already existing database's connection string.</returns>
        /// <exception cref="ArgumentNullException">If the source path is null or empty.</exception>
        static string DoesDbExist(string sourcePath)
        {
            // Both null and empty paths are rejected with ArgumentNullException.
            if (string.IsNullOrEmpty(sourcePath))
            {
                throw new ArgumentNullException("sourcePath");
            }

            // Now check if the database exists, if not create it
            if (!File.Exists(sourcePath))
            {
                // We must first create the directories for the source path
                Directory.CreateDirectory(Path.GetDirectoryName(sourcePath));

                // The folder has to exist first, because creating the database file does not
                // create missing directories.
                CreateNewDatabase(SqlCeDataManagerSupport.CreateConnectionString(sourcePath));
            }
            
            // The returned string is the same whether the database was just created or already
            // existed.
            return SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
        }
        #endregion

        #region Create database if needed
        /// <summary>
        /// Creates the new book database into the given file,
        /// creating the necessary tables.
        /// </summary>
        /// <param name="connectionString">The connection string of the book
        /// source</param>
        /// <exception cref="SourceReadingException"/>
        static void CreateNewDatabase(string connectionString)
        {
            // CreateDatabase fails if the file already exists. DoesDbExist only calls this method
            // when the file is absent.
            SqlCeEngine engine = new SqlCeEngine(connectionString);
            engine.CreateDatabase();

            Collection<string> sqlCmds = new Collection<string>();

            // Create the tables CUSTOMIZATION POINT>>> Add tables and columns based on the Data.Common.BookData
            // structure if necessary
            sqlCmds.Add("CREATE TABLE [BookInfo] (\r\n  [Title] nvarchar(1000) NOT NULL  \r\n" +
                ", [Subtitle] nvarchar(1000) NULL  \r\n, [ShortName] nvarchar(50) NOT NULL  \r\n" +
                ", [Authors] nvarchar(1000) NULL  \r\n, [Publisher] nvarchar(250) NULL  \r\n" +
                ", [DisplayPath] nvarchar(250) NULL  \r\n, [PublishedDate] nvarchar(50)  NULL  \r\n" +
                ", [Copyright] nvarchar(4000) NULL  \r\n, [Language] nvarchar(50) NOT NULL  \r\n);");
            // CUSTOMIZATION POINT >>> Add additional columns to BookInfo if necessary

            // Prepare chapter table SQL
             sqlCmds.Add("CREATE TABLE [BookChapter] " +
                "(\r\n  [Id] uniqueidentifier  NOT NULL \r\n" +
                ", [Title] nvarchar(1000) NOT NULL  \r\n" +
                ", [Subtitle] nvarchar(1000) NULL  \r\n" +
                ", [ChapterSummary] ntext NULL  \r\n" +
                ", [ChapterAuthors] nvarchar(1000) NULL  \r\n" +
                ", [StartingPageNo] int  NULL  \r\n" +
                ", [SequenceNo] int  NOT NULL   \r\n" + 
                ");");

            // Prepage book text SQL
             sqlCmds.Add("CREATE TABLE [ChapterText] " +
                "(\r\n  [Id] uniqueidentifier  NOT NULL  \r\n" +
                ", [Text] ntext NULL  \r\n" +
                ", [SequenceNo] int  NULL  \r\n" +
                ", [Data] image NULL  \r\n" +
                ", [DataName] nvarchar(200) NULL  \r\n" +
                ", [Type] smallint  NULL  \r\n" +
                ", [BookChapterId] uniqueidentifier  NOT NULL  \r\n" +
                ");");

            // Create primary keys & foreign keys
             sqlCmds.Add("ALTER TABLE [BookChapter] ADD CONSTRAINT [PK__BookChapter__00000000000000BD] PRIMARY KEY ([Id]);");// CUSTOMIZATION POINT Add additional columns to this table
             // Both primary keys are added before the foreign key below, which refers to
             // BookChapter.Id.
             sqlCmds.Add("ALTER TABLE [ChapterText] ADD CONSTRAINT [PK__ChapterText__00000000000000A0] PRIMARY KEY ([Id]);");

             // Create other constaints to BookChapter and ChapterText
             sqlCmds.Add("ALTER TABLE [BookChapter] ADD CONSTRAINT [UQ__BookChapter__0000000000000084] UNIQUE NONCLUSTERED ([SequenceNo]);");
             // The UNIQUE constraint on BookChapter.SequenceNo means no two chapters in a book can
             // share a sequence number.
             sqlCmds.Add("ALTER TABLE [BookChapter] ADD CONSTRAINT [UQ__BookChapter__00000000000000B5] UNIQUE NONCLUSTERED ([Id]);");

             // Create other constraints to BookInfo
             sqlCmds.Add("ALTER TABLE [BookInfo] ADD CONSTRAINT [UQ__BookInfo__000000000000001E] UNIQUE NONCLUSTERED ([Title]);");
             // Title and ShortName are each unique within BookInfo.
             sqlCmds.Add("ALTER TABLE [BookInfo] ADD CONSTRAINT [UQ__BookInfo__000000000000002E] UNIQUE NONCLUSTERED ([ShortName]);");

             // Create other constraints to ChapterText
             sqlCmds.Add("ALTER TABLE [ChapterText] ADD CONSTRAINT [UQ__ChapterText__0000000000000098] UNIQUE NONCLUSTERED ([Id]);");
             // The commands run in list order, so this foreign key must stay after the BookChapter
             // primary key.
             sqlCmds.Add("ALTER TABLE [ChapterText] ADD CONSTRAINT [FK_BookChapter_Id] FOREIGN KEY ([BookChapterId]) REFERENCES [BookChapter] ([Id]);");
            

             // Any failure is wrapped in SourceReadingException. The database file created above
             // stays on disk, possibly with only some of its tables.
             try
             {
                 // Run the SQL
                 SqlCeDataManagerSupport.RunNonQuerySQL(connectionString, sqlCmds);
             }
             catch (Exception ex)
             {
                 throw new SourceReadingException("Book source creation error", ex);
             }
        }
        #endregion
    }
}
