/*
 * Reads and writes dictionary files that are single-file SQL Server Compact databases.
 * FindAvailableDictionaries scans folders for .dict files and reads each header through
 * ReadDictionaryInfo, while the other methods read or change the one-row Dictionary header table
 * or the DictionaryEntry table. Every method builds its own connection from a file path through
 * SqlCeDataManagerSupport.CreateConnectionString, so no state is shared and no call order is
 * needed. Only SaveDictionaryInfo creates a missing file and its tables, through DoesDbExist and
 * CreateNewDatabase. Read errors become SourceReadingException, except in ReadEntryExplanation,
 * which returns null instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlServerCe;
using System.IO;
using Bible.Common.Data;
using Bible.Data.Common;
using Source.DictionaryData;
using System.Collections;
using System.ComponentModel;
using System.Transactions;

namespace Dictionary.Data.Resource
{
    /// <summary>
    /// Holds no fields; every member works only from the path it is given.
    /// </summary>
    public static class DictionaryManager
    {
        /// <summary>
        /// Searches each path and all its subfolders for *.dict files and keeps those whose header
        /// row could be read. A null list gives an empty collection and missing folders are
        /// skipped. Nothing removes duplicates, so listing both C:\d and C:\d\sub reads a file in
        /// sub twice. A SourceReadingException from one file is not caught here and ends the whole
        /// scan.
        /// </summary>
        internal static Collection<DictionaryInfo> FindAvailableDictionaries(Collection<String> searchPaths)
        {
            var ret = new Collection<DictionaryInfo>();

            if (searchPaths != null)
            {
                foreach (String path in searchPaths)
                {
                    var di = new DirectoryInfo(path);

                    // If the path exists then we examine it.
                    if (di.Exists)
                    {
                        // Get a list of files that end with .dict.
                        FileInfo[] diFiles = di.GetFiles("*.dict", SearchOption.AllDirectories);
                        foreach (FileInfo fi in diFiles)
                        {
                            DictionaryInfo diLoc = ReadDictionaryInfo(fi.FullName);
                            if (diLoc != null)
                            {
                                ret.Add(diLoc);
                            }
                        }
                    }
                }
            }

            return ret;
        }

        private static DictionaryInfo ReadDictionaryInfo(String filePath)
        {
            string cs = SqlCeDataManagerSupport.CreateConnectionString(filePath);
            DictionaryInfo di = null;
            const string CommandText = "SELECT Name,ShortName, Language FROM Dictionary";

            // Get the DictionaryEntries from the dictionary.
            try
            {
                using (var conn = new SqlCeConnection(cs))
                {
                    var selectCommand = new SqlCeCommand(CommandText, conn);
                    conn.Open();
                    using (SqlCeDataReader rdr = selectCommand.ExecuteReader())
                    {
                        // Only the first Dictionary row is used; if the table is empty di stays
                        // null and the caller leaves the file out.
                        if (rdr.Read())
                        {
                            di = new DictionaryInfo(filePath);
                            di.Title = rdr.GetString(rdr.GetOrdinal("Name"));
                            di.ShortTitle = rdr.GetString(rdr.GetOrdinal("ShortName"));
                            int languageOrdinal = rdr.GetOrdinal("Language");
                            // A NULL Language becomes an empty string, so a DictionaryInfo built
                            // here never has a null Language.
                            di.Language = rdr.IsDBNull(languageOrdinal) ? null : rdr.GetString(languageOrdinal);
                            if (di.Language == null)
                            {
                                di.Language = String.Empty;
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (SqlCeException ex)
            {
                // Only SqlCeException is wrapped; any other exception passes through unchanged.
                throw new SourceReadingException("Could not read DictionaryInfo source.", ex);
            }

            return di;
        }

        /// <summary>
        /// Replaces the header of the file at SourcePath and returns the same object it was given.
        /// The delete and the insert run inside one TransactionScope. If the insert throws, the
        /// scope is disposed without Complete and the delete is rolled back, so the old header
        /// stays.
        /// </summary>
        internal static DictionaryInfo SaveDictionaryInfo(DictionaryInfo dictionaryInformation)
        {
            if (dictionaryInformation == null)
            {
                throw new ArgumentNullException("dictionaryInformation");
            }

            // Creates the folder, the file and its tables when the file is missing, so saving to a
            // new path works.
            DoesDbExist(dictionaryInformation.SourcePath);

            using (var transcope = new TransactionScope())
            {
                string cs = SqlCeDataManagerSupport.CreateConnectionString(dictionaryInformation.SourcePath);
                using (var conn = new SqlCeConnection(cs))
                {
                    // Removes every existing header row, so after the insert below the table holds
                    // exactly this one row.
                    string qry = "DELETE Dictionary";
                    var cmd = new SqlCeCommand(qry, conn);
                    conn.Open();
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "INSERT INTO Dictionary (Name,ShortName, Language) VALUES ( @1, @2, @3)";
                    // The same command object is reused for the insert, so its parameter list is
                    // emptied before the new values are added.
                    cmd.Parameters.Clear();
                    SqlCeDataManagerSupport.AddSqlParameter(cmd, "@1", dictionaryInformation.Title);
                    SqlCeDataManagerSupport.AddSqlParameter(cmd, "@2", dictionaryInformation.ShortTitle);
                    SqlCeDataManagerSupport.AddSqlParameter(cmd, "@3", dictionaryInformation.Language);
                    cmd.ExecuteNonQuery();

                    transcope.Complete();
                    conn.Close();
                }
            }

            return dictionaryInformation;
        }

        /// <summary>
        /// Deletes every row whose Entry equals the given text. If no row matches, nothing changes
        /// and no error is raised. This runs without a transaction.
        /// </summary>
        internal static void DeleteDictionaryEntry(string sourcePath, string entry)
        {
            string cs = SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
            using (var conn = new SqlCeConnection(cs))
            {
                const string CommandText = "DELETE DictionaryEntry WHERE Entry=@1";
                var sqlCommand = new SqlCeCommand(CommandText, conn);
                SqlCeDataManagerSupport.AddSqlParameter(sqlCommand, "@1", entry);
                conn.Open();
                sqlCommand.ExecuteNonQuery();
                conn.Close();
            }
        }
        
        /// <summary>
        /// Inserts without checking for an existing row. DictionaryEntry as created by
        /// CreateNewDatabase has no key, so adding "apple" twice leaves two "apple" rows.
        /// </summary>
        internal static void AddDictionaryEntry(string sourcePath, string entry, string description)
        {
            string cs = SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
            using (var conn = new SqlCeConnection(cs))
            {
                const string CommandText = "INSERT INTO DictionaryEntry (Entry,Description) VALUES ( @1, @2)";
                var sqlCommand = new SqlCeCommand(CommandText, conn);
                conn.Open();
                sqlCommand.Parameters.Clear();
                SqlCeDataManagerSupport.AddSqlParameter(sqlCommand, "@1", entry);
                SqlCeDataManagerSupport.AddSqlParameter(sqlCommand, "@2", description);
                sqlCommand.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Swaps an entry's description by deleting all rows with that name and inserting one new
        /// row, inside a transaction so both steps commit together. On success exactly one row
        /// holds the name. If the name was absent, the call acts as a plain insert. A null or empty
        /// name or description throws before the database is touched.
        /// </summary>
        internal static void UpdateDictionaryEntry(string sourcePath, string entryName, string description)
        {
            if (String.IsNullOrEmpty(entryName))
            {
                throw new ArgumentNullException("entry");
            }

            if (String.IsNullOrEmpty(description))
            {
                throw new ArgumentNullException("description");
            }

            string cs = SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
            using (var transcope = new TransactionScope())
            {
                using (var conn = new SqlCeConnection(cs))
                {
                    const string CommandText = "DELETE DictionaryEntry WHERE Entry=@1";
                    var sqlCommand = new SqlCeCommand(CommandText, conn);
                    SqlCeDataManagerSupport.AddSqlParameter(sqlCommand, "@1", entryName);
                    conn.Open();
                    sqlCommand.ExecuteNonQuery();

                    sqlCommand.CommandText = "INSERT INTO DictionaryEntry (Entry, Description) VALUES ( @1, @2)";
                    sqlCommand.Parameters.Clear();
                    SqlCeDataManagerSupport.AddSqlParameter(sqlCommand, "@1", entryName);
                    SqlCeDataManagerSupport.AddSqlParameter(sqlCommand, "@2", description);
                    sqlCommand.ExecuteNonQuery();

                    transcope.Complete();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Returns every Entry value in ascending order. An empty table gives an empty collection,
        /// and duplicate rows appear once per row.
        /// </summary>
        internal static Collection<string> GetAllEntries(string sourcePath)
        {
            string cs = SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
            var ret = new Collection<string>();
            // The sorting is done by the database, so callers receive the list already ordered.
            const string CommandText = "SELECT Entry FROM DictionaryEntry ORDER BY Entry ASC";

            // Get the DictionaryEntry from the dictionary.
            try
            {
                using (var conn = new SqlCeConnection(cs))
                {
                    var selectCommand = new SqlCeCommand(CommandText, conn);
                    conn.Open();
                    using (SqlCeDataReader rdr = selectCommand.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            ret.Add(rdr.GetString(rdr.GetOrdinal("Entry")));
                        }
                    }
                    conn.Close();
                }
            }
            catch (SqlCeException ex)
            {
                // The message comes from the project's resource strings rather than a literal.
                throw new SourceReadingException(Source.DictionaryData.Properties.Resources.CouldNotReadDictionaryEntriesError, ex);
            }

            return ret;
        }

        /// <summary>
        /// Returns the Description of the first row matching the entry, or null when no row
        /// matches. Any exception also gives null, for example a missing file or a NULL
        /// Description, because GetString throws on NULL and the catch returns null.
        /// </summary>
        internal static string ReadEntryExplanation(string sourcePath, string entry)
        {
            string cs = SqlCeDataManagerSupport.CreateConnectionString(sourcePath);

            const string CommandText = "SELECT Description FROM DictionaryEntry WHERE Entry=@Entry";

            // Get the DictionaryEntry from the dictionary.
            try
            {
                using (var conn = new SqlCeConnection(cs))
                {
                    var selectCommand = new SqlCeCommand(CommandText, conn);
                    SqlCeDataManagerSupport.AddSqlParameter(selectCommand, "@Entry", entry);
                    conn.Open();
                    using (SqlCeDataReader rdr = selectCommand.ExecuteReader())
                    {
                        if (rdr.Read())
                        {
                            // Returning here leaves the using blocks, which dispose the reader and
                            // the connection.
                            return rdr.GetString(0);
                        }
                    }
                    conn.Close();
                }
            }
            catch
            {
                return null;
            }

            return null;
        }
        
        /// <summary>
        /// Throws for a null or empty path. When the file does not exist, it creates the parent
        /// folder and then a new database with the dictionary tables. In every case it returns the
        /// connection string for the path.
        /// </summary>
        private static string DoesDbExist(string sourcePath)
        {
            if (String.IsNullOrEmpty(sourcePath))
            {
                throw new ArgumentNullException("sourcePath");
            }

            if (!File.Exists(sourcePath))
            {
                // The folder must exist before SqlCeEngine can create the file inside it.
                Directory.CreateDirectory(Path.GetDirectoryName(sourcePath));
                CreateNewDatabase(SqlCeDataManagerSupport.CreateConnectionString(sourcePath));
            }

            return SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
        }

        /// <summary>
        /// Creates the empty database file first, then runs the table and constraint scripts in the
        /// listed order through RunNonQuerySQL. The constraints have to follow the CREATE TABLE
        /// statements they refer to. Only failures in the scripts are wrapped as
        /// SourceReadingException; an exception from CreateDatabase passes through unchanged.
        /// </summary>
        private static void CreateNewDatabase(string connectionString)
        {
            var eng = new SqlCeEngine(connectionString);
            eng.CreateDatabase();

            var col = new Collection<string>();
            col.Add(@"CREATE TABLE [Dictionary] 
(
  [Name] nvarchar(255) NOT NULL  
, [ShortName] nvarchar(100) NULL  
, [Language] nvarchar(100) NULL  
, [Description] nvarchar(4000) NULL  
, [Licence] nvarchar(4000) NULL  
);");
            col.Add(@"CREATE TABLE [DictionaryEntry] 
(
  [Entry] nvarchar(255) NOT NULL  
, [Description] ntext NULL  
);");
            // These constraints make Name the key of Dictionary and require Name, ShortName and
            // Language to each be unique among header rows.
            col.Add(@"ALTER TABLE [Dictionary] ADD CONSTRAINT [PK__Dictionary__000000000000002E] PRIMARY KEY ([Name]);");
            col.Add(@"ALTER TABLE [Dictionary] ADD CONSTRAINT [UQ__Dictionary__0000000000000010] UNIQUE NONCLUSTERED ([Name]);");
            col.Add(@"ALTER TABLE [Dictionary] ADD CONSTRAINT [UQ__Dictionary__0000000000000015] UNIQUE NONCLUSTERED ([ShortName]);");
            col.Add(@"ALTER TABLE [Dictionary] ADD CONSTRAINT [UQ__Dictionary__000000000000001A] UNIQUE NONCLUSTERED ([Language]);");

            try
            {
                SqlCeDataManagerSupport.RunNonQuerySQL(connectionString, col);
            }
            catch (Exception e)
            {
                throw new SourceReadingException("Dictionary source creation error", e);
            }
        }
    }
}
