/*
 * Converts a SQLite storage file from version 5 to version 6, starting from an empty version 6
 * database image held in memory. Upgrade writes that image beside the storage and attaches the old
 * file to it. It then copies the columns each table has in both versions, overwrites the storage
 * with the result and deletes the temporary file. Replace only overwrites the storage with the
 * image, so nothing of the old data is kept. execute and query are the only code that runs
 * commands on the connection.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using TaldaDor.SecureOutlook.Domain;

namespace TaldaDor.SecureOutlook.SQLiteDomain.Converters.FromV5
{
    /// <summary>
    /// Brings a version 5 storage to version 6; Replace puts the empty version 6 database in place
    /// of any storage.
    /// </summary>
    public class V6StorageVersionConverter : IStorageVersionConverter
    {
        private string _storagePath;
        private byte[] _v6Database;
        private Logger _logger;

        public V6StorageVersionConverter(string storagePath, byte[] v6Database, Logger logger)
        {
            _storagePath = storagePath;
            _v6Database = v6Database;
            _logger = logger;
        }

        public int GetInitialStorageVersion()
        {
            return 5;
        }

        public int GetTargetStorageVersion()
        {
            return 6;
        }

        /// <summary>
        /// Copies the rows of the tables and columns both versions share into an empty version 6
        /// database, which then takes the place of the storage; MetaData keeps the new version.
        /// </summary>
        public void Upgrade()
        {
            _logger.Info("Aggiornamento storage dalla versione {0} alla versione {1}", GetInitialStorageVersion(), GetTargetStorageVersion());
            // The temporary file is the storage path with ".v6" appended, for example "outlook.db"
            // becomes "outlook.db.v6"; a file already there is overwritten.
            string upgradePath = _storagePath + ".v" + GetTargetStorageVersion();
            File.WriteAllBytes(upgradePath, _v6Database);
            using (SQLiteConnection connection = new SQLiteConnection(String.Format("DataSource=\"{0}\";", upgradePath)))
            {
                connection.Open();
                // Attaching the old storage under the schema name "old" lets one connection read
                // both files; the path is bound as the @Path parameter.
                execute(connection, "ATTACH DATABASE @Path AS old", _storagePath);
                // Tables are listed from the new schema, so a table that only the old storage has
                // is not copied. MetaData is excluded so the image's own version row survives.
                foreach (string table in query(connection, "SELECT name FROM main.sqlite_master WHERE type='table' AND name NOT LIKE 'sqlite_%' AND name<>'MetaData'", 0))
                {
                    string columns = string.Join(",", query(connection, "PRAGMA main.table_info([" + table + "])", 1)
                                                          .Intersect(query(connection, "PRAGMA old.table_info([" + table + "])", 1))
                                                          .Select(x => "[" + x + "]"));
                    if (columns.Length > 0)
                    {
                        _logger.Debug("Copia tabella {0}: {1}", table, columns);
                        // Columns that only the new schema has take their default values.
                        execute(connection, "INSERT INTO main.[" + table + "](" + columns + ") SELECT " + columns + " FROM old.[" + table + "]", null);
                    }
                }
                execute(connection, "DETACH DATABASE old", null);
            }
            // The copy runs after the using block has closed the connection, and overwrite is true
            // so the storage file is replaced in place.
            File.Copy(upgradePath, _storagePath, true);
            File.Delete(upgradePath);
        }

        public void Replace()
        {
            _logger.Info("Sostituzione storage con database vuoto versione {0}", GetTargetStorageVersion());
            File.WriteAllBytes(_storagePath, _v6Database);
        }

        private void execute(SQLiteConnection connection, string commandText, string path)
        {
            using (SQLiteCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = commandText;
                if (path != null)
                    cmd.Parameters.AddWithValue("Path", path);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Collects the value at the given ordinal from every row as a string; Convert.ToString
        /// turns a DBNull into an empty string.
        /// </summary>
        private List<string> query(SQLiteConnection connection, string commandText, int ordinal)
        {
            List<string> result = new List<string>();
            using (SQLiteCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = commandText;
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                        result.Add(Convert.ToString(reader.GetValue(ordinal)));
                }
            }
            return result;
        }
    }
}
