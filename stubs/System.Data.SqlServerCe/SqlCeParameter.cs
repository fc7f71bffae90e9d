// Stand-in for SQL Server Compact (System.Data.SqlServerCe) over Microsoft.Data.Sqlite:
// SqlCeParameter and the command's parameter collection.
namespace System.Data.SqlServerCe
{
    using System.Collections.Generic;
    using System.Data;

    public class SqlCeParameter
    {
        public SqlCeParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public SqlCeParameter(string parameterName, SqlDbType dbType, int size)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; set; }

        /// <summary>
        /// A null value is sent as NULL.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// SQLite stores each value by its own type, so the declared type is not needed to send it.
        /// </summary>
        public DbType DbType { get; set; }
    }

    public class SqlCeParameterCollection
    {
        private readonly List<SqlCeParameter> parameters = new List<SqlCeParameter>();

        public SqlCeParameter AddWithValue(string parameterName, object value)
        {
            SqlCeParameter parameter = new SqlCeParameter(parameterName, value);
            parameters.Add(parameter);
            return parameter;
        }

        public void AddRange(SqlCeParameter[] values)
        {
            parameters.AddRange(values);
        }

        public void Clear()
        {
            parameters.Clear();
        }

        internal IEnumerable<SqlCeParameter> Items
        {
            get { return parameters; }
        }
    }
}
