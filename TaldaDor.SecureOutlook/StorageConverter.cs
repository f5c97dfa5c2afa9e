/*
 * Keeps the add-in's SQLite storage file in step with the schema version the registered converters
 * can produce. The highest target version among the converters is computed once at construction.
 * NeedUpgrade and NeedReplace compare it with the version read from the file, which is reopened on
 * every check. Upgrade applies converters one step at a time until the file reaches that version,
 * falling back to a replacement by the last registered converter when no step matches, and Replace
 * performs that replacement directly.
 */
using TaldaDor.SecureOutlook.Domain;
using TaldaDor.SecureOutlook.Properties;
using TaldaDor.SecureOutlook.SQLiteDomain.Converters.FromV5;
using System;
using System.Linq;
using System.Data.SQLite;
using NLog;
using System.Collections.Generic;

namespace TaldaDor.SecureOutlook
{
    public class StorageConverter
    {
        private List<IStorageVersionConverter> _storageConverters;
        private int _lastVersion;
        private string _storagePath; 
        private Logger _logger;

        public StorageConverter(string storagePath)
        {
            _storagePath = storagePath;
            _storageConverters = new List<IStorageVersionConverter>();
            _logger = LogManager.GetCurrentClassLogger();
            
            // The list must be filled first: getLastVersion takes Max over it, which throws
            // InvalidOperationException on an empty list.
            initStorageUpdaterList(_storageConverters);
            _lastVersion = getLastVersion(_storageConverters);
        }

        /// <summary>
        /// Indica se lo storage interno deve essere aggiornato (conversione tra diversi schemi di dati)
        /// </summary>
        /// <returns>Restituisce TRUE se è richiesto l'aggiornamento, FALSE a rigaurdo altrimenti</returns>
        public bool NeedUpgrade()
        {
            return conversionRequired();
        }

        /// <summary>
        /// Indica se lo storage interno deve essere sostituito (versione presente superiore a quella prevista)
        /// </summary>
        public bool NeedReplace()
        {
            return replaceRequired();
        }

        public void Upgrade()
        {
            _logger.Info("E' richiesto l'aggiornamento dello storage interno");
            bool replaceFile = false;
            // The version is re-read from the file on each pass, so every converter's Upgrade must
            // raise the stored version; the loop ends once the version reaches _lastVersion or
            // after a replacement.
            while (!replaceFile && conversionRequired())
            {
                int currentVersion = getCurrentVersion(_storagePath);
                _logger.Debug("Recupero converter corrispondente alla versione attuale: {0}", currentVersion);
                IStorageVersionConverter storageConverter = getVersionConverter(currentVersion);
                if (storageConverter != null)
                {
                    _logger.Debug("Individuato converter - Versione attuale: {0}, Versione finale: {1}", storageConverter.GetInitialStorageVersion(), storageConverter.GetTargetStorageVersion());
                    storageConverter.Upgrade();
                }
                else
                {
                    _logger.Debug("Non è stato possibile recuperare convertitore versione corrente");
                    _logger.Debug("Forzatura verso ultima versione");
                    // No converter applies to the current version, so the file is overwritten by
                    // the last registered converter and the loop stops without checking the
                    // version again.
                    storageConverter = getLastVersionConverter();
                    storageConverter.Replace();
                    replaceFile = true;
                }
            }
        }

        public void Replace()
        {
            _logger.Info("Sostituzione storage corrente con ultima versione");
            IStorageVersionConverter storageConverter = getLastVersionConverter();
            // The null check covers an empty converter list, in which case nothing happens.
            if(storageConverter != null)
            {
                _logger.Debug("Recuperato converter - Versione iniziale: {0}, Versione finale: {1}", storageConverter.GetInitialStorageVersion(), storageConverter.GetTargetStorageVersion());
                storageConverter.Replace();
            }
        }

        protected void initStorageUpdaterList(List<IStorageVersionConverter> updaterList)
        {
            updaterList.Add(new V6StorageVersionConverter(_storagePath, Resources.outlook_v6, _logger));
        }

        /// <summary>
        /// Opens a fresh data access object for each read and destroys it afterwards, so every
        /// NeedUpgrade call, NeedReplace call and loop pass reads the file anew.
        /// </summary>
        private int getCurrentVersion(string storagePath)
        {
            SqlLiteDataAccess dataAccess = new SqlLiteDataAccess(storagePath);
            int version = dataAccess.GetStorageVersion();
            dataAccess.Destroy();
            return version;
        }

        private int getLastVersion(List<IStorageVersionConverter> updaterList)
        {
            return updaterList.Select(x => x.GetTargetStorageVersion()).Max();
        }

        private bool conversionRequired()
        {
            return _lastVersion > getCurrentVersion(_storagePath);
        }

        private bool replaceRequired()
        {
            return _lastVersion < getCurrentVersion(_storagePath);
        }

        /// <summary>
        /// Picks the first registered converter whose initial and target versions are both at least
        /// the given version; e.g. a converter from 5 to 6 is chosen for version 5 or 4, but none
        /// is chosen for version 7.
        /// </summary>
        private IStorageVersionConverter getVersionConverter(int version)
        {
            return _storageConverters.Where(x => x.GetInitialStorageVersion() >= version &&
                                                 x.GetTargetStorageVersion() >= version)
                                     .FirstOrDefault();
        }

        /// <summary>
        /// Last in registration order, which is not necessarily the one with the highest target
        /// version.
        /// </summary>
        private IStorageVersionConverter getLastVersionConverter()
        {
            return _storageConverters.LastOrDefault();
        }
    }
}
