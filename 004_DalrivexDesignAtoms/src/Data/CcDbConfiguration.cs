/*
 * Sets up Entity Framework for this data layer. It registers the SQLite provider services and
 * makes sure both SQLite ADO.NET provider factories are listed in the system.data configuration
 * section. It then installs CcConnectionFactory as the default connection factory and turns off
 * EF's initializer for CcDbContext. With the initializer off, schema creation and upgrades are
 * left to CcDatabaseInitializer.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Entity;
using System.Data.SQLite.EF6;

namespace Dalrivex.DesignAtoms.Data
{
    public class CcDbConfiguration : DbConfiguration
    {
        public CcDbConfiguration()
        {
            SetProviderServices("System.Data.SQLite", (System.Data.Entity.Core.Common.DbProviderServices)((IServiceProvider)SQLiteProviderFactory.Instance).GetService(typeof(System.Data.Entity.Core.Common.DbProviderServices)));
            AddSqlLiteProviderFactoryEF6();
            AddSqlLiteProviderFactory();
            SetDefaultConnectionFactory(new CcConnectionFactory());
            SetDatabaseInitializer<CcDbContext>(null);
        }

        /// <summary>
        /// Adds the provider row only when no row already has this invariant name, so a
        /// registration from the application's configuration file takes precedence. The row goes
        /// into the in-memory system.data DataSet, which is where DbProviderFactories.GetFactory
        /// looks when CcConnectionFactory resolves the provider name. Values follow the table's
        /// column order: name, description, invariant name, type.
        /// </summary>
        private void AddSqlLiteProviderFactoryEF6()
        {
            string providerInvariant = "System.Data.SQLite.EF6";
            string providerDescription = ".NET Framework Data Provider for SQLite (Entity Framework 6)";
            string providerDisplayName = "SQLite Data Provider (Entity Framework 6)";
            string providerType = "System.Data.SQLite.EF6.SQLiteProviderFactory, System.Data.SQLite.EF6";
            bool f = true;
            var ds = ConfigurationManager.GetSection("system.data") as DataSet;
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                if ((row["InvariantName"] as string) == providerInvariant) { f = false; break; }
            }

            if (f)
            {
                ds.Tables[0].Rows.Add(providerDisplayName, providerDescription, providerInvariant, providerType);
            }
        }

        /// <summary>
        /// Same check-then-add as the EF6 variant, for the plain System.Data.SQLite provider.
        /// </summary>
        private void AddSqlLiteProviderFactory()
        {
            string providerInvariant = "System.Data.SQLite";
            string providerDescription = ".NET Framework Data Provider for SQLite";
            string providerDisplayName = "SQLite Data Provider";
            string providerType = "System.Data.SQLite.SQLiteFactory, System.Data.SQLite";
            bool f = true;
            var ds = ConfigurationManager.GetSection("system.data") as DataSet;
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                if ((row["InvariantName"] as string) == providerInvariant) { f = false; break; }
            }

            if (f)
            {
                ds.Tables[0].Rows.Add(providerDisplayName, providerDescription, providerInvariant, providerType);
            }
        }
    }
}
