// Stand-in for SQL Server Compact (System.Data.SqlServerCe) over Microsoft.Data.Sqlite:
// SqlCeConnection. Opened inside a System.Transactions scope it joins that scope's work on the
// file (see ScopeEnlistment), so Close does not commit: only a completed scope does.
namespace System.Data.SqlServerCe
{
    using System.Transactions;
    using Microsoft.Data.Sqlite;

    public class SqlCeConnection : IDisposable
    {
        private readonly string connectionString;
        private SqliteConnection connection;
        private ScopeEnlistment enlistment;

        public SqlCeConnection(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public void Open()
        {
            if (connection != null)
            {
                throw new InvalidOperationException("The connection is already open.");
            }

            string path = SqlCeEngine.GetDataSource(connectionString);
            Transaction ambient = Transaction.Current;
            if (ambient != null)
            {
                enlistment = ScopeEnlistment.Join(ambient, path);
                connection = enlistment.Connection;
            }
            else
            {
                connection = SqlCeEngine.OpenFile(path, false);
            }
        }

        public void Close()
        {
            if (connection == null) return;

            if (enlistment != null)
            {
                // The file connection stays open until the scope's outcome is known.
                enlistment.Leave();
                enlistment = null;
            }
            else
            {
                connection.Dispose();
            }
            connection = null;
        }

        public void Dispose()
        {
            Close();
        }

        internal SqliteConnection OpenConnection
        {
            get
            {
                if (connection == null)
                {
                    throw new InvalidOperationException("The command needs an open connection; the connection is closed.");
                }
                return connection;
            }
        }
    }
}
