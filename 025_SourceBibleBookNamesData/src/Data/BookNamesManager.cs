/*
 * Reads and writes book names kept in a SQL Server Compact file, BookNames.sdf, in the application
 * root folder, one row per book holding its names as one string. The full read builds
 * NameVersionList objects in BookId order and upgrades an old-format file once before retrying.
 * The single-book read adds its row to the static cache behind BookNameVersions.NameVersions,
 * whose getter itself runs a full read when the cache is empty. The save replaces the whole table,
 * inside a transaction, with the lists the given BookNameVersions holds.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Transactions;
using Bible.Common;
using Bible.Common.Data;
using Bible.Data.Common;
using Source.BibleBookNamesData.Properties;

namespace Source.BibleBookNamesData.Data
{
    public static class BookNamesManager
    {
        #region Fields

        /// <summary>
        /// Computed once when the class is first used; every method opens its own connection to
        /// this file.
        /// </summary>
        internal static string _sourceLocation = Path.Combine(CommonFunctions.GetApplicationRootFolder(), "BookNames.sdf");

        #endregion

        #region Read and Save Source to File

        /// <summary>
        /// Reads the book names.
        /// </summary>
        /// <param name="upgradeIfOld">if set to <c>true</c> [upgrade if old].</param>
        internal static Collection<NameVersionList> ReadBookNames(bool upgradeIfOld = true)
        {
            string connectionString = SqlCeDataManagerSupport.CreateConnectionString(_sourceLocation);
            var bookNamess = new Collection<NameVersionList>();
            // Ordering by BookId keeps the returned collection in book order.
            string commandText = "SELECT BookId, Names FROM BookNames ORDER BY BookId ASC";
            try
            {
                using (var connection = new SqlCeConnection(connectionString))
                {
                    var command = new SqlCeCommand(commandText, connection);
                    connection.Open();
                    using (SqlCeDataReader dr = command.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            var item = new NameVersionList(
                                SqlCeDataManagerSupport.GetInt32(dr, "BookId"),
                                SqlCeDataManagerSupport.GetString(dr, "Names")
                                );
                            bookNamess.Add(item);
                        }
                    }
                    connection.Close();
                }
            }
            catch (SqlCeInvalidDatabaseFormatException)
            {
                // An old-format file is upgraded in place and read again with upgradeIfOld false,
                // so at most one upgrade is tried; if that retry still hits a format error it
                // returns what it has collected without throwing, as does a first call made with
                // false.
                if (upgradeIfOld)
                {
                    SqlCeDataManagerSupport.UpgradeDatabase(_sourceLocation);
                    return ReadBookNames(false);
                }
            }
            catch (SqlCeException ex)
            {
                // Any other database error is wrapped, with the original as the inner exception.
                throw new SourceReadingException(Resources.CouldNotReadBookChaptersError, ex);
            }

            return bookNamess;
        }

        /// <summary>
        /// Reads the book names.
        /// </summary>
        /// <param name="bookId">The book id.</param>
        internal static BookNameVersions ReadBookNames(int bookId)
        {
            string connectionString = SqlCeDataManagerSupport.CreateConnectionString(_sourceLocation);
            // Reading NameVersions on this new instance reaches the static cache, loading every
            // book first if it is empty.
            var bookNamess = new BookNameVersions();
            string commandText = "SELECT BookId, Names FROM BookNames WHERE BookId = @BookId";
            try
            {
                using (var connection = new SqlCeConnection(connectionString))
                {
                    var command = new SqlCeCommand(commandText, connection);
                    SqlCeDataManagerSupport.AddSqlParameter(command, "@BookId", bookId);
                    connection.Open();
                    using (SqlCeDataReader dr = command.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            var item = new NameVersionList(
                                SqlCeDataManagerSupport.GetInt32(dr, "BookId"),
                                SqlCeDataManagerSupport.GetString(dr, "Names")
                                );
                            // NameVersions is the shared static cache, so the row is added only
                            // when the cache does not hold its book yet.
                            if (!bookNamess.NameVersions.Any(n => n.BookNumber == item.BookNumber))
                                bookNamess.NameVersions.Add(item);
                        }
                    }
                    connection.Close();
                }
            }
            catch (SqlCeException ex)
            {
                // There is no upgrade attempt here, so a format error, being a SqlCeException, is
                // also wrapped and thrown.
                throw new SourceReadingException(Resources.CouldNotReadBookChaptersError, ex);
            }

            return bookNamess;
        }

        /// <summary>
        /// Saves the book names.
        /// </summary>
        internal static void SaveBookNames(BookNameVersions bookNameVersions)
        {
            if (bookNameVersions == null)
            {
                throw new ArgumentNullException("bookNameVersions");
            }
            string connectionString = SqlCeDataManagerSupport.CreateConnectionString(_sourceLocation);
            // The delete and the inserts commit together: if an exception skips Complete,
            // disposing the scope rolls all of them back.
            using (var transaction = new TransactionScope())
            {
                using (var connection = new SqlCeConnection(connectionString))
                {
                    // Emptying the table first makes the saved lists replace the stored ones
                    // entirely, including books no longer present.
                    string commandText = "DELETE BookNames";
                    var command = new SqlCeCommand(commandText, connection);
                    connection.Open();
                    command.ExecuteNonQuery();
                    // When called from SaveSaveBookNameVersions the saving flag is set, so an
                    // empty cache is not loaded and returns null, and only the delete runs.
                    if (bookNameVersions.NameVersions != null)
                    {
                        command.CommandText =
                            "INSERT INTO BookNames (BookId, Names) VALUES ( @BookId, @Names)";
                        foreach (var nameVersion in bookNameVersions.NameVersions)
                        {
                            // The one command is reused for every row, so the previous row's
                            // parameters are removed before new ones are added.
                            command.Parameters.Clear();
                            SqlCeDataManagerSupport.AddSqlParameter(command, "@BookId",
                                                                    nameVersion.BookNumber);
                            // VersionListString joins names with ';', so a list Genesis, Gen is
                            // stored as Genesis;Gen and split back on read.
                            SqlCeDataManagerSupport.AddSqlParameter(command, "@Names",
                                                                    nameVersion.VersionListString);
                            command.ExecuteNonQuery();
                        }
                    }

                    // Complete marks the scope to commit when it is disposed at the end of its
                    // using block.
                    transaction.Complete();
                    connection.Close();
                }
            }
        }

        #endregion
    }
}
