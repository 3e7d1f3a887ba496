using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

namespace Obvifen.PRIVAVEX.DataAccess
{
    /// <summary>
    /// Runs stored procedures on the database that PRIVAVEX_CONNECTION names.
    /// </summary>
    internal sealed class SqlAccessor
    {
        #region Public Methods.
        /// <summary>
        /// Runs a stored procedure; closing the reader closes its connection.
        /// </summary>
        public SqlDataReader RunSPReturnDataReader(string spName, ref ArrayList spVariables)
        {
            SqlConnection connection = new SqlConnection(Environment.GetEnvironmentVariable("PRIVAVEX_CONNECTION"));
            SqlCommand command = new SqlCommand(spName, connection);
            command.CommandType = CommandType.StoredProcedure;
            foreach (SqlParameter parameter in spVariables)
                command.Parameters.Add(parameter);
            connection.Open();
            return command.ExecuteReader(CommandBehavior.CloseConnection);
        }
        #endregion

        #region Shared Methods.
        /// <summary>
        /// Gets a string column of the current row.
        /// </summary>
        public static string GetStringValue(SqlDataReader reader, string column)
        {
            return (string)reader[column];
        }

        /// <summary>
        /// Gets a bit column of the current row.
        /// </summary>
        public static bool GetBoolValue(SqlDataReader reader, string column)
        {
            return (bool)reader[column];
        }
        #endregion
    }
}
