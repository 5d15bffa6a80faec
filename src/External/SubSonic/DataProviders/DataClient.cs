/*
 * Enumerates four database client kinds, numbered 0 to 3 in declaration order, for data provider
 * code to choose between.
 */
using System.Security.Cryptography;
using GalmeZa.External.SubSonic.Schema;
using System.Data.Common;
using GalmeZa.External.SubSonic.Query;
using GalmeZa.External.SubSonic.Repository;

namespace GalmeZa.External.SubSonic.DataProviders
{
    /// <summary>
    /// Available Sql clients
    /// </summary>
    public enum DataClient
    {
        SqlClient,
        MySqlClient,
        OracleClient,
        SQLite
    }
}
