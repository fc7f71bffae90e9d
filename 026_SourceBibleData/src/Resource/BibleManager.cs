/*
 * Stores and reads Bible texts in SQL Server Compact database files, one file per Bible, with the
 * tables BibleVerse, BibleInfo, BibleBook and BookGroup. The verse readers and writers and
 * SaveBibleInformation first pass their path to DoesDbExist. When the file is missing, DoesDbExist
 * creates an empty database with that schema; it then returns the connection string the method
 * opens. A verse is stored as one row per text part, numbered by Sequence, and the readers walk
 * rows sorted by book, chapter, verse and sequence, folding consecutive rows of one verse into a
 * VerseText. FindAvailableBibles scans folders for .btx files and caches their BibleInfo in a
 * static field, which CreateNewDatabase clears so a new file is picked up on the next scan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Data;
using System.Data.SqlServerCe;
using System.Transactions;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Source.BibleData.Properties;
using Bible.Common.Data;
using Bible.Data.Common;

namespace Source.BibleData.Resource
{
    /// <summary>
    /// Holds no state but the cached Bible list; each database method opens its own connection and
    /// closes it before returning.
    /// </summary>
    internal static class BibleManager
    {
        /// <summary>
        /// Null until the first FindAvailableBibles call fills it, and set back to null by
        /// CreateNewDatabase; an empty list still counts as filled.
        /// </summary>
        private static Collection<BibleInfo> _availableBibles;

        /// <summary>
        /// Returns every verse of one chapter as VerseText items in verse order, each with its
        /// parts in Sequence order. Only Book and Chapter of chapterCode are used. Gives null when
        /// either argument is null or the query throws, and an empty collection when the chapter
        /// has no rows.
        /// </summary>
        internal static Collection<VerseText> ReadChapter(BibleInfo bible, VerseNumber chapterCode)
        {
            if (chapterCode == null || bible == null)
                return null;

            // Holds the connection string DoesDbExist returns, not a file path, although the name
            // says path.
            string bibleDbPath = DoesDbExist(bible.SourcePath); //If a database does not exist create a blank one here.

            Collection<VerseText> VerseTextItems = new Collection<VerseText>();

            string SQL = "SELECT VerseText, Book, Chapter, Verse, TextType, Sequence FROM BibleVerse " +
                "WHERE Book=@Book AND Chapter=@Chapter " +
                " ORDER BY Book ASC, Chapter ASC, Verse ASC, Sequence ASC";

            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(bibleDbPath))
                {
                    SqlCeCommand command = new SqlCeCommand(SQL, connection);
                    SqlCeDataManagerSupport.AddSqlParameter(command, "@Book", chapterCode.Book);
                    SqlCeDataManagerSupport.AddSqlParameter(command, "@Chapter", chapterCode.Chapter);

                    connection.Open();

                    using (SqlCeDataReader dataReader = command.ExecuteReader())
                    {
                        VerseText verseText = null;
                        // Tracks the verse of the previous row; verseText stays null until the
                        // first row opens a new verse.
                        VerseNumber currentVerse = new VerseNumber();

                        while (dataReader.Read())
                        {
                            VerseNumber vn = new VerseNumber(SqlCeDataManagerSupport.GetInt32(dataReader, "Book"), SqlCeDataManagerSupport.GetInt32(dataReader, "Chapter"),
                                                                    SqlCeDataManagerSupport.GetInt32(dataReader, "Verse"));

                            // Each time != reports a verse different from the previous row's, a
                            // new VerseText is started and added. Because rows are sorted by book,
                            // chapter, verse and sequence, all parts of one verse arrive together
                            // and are appended in Sequence order.
                            if (currentVerse != vn)
                            {
                                verseText = new VerseText(bible, vn);
                                VerseTextItems.Add(verseText);
                                currentVerse = vn;
                            }

                            // TextType holds the integer value of TextPartType, as written by
                            // AddBibleVerse and UpdateBibleVerse, and is cast back to the enum
                            // here.
                            TextPart textPart = new TextPart(SqlCeDataManagerSupport.GetString(dataReader, "VerseText"),
                                                                (TextPartType)SqlCeDataManagerSupport.GetInt32(dataReader, "TextType"));

                            verseText.TextParts.Add(textPart);
                        }
                    }

                    connection.Close();
                }
            }
            catch
            {
                // Any failure, for example a missing table or a bad connection string, becomes
                // null here, so null covers both a null argument and a failed query.
                return null;
            }

            return VerseTextItems;
        }

        /// <summary>
        /// Returns one verse with all its parts in Sequence order. Gives null when an argument is
        /// null, when the verse has no rows, or when the query throws.
        /// </summary>
        internal static VerseText ReadVerse(BibleInfo bible, VerseNumber verseCode)
        {
            if (verseCode == null || bible == null)
                return null;

            string bibleDbPath = DoesDbExist(bible.SourcePath); //If a database does not exist create a blank one here.

            VerseText VerseTextItem = null;

            string SQL = "SELECT VerseText, Book, Chapter, Verse, TextType, Sequence FROM BibleVerse " +
                "WHERE Book=@Book AND Chapter=@Chapter AND Verse=@Verse " +
                " ORDER BY Book ASC, Chapter ASC, Verse ASC, Sequence ASC";

            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(bibleDbPath))
                {
                    SqlCeCommand command = new SqlCeCommand(SQL, connection);
                    SqlCeDataManagerSupport.AddSqlParameter(command, "@Book", verseCode.Book);
                    SqlCeDataManagerSupport.AddSqlParameter(command, "@Chapter", verseCode.Chapter);
                    SqlCeDataManagerSupport.AddSqlParameter(command, "@Verse", verseCode.Verse);

                    connection.Open();

                    using (SqlCeDataReader dataReader = command.ExecuteReader())
                    {
                        while (dataReader.Read())
                        {
                            // The location is taken from the first row only; every later row has
                            // the same book, chapter and verse because the WHERE clause fixes all
                            // three.
                            if (VerseTextItem == null)
                            {
                                VerseNumber vn = new VerseNumber(SqlCeDataManagerSupport.GetInt32(dataReader, "Book"), SqlCeDataManagerSupport.GetInt32(dataReader, "Chapter"),
                                                                        SqlCeDataManagerSupport.GetInt32(dataReader, "Verse"));
                                VerseTextItem = new VerseText(bible, vn);
                            }

                            TextPart textPart = new TextPart(SqlCeDataManagerSupport.GetString(dataReader, "VerseText"),
                                                                (TextPartType)SqlCeDataManagerSupport.GetInt32(dataReader, "TextType"));

                            VerseTextItem.TextParts.Add(textPart);
                        }
                    }

                    connection.Close();
                }
            }
            catch
            {
                return null;
            }

            return VerseTextItem;
        }

        /// <summary>
        /// Returns the verses from textRange.VerseFrom to textRange.VerseTo inclusive, grouped into
        /// VerseText items as ReadChapter does. Null arguments or a failing query give null.
        /// </summary>
        internal static Collection<VerseText> ReadVerseRange(BibleInfo bible, VerseRange textRange)
        {
            if (textRange == null || bible == null)
                return null;

            string bibleDbPath = DoesDbExist(bible.SourcePath); //If a database does not exist create a blank one here.

            Collection<VerseText> verses = new Collection<VerseText>();

            string SQL = "";

            // There are three query shapes. A range across chapters or books filters exactly in the
            // loop below. A range within one chapter with an end verse uses SQL bounds on the verse.
            // A range within one chapter without an end verse runs from the start verse to the end
            // of the chapter.
            if (textRange.VerseFrom.Book != textRange.VerseTo.Book || textRange.VerseFrom.Chapter != textRange.VerseTo.Chapter)
            {
                // Example: from book 1 chapter 2 to book 3 chapter 4 selects book 1 chapters 2 and
                // up, all of book 2, and book 3 up to chapter 4. Verse numbers are not bounded
                // here.
                SQL = "SELECT VerseText, Book, Chapter, Verse, TextType, Sequence FROM BibleVerse " +
                          "WHERE (Book>@BookFrom OR (Book=@BookFrom AND Chapter>=@ChapterFrom)) AND (Book<@BookTo OR (Book=@BookTo AND Chapter<=@ChapterTo))" +
                          " ORDER BY Book ASC, Chapter ASC, Verse ASC, Sequence ASC";
            }
            else if (textRange.VerseTo.Verse != null)
            {
                // Used only when start and end share book and chapter, so the Book and Chapter
                // conditions pin that one chapter and Verse lies between the two verse numbers.
                SQL = "SELECT VerseText, Book, Chapter, Verse, TextType, Sequence FROM BibleVerse " +
                          "WHERE Book>=@BookFrom AND Chapter>=@ChapterFrom AND Verse>=@VerseFrom AND Book<=@BookTo AND Chapter<=@ChapterTo AND Verse<=@VerseTo" +
                          " ORDER BY Book ASC, Chapter ASC, Verse ASC, Sequence ASC";
            }
            else
            {
                // Without @VerseTo, a range from chapter 5 verse 10 with no end verse returns
                // verse 10 through the last verse of chapter 5.
                SQL = "SELECT VerseText, Book, Chapter, Verse, TextType, Sequence FROM BibleVerse " +
                          "WHERE Book>=@BookFrom AND Chapter>=@ChapterFrom AND Verse>=@VerseFrom AND Book<=@BookTo AND Chapter<=@ChapterTo" +
                          " ORDER BY Book ASC, Chapter ASC, Verse ASC, Sequence ASC";
            }

            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(bibleDbPath))
                {
                    SqlCeCommand command = new SqlCeCommand(SQL, connection);
                    SqlCeDataManagerSupport.AddSqlParameter(command, "@BookFrom", textRange.VerseFrom.Book);
                    SqlCeDataManagerSupport.AddSqlParameter(command, "@ChapterFrom", textRange.VerseFrom.Chapter);
                    SqlCeDataManagerSupport.AddSqlParameter(command, "@BookTo", textRange.VerseTo.Book);
                    SqlCeDataManagerSupport.AddSqlParameter(command, "@ChapterTo", textRange.VerseTo.Chapter);

                    // @VerseFrom and @VerseTo are added only for the single-chapter queries that
                    // name them; the multi-chapter query uses just the four book and chapter
                    // parameters.
                    if (textRange.VerseFrom.Book == textRange.VerseTo.Book && textRange.VerseFrom.Chapter == textRange.VerseTo.Chapter)
                    {
                        // A missing start verse becomes 1, so a range that names only a chapter
                        // starts at that chapter's first verse.
                        SqlCeDataManagerSupport.AddSqlParameter(command, "@VerseFrom", (textRange.VerseFrom.Verse != null) ? textRange.VerseFrom.Verse : 1);
                        if (textRange.VerseTo.Verse != null)
                            SqlCeDataManagerSupport.AddSqlParameter(command, "@VerseTo", textRange.VerseTo.Verse);
                    }

                    connection.Open();

                    using (SqlCeDataReader dataReader = command.ExecuteReader())
                    {
                        VerseText verseText = null;
                        VerseNumber currentVerse = new VerseNumber();

                        while (dataReader.Read())
                        {
                            VerseNumber vn = new VerseNumber(SqlCeDataManagerSupport.GetInt32(dataReader, "Book"), SqlCeDataManagerSupport.GetInt32(dataReader, "Chapter"),
                                                                    SqlCeDataManagerSupport.GetInt32(dataReader, "Verse"));

                            // In the multi-chapter case the SQL bounds only book and chapter, so
                            // each row is compared with the full start and end verse. Rows come
                            // sorted, so the loop can stop at the first row past the end.
                            if (textRange.VerseFrom.Book != textRange.VerseTo.Book || textRange.VerseFrom.Chapter != textRange.VerseTo.Chapter)
                            {
                                // Example: from 1:2:5 to 1:3:4 the SQL returns chapters 2 and 3 of
                                // book 1. Rows 1:2:1 to 1:2:4 are skipped, and the loop stops at
                                // the first row of 1:3:5.
                                if (vn < textRange.VerseFrom) continue;
                                if (vn > textRange.VerseTo) break;
                            }

                            if (currentVerse != vn)
                            {
                                verseText = new VerseText(bible, vn);
                                verses.Add(verseText);
                                currentVerse = vn;
                            }

                            TextPart textPart = new TextPart(SqlCeDataManagerSupport.GetString(dataReader, "VerseText"),
                                                                (TextPartType)SqlCeDataManagerSupport.GetInt32(dataReader, "TextType"));

                            verseText.TextParts.Add(textPart);
                        }
                    }

                    connection.Close();
                }
            }
            catch
            {
                return null;
            }

            return verses;
        }

        /// <summary>
        /// Collects, across the whole Bible, only the parts of one TextPartType, grouped into
        /// VerseText items by verse. Each item holds just the matching parts, not the whole verse.
        /// A null bible or a failing query gives null.
        /// </summary>
        internal static Collection<VerseText> GetTextPartsByType(BibleInfo bible, TextPartType textPartType)
        {
            if (bible == null)
                return null;

            string bibleDbPath = DoesDbExist(bible.SourcePath); //If a database does not exist create a blank one here.

            Collection<VerseText> VerseTextItems = new Collection<VerseText>();

            string SQL = "SELECT VerseText, Book, Chapter, Verse, TextType, Sequence FROM BibleVerse " +
                "WHERE TextType=@TextType" +
                " ORDER BY Book ASC, Chapter ASC, Verse ASC, Sequence ASC";

            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(bibleDbPath))
                {
                    SqlCeCommand command = new SqlCeCommand(SQL, connection);
                    // The enum is passed as its integer value to match the TextType column.
                    SqlCeDataManagerSupport.AddSqlParameter(command, "@TextType", (int)textPartType);

                    connection.Open();

                    using (SqlCeDataReader dataReader = command.ExecuteReader())
                    {
                        VerseText verseText = null;
                        VerseNumber currentVerse = new VerseNumber();

                        while (dataReader.Read())
                        {
                            VerseNumber vn = new VerseNumber(SqlCeDataManagerSupport.GetInt32(dataReader, "Book"), SqlCeDataManagerSupport.GetInt32(dataReader, "Chapter"),
                                                                    SqlCeDataManagerSupport.GetInt32(dataReader, "Verse"));

                            if (currentVerse != vn)
                            {
                                verseText = new VerseText(bible, vn);
                                VerseTextItems.Add(verseText);
                                currentVerse = vn;
                            }

                            TextPart textPart = new TextPart(SqlCeDataManagerSupport.GetString(dataReader, "VerseText"),
                                                                (TextPartType)SqlCeDataManagerSupport.GetInt32(dataReader, "TextType"));

                            verseText.TextParts.Add(textPart);
                        }
                    }

                    connection.Close();
                }
            }
            catch
            {
                return null;
            }

            return VerseTextItems;
        }

        /// <summary>
        /// Finds verses containing any of the words in FindWhat in two steps. A SQL LIKE query
        /// first picks candidate rows. A whole-word regular expression over each candidate's Text
        /// then keeps the real matches. Errors from either step are rethrown as
        /// SourceReadingException; unlike the readers above, this method does not return null.
        /// </summary>
        internal static Collection<VerseText> Search(BibleSearchParameters searchParameters)
        {
            string sourcePath = searchParameters.TheBible.SourcePath;
            string findWhat = searchParameters.FindWhat;
            sourcePath = DoesDbExist(sourcePath); //If a database does not exist create a blank one here.
            Collection<VerseText> verses = new Collection<VerseText>();

            //Replace Wildcard character
            findWhat = findWhat.Replace("*", "");
            // Wildcards are removed for the SQL step only, so lov* is looked up by LIKE as %lov%;
            // the regex step rebuilds the words, wildcards included, from the original FindWhat.
            findWhat = findWhat.Replace("%", "");

            // Each item ParseString returns is one search word; blank items are skipped in the
            // loop below.
            string[] words = CsvOperation.ParseString(findWhat);

            //First, search the database to short listed ones
            try
            {
                using (SqlCeConnection sqlConnection = new SqlCeConnection(sourcePath))
                {
                    SqlCeCommand sqlCommand = new SqlCeCommand();

                    // The WHERE clause filters single rows, so a verse gathered here holds only
                    // those of its parts that matched some word, and the regex below runs on that
                    // partial text.
                    StringBuilder sb = new StringBuilder("SELECT VerseText, TextType, Sequence, Book, Chapter, Verse FROM BibleVerse WHERE (");
                    int parameterIndex = 0;

                    foreach (string word in words)
                    {
                        if (string.IsNullOrEmpty(word.Trim()))
                            continue;

                        // For the words love and god the clause grows to (VerseText LIKE @0 OR
                        // VerseText LIKE @1 OR , and the cut below turns it into (VerseText LIKE
                        // @0 OR VerseText LIKE @1).
                        sb.AppendFormat("VerseText LIKE @{0} OR ", parameterIndex);
                        // Each word gets its own numbered parameter, @0, @1 and so on, wrapped as
                        // %word% so LIKE matches it anywhere in the text. The numbering continues
                        // for the book bounds below.
                        SqlCeDataManagerSupport.AddSqlParameter(sqlCommand, "@" + parameterIndex.ToString(), (word.Contains('%') ? word : string.Format("%{0}%", word.Trim())));
                        parameterIndex++;
                    }

                    // Every added word leaves a trailing " OR " of exactly four characters, which
                    // is cut off here. With no usable words nothing is found.
                    if (parameterIndex > 0)
                        sb.Length -= 4;
                    else
                        return verses;

                    sb.Append(")");

                    // From and To bound only the book: with From at book 40 and To at book 43,
                    // books 40 to 43 are searched whatever their chapter or verse numbers.
                    if (searchParameters.From != null)
                    {
                        sb.AppendFormat(" AND Book >= @{0}", parameterIndex);
                        SqlCeDataManagerSupport.AddSqlParameter(sqlCommand, "@" + parameterIndex.ToString(), searchParameters.From.Book);
                        parameterIndex++;
                    }

                    if (searchParameters.To != null)
                    {
                        sb.AppendFormat(" AND Book <= @{0}", parameterIndex);
                        SqlCeDataManagerSupport.AddSqlParameter(sqlCommand, "@" + parameterIndex.ToString(), searchParameters.To.Book);
                        parameterIndex++;
                    }

                    sb.Append(" ");
                    // Rows of type UnformattedChapterNumber are left out of the results; the
                    // enum's integer value is written into the SQL text rather than passed as a
                    // parameter.
                    sb.AppendFormat("AND TextType <> {0} ORDER BY Book ASC, Chapter ASC, Verse ASC, Sequence ASC", (int)TextPartType.UnformattedChapterNumber);
                    sqlCommand.Connection = sqlConnection;
                    sqlCommand.CommandText = sb.ToString();

                    sqlConnection.Open();

                    using (SqlCeDataReader dataReader = sqlCommand.ExecuteReader())
                    {
                        VerseText verseText = null;
                        VerseNumber currentVerse = new VerseNumber();

                        while (dataReader.Read())
                        {
                            VerseNumber vn = new VerseNumber(SqlCeDataManagerSupport.GetInt32(dataReader, "Book"), SqlCeDataManagerSupport.GetInt32(dataReader, "Chapter"),
                                                                    SqlCeDataManagerSupport.GetInt32(dataReader, "Verse"));

                            if (currentVerse != vn)
                            {
                                // Found verses are tied to the Bible given in the search
                                // parameters.
                                verseText = new VerseText(searchParameters.TheBible, vn);
                                verses.Add(verseText);
                                currentVerse = vn;
                            }

                            TextPart textPart = new TextPart(SqlCeDataManagerSupport.GetString(dataReader, "VerseText"),
                                                                (TextPartType)SqlCeDataManagerSupport.GetInt32(dataReader, "TextType"));

                            verseText.TextParts.Add(textPart);
                        }
                    }

                    sqlConnection.Close();
                }

                words = CsvOperation.ParseString(searchParameters.FindWhat); //This needed to reset the wildcard chars.
                // Blank words (a trailing space gives one) are left out, as in the LIKE step above;
                // an empty alternative would match every verse.
                string sentence = string.Join("|", words.Where(w => !string.IsNullOrEmpty(w.Trim())).Select(Regex.Escape));
                sentence = @"\b(" + sentence + @")\b";
                // Example: FindWhat lov* god escapes to \b(lov\*|god)\b, and this replacement
                // turns it into \b(lov[a-zA-Z0-9]*|god)\b. That matches love and loved but not
                // glove, which the LIKE step let through.
                sentence = sentence.Replace(@"\*", "[a-zA-Z0-9]*");
                // Regex.Escape leaves % as it is, so % is turned into the same letters-and-digits
                // wildcard.
                sentence = sentence.Replace("%", "[a-zA-Z0-9]*");
                // CaseSensitiveSearch applies only to this step; the LIKE query has no case option
                // of its own.
                Regex regEx = new Regex(sentence, (searchParameters.CaseSensitiveSearch) ? RegexOptions.None : RegexOptions.IgnoreCase);
                // Keeps the candidates whose Text matches, in the database order, and returns them
                // as a new collection.
                verses = new Collection<VerseText>(verses.Where(v => regEx.IsMatch(v.Text)).AsParallel().AsOrdered().ToList());
            }
            catch (Exception ex)
            {
                // The original failure is kept as the inner exception.
                throw new SourceReadingException("Bible search error", ex);
            }

            return verses;
        }

        /// <summary>
        /// Inserts the text as a single row with TextType 0 and Sequence 0. Nothing is deleted
        /// first, so calling it for a verse that already has rows adds another part instead of
        /// replacing the verse.
        /// </summary>
        internal static void AddBibleVerse(string sourcePath, VerseNumber verseNumber, string text)
        {
            sourcePath = DoesDbExist(sourcePath); //If a database does not exist create a blank one here.

            Collection<SqlCeParameter> Parameters = new Collection<SqlCeParameter>();
            string SQL = "INSERT INTO BibleVerse (VerseText,TextType,Sequence,Book,Chapter,Verse) VALUES ( @1, @2, @3, @4, @5, @6)";
            Parameters.Add(new SqlCeParameter("@1", SqlDbType.NText, text.Length) { Value = text });
            Parameters.Add(new SqlCeParameter("@2", SqlDbType.Int, 4) { Value = 0 });
            Parameters.Add(new SqlCeParameter("@3", SqlDbType.Int, 4) { Value = 0 });
            Parameters.Add(new SqlCeParameter("@4", verseNumber.Book) { DbType = DbType.Int32 });
            Parameters.Add(new SqlCeParameter("@5", verseNumber.Chapter) { DbType = DbType.Int32 });
            Parameters.Add(new SqlCeParameter("@6", verseNumber.Verse) { DbType = DbType.Int32 });
            // RunNonQuerySQL receives the connection string from DoesDbExist together with the six
            // parameters.
            SqlCeDataManagerSupport.RunNonQuerySQL(sourcePath, SQL, Parameters);
        }

        /// <summary>
        /// Same single-row insert as the overload above, with the location parsed from verseCode by
        /// VerseNumber's string constructor.
        /// </summary>
        internal static void AddBibleVerse(string sourcePath, string verseCode, string text)
        {
            sourcePath = DoesDbExist(sourcePath); //If a database does not exist create a blank one here.
            VerseNumber verseNumber = new VerseNumber(verseCode);
            string SQL = "INSERT INTO BibleVerse (VerseText,TextType,Sequence,Book,Chapter,Verse) VALUES ( @1, @2, @3, @4, @5, @6)";

            Collection<SqlCeParameter> Parameters = new Collection<SqlCeParameter>();
            Parameters.Add(new SqlCeParameter("@1", SqlDbType.NText, text.Length) { Value = text });
            Parameters.Add(new SqlCeParameter("@2", SqlDbType.Int, 4) { Value = 0 });
            Parameters.Add(new SqlCeParameter("@3", SqlDbType.Int, 4) { Value = 0 });
            Parameters.Add(new SqlCeParameter("@4", verseNumber.Book) { DbType = DbType.Int32 });
            Parameters.Add(new SqlCeParameter("@5", verseNumber.Chapter) { DbType = DbType.Int32 });
            Parameters.Add(new SqlCeParameter("@6", verseNumber.Verse) { DbType = DbType.Int32 });
            SqlCeDataManagerSupport.RunNonQuerySQL(sourcePath, SQL, Parameters);
        }

        /// <summary>
        /// Writes every part of verseText as its own row, with TextType taken from the part and
        /// Sequence counting 0, 1, 2 in list order, which is the order the readers return them in.
        /// Each row is a separate RunNonQuerySQL call, and existing rows of the verse stay;
        /// UpdateBibleVerse is the variant that replaces them.
        /// </summary>
        internal static void AddBibleVerse(string sourcePath, VerseText verseText)
        {
            string bibleDbPath = DoesDbExist(sourcePath); //If a database does not exist create a blank one here.

            string SQL = "INSERT INTO BibleVerse (VerseText,TextType,Sequence,Book,Chapter,Verse) " +
                "VALUES ( @1, @2, @3, @4, @5, @6)";

            int textPartIndex = 0;
            foreach (TextPart tp in verseText.TextParts)
            {
                Collection<SqlCeParameter> Parameters = new Collection<SqlCeParameter>();
                Parameters.Add(new SqlCeParameter("@1", SqlDbType.NText, tp.Text.Length) { Value = tp.Text });
                Parameters.Add(new SqlCeParameter("@2", SqlDbType.Int, 4) { Value = (int)tp.TextType });
                Parameters.Add(new SqlCeParameter("@3", SqlDbType.Int, 4) { Value = textPartIndex });
                Parameters.Add(new SqlCeParameter("@4", verseText.Location.Book) { DbType = DbType.Int32 });
                Parameters.Add(new SqlCeParameter("@5", verseText.Location.Chapter) { DbType = DbType.Int32 });
                Parameters.Add(new SqlCeParameter("@6", verseText.Location.Verse) { DbType = DbType.Int32 });
                textPartIndex++;

                SqlCeDataManagerSupport.RunNonQuerySQL(bibleDbPath, SQL, Parameters);
            }
        }

        /// <summary>
        /// Removes every part row of one verse. All three numbers of verseNumber must be set, so a
        /// bare book or chapter number is rejected instead of deleting more than one verse.
        /// </summary>
        internal static void DeleteVerse(string sourcePath, VerseNumber verseNumber)
        {
            if (verseNumber == null)
                throw new ArgumentNullException("verseNumber");

            if (verseNumber.Book == null || verseNumber.Chapter == null || verseNumber.Verse == null)
            {
                throw new ArgumentException(Resources.VerseNotDefinedError);
            }

            string bibleDbPath = DoesDbExist(sourcePath); //If a database does not exist create a blank one here.

            using (TransactionScope scope = new TransactionScope())
            {
                using (SqlCeConnection targetConnection = new SqlCeConnection(bibleDbPath))
                {
                    string updateSQL = "DELETE BibleVerse WHERE Book=@1 AND Chapter=@2 AND Verse=@3";

                    SqlCeCommand updateDataCommand = new SqlCeCommand(updateSQL, targetConnection);
                    SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@1", verseNumber.Book);
                    SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@2", verseNumber.Chapter);
                    SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@3", verseNumber.Verse);

                    targetConnection.Open();

                    updateDataCommand.ExecuteNonQuery();
                    // Complete is reached only after the delete succeeded; if ExecuteNonQuery
                    // throws, the scope is disposed uncompleted and the transaction is not
                    // committed.
                    scope.Complete();

                    targetConnection.Close();
                }
            }
        }

        /// <summary>
        /// Replaces a verse's stored parts with verseText's parts. All rows at its location are
        /// deleted, then each part is inserted with Sequence 0, 1, 2 in list order, on one
        /// connection inside one TransactionScope. An empty TextParts list leaves the verse with no
        /// rows.
        /// </summary>
        internal static void UpdateBibleVerse(string sourcePath, VerseText verseText)
        {
            if (verseText == null)
                throw new ArgumentNullException("verseText");

            if (verseText.Location == null)
                throw new ArgumentNullException("verseText", "Location");

            string bibleDbPath = DoesDbExist(sourcePath); //If a database does not exist create a blank one here.

            using (TransactionScope scope = new TransactionScope())
            {
                using (SqlCeConnection targetConnection = new SqlCeConnection(bibleDbPath))
                {
                    //First delete all the previous contents
                    string updateSQL = "DELETE BibleVerse WHERE Book=@1 AND Chapter=@2 AND Verse=@3";

                    SqlCeCommand updateDataCommand = new SqlCeCommand(updateSQL, targetConnection);
                    SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@1", verseText.Location.Book);
                    SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@2", verseText.Location.Chapter);
                    SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@3", verseText.Location.Verse);

                    targetConnection.Open();

                    // The delete must run before the inserts, or the old parts would remain beside
                    // the new ones with clashing Sequence values.
                    updateDataCommand.ExecuteNonQuery();

                    //Now insert new contents
                    updateDataCommand.CommandText = "INSERT INTO BibleVerse (VerseText,TextType,Sequence,Book,Chapter,Verse) " +
                        "VALUES ( @1, @2, @3, @4, @5, @6)";

                    int textPartIndex = 0;
                    foreach (TextPart tp in verseText.TextParts)
                    {
                        // The command is reused, so the previous row's parameters are cleared
                        // before this part's six are added; the names @1 to @3 were also used by
                        // the delete.
                        updateDataCommand.Parameters.Clear();
                        SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@1", tp.Text);
                        SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@2", (int)tp.TextType);
                        SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@3", textPartIndex);
                        SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@4", verseText.Location.Book);
                        SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@5", verseText.Location.Chapter);
                        SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@6", verseText.Location.Verse);
                        textPartIndex++;
                        updateDataCommand.ExecuteNonQuery();
                    }

                    // Reached only after every insert; an exception in the loop leaves the scope
                    // uncompleted, so the delete is not committed either.
                    scope.Complete();

                    targetConnection.Close();
                }
            }
        }


        /// <summary>
        /// Returns the Bibles found in all .btx files under searchPaths, subfolders included,
        /// sorted by Language then Name. The result is cached on the first call even when it is
        /// empty or searchPaths is null. Later calls return the cache and ignore their searchPaths
        /// until CreateNewDatabase resets it.
        /// </summary>
        internal static Collection<BibleInfo> FindAvailableBibles(Collection<string> searchPaths)
        {
            if (_availableBibles == null)
            {
                Collection<BibleInfo> availableBibles = new Collection<BibleInfo>();

                if (searchPaths != null)
                {
                    foreach (string path in searchPaths)
                    {
                        DirectoryInfo dir = new DirectoryInfo(path);
                        // Folders that do not exist are skipped without error.
                        if (dir.Exists)
                        {
                            FileInfo[] finfos = dir.GetFiles("*.btx", SearchOption.AllDirectories);
                            foreach (FileInfo finfo in finfos)
                            {
                                // A file with no BibleInfo row gives null and is left out;
                                // ReadBibleInfo may also upgrade an old-format file in place while
                                // reading it. A file reached from two overlapping search paths is
                                // added twice.
                                BibleInfo b = ReadBibleInfo(finfo.FullName);
                                if (b != null)
                                {
                                    availableBibles.Add(b);
                                }
                            }
                        }
                    }
                }

                // The field is set only after the scan finishes, so an exception thrown during the
                // scan leaves it null and the next call scans again.
                _availableBibles = new Collection<BibleInfo>();

                IOrderedEnumerable<BibleInfo> sortedList =
                    availableBibles.OrderBy(b => b.Language)
                                   .ThenBy(t => t.Name);

                foreach (BibleInfo b in sortedList)
                {
                    _availableBibles.Add(b);
                }
            }

            return _availableBibles;
        }

        /// <summary>
        /// Overwrites the descriptive tables of a Bible file. All rows of BibleInfo, BibleBook and
        /// BookGroup are deleted, then one BibleInfo row and one row per book and per group are
        /// inserted, all in one TransactionScope. Verses are not touched.
        /// </summary>
        internal static void SaveBibleInformation(BibleInfo bible)
        {
            if (bible == null)
                throw new ArgumentNullException("bible");

            string bibleDbPath = DoesDbExist(bible.SourcePath); //If a database does not exist create a blank one here.

            using (TransactionScope scope = new TransactionScope())
            {
                using (SqlCeConnection targetConnection = new SqlCeConnection(bibleDbPath))
                {
                    Collection<SqlCeParameter> Parameters = new Collection<SqlCeParameter>();

                    SqlCeCommand updateDataCommand = new SqlCeCommand();
                    updateDataCommand.Connection = targetConnection;

                    targetConnection.Open();

                    //First delete all the previous contents
                    updateDataCommand.CommandText = "DELETE BibleInfo";
                    updateDataCommand.ExecuteNonQuery();

                    updateDataCommand.CommandText = "DELETE BibleBook";
                    updateDataCommand.ExecuteNonQuery();

                    updateDataCommand.CommandText = "DELETE BookGroup";
                    updateDataCommand.ExecuteNonQuery();

                    updateDataCommand.Parameters.AddRange(Parameters.ToArray());

                    //Now insert contents
                    updateDataCommand.CommandText = "INSERT INTO BibleInfo (Name, Code, VerseName, ChapterName, PsalmName, Language, NumberingType, BibleInfoText, LicenceText, AlternativeFontName, Version) " +
                        "VALUES ( @1, @2, @3, @4, @5, @6, @7, @8, @9, @10, @11)";
                    // Each insert below starts from an empty parameter list and adds its own
                    // numbered parameters.
                    updateDataCommand.Parameters.Clear();
                    SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@1", bible.Name);
                    SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@2", bible.Code);
                    SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@3", bible.VerseName);
                    SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@4", bible.ChapterName);
                    SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@5", bible.PsalmName);
                    SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@6", bible.Language);
                    SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@7", (int)bible.NumberingType);
                    SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@8", bible.BibleInfoText);
                    SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@9", bible.LicenceText);
                    SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@10", bible.AlternativeFontName);

                    if (bible.Version != null)
                        SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@11", bible.Version.ToString(2));
                    else
                        SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@11", DBNull.Value);

                    updateDataCommand.ExecuteNonQuery();

                    updateDataCommand.CommandText = "INSERT INTO BibleBook (BookCode, ShortName, BookInfoText, FullName, GroupTypeName) " +
                        "VALUES ( @1, @2, @3, @4, @5)";
                    foreach (BibleBook bb in bible.BibleBooks)
                    {
                        updateDataCommand.Parameters.Clear();
                        // Book.Value throws when a book's Code has no book number, which stops the
                        // save before Complete. BookCode, ShortName and FullName are unique in the
                        // schema, so two books sharing any of them make the insert fail and
                        // nothing is committed.
                        SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@1", bb.Code.Book.Value);
                        SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@2", bb.ShortName);
                        SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@3", bb.BookInfoText);
                        SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@4", bb.FullName);
                        SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@5", bb.GroupTypeName);
                        updateDataCommand.ExecuteNonQuery();
                    }

                    updateDataCommand.CommandText = "INSERT INTO BookGroup (Name, TypeName) " +
                        "VALUES ( @1, @2)";
                    // TypeName is unique in BookGroup, so two groups with the same TypeName make
                    // the whole save fail.
                    foreach (BibleBookGroup bbg in bible.BibleBookGroups)
                    {
                        updateDataCommand.Parameters.Clear();
                        SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@1", bbg.Name);
                        SqlCeDataManagerSupport.AddSqlParameter(updateDataCommand, "@2", bbg.TypeName);
                        updateDataCommand.ExecuteNonQuery();
                    }
                }

                // Called after the connection is disposed; without it the deletes and inserts are
                // not committed.
                scope.Complete();
            }

        }

        /// <summary>
        /// Builds a BibleInfo from the first BibleInfo row of a file, plus its book groups and
        /// books, or returns null when the table has no row. It does not go through DoesDbExist, so
        /// a missing file is not created here.
        /// </summary>
        private static BibleInfo ReadBibleInfo(string bibleDbPath, bool upgradeIfOld = true)
        {
            string connectionString = SqlCeDataManagerSupport.CreateConnectionString(bibleDbPath);
            BibleInfo bibleInfo = null;

            string SQL = "SELECT Name, Code, VerseName, ChapterName, PsalmName, Language, " +
                "NumberingType, BibleInfoText, LicenceText, AlternativeFontName, Version FROM BibleInfo";

            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                {
                    SqlCeCommand command = new SqlCeCommand(SQL, connection);

                    connection.Open();

                    using (SqlCeDataReader dataReader = command.ExecuteReader())
                    {
                        if (dataReader.Read())
                        {
                            bibleInfo = new BibleInfo(bibleDbPath);
                            bibleInfo.Name = SqlCeDataManagerSupport.GetString(dataReader, "Name");
                            bibleInfo.Code = SqlCeDataManagerSupport.GetString(dataReader, "Code");
                            bibleInfo.VerseName = SqlCeDataManagerSupport.GetString(dataReader, "VerseName");
                            bibleInfo.ChapterName = SqlCeDataManagerSupport.GetString(dataReader, "ChapterName");
                            bibleInfo.PsalmName = SqlCeDataManagerSupport.GetString(dataReader, "PsalmName");
                            bibleInfo.Language = SqlCeDataManagerSupport.GetString(dataReader, "Language");
                            // NumberingType is a smallint column, hence GetInt16 before the cast
                            // to the enum.
                            bibleInfo.NumberingType = (NumberingType)SqlCeDataManagerSupport.GetInt16(dataReader, "NumberingType");
                            bibleInfo.BibleInfoText = SqlCeDataManagerSupport.GetString(dataReader, "BibleInfoText");
                            bibleInfo.LicenceText = SqlCeDataManagerSupport.GetString(dataReader, "LicenceText");
                            bibleInfo.AlternativeFontName = SqlCeDataManagerSupport.GetString(dataReader, "AlternativeFontName");

                            string versionString = SqlCeDataManagerSupport.GetString(dataReader, "Version");
                            Version version;
                            // A Version that is NULL or does not parse leaves bibleInfo.Version
                            // unset.
                            if (Version.TryParse(versionString, out version))
                            {
                                bibleInfo.Version = version;
                            }

                            // Groups are read before books, and each helper opens its own
                            // connection while this reader is still open.
                            bibleInfo.BibleBookGroups = ReadBookGroups(bibleDbPath);
                            bibleInfo.BibleBooks = ReadBibleBooks(bibleDbPath, bibleInfo);
                        }
                    }

                    connection.Close();
                }
            }
            catch (SqlCeInvalidDatabaseFormatException)
            {
                // An old-format file is upgraded and read once more with upgradeIfOld false. A
                // file that still fails is not upgraded again, and the method returns null.
                if (upgradeIfOld)
                {
                    SqlCeDataManagerSupport.UpgradeDatabase(bibleDbPath);
                    return ReadBibleInfo(bibleDbPath, false);
                }
            }
            catch (SqlCeException ex)
            {
                // Other SQL CE errors are wrapped. The format exception must be caught first
                // because it is the more specific type.
                throw new SourceReadingException("Could not read Bible source.", ex);
            }


            return bibleInfo;

        }

        /// <summary>
        /// Reads each book row joined with the highest chapter number found for it in BibleVerse;
        /// if book 1 has verses in chapters 1 to 50, its ChapterCount is 50. A book with no verses
        /// has no match in the join and is not returned. There is no ORDER BY, so rows come in the
        /// order the database yields them.
        /// </summary>
        private static Collection<BibleBook> ReadBibleBooks(string bibleDbPath, BibleInfo bible)
        {
            string connectionString = SqlCeDataManagerSupport.CreateConnectionString(bibleDbPath);
            Collection<BibleBook> BibleBooks = new Collection<BibleBook>();

            string SQL = "SELECT BookCode, ShortName, BookInfoText, FullName, GroupTypeName, Cptrs.ChapterCount FROM BibleBook, " +
                    "(SELECT Book, MAX(Chapter) AS ChapterCount FROM BibleVerse GROUP BY Book) Cptrs " +
                    "WHERE cptrs.Book = BibleBook.BookCode";

            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                {
                    SqlCeCommand command = new SqlCeCommand(SQL, connection);

                    connection.Open();

                    using (SqlCeDataReader dataReader = command.ExecuteReader())
                    {
                        while (dataReader.Read())
                        {
                            BibleBook bibleBook = new BibleBook();
                            bibleBook.ShortName = SqlCeDataManagerSupport.GetString(dataReader, "ShortName");
                            bibleBook.FullName = SqlCeDataManagerSupport.GetString(dataReader, "FullName");
                            bibleBook.BookInfoText = SqlCeDataManagerSupport.GetString(dataReader, "BookInfoText");
                            bibleBook.GroupTypeName = SqlCeDataManagerSupport.GetString(dataReader, "GroupTypeName");
                            // Code carries only the book number; chapter and verse stay null.
                            // Bible links each book back to the BibleInfo being built.
                            bibleBook.Code = new VerseNumber(SqlCeDataManagerSupport.GetInt32(dataReader, "BookCode"), null, null);
                            bibleBook.ChapterCount = SqlCeDataManagerSupport.GetInt32(dataReader, "ChapterCount");
                            bibleBook.Bible = bible;
                            BibleBooks.Add(bibleBook);
                        }
                    }

                    connection.Close();
                }
            }
            catch (SqlCeException ex)
            {
                throw new SourceReadingException(Resources.CouldNotReadBibleBooksListError, ex);
            }

            return BibleBooks;
        }

        /// <summary>
        /// Reads every BookGroup row; a read error becomes a SourceReadingException.
        /// </summary>
        private static Collection<BibleBookGroup> ReadBookGroups(string bibleDbPath)
        {
            string connectionString = SqlCeDataManagerSupport.CreateConnectionString(bibleDbPath);
            Collection<BibleBookGroup> BibleBookGroups = new Collection<BibleBookGroup>();

            string SQL = "SELECT Name, TypeName FROM BookGroup";

            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                {
                    SqlCeCommand command = new SqlCeCommand(SQL, connection);

                    connection.Open();

                    using (SqlCeDataReader dataReader = command.ExecuteReader())
                    {
                        while (dataReader.Read())
                        {
                            BibleBookGroup bibleBookGroup = new BibleBookGroup(SqlCeDataManagerSupport.GetString(dataReader, "Name"),
                                                                    SqlCeDataManagerSupport.GetString(dataReader, "TypeName"));
                            BibleBookGroups.Add(bibleBookGroup);
                        }
                    }

                    connection.Close();
                }
            }
            catch (SqlCeException ex)
            {
                throw new SourceReadingException(Resources.CouldNotReadBibleBookGroupsError, ex);
            }

            return BibleBookGroups;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null or empty path. Creates the file's directory and
        /// an empty database when the file is missing, then returns the connection string for the
        /// file, which callers pass straight to SqlCeConnection or RunNonQuerySQL.
        /// </summary>
        private static string DoesDbExist(string sourcePath)
        {
            if (string.IsNullOrEmpty(sourcePath))
                throw new ArgumentNullException("sourcePath");

            if (!File.Exists(sourcePath))
            {
                // CreateDirectory does nothing when the directory already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(sourcePath));
                CreateNewDatabase(SqlCeDataManagerSupport.CreateConnectionString(sourcePath));
            }

            return SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
        }

        /// <summary>
        /// Creates a new database file with the four tables and their constraints. It also resets
        /// the cached Bible list, so the next FindAvailableBibles scan can include the new file.
        /// </summary>
        private static void CreateNewDatabase(string connectionString)
        {

            if (_availableBibles != null)
            {
                // Clearing before dropping the reference also empties any list a caller already
                // received from FindAvailableBibles.
                _availableBibles.Clear();
                _availableBibles = null;
            }

            //First create the database
            SqlCeEngine engine = new SqlCeEngine(connectionString);
            // Errors from creating the file are thrown unchanged; only the table creation below is
            // wrapped in SourceReadingException.
            engine.CreateDatabase();

            Collection<string> sql = new Collection<string>();

            //Second create the tables
            sql.Add("CREATE TABLE [BibleBook] \r\n(\r\n  [BookCode] int  NOT NULL  \r\n, [ShortName] nvarchar(500) NOT NULL  \r\n, [FullName] nvarchar(255) NOT NULL\r\n, [BookInfoText] ntext NULL\r\n, [GroupTypeName] nvarchar(50) NULL  \r\n);");
            sql.Add("CREATE TABLE [BibleInfo] \r\n(\r\n  [Name] nvarchar(255) NOT NULL  \r\n, [Code] nvarchar(20) NULL  \r\n, [VerseName] nvarchar(150) NULL  \r\n, [ChapterName] nvarchar(150) NULL  \r\n, [PsalmName] nvarchar(150) NULL   \r\n, [Language] nvarchar(20) NULL  \r\n, [NumberingType] smallint  NULL  \r\n, [BibleInfoText] ntext NULL \r\n, [LicenceText] ntext NULL   \r\n, [Version] nvarchar(25) NULL \r\n, [AlternativeFontName] nvarchar(255)\r\n);");
            // BibleVerse has no key, so one verse can have several rows, one per text part, told
            // apart by Sequence; TextType defaults to 0.
            sql.Add("CREATE TABLE [BibleVerse] \r\n(\r\n  [Book] int  NOT NULL  \r\n, [Chapter] int  NOT NULL  \r\n, [Verse] int  NOT NULL  \r\n, [VerseText] nvarchar(4000) NULL  \r\n, [Sequence] int NOT NULL  \r\n, [TextType] int NOT NULL DEFAULT 0 \r\n);");
            sql.Add("CREATE TABLE [BookGroup] \r\n(\r\n  [Name] nvarchar(255) NOT NULL  \r\n, [TypeName] nvarchar(50) NOT NULL  \r\n);");

            //Third create the keys
            sql.Add(@"ALTER TABLE [BibleBook] ADD CONSTRAINT [PK_BibleBook] PRIMARY KEY ([BookCode]);");
            sql.Add(@"ALTER TABLE [BibleBook] ADD CONSTRAINT [UQ__BibleBook__000000000000007C] UNIQUE NONCLUSTERED ([BookCode]);");
            sql.Add(@"ALTER TABLE [BibleBook] ADD CONSTRAINT [UQ__BibleBook__0000000000000081] UNIQUE NONCLUSTERED ([ShortName]);");
            sql.Add(@"ALTER TABLE [BibleBook] ADD CONSTRAINT [UQ__BibleBook__0000000000000086] UNIQUE NONCLUSTERED ([FullName]);");
            sql.Add(@"ALTER TABLE [BookGroup] ADD CONSTRAINT [UQ__BookGroup__0000000000000093] UNIQUE NONCLUSTERED ([TypeName]);");

            try
            {
                // The statements run in list order, so each table exists before its constraints
                // are added.
                SqlCeDataManagerSupport.RunNonQuerySQL(connectionString, sql);
            }
            catch (Exception ex)
            {
                throw new SourceReadingException("Bible source creation error", ex);
            }
        }
    }
}
