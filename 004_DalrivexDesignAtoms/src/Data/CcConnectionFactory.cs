/*
 * Builds the Entity Framework connection from the ccConnection configuration entry. Without that
 * entry, it opens a SQLite file ccdb.sqlite in the data directory with foreign keys enabled.
 */
using System.Configuration;
using System.Data.Common;
using System.Data.Entity.Infrastructure;

namespace Dalrivex.DesignAtoms.Data
{
    public class CcConnectionFactory : IDbConnectionFactory
    {
        /// <summary>
        /// The argument is not read. The provider name is resolved through DbProviderFactories,
        /// which needs the SQLite registrations made in CcDbConfiguration.
        /// </summary>
        public DbConnection CreateConnection(string nameOrConnectionString)
        {
            string cs = null;
            string provider = null;
            var connectionSettings = ConfigurationManager.ConnectionStrings["ccConnection"];
            if (connectionSettings == null)
            {
                cs = "data source=|DataDirectory|/ccdb.sqlite;Foreign Keys=True";
                provider = "System.Data.SQLite.EF6";
            }
            else
            {
                cs = connectionSettings.ConnectionString;
                provider = connectionSettings.ProviderName;
            }

            var f = DbProviderFactories.GetFactory(provider);
            var connection = f.CreateConnection();
            connection.ConnectionString = cs;
            return connection;
        }
    }
}
