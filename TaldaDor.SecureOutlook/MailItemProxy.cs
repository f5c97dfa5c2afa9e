/*
 * Wraps an Outlook MailItem COM object behind a small set of pass-through members. An optional
 * read-only flag makes the HTMLBody and Subject setters throw. MailItemProperties is a plain
 * holder of folder, account, store and entry identifiers. Dispose releases the wrapped COM
 * reference through Utils.ReleaseCOMObject, so the proxy owns that reference.
 */
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;
using System;
using System.Runtime.InteropServices;

namespace TaldaDor.SecureOutlook
{
    public class MailItemProperties
    {
        public string ParentFolderId { get; set; }
        public string ParentFolderName { get; set; }
        public string Account { get; set; }
        public string StoreId { get; set; }
        public string EntryId { get; set; }
        public string FullPath { get; set; }
    }

    public class MailItemProxy : IDisposable
    {
        private MailItem _mailItem = null;
        private bool _readOnly = false;
        public MailItemProxy(MailItem mailItem, bool readOnly=false)
        {
            _mailItem = mailItem;
            _readOnly = readOnly;
        }

        /// <summary>
        /// Returns the wrapped object itself, the same reference that Dispose later releases.
        /// </summary>
        public MailItem Reference
        {
            get { return _mailItem; }
        }
        public string EntryID
        {
            get
            {
                return _mailItem.EntryID;
            }
        }
        public string StoreID
        {
            get
            {
                string storeId = null;
                // Parent is cast to a folder, and the cast throws InvalidCastException if it is
                // anything else. The folder reference is released right after StoreID is read, so
                // no extra COM reference is kept.
                MAPIFolder folder = (MAPIFolder)(_mailItem.Parent);
                storeId = folder.StoreID;
                Utils.ReleaseCOMObject(ref folder);

                return storeId;
            }
        }

        public string HTMLBody
        {
            get
            {
                return _mailItem.HTMLBody;
            }
            set
            {
                if (_readOnly) throw new Exception("ReadOnly mail item");
                _mailItem.HTMLBody = value;
            }
        }
        public string Subject
        {
            get
            {
                return _mailItem.Subject;
            }
            set
            {
                if (_readOnly) throw new Exception("ReadOnly mail item");
                _mailItem.Subject = value;
            }
        }
        public void Save()
        {
            _mailItem.Save();
        }
        public bool Saved
        {
            get
            {
                return _mailItem.Saved;
            }
        }
        public string MessageClass
        {
            get
            {
                return _mailItem.MessageClass;
            }
            // No read-only check here, unlike HTMLBody and Subject.
            set
            {
                _mailItem.MessageClass = value;
            }
        }

        public void Close(OlInspectorClose closeAction)
        {
            _mailItem.Close(closeAction);
        }

        /// <summary>
        /// Returns a new, unwrapped MailItem, so releasing it is up to the caller.
        /// </summary>
        public MailItem Reply()
        {
            return _mailItem.Reply();
        }
        public MailItem ReplyAll()
        {
            return _mailItem.ReplyAll();
        }
        public MailItem Forward()
        {
            return _mailItem.Forward();
        }
        public void Dispose()
        {
            Utils.ReleaseCOMObject(ref _mailItem);
        }
    }
}
