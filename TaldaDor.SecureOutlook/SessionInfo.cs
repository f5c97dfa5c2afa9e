/*
 * Holds one signed-in session: its token, the Outlook address it belongs to, the account data from
 * the server and the message and file templates. The constructor fills the account data and
 * templates through Update, which keeps its own copies of the template lists. The copy constructor
 * therefore shares the account data object but not the lists. Check and CreateProxy rely on
 * ThisAddIn's static sessions manager, endpoint and key, together with this token.
 */
using NLog;
using System;
using System.Collections.Generic;
using TaldaDor.Proxy;
using TaldaDor.Proxy.Dto.Response;
using Template = TaldaDor.SecureOutlook.Domain.Template;

namespace TaldaDor.SecureOutlook
{
    /// <summary>
    /// A TaldaDor session bound to one Outlook e-mail account: token, account data and templates.
    /// </summary>
    public class SessionInfo
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private AccountData _accountData;
        private bool _temporary;

        public SessionInfo(SessionInfo session)
            : this(session.Token, session.EmailAccount, session._accountData, session.MessageTemplates, session.FileTemplates, session.RequireValidation, session._temporary)
        {
            // LogoutDisabled is not a constructor parameter, so it is copied here on its own.
            LogoutDisabled = session.LogoutDisabled;
        }

        public SessionInfo(string token, string emailAccount, AccountData accountData, List<Template> messageTemplates, List<Template> fileTemplates, bool requireValidation, bool temporary)
        {
            Token = token;
            EmailAccount = emailAccount;
            _temporary = temporary;
            Update(accountData, messageTemplates, fileTemplates, requireValidation);
        }

        public string Token { get; private set; }

        public string EmailAccount { get; set; }

        /// <summary>
        /// Null when the session has no account data.
        /// </summary>
        public string DalvovioAccount { get { return _accountData != null ? _accountData.Username : null; } }

        public List<Template> MessageTemplates { get; private set; }

        public List<Template> FileTemplates { get; private set; }

        public AccountPermissions Permissions { get { return _accountData != null ? _accountData.Permissions : null; } }

        /// <summary>
        /// Only the token decides; a session built with a null token counts as not authenticated.
        /// </summary>
        public bool IsAuthenticated { get { return Token != null; } }

        public bool RequireValidation { get; set; }

        public bool LogoutDisabled { get; set; }

        public DalvovioRestApiProxy CreateProxy()
        {
            return new DalvovioRestApiProxy(ThisAddIn.WebApiEndPoint, ThisAddIn.WebApiKey, Token, false);
        }

        /// <summary>
        /// True while the server accepts the token (a session it rejects is dropped); data taken from the cache is refreshed first.
        /// </summary>
        public bool Check()
        {
            try
            {
                // A false answer from CheckSession, or an exception from it or from
                // ValidateSession, makes the result false; an exception is logged with the
                // address.
                if (!ThisAddIn.SessionsManager.CheckSession(EmailAccount))
                    return false;
                if (RequireValidation)
                    ThisAddIn.SessionsManager.ValidateSession(EmailAccount);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Verifica sessione fallita: {0}", EmailAccount);
                return false;
            }
        }

        /// <summary>
        /// Replaces account data, templates and the validation flag together. Null template lists
        /// become empty lists, so MessageTemplates and FileTemplates are never null. Copying the
        /// lists means later changes to the caller's lists do not reach this session.
        /// </summary>
        public void Update(AccountData accountData, List<Template> messageTemplates, List<Template> fileTemplates, bool requireValidation)
        {
            _accountData = accountData;
            MessageTemplates = messageTemplates != null ? new List<Template>(messageTemplates) : new List<Template>();
            FileTemplates = fileTemplates != null ? new List<Template>(fileTemplates) : new List<Template>();
            RequireValidation = requireValidation;
        }
    }
}
