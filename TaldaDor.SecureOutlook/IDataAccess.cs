using System;
using System.Collections.Generic;
using TaldaDor.SecureOutlook.Domain;

namespace TaldaDor.SecureOutlook 
{
    /// <summary>
    /// Storage for requests, associations, templates, decrypted bodies and personal settings. It
    /// also exposes a storage version and transaction control.
    /// </summary>
    public interface IDataAccess 
    {
        List<MetaData> GetMetaDatas();
        int GetStorageVersion();

        /// <summary>
        /// Returns the id of the new request, which the other request methods take as their key.
        /// </summary>
        Int64 AddSubmissionMailRequest(
                        String mailId,
                        String dalvovioAccount,
                        String emailAccount,
                        String authToken,
                        Boolean encryption,
                        String status,
                        Boolean hasAttachements,
                        DateTime creationDate,
                        long? parentMessageId);

        SubmissionMailRequest GetSubmissionMailRequest(Int64 requestId);
        SubmissionMailRequest GetLastSubmissionMailByMailEntryId(string mailId);
        void UpdateSubmissionMailRequest(Int64 requestId, String status, String mailId);
        void DeleteSubmissionMailRequest(Int64 requestId);
        /// <summary>
        /// By default lists only requests in the ENQUEUED state.
        /// </summary>
        List<SubmissionMailRequest> GetSubmissionMailRequests(String status = SubmissionMailRequestStatus.ENQUEUED);
        Boolean SubmissionMailRequestExists(Int64 requestId);
        Int32 GetSubmissionMailRequestsCount(String status = SubmissionMailRequestStatus.ENQUEUED);
        Int32 GetActiveSubmissionMailRequestsCount(String dalvovioAccount);
        void SetSubmissionMailRequestErrors(Int64 requestId, List<MessageError> errors);
        void ClearSubmissionMailRequestErrors(Int64 requestId);
        List<MessageError> GetSubmissionMailRequestErrors(Int64 requestId);
        void SetSubmissionMailRequestProperties(Int64 requestId, List<SubmissionMailRequestProperty> properties);
        List<SubmissionMailRequestProperty> GetSubmissionMailRequestProperties(Int64 requestId);
        void ClearSubmissionMailRequestProperties(Int64 requestId);
        void SetSubmissionMailRequestAttachments(Int64 requestId, List<SubmissionMailRequestAttachment> attachments);
        List<SubmissionMailRequestAttachment> GetSubmissionMailRequestAttachments(Int64 requestId);
        void ClearSubmissionMailRequestAttachments(Int64 requestId);
        
        /// <summary>
        /// Adds new association to database
        /// </summary>
        /// <param name="emailAccount">outlook email</param>
        /// <param name="dalvovioAccount">taldador account</param>
        /// <param name="token">taldador token to access api</param>
        /// <param name="singleSignOn">true if was automatic sign on, false in anothe way</param>
        /// <param name="firstName">user first name</param>
        /// <param name="lastName">user last name</param>
        /// <param name="language">user preferred language</param>
        void AddAccountAssociation(String emailAccount,
                                    String dalvovioAccount,
                                    String token,
                                    Boolean singleSignOn,
                                    String firstName,
                                    String lastName,
                                    String language);
        void UpdateAccountAssociation(String emailAccount, String dalvovioAccount, String token, Boolean singleSignOn, String firstName, String lastName, String language);
        AccountAssociation  GetAccountAssociation( String emailAccount );
        void DeleteAccountAssociation(String emailAccount);

        List<AccountAssociation> GetAccountAssociations();

        /// <summary>
        /// Templates are stored per account and type; ClearAccountTemplates takes no type.
        /// </summary>
        void SetAccountTemplates( String dalvovioAccount, List<Template> templates, String templateType );
        List<Template> GetAccountTemplates( String dalvovioAccount, String templateType );
        void ClearAccountTemplates( String dalvovioAccount );

        /// <summary>
        /// Bodies are keyed by the pair of entry id and store id.
        /// </summary>
        void AddDecryptedEmail(String mailEntryId, String storeId, string mailBody);
        void RemDecryptedEmail(String mailEntryId, string storeId);
        DecryptedEmail GetDecryptedEmail(String mailEntryId, string storeId);
        List<DecryptedEmail> GetDecryptedEmails();

        #region Gestión de configuraciones personales
        /// <summary>
        /// Crea un registro de PersonalConfiguration
        /// </summary>
        /// <param name="personalConfig">Registro con los datos a insertar</param>
        void CreatePersonalConfiguration(PersonalConfiguration personalConfig);

        /// <summary>
        /// Detecta si ya existe el cononjunto definido por (Account, Name, Type) para PersonalConfiguration
        /// </summary>
        /// <param name="account">cuenta asociada a la PersonalConfiuguration</param>
        /// <param name="name">Nombre de la PersonalConfiuguration</param>
        /// <param name="type">Tipo de la PersonalConfiuguration</param>
        /// <returns>true si existe, false en caso contrario</returns>
        Boolean ExistsPersonalConfiguration(String account, String name, String type);

        /// <summary>
        /// Actualiza los datos de una configuración personal
        /// </summary>
        /// <param name="personalConfig">datos a actualizar</param>
        void UpdatePersonalConfiguration(PersonalConfiguration personalConfig);

        /// <summary>
        /// Elimina un registro de  configuración personal
        /// </summary>
        /// <param name="id">identificador ded la configuración</param>
        void DeletePersonalConfiguration( Int64 id );

        /// <summary>
        /// Lee un registro de PersonalConfigration en base al conjunto definido por (Account, Name, Type)
        /// </summary>
        /// <param name="account">cuenta asociada a la PersonalConfiuguration</param>
        /// <param name="name">Nombre de la PersonalConfiuguration</param>
        /// <param name="type">Tipo de la PersonalConfiuguration</param>
        PersonalConfiguration ReadPersonalConfiguration(String account, String name, String type);

        /// <summary>
        /// obtiene un listado de las configuraciones pesonales disponibles para la cuenta proporcionada
        /// </summary>
        /// <param name="account">cuenta para la que se desean ver sus configuraciones personales</param>
        /// <param name="type">tipo de personalización</param>
        /// <returns>listado con personalizaciones existentes</returns>
        List<PersonalConfiguration> GetPersonalConfigurations( String account, String type, bool onlyActive );

        #endregion


        #region Gestión de de transacceiones
        /// <summary>
        /// Indica que se comienza una transacción
        /// </summary>
        void StartTransaction();
        void Commit();
        void Rollback();
        #endregion
        

        void Destroy();
    }

    /// <summary>
    /// Names of the request property entries. The first five match the keys used by
    /// SubmissionMailRequest's accessors.
    /// </summary>
    public static class SubmissionMailRequestProps
    {

        public const String PROP_ACCESS = "MESSAGE_ACCESS";
        public const String PROP_TEMPLATE = "MESSAGE_TEMPLATE";
        public const String PROP_TEMPLATE_DATA = "MESSAGE_TEMPLATE_DATA";
        public const String PROP_PERSONAL_KEY = "PERSONAL_KEY";
        public const String PROP_PERSONAL_KEY_HINT = "PERSONAL_KEY_HINT";
        public const String PROP_ENCRYPTED = "ENCRYPTED";    
        public const String PROP_DRAFT_GUID = "DRAFTGUID";
        public const String PROP_SUBMITTED_EMAIL = "SUBMITTED";
        public const String PROP_PHONE_NUMBERS = "PHONE_NUMBERS";

    }
    /// <summary>
    /// Request status values as stored. DRAFT is stored as "SAVED".
    /// </summary>
    public static class SubmissionMailRequestStatus
    {
        public const String ERROR = "ERROR";
        public const String ENQUEUED = "ENQUEUED";
        public const String DEQUEUED = "DEQUEUD";
        public const String SENT = "SENT";
        public const String DRAFT = "SAVED";
    }
}
