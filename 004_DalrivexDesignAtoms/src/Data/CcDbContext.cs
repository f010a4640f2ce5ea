/*
 * Entity Framework context over the Tokens, SchemaInfoes and ApplicationInfo tables. Initialize
 * prepares the schema through CcDatabaseInitializer. CreateDateTimeParameter builds raw-SQL
 * parameters of the kind the current connection expects.
 */
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.SQLite;
using System.Data.SqlClient;

namespace Dalrivex.DesignAtoms.Data
{
    public class CcDbContext : DbContext
    {
        public CcDbContext() : base("ccConnection")
        {
        }

        public DbSet<Token> Tokens { get; set; }
        public DbSet<SchemaInfo> SchemaInfoes { get; set; }

        public DbSet<ApplicationInfo> ApplicationInfo { get; set; }

        /// <summary>
        /// Runs EnsureDbExists before ApplyMigrations, since ApplyMigrations needs the version-1
        /// row. One context serves both steps and the initializer's scripts.
        /// </summary>
        public static void Initialize()
        {
            using (var db = new CcDbContext())
            {
                var initializer = new CcDatabaseInitializer(db);
                initializer.EnsureDbExists();
                initializer.ApplyMigrations(db);
            }
        }

        // ReSharper disable once UnusedMember.Local
        private void FixEfProviderServicesProblem()
        {
            //The Entity Framework provider type 'System.Data.SqlClient.SqlProviderServices' registered in the application config file for the ADO.NET provider with invariant name 'System.Data.SqlClient' could not be loaded
            var instance = System.Data.Entity.SqlServer.SqlProviderServices.Instance;
        }

        /// <summary>
        /// Any connection other than SQLite gets a SqlParameter. UpdateDb uses this for its expiry
        /// cutoff.
        /// </summary>
        public DbParameter CreateDateTimeParameter(string name, DateTime value)
        {
            if (Database.Connection is SQLiteConnection)
            {
                return new SQLiteParameter(name, System.Data.DbType.DateTime)
                {
                    Value = value
                };
            }
            else
            {
                return new SqlParameter(name, System.Data.DbType.DateTime)
                {
                    Value = value
                };
            }
        }
    }
}
