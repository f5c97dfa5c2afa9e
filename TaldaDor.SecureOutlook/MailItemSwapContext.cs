/*
 * Carries per-mail-item state in settable properties with no validation or logic, so nothing here
 * keeps flags such as ReceivedMessage and OutgoingMessage consistent.
 */
using TaldaDor.Proxy.Dto.Response;
using System;
using System.Web;
using TaldaDor.Proxy;
using TaldaDor.Proxy.Dto.Enums;
using TaldaDor.SecureOutlook.Controls;
using NLog;

namespace TaldaDor.SecureOutlook
{
    public class MailItemSwapContext
    {
        public bool EncryptedEmail { get; set; }
        public string DalvovioAccount { get; set; }
        /// <summary>
        /// Defaults to 0 until set, as ParentMessageId does.
        /// </summary>
        public long MessageId { get; set; }
        public bool ReceivedMessage { get; set; }
        public bool OutgoingMessage { get; set; }
        public string EMailAccount { get; set; }
        public long ParentMessageId { get; set; }
        public SubmissionMailRequest SubmissionRequest { get; set; }
        public bool IsOpenedDraft { get; set; }
        public String ParentEmailEntryId { get; set; }
        public String ParentEmailStoreId { get; set; }
        public bool LoginDialogSuspended { get; set; }
    }
}
