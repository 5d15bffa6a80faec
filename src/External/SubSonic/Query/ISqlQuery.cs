using System.Data.Common;
using GalmeZa.External.SubSonic.Schema;
using GalmeZa.External.SubSonic.DataProviders;
using System.Data;

namespace GalmeZa.External.SubSonic.Query
{
    /// <summary>
    /// Standard method list for SubSonic queries
    /// </summary>
    public interface ISqlQuery
    {
        /// <summary>
        /// Builds the SQL statement.
        /// </summary>
        /// <returns></returns>
        string BuildSqlStatement();
        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <returns></returns>
        int Execute();

        /// <summary>
        /// Executes the reader.
        /// </summary>
        /// <returns></returns>
        IDataReader ExecuteReader();

        /// <summary>
        /// Gets the command.
        /// </summary>
        /// <returns></returns>
        QueryCommand GetCommand();

    }
}
