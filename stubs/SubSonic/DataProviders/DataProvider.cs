// Replaces SubSonic's data providers (missing from the embedded copy): a provider runs SQL
// through ADO.NET's DbProviderFactories for the provider name of the connection string.
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;
using GalmeZa.External.SubSonic.Query;
using GalmeZa.External.SubSonic.Schema;

namespace GalmeZa.External.SubSonic.DataProviders
{
    public interface IDataProvider
    {
        string Name { get; }
        string ConnectionString { get; }
        DataClient Client { get; }
        DatabaseSchema Schema { get; }
        ITable FindTable(string tableName);
        DbConnection CreateConnection();
        DbCommand CreateCommand();
        IDataReader ExecuteReader(QueryCommand qry);
        object ExecuteScalar(QueryCommand qry);
        int ExecuteQuery(QueryCommand qry);
    }

    public class DbDataProvider : IDataProvider
    {
        private DbProviderFactory _factory;

        public DbDataProvider(string connectionString, string providerName)
        {
            ConnectionString = connectionString;
            Name = providerName;
            Schema = new DatabaseSchema();
        }

        public string Name { get; private set; }
        public string ConnectionString { get; private set; }
        public DatabaseSchema Schema { get; private set; }

        public DataClient Client
        {
            // Any provider name without "sqlite" in it gives SqlClient in this stub, so MySQL and
            // Oracle providers are treated as SQL Server here, while SubSonic sets a client of
            // their own for those.
            get { return (Name ?? "").IndexOf("sqlite", StringComparison.OrdinalIgnoreCase) >= 0 ? DataClient.SQLite : DataClient.SqlClient; }
        }

        private DbProviderFactory Factory
        {
            get { return _factory ?? (_factory = DbProviderFactories.GetFactory(Name)); }
        }

        /// <summary>Finds a table by its name or by the name of its class, ignoring case.</summary>
        public ITable FindTable(string tableName)
        {
            return Schema.Tables.FirstOrDefault(t => string.Equals(t.Name, tableName, StringComparison.OrdinalIgnoreCase))
                ?? Schema.Tables.FirstOrDefault(t => string.Equals(t.ClassName, tableName, StringComparison.OrdinalIgnoreCase));
        }

        public DbConnection CreateConnection()
        {
            var conn = Factory.CreateConnection();
            conn.ConnectionString = ConnectionString;
            return conn;
        }

        public DbCommand CreateCommand()
        {
            return Factory.CreateCommand();
        }

        /// <summary>A command with its own connection, ready to open.</summary>
        public DbCommand ToDbCommand(QueryCommand qry)
        {
            var cmd = CreateCommand();
            cmd.Connection = CreateConnection();
            cmd.CommandText = qry.CommandSql;
            foreach (var p in qry.Parameters)
            {
                var parameter = cmd.CreateParameter();
                parameter.ParameterName = p.ParameterName;
                parameter.Value = p.ParameterValue ?? DBNull.Value;
                if (p.DataType.HasValue) parameter.DbType = p.DataType.Value;
                cmd.Parameters.Add(parameter);
            }
            return cmd;
        }

        /// <summary>The reader closes its connection when it is closed.</summary>
        public IDataReader ExecuteReader(QueryCommand qry)
        {
            var cmd = ToDbCommand(qry);
            cmd.Connection.Open();
            return cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }

        public object ExecuteScalar(QueryCommand qry)
        {
            using (var cmd = ToDbCommand(qry))
            using (cmd.Connection)
            {
                cmd.Connection.Open();
                return cmd.ExecuteScalar();
            }
        }

        public int ExecuteQuery(QueryCommand qry)
        {
            using (var cmd = ToDbCommand(qry))
            using (cmd.Connection)
            {
                cmd.Connection.Open();
                return cmd.ExecuteNonQuery();
            }
        }
    }

    public static class ProviderFactory
    {
        private static readonly ConcurrentDictionary<string, IDataProvider> Providers = new ConcurrentDictionary<string, IDataProvider>();

        /// <summary>The provider of a named connection string in the configuration.</summary>
        public static IDataProvider GetProvider(string connectionStringName)
        {
            var settings = ConfigurationManager.ConnectionStrings[connectionStringName];
            if (settings == null)
                throw new ConfigurationErrorsException("No connection string named '" + connectionStringName + "'");
            return GetProvider(settings.ConnectionString, settings.ProviderName);
        }

        /// <summary>One provider, with one schema, for each connection string and provider name.</summary>
        public static IDataProvider GetProvider(string connectionString, string providerName)
        {
            return Providers.GetOrAdd(connectionString + "|" + providerName, _ => new DbDataProvider(connectionString, providerName));
        }
    }
}
