/*
 * Brings the token database schema up to version 8 by running raw SQL in order. When querying
 * SchemaInfoes fails, EnsureDbExists creates that table with a version-1 row. ApplyMigrations then
 * reads the highest recorded version, runs the scripts for each later version and records each
 * one. The constructor builds the scripts for SQLite or SQL Server, chosen from the connection
 * type of the context passed to it. EnsureDbExists must run before ApplyMigrations, as
 * CcDbContext.Initialize does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity.Core;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Linq;

namespace Dalrivex.DesignAtoms.Data
{
    /// <summary>
    /// !!! You need to update script of database structure (ccdb_sqlite.sqlite) and script of empty database (ccdb.sqlite) after each modification! 
    /// </summary>
    public class CcDatabaseInitializer
    {
        /// <summary>
        /// Highest version that has a script. Raising it needs a matching MigrationVersionN
        /// registered in the constructor, or ApplyMigrations will not find the key.
        /// </summary>
        private const int _requiredDatabaseVersion = 8;
        private readonly CcDbContext _db;

        /// <summary>
        /// Each MigrationVersionN adds key N to Migrations. Dictionary.Add throws on a duplicate
        /// key, so each version can be registered only once.
        /// </summary>
        public CcDatabaseInitializer(CcDbContext db)
        {
            _db = db;
            Migrations = new Dictionary<int, IList>();
            MigrationVersion2();
            MigrationVersion3();
            MigrationVersion4();
            MigrationVersion5();
            MigrationVersion6();
            MigrationVersion7();
            MigrationVersion8();
        }

        /// <summary>
        /// Works upward from the stored maximum: a database at version 5 runs the scripts for 6, 7
        /// and 8 and saves a SchemaInfo row after each one. Because each version is saved on its
        /// own, a failure partway leaves the earlier versions recorded, and a later call resumes
        /// after them. Migrations has no entry for version 1, so an empty SchemaInfoes table ends
        /// in KeyNotFoundException; EnsureDbExists supplies the version-1 row.
        /// </summary>
        public void ApplyMigrations(CcDbContext db)
        {
            var migrationVersion = 0;
            if (db.SchemaInfoes.Any())
            {
                migrationVersion = db.SchemaInfoes.Max(x => x.Version);
            }

            while (migrationVersion < _requiredDatabaseVersion)
            {
                migrationVersion++;
                // Each entry is typed as IList, and the foreach casts every item to string; this
                // holds because only List<string> values are added.
                foreach (string sql in Migrations[migrationVersion])
                {
                    db.Database.ExecuteSqlCommand(sql);
                }

                db.SchemaInfoes.Add(new SchemaInfo {Version = migrationVersion});
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Maps a schema version to the SQL statements that take the database from the previous
        /// version to that one.
        /// </summary>
        private Dictionary<int, IList> Migrations { get; set; }

        /// <summary>
        /// Creates the version table and marks the database as version 1. Only SQLite and SQL
        /// Server connections get a statement.
        /// </summary>
        private void InitDatabase()
        {
            string sql = null;
            if (_db.Database.Connection is SQLiteConnection)
            {
                sql =
                    "CREATE TABLE \"SchemaInfoes\" (\"Id\" INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL , \"Version\" INTEGER)";
            }
            else if (_db.Database.Connection is SqlConnection)
            {
                sql =
                    "CREATE TABLE \"SchemaInfoes\" (\"Id\" INTEGER IDENTITY(1,1) NOT NULL , \"Version\" INTEGER)";
            }

            _db.Database.ExecuteSqlCommand(sql);
            _db.SchemaInfoes.Add(new SchemaInfo {Version = 1});
            _db.SaveChanges();
        }


        private void MigrationVersion2()
        {
            var ss = new List<string>();
            if (_db.Database.Connection is SQLiteConnection)
            {
                ss.Add(
                    "CREATE TABLE \"Tokens\" (\"Id\" INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL , \"TokenId\" TEXT, \"UserId\" TEXT, \"ExpireTime\" TEXT)");
            }
            else if (_db.Database.Connection is SqlConnection)
            {
                ss.Add(
                    "CREATE TABLE \"Tokens\" (\"Id\" INTEGER Identity(1,1)  NOT NULL , \"TokenId\" NVARCHAR(200), \"UserId\" NVARCHAR(200), \"ExpireTime\" DateTime)");
            }

            Migrations.Add(2, ss);
        }

        private void MigrationVersion3()
        {
            var ss = new List<string>();
            if (_db.Database.Connection is SQLiteConnection)
            {
                ss.Add("ALTER TABLE \"Tokens\" ADD COLUMN \"OriginalSeconds\" INTEGER");
            }
            else if (_db.Database.Connection is SqlConnection)
            {
                ss.Add("ALTER TABLE \"Tokens\" ADD \"OriginalSeconds\" INTEGER");
            }

            Migrations.Add(3, ss);
        }

        /// <summary>
        /// The same statement is used for both databases. It fills the NULLs left in rows created
        /// before version 3, because Token.OriginalSeconds is a non-nullable int.
        /// </summary>
        private void MigrationVersion4()
        {
            var ss = new List<string>
            {
                "UPDATE \"Tokens\" SET \"OriginalSeconds\" = 0 WHERE \"OriginalSeconds\" IS NULL"
            };

            Migrations.Add(4, ss);
        }

        private void MigrationVersion5()
        {
            var ss = new List<string>();
            if (_db.Database.Connection is SQLiteConnection)
            {
                ss.Add("ALTER TABLE \"Tokens\" ADD COLUMN \"UpdateOnCall\" INTEGER DEFAULT 0");
            }
            else if (_db.Database.Connection is SqlConnection)
            {
                ss.Add("ALTER TABLE \"Tokens\" ADD \"UpdateOnCall\" BIT DEFAULT 0");
            }

            Migrations.Add(5, ss);
        }

        private void MigrationVersion6()
        {
            var ss = new List<string>();
            if (_db.Database.Connection is SQLiteConnection)
            {
                ss.Add("ALTER TABLE \"Tokens\" ADD COLUMN \"UserData\" Text DEFAULT NULL");
            }
            else if (_db.Database.Connection is SqlConnection)
            {
                ss.Add("ALTER TABLE \"Tokens\" ADD \"UserData\" NVARCHAR(200) DEFAULT NULL");
            }

            Migrations.Add(6, ss);
        }

        private void MigrationVersion7()
        {
            var ss = new List<string>();
            if (_db.Database.Connection is SQLiteConnection)
            {
                ss.Add("ALTER TABLE \"Tokens\" ADD COLUMN \"AdditionalUserId\" Text DEFAULT NULL");
            }
            else if (_db.Database.Connection is SqlConnection)
            {
                ss.Add("ALTER TABLE \"Tokens\" ADD \"AdditionalUserId\" NVARCHAR(200) DEFAULT NULL");
            }

            Migrations.Add(7, ss);
        }

        private void MigrationVersion8()
        {
            var ss = new List<string>();
            if (_db.Database.Connection is SQLiteConnection)
            {
                ss.Add("CREATE TABLE \"ApplicationInfo\" (\"Id\" INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL , \"LastNotificationTime\" TEXT)");
            }
            else if (_db.Database.Connection is SqlConnection)
            {
                ss.Add("CREATE TABLE \"ApplicationInfo\" (\"Id\" INTEGER IDENTITY(1,1) NOT NULL , \"LastNotificationTime\" DateTime)");
            }

            Migrations.Add(8, ss);
        }

        /// <summary>
        /// The first read of SchemaInfoes fails with EntityCommandExecutionException when the table
        /// does not exist, and only that case leads to InitDatabase. The loaded value is not used.
        /// </summary>
        public void EnsureDbExists()
        {
            try
            {
                var version = _db.SchemaInfoes.First();
            }
            catch (EntityCommandExecutionException)
            {
                InitDatabase();
            }
        }
    }
}
