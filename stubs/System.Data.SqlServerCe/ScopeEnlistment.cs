// Stand-in for SQL Server Compact (System.Data.SqlServerCe) over Microsoft.Data.Sqlite:
// the part that makes work inside a System.Transactions.TransactionScope follow the scope.
namespace System.Data.SqlServerCe
{
    using System.Collections.Generic;
    using System.IO;
    using System.Transactions;
    using Microsoft.Data.Sqlite;

    /// <summary>
    /// One SQLite transaction per ambient transaction and file. Every SqlCeConnection opened on
    /// that file inside the scope shares its file connection; the SQLite transaction commits
    /// when the scope completes and rolls back otherwise, whenever the callers close their
    /// connections.
    /// </summary>
    internal sealed class ScopeEnlistment : IEnlistmentNotification
    {
        private static readonly Dictionary<string, ScopeEnlistment> active = new Dictionary<string, ScopeEnlistment>();

        private readonly string key;
        private int users;
        private bool ended;
        private bool committed;

        private ScopeEnlistment(string key, SqliteConnection connection)
        {
            this.key = key;
            Connection = connection;
        }

        internal SqliteConnection Connection { get; private set; }

        internal static ScopeEnlistment Join(Transaction transaction, string path)
        {
            string key = transaction.TransactionInformation.LocalIdentifier + "|" + Path.GetFullPath(path);
            lock (active)
            {
                ScopeEnlistment enlistment;
                if (!active.TryGetValue(key, out enlistment))
                {
                    SqliteConnection connection = SqlCeEngine.OpenFile(path, false);
                    try
                    {
                        SqlCeEngine.Run(connection, "BEGIN IMMEDIATE");
                        enlistment = new ScopeEnlistment(key, connection);
                        transaction.EnlistVolatile(enlistment, EnlistmentOptions.None);
                    }
                    catch (SqliteException exception)
                    {
                        connection.Dispose();
                        throw SqlCeException.From(exception);
                    }
                    catch
                    {
                        connection.Dispose();
                        throw;
                    }
                    active.Add(key, enlistment);
                }
                enlistment.users++;
                return enlistment;
            }
        }

        internal void Leave()
        {
            lock (active)
            {
                users--;
                if (ended && users == 0) Connection.Dispose();
            }
        }

        public void Prepare(PreparingEnlistment preparingEnlistment)
        {
            try
            {
                SqlCeEngine.Run(Connection, "COMMIT");
                committed = true;
                preparingEnlistment.Prepared();
            }
            catch (Exception exception)
            {
                End();
                preparingEnlistment.ForceRollback(exception);
            }
        }

        public void Commit(Enlistment enlistment)
        {
            End();
            enlistment.Done();
        }

        public void Rollback(Enlistment enlistment)
        {
            End();
            enlistment.Done();
        }

        public void InDoubt(Enlistment enlistment)
        {
            End();
            enlistment.Done();
        }

        /// <summary>
        /// Rolls back what is not committed and closes the file connection once no caller still
        /// has it open.
        /// </summary>
        private void End()
        {
            lock (active)
            {
                if (ended) return;
                ended = true;
                active.Remove(key);
                if (!committed)
                {
                    try
                    {
                        SqlCeEngine.Run(Connection, "ROLLBACK");
                    }
                    catch (SqliteException)
                    {
                        // A failed COMMIT may already have ended the SQLite transaction.
                    }
                }
                if (users == 0) Connection.Dispose();
            }
        }
    }
}
