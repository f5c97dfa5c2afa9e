/*
 * Saves and loads personal configurations, identified by account, name and type, through
 * IDataAccess, and stores the attached Template as JSON next to its id and name.
 * StorePersonalConfiguration validates the configuration and flattens the template into
 * TemplateId, TemplateDescription and TemplateData. It then inserts or updates the record inside
 * one transaction. LoadPersonalConfiguration reads the record back, rebuilds Template from the
 * JSON, and checks that its Id and Name agree with the flattened columns.
 */
using TaldaDor.SecureOutlook.Managers;
using TaldaDor.SecureOutlook.Domain;
using Newtonsoft.Json;
using System;

namespace TaldaDor.SecureOutlook.Managers
{
    public class PersonalConfigurationRegistry
    {
        /// <summary>
        /// Reserved configuration names and type values for callers; the methods here accept them
        /// as ordinary strings.
        /// </summary>
        public const  string PredefinedConfigurationName = "#BBPredefinedConfiguration";
        public const string LastConfigurationName = "#BBLastConfiguration";
        public const string TextConfigurationType = "TEXT";
        public const string FileConfigurationType = "FILE";

        private IDataAccess DataAccess { get; set; }
        private NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public PersonalConfigurationRegistry(IDataAccess dataAccess)
        {
            this.DataAccess = dataAccess;
        }

        public void StorePersonalConfiguration(PersonalConfiguration newConfig)
        {
            log.Info("Richiesta di salvataggio configurazione Account:{0} Name:{1} Type:{2}", newConfig.DalvovioAccount, newConfig.Name, newConfig.Type);
            // An incomplete configuration throws ArgumentException from outside the try, so no
            // transaction is started and nothing is rolled back.
            if (newConfig.IsComplete(false))
            {
                try
                {
                    //valorizzo data del template
                    log.Debug("Valorizzazione proprietà template");
                    // When there is no Template, the three template columns keep whatever values
                    // newConfig already carries.
                    if (newConfig.Template != null)
                    {
                        newConfig.TemplateId = newConfig.Template.Id;
                        newConfig.TemplateDescription = newConfig.Template.Name;
                        // ReferenceLoopHandling.Serialize makes Json.NET write members that point
                        // back to earlier objects instead of raising an error when it meets a
                        // loop.
                        newConfig.TemplateData = JsonConvert.SerializeObject(newConfig.Template,
                                                    new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Serialize});
                    }

                    //la configurazione esiste?
                    log.Debug("Verifica presenza configurazione");
                    this.DataAccess.StartTransaction();
                    // The lookup uses the same account, name and type that
                    // LoadPersonalConfiguration uses, so storing the same triple a second time
                    // updates the record instead of creating a duplicate.
                    PersonalConfiguration existingConfig = DataAccess.ReadPersonalConfiguration(newConfig.DalvovioAccount, newConfig.Name, newConfig.Type);

                    if (existingConfig != null)
                    {
                        //la configurazione esiste
                        log.Debug("Configurazione già esistente: aggiornamento");
                        // Copying the stored Id onto newConfig makes the update target the
                        // existing record.
                        newConfig.Id = existingConfig.Id;
                        DataAccess.UpdatePersonalConfiguration(newConfig);
                        log.Info("Configurazione esistente aggiornata");
                    }
                    else
                    {
                        //la configurazione non esiste
                        log.Debug("Configurazione non esistente: creazione");
                        DataAccess.CreatePersonalConfiguration(newConfig);
                        log.Info("Configurazione creata");
                    }

                    this.DataAccess.Commit();
                  
                }
                catch(Exception ex)
                {
                    // Storage failures are logged and rolled back but not rethrown, so the caller
                    // returns normally.
                    log.Error(ex, "Errore durante salvataggio configurazione");
                    this.DataAccess.Rollback();
                }
            }
            else
            {
                log.Error("Configurazione non valida");
                throw new ArgumentException("La configurazione specificata non è valida");
            }
        }

        /// <summary>
        /// Recupera la configurazione specificata
        /// </summary>
        public PersonalConfiguration LoadPersonalConfiguration(string account, string name, string type)
        {
            try
            {
                log.Info("Caricamento configurazione Account:{0} Name:{1} Type:{2}",account, name, type);

                //verifico i parametri
                if (String.IsNullOrEmpty(account) || String.IsNullOrEmpty(name) || String.IsNullOrEmpty(type))
                {
                    throw new ArgumentException("Impossibile recuperare configurazione: uno dei parametri dalvovioAccount, name e type \r\n\t\t\t\t\t  risulta non essere valorizzato");
                }

                //Se la configurazione non viene trovata la variabile rimane a null
                log.Debug("Lettura configurazione dallo storage");
                PersonalConfiguration config = this.DataAccess.ReadPersonalConfiguration(account, name, type);

                //deserializzo il json per estrapolare l'oggetto Template che voglio pre-caricare (eventualmente)
                if(config != null)
                {
                    // A null result, for example when TemplateData holds the JSON literal null,
                    // raises the "Impossibile caricare template" error below.
                    config.Template = JsonConvert.DeserializeObject<Template>(config.TemplateData);

                    //Verifico la correttezza della deserializzazione per accertarmi se questa abbia avuto successo o meno
                    if (config.Template != null)
                    {
                        //Verifico inoltre la coerenza tra le proprietà del template armazzato negli attributi della classe PersonalConfiguration e quelle dell'oggetto deserializzato
                        if (config.Template.Id != config.TemplateId || config.Template.Name != config.TemplateDescription)
                            throw new Exception("Template non corrispondente a quanto presente nelle proprietà della configurazione");
                    }
                    else
                    {
                        throw new Exception("Impossibile caricare template");
                    }
                }

                // A configuration that is not found is not an error: config stays null, the log
                // shows KO and null is returned.
                log.Debug("Configurazione caricata. Esito: {0}", config!=null?"OK":"KO");

                return config;
            }
            catch(Exception ex)
            {
                log.Error(ex, "Errore durante caricamento configurazione");
           
                // Every failure in this method, the parameter check included, reaches the caller
                // as a plain Exception with the original as InnerException.
                throw new Exception("Impossibile recuperare la configurazione indicata", ex);
            }

        }
    }
}
