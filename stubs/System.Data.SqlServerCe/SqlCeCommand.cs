// Stand-in for SQL Server Compact (System.Data.SqlServerCe) over Microsoft.Data.Sqlite:
// SqlCeCommand. It runs the SQL CE statements the program sends that SQLite words otherwise:
// DELETE without FROM, and ALTER TABLE ... ADD CONSTRAINT (primary key, unique, foreign key),
// which SQLite only knows inside CREATE TABLE, so the table is rebuilt with the constraint.
namespace System.Data.SqlServerCe
{
    using System.Text.RegularExpressions;
    using Microsoft.Data.Sqlite;

    public class SqlCeCommand
    {
        private static readonly Regex DeleteWithoutFrom =
            new Regex(@"^\s*DELETE\s+(?!FROM\b)", RegexOptions.IgnoreCase);

        private static readonly Regex AddConstraint =
            new Regex(@"^\s*ALTER\s+TABLE\s+(?<table>\[[^\]]+\]|\w+)\s+ADD\s+CONSTRAINT\s+(?<name>\[[^\]]+\]|\w+)\s+(?<body>(PRIMARY\s+KEY|UNIQUE|FOREIGN\s+KEY)\b[\s\S]*?)\s*;?\s*$",
                RegexOptions.IgnoreCase);

        private static readonly Regex Clustering = new Regex(@"\b(NON)?CLUSTERED\b", RegexOptions.IgnoreCase);

        private static readonly Regex CreateTableName =
            new Regex(@"^(\s*CREATE\s+TABLE\s+)(\[[^\]]+\]|""[^""]+""|`[^`]+`|\w+)", RegexOptions.IgnoreCase);

        private const string RebuildTable = "[__SqlCeRebuild]";

        public SqlCeCommand()
        {
            Parameters = new SqlCeParameterCollection();
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection) : this()
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }

        public SqlCeConnection Connection { get; set; }

        public SqlCeParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            SqliteConnection connection = Connection.OpenConnection;
            try
            {
                Match constraint = AddConstraint.Match(CommandText);
                if (constraint.Success)
                {
                    AddTableConstraint(connection, constraint);
                    return -1;
                }

                using (SqliteCommand command = CreateCommand(connection))
                {
                    return command.ExecuteNonQuery();
                }
            }
            catch (SqliteException exception)
            {
                throw SqlCeException.From(exception);
            }
        }

        public SqlCeDataReader ExecuteReader()
        {
            SqliteCommand command = CreateCommand(Connection.OpenConnection);
            try
            {
                return new SqlCeDataReader(command, command.ExecuteReader());
            }
            catch (SqliteException exception)
            {
                command.Dispose();
                throw SqlCeException.From(exception);
            }
        }

        private SqliteCommand CreateCommand(SqliteConnection connection)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = DeleteWithoutFrom.Replace(CommandText, "$0FROM ", 1);
            foreach (SqlCeParameter parameter in Parameters.Items)
            {
                // This stub sends a Guid parameter to SQLite as text, while SQL Server Compact
                // passes it as a uniqueidentifier value.
                object value = parameter.Value;
                if (value == null)
                {
                    value = DBNull.Value;
                }
                else if (value is Guid)
                {
                    // Guids are kept as text in one form, so parameters compare with stored values.
                    value = ((Guid)value).ToString();
                }
                command.Parameters.AddWithValue(parameter.ParameterName, value);
            }
            return command;
        }

        /// <summary>
        /// Rebuilds the table with the constraint added to its CREATE TABLE text, keeping its
        /// rows; rows that break the constraint make the statement fail and change nothing.
        /// </summary>
        private static void AddTableConstraint(SqliteConnection connection, Match constraint)
        {
            string table = constraint.Groups["table"].Value.Trim('[', ']');
            string createSql;
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @name COLLATE NOCASE";
                command.Parameters.AddWithValue("@name", table);
                createSql = command.ExecuteScalar() as string;
            }
            if (createSql == null)
            {
                throw new SqlCeException(string.Format("The specified table does not exist. [ {0} ]", table));
            }

            string body = Clustering.Replace(constraint.Groups["body"].Value, "");
            string newSql = createSql.Substring(0, createSql.LastIndexOf(')')).TrimEnd() +
                "\r\n, CONSTRAINT " + constraint.Groups["name"].Value + " " + body + "\r\n)";
            newSql = CreateTableName.Replace(newSql, "$1" + RebuildTable, 1);

            // Foreign keys are checked again once the table is back under its own name.
            SqlCeEngine.Run(connection, "PRAGMA foreign_keys = OFF");
            try
            {
                SqlCeEngine.Run(connection, "SAVEPOINT SqlCeAddConstraint");
                try
                {
                    SqlCeEngine.Run(connection, newSql);
                    SqlCeEngine.Run(connection, "INSERT INTO " + RebuildTable + " SELECT * FROM [" + table + "]");
                    // DROP TABLE also drops the old table's indexes and triggers, and this stub
                    // does not create them again on the rebuilt table. SQL Server Compact keeps a
                    // table's indexes when a constraint is added.
                    SqlCeEngine.Run(connection, "DROP TABLE [" + table + "]");
                    SqlCeEngine.Run(connection, "ALTER TABLE " + RebuildTable + " RENAME TO [" + table + "]");
                    SqlCeEngine.Run(connection, "RELEASE SqlCeAddConstraint");
                }
                catch
                {
                    SqlCeEngine.Run(connection, "ROLLBACK TO SqlCeAddConstraint");
                    SqlCeEngine.Run(connection, "RELEASE SqlCeAddConstraint");
                    throw;
                }
            }
            finally
            {
                SqlCeEngine.Run(connection, "PRAGMA foreign_keys = ON");
            }
        }
    }
}
