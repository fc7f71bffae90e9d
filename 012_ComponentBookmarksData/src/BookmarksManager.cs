/*
 * Stores bookmark groups and bookmarks in a local SQL Server Compact database file under the
 * user's local settings folder, and creates that file and its two tables on first use. Every
 * operation first calls CreateLocalConnectionString, which runs DoesDbExist, so any read or write
 * can trigger database creation. Reads build the tree one level at a time: GetBookmarkGroups
 * returns the groups below one parent and fills each one with its bookmarks through
 * GetBookmarksForGroup, which opens a new connection for each group. Each write runs inside a
 * TransactionScope on its own connection, so a statement that throws before Complete leaves no
 * partial change.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.SqlServerCe;
using System.Windows;

using Bible.Common.Actions;
using Bible.Common;
using System.IO;
using Bible.Common.Data;
using System.Transactions;
using Bible.Data.Common;

namespace Component.Bookmarks.Data
{
    public class BookmarksManager
    {
        /// <summary>
        /// Database file name, combined with the user's local settings folder and a Bookmarks
        /// subfolder in both CreateLocalConnectionString and DoesDbExist.
        /// </summary>
        private const string BOOKMARKSFILENAME = "Bookmarks.bkm";
        /// <summary>
        /// Returns a new empty collection on every call; neither argument is read and no database
        /// is opened.
        /// </summary>
        static Collection<Bookmark> GetBookmarksForLocation(string location, int type)
        {
            Collection<Bookmark> bookmarks = new Collection<Bookmark>();
            return bookmarks;
        }

        /// <summary>
        /// Root-level groups: a null parent selects the rows whose ParentGroupId is NULL.
        /// </summary>
        public static ObservableCollection<BookmarkGroup> GetBookmarkGroups()
        {
            return GetBookmarkGroups(null);
        }

        /// <summary>
        /// Loads the direct children of parentId, each with its bookmarks already attached. Null
        /// and Guid.Empty both mean the root level, so GetBookmarkGroups(Guid.Empty) returns the
        /// same groups as GetBookmarkGroups(). Subgroups of the returned groups are not loaded
        /// here; callers ask again with each GroupId.
        /// </summary>
        public static ObservableCollection<BookmarkGroup> GetBookmarkGroups(Guid? parentId)
        {
            ObservableCollection<BookmarkGroup> bookmarkGroups = new ObservableCollection<BookmarkGroup>();

            string localConnectionString = CreateLocalConnectionString();
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(localConnectionString))
                {
                    SqlCeCommand cmd = new SqlCeCommand();
                    cmd.Connection = connection;
                    // SQL equality never matches NULL, so the root case needs its own IS NULL
                    // query rather than a parameter.
                    if (!parentId.HasValue || parentId.Value == Guid.Empty)
                    {
                        cmd.CommandText = "SELECT GroupId, ParentGroupId, Name, ImageLocation FROM BookmarkGroup WHERE ParentGroupId is null";
                    }
                    else
                    {
                        cmd.CommandText = "SELECT GroupId, ParentGroupId, Name, ImageLocation FROM BookmarkGroup WHERE ParentGroupId=@ParentGroupId";
                        cmd.Parameters.AddWithValue("@ParentGroupId", parentId);
                    }

                    connection.Open();

                    using (SqlCeDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            BookmarkGroup bookmarkGroup = new BookmarkGroup();

                            bookmarkGroup.GroupId = rdr.GetGuid(0);
                            // ParentGroupId is read only when a real parent was requested. For
                            // root rows column 1 is NULL and GetGuid would throw, so root groups
                            // keep the property's default.
                            if (parentId.HasValue && parentId.Value != Guid.Empty)
                            {
                                bookmarkGroup.ParentGroupId = rdr.GetGuid(1);
                            }
                            bookmarkGroup.Name = rdr.GetString(2);
                            bookmarkGroup.CreateBookmarkImage(rdr.GetValue(3) == DBNull.Value ? null : rdr.GetString(3), false);
                            // Runs a separate query on its own connection while this reader is
                            // still open, so each group costs one extra round trip.
                            GetBookmarksForGroup(ref bookmarkGroup);

                            bookmarkGroups.Add(bookmarkGroup);
                        }
                    }

                    connection.Close();

                }
            }
            catch
            {
                // Any failure, such as a connection error or an unexpected column value, is
                // swallowed and the groups read so far are returned, so a short or empty list does
                // not prove the table is short or empty.
                return bookmarkGroups;
            }

            return bookmarkGroups;
        }

        /// <summary>
        /// Appends every Bookmark row whose BookmarkGroupId equals group.GroupId to group.Children
        /// and points each bookmark's Parent back at the group. Children is appended to, not
        /// cleared first.
        /// </summary>
        private static void GetBookmarksForGroup(ref BookmarkGroup group)
        {
            string localConnectionString = CreateLocalConnectionString();
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(localConnectionString))
                {
                    SqlCeCommand cmd = new SqlCeCommand();
                    cmd.Connection = connection;
                    cmd.CommandText = "SELECT BookmarkId, Type, Location, Text, Title FROM Bookmark WHERE BookmarkGroupId=@1";
                    cmd.Parameters.AddWithValue("@1", group.GroupId);
                    connection.Open();

                    using (SqlCeDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            Bookmark bookmark = new Bookmark();

                            bookmark.BookmarkId = rdr.GetGuid(0);
                            // Type is stored as the enum's integer value, matching the (int) cast
                            // in CreateOrUpdateBookmark.
                            bookmark.Type = (BookmarkType)rdr.GetInt32(1);
                            bookmark.Location = rdr.GetValue(2) == DBNull.Value ? null : rdr.GetString(2);
                            bookmark.Text = rdr.GetValue(3) == DBNull.Value ? null : rdr.GetString(3);
                            // The Title column fills the Name property; CreateOrUpdateBookmark
                            // writes Name back into Title.
                            bookmark.Name = rdr.GetValue(4) == DBNull.Value ? null : rdr.GetString(4);

                            bookmark.Parent = group;
                            group.Children.Add(bookmark);
                        }
                    }

                    connection.Close();

                }
            }
            catch
            {
                // On failure the group keeps whatever bookmarks were read before the error, and an
                // error message naming the group is sent instead of throwing.
                MessengerInfoMessage.SendMessage("Bookmark Reader", string.Format("Failed to read bookmark for group {0}", group.Name), MessageType.Error);
            }
        }

        /// <summary>
        /// Inserts a new group row and first assigns a fresh GroupId if the group has none, so the
        /// caller's object carries the id that was stored. Inserting a GroupId that already exists
        /// breaks the primary key and throws; nothing is committed because Complete is never
        /// reached.
        /// </summary>
        static public void CreateBookmarkGroup(BookmarkGroup group)
        {
            if (group.GroupId == Guid.Empty)
            {
                group.GroupId = Guid.NewGuid();
            }
            string localConnectionString = CreateLocalConnectionString();

            using (TransactionScope scope = new TransactionScope())
            {
                using (SqlCeConnection connection = new SqlCeConnection(localConnectionString))
                {
                    string sql = "INSERT INTO BookmarkGroup (GroupId, ParentGroupId, Name, ImageLocation) VALUES ( @1, @2, @3, @4)";

                    SqlCeCommand cmd = new SqlCeCommand(sql, connection);
                    cmd.Parameters.AddWithValue("@1", group.GroupId);
                    cmd.Parameters.AddWithValue("@3", group.Name);
                    // A missing or Guid.Empty parent is stored as NULL, which makes the group a
                    // root that GetBookmarkGroups() finds through its IS NULL query.
                    if (group.ParentGroupId == null || group.ParentGroupId == Guid.Empty)
                    {
                        cmd.Parameters.AddWithValue("@2", DBNull.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@2", group.ParentGroupId);
                    }
                    // Null and empty image paths are both stored as NULL, so an empty string is
                    // read back as null.
                    if (string.IsNullOrEmpty(group.ImageLocation))
                    {
                        cmd.Parameters.AddWithValue("@4", DBNull.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@4", group.ImageLocation);
                    }

                    connection.Open();

                    cmd.ExecuteNonQuery();

                    // Complete only marks the scope as successful; the commit itself happens when
                    // the scope is disposed, after the connection has closed.
                    scope.Complete();

                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Overwrites Name, ImageLocation and ParentGroupId on the row with this GroupId. A GroupId
        /// with no matching row updates nothing and raises no error. Setting ParentGroupId to null
        /// or Guid.Empty moves the group to the root level.
        /// </summary>
        internal static void UpdateBookmarkGroup(BookmarkGroup bookmarkGroup)
        {
            if (bookmarkGroup == null) throw new ArgumentNullException("bookmarkGroup");
            if (bookmarkGroup.GroupId == Guid.Empty) throw new ArgumentException("BookmarkGroup.GroupId can not be null");
            string localConnectionString = CreateLocalConnectionString();

            using (TransactionScope scope = new TransactionScope())
            {
                using (SqlCeConnection connection = new SqlCeConnection(localConnectionString))
                {
                    string sql = "UPDATE BookmarkGroup SET Name = @1, ImageLocation = @2, ParentGroupId = @3 WHERE GroupId = @4";

                    SqlCeCommand cmd = new SqlCeCommand(sql, connection);
                    cmd.Parameters.AddWithValue("@1", bookmarkGroup.Name);
                    cmd.Parameters.AddWithValue("@4", bookmarkGroup.GroupId);
                    if (string.IsNullOrEmpty(bookmarkGroup.ImageLocation))
                    {
                        cmd.Parameters.AddWithValue("@2", DBNull.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@2", bookmarkGroup.ImageLocation);
                    }
                    if (bookmarkGroup.ParentGroupId == null || bookmarkGroup.ParentGroupId == Guid.Empty)
                    {
                        cmd.Parameters.AddWithValue("@3", DBNull.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@3", bookmarkGroup.ParentGroupId);
                    }

                    connection.Open();

                    cmd.ExecuteNonQuery();

                    scope.Complete();

                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Replaces the stored bookmark by deleting any row with its BookmarkId and then inserting
        /// the current values, both in one transaction, so the same path updates an existing
        /// bookmark and creates a new one. Parent must be set, because its GroupId fills
        /// BookmarkGroupId, which the table declares NOT NULL.
        /// </summary>
        static public void CreateOrUpdateBookmark(Bookmark bookmark)
        { 
            // A new bookmark gets its id here, before the delete, so the delete matches nothing
            // and only the insert has an effect.
            if (bookmark.BookmarkId == Guid.Empty )
            {
                bookmark.BookmarkId = Guid.NewGuid();
            }
            string localConnectionString = CreateLocalConnectionString();

            using (TransactionScope scope = new TransactionScope())
            {
                using (SqlCeConnection connection = new SqlCeConnection(localConnectionString))
                {
                    string sql = "DELETE Bookmark WHERE BookmarkId=@1";

                    SqlCeCommand cmd = new SqlCeCommand(sql, connection);
                    cmd.Parameters.AddWithValue("@1", bookmark.BookmarkId);
                    connection.Open();

                    cmd.ExecuteNonQuery();

                    cmd.CommandText  =  "INSERT INTO Bookmark (BookmarkId, Type, Location, Text, Title, BookmarkGroupId) VALUES ( @1, @2, @3, @4, @5, @6)";
                    // The delete's @1 parameter has to be cleared before the insert adds @1 again
                    // under the same name.
                    cmd.Parameters.Clear ();

                    cmd.Parameters.AddWithValue("@1", bookmark.BookmarkId);
                    cmd.Parameters.AddWithValue("@2", (int) bookmark.Type);
                    cmd.Parameters.AddWithValue("@6", bookmark.Parent.GroupId);
                    
                    // Example: a bookmark with Location "" and Text "Note" is stored as NULL and
                    // 'Note', and is read back with Location null.
                    if (string.IsNullOrEmpty(bookmark.Location))
                        cmd.Parameters.AddWithValue("@3", DBNull.Value);
                    else
                        cmd.Parameters.AddWithValue("@3", bookmark.Location);
                    
                    if (string.IsNullOrEmpty(bookmark.Text))
                        cmd.Parameters.AddWithValue("@4", DBNull.Value);
                    else
                        cmd.Parameters.AddWithValue("@4", bookmark.Text);

                    if (string.IsNullOrEmpty(bookmark.Name))
                        cmd.Parameters.AddWithValue("@5", DBNull.Value);
                    else
                        cmd.Parameters.AddWithValue("@5", bookmark.Name);

                    cmd.ExecuteNonQuery();

                    scope.Complete();

                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Deletes one bookmark by id; an id with no matching row is not an error, while Guid.Empty
        /// is rejected up front.
        /// </summary>
        internal static void RemoveBookmark(Guid bookmarkId)
        {
            if (bookmarkId == System.Guid.Empty)
            {
                throw new ArgumentNullException("bookmarkId");
            }

            string localConnectionString = CreateLocalConnectionString();

            using (TransactionScope scope = new TransactionScope())
            {
                using (SqlCeConnection connection = new SqlCeConnection(localConnectionString))
                {
                    string sql = "DELETE Bookmark WHERE BookmarkId=@1";

                    SqlCeCommand cmd = new SqlCeCommand(sql, connection);
                    cmd.Parameters.AddWithValue("@1", bookmarkId);
                    connection.Open();

                    cmd.ExecuteNonQuery();

                    scope.Complete();

                    connection.Close();
                }
            }

        }

        /// <summary>
        /// Makes sure the database file exists before building its connection string, so callers do
        /// not open a connection to a missing file.
        /// </summary>
        static private string CreateLocalConnectionString()
        {
            DoesDbExist();

            return SqlCeDataManagerSupport.CreateConnectionString(Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), "Bookmarks", BOOKMARKSFILENAME));
        }

        /// <summary>
        /// Builds the database path and, when the file is absent, creates the Bookmarks\Images
        /// folder (which also creates Bookmarks) and then a new database with its schema. The
        /// returned connection string is the same one CreateLocalConnectionString builds.
        /// </summary>
        private static string DoesDbExist()
        {
            string sourcePath = Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), "Bookmarks", BOOKMARKSFILENAME);
            if (string.IsNullOrEmpty(sourcePath))
            {
                throw new ArgumentNullException("sourcePath");
            }

            if (!File.Exists(sourcePath))
            {
                Directory.CreateDirectory(Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), "Bookmarks", "Images"));
                CreateNewDatabase(SqlCeDataManagerSupport.CreateConnectionString(sourcePath));
            }

            return SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
        }

       /// <summary>
       /// Creates the empty database file, then runs the table, primary key and unique constraint
       /// statements through RunNonQuerySQL. A failure in those statements is rethrown as
       /// SourceReadingException with the original as the inner exception; a failure in
       /// CreateDatabase itself propagates unchanged.
       /// </summary>
       static private void CreateNewDatabase(string connectionString)
        {
            SqlCeEngine en = new SqlCeEngine(connectionString);

            en.CreateDatabase();

            //Create tables
            Collection<String> sqlStatements = new Collection<string>();
            // Bookmark has no foreign key to BookmarkGroup, so deleting a group must remove its
            // bookmarks explicitly, as RemoveBookamrkGroup does.
            sqlStatements.Add(@"CREATE TABLE [Bookmark] 
(
  [BookmarkId] uniqueidentifier  NOT NULL  
, [Type] int  NOT NULL  
, [Location] nvarchar(4000) NULL  
, [Text] ntext NULL  
, [BookmarkGroupId] uniqueidentifier  NOT NULL  
, [Title] nvarchar(100) NULL  
);");
            // ParentGroupId is the only nullable id column; NULL marks a root group.
            sqlStatements.Add(@"CREATE TABLE [BookmarkGroup] 
(
  [GroupId] uniqueidentifier  NOT NULL  
, [ParentGroupId] uniqueidentifier  NULL  
, [Name] nvarchar(100) NULL  
, [ImageLocation] nvarchar(1000) NULL  
);");

            //Create primary keys
            sqlStatements.Add(@"ALTER TABLE [Bookmark] ADD CONSTRAINT [PK_Bookmark] PRIMARY KEY ([BookmarkId]);");
            sqlStatements.Add(@"ALTER TABLE [BookmarkGroup] ADD CONSTRAINT [PK__BookmarkGroup__0000000000000054] PRIMARY KEY ([GroupId]);");

            //Create uniques
            sqlStatements.Add(@"ALTER TABLE [Bookmark] ADD CONSTRAINT [UQ__Bookmark__0000000000000010] UNIQUE NONCLUSTERED ([BookmarkId]);");
            sqlStatements.Add(@"ALTER TABLE [BookmarkGroup] ADD CONSTRAINT [UQ__BookmarkGroup__0000000000000042] UNIQUE NONCLUSTERED ([GroupId]);");

            try
            {
                SqlCeDataManagerSupport.RunNonQuerySQL(connectionString, sqlStatements);
            }
            catch (Exception ex)
            {
                throw new SourceReadingException("Bookmarks source creation error", ex);
            }
        }

        /// <summary>
        /// Deletes the group's bookmarks, then the groups whose ParentGroupId is groupId, then the
        /// group itself, all in one transaction, so a failure leaves every row in place.
        /// </summary>
        internal static void RemoveBookamrkGroup(Guid groupId)
        {
            if (groupId == System.Guid.Empty)
            {
                throw new ArgumentException("groupId");
            }
            string localConnectionString = CreateLocalConnectionString();
            using (TransactionScope scope = new TransactionScope())
            {
                using (SqlCeConnection connection = new SqlCeConnection(localConnectionString))
                {
                    string sql = "DELETE Bookmark WHERE BookmarkGroupId=@1";

                    SqlCeCommand cmd = new SqlCeCommand(sql, connection);
                    cmd.Parameters.AddWithValue("@1", groupId);
                    connection.Open();

                    cmd.ExecuteNonQuery();

                    // The @1 parameter still holds groupId, so both remaining statements reuse it
                    // and only CommandText changes.
                    cmd.CommandText = "DELETE BookmarkGroup WHERE ParentGroupId=@1";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "DELETE BookmarkGroup WHERE GroupId=@1";
                    cmd.ExecuteNonQuery();

                    scope.Complete();

                    connection.Close();
                }
            }
        }
    }
}
