// Stand-in for the mail client that hosts the add-in: its accounts, stores, folders and items, kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Outlook;

namespace Microsoft.Office.Stub
{
    public class NameSpaceObject : NameSpace
    {
        internal readonly List<AccountObject> AccountList = new List<AccountObject>();

        internal NameSpaceObject(ApplicationClass application) { Application = application; }

        public ApplicationClass Application { get; }
        public object Parent => Application;
        public Accounts Accounts => new AccountsObject(AccountList);
        public Recipient CurrentUser => AccountList.Count > 0 ? AccountList[0].CurrentUser : null;

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            // The first account's store is used, and an empty account list throws
            // ArgumentOutOfRangeException. Outlook uses the session's default store instead.
            return AccountList[0].DeliveryStore.GetDefaultFolder(FolderType);
        }

        public dynamic GetItemFromID(string EntryIDItem, object EntryIDStore = null)
        {
            // The search covers only each store's root and its direct subfolders, and it only
            // finds items that have been stored. Outlook resolves an entry ID in any folder of the
            // store.
            var stores = AccountList.Select(a => a.Store).Where(s => EntryIDStore == null || s.StoreID == (string)EntryIDStore);
            foreach (var store in stores)
                foreach (var folder in store.AllFolders)
                {
                    var item = folder.Snapshot().FirstOrDefault(i => i.EntryID == EntryIDItem);
                    if (item != null) return item;
                }
            throw new COMException("The operation failed. An object could not be found.");
        }

        internal AccountObject AccountOf(string address)
        {
            return AccountList.FirstOrDefault(a => string.Equals(a.SmtpAddress, address?.Trim(), StringComparison.OrdinalIgnoreCase));
        }
    }

    public class AccountsObject : Accounts
    {
        private readonly List<AccountObject> _list;
        internal AccountsObject(List<AccountObject> list) { _list = list; }
        public int Count => _list.Count;
        public IEnumerator GetEnumerator() => _list.ToList().GetEnumerator();
    }

    public class AccountObject : Account
    {
        internal AccountObject(NameSpaceObject session, string address)
        {
            Session = session;
            SmtpAddress = address;
            Store = new StoreObject(this);
        }

        public string SmtpAddress { get; }
        public NameSpace Session { get; }
        public StoreObject Store { get; }
        public Store DeliveryStore => Store;
        public Recipient CurrentUser => new RecipientObject(SmtpAddress, (int)OlMailRecipientType.olOriginator);
        internal NameSpaceObject NameSpace => (NameSpaceObject)Session;
    }

    public class StoreObject : Store
    {
        /// <summary>
        /// Only these six default folders exist. Asking GetDefaultFolder for any other type, such
        /// as olFolderCalendar or olFolderTasks, throws KeyNotFoundException in this stub, where
        /// Outlook returns that folder of the store.
        /// </summary>
        private static readonly OlDefaultFolders[] Defaults =
        {
            OlDefaultFolders.olFolderInbox, OlDefaultFolders.olFolderDrafts, OlDefaultFolders.olFolderOutbox,
            OlDefaultFolders.olFolderSentMail, OlDefaultFolders.olFolderDeletedItems, OlDefaultFolders.olFolderContacts
        };
        private static readonly string[] Names = { "Inbox", "Drafts", "Outbox", "Sent Items", "Deleted Items", "Contacts" };
        private readonly Dictionary<OlDefaultFolders, FolderObject> _defaults = new Dictionary<OlDefaultFolders, FolderObject>();

        internal StoreObject(AccountObject account)
        {
            Account = account;
            StoreID = Guid.NewGuid().ToString("N").ToUpperInvariant();
            Root = new FolderObject(this, account.SmtpAddress, account.Session, OlItemType.olMailItem);
            for (int i = 0; i < Defaults.Length; i++)
            {
                var folder = new FolderObject(this, Names[i], Root, Defaults[i] == OlDefaultFolders.olFolderContacts ? OlItemType.olContactItem : OlItemType.olMailItem);
                Root.Folders.Add(folder);
                _defaults[Defaults[i]] = folder;
            }
        }

        public AccountObject Account { get; }
        public string StoreID { get; }
        public FolderObject Root { get; }
        internal IEnumerable<FolderObject> AllFolders => new[] { Root }.Concat(Root.Folders);

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) => _defaults[FolderType];
        internal FolderObject Folder(OlDefaultFolders type) => _defaults[type];
    }

    public class FolderObject : Folder
    {
        private readonly List<ItemObject> Contents = new List<ItemObject>();
        internal readonly List<FolderObject> Folders = new List<FolderObject>();

        internal FolderObject(StoreObject store, string name, object parent, OlItemType defaultItemType)
        {
            StoreObject = store;
            Name = name;
            Parent = parent;
            DefaultItemType = defaultItemType;
            EntryID = Guid.NewGuid().ToString("N").ToUpperInvariant();
        }

        internal StoreObject StoreObject { get; }
        public string Name { get; }
        public string EntryID { get; }
        public object Parent { get; }
        public string StoreID => StoreObject.StoreID;
        public Store Store => StoreObject;
        public OlItemType DefaultItemType { get; }
        public Items Items => new ItemsObject(this);

        /// <summary>Raised when an item is stored into this folder.</summary>
        internal event Action<ItemObject> ItemAdded;
        internal event Action<ItemObject> ItemRemoved;

        /// <summary>The items now stored here (items may be stored from the add-in's worker threads).</summary>
        internal List<ItemObject> Snapshot()
        {
            lock (Contents) return Contents.ToList();
        }

        internal bool Holds(ItemObject item)
        {
            lock (Contents) return Contents.Contains(item);
        }

        internal void Put(ItemObject item)
        {
            if (item.Folder != null && item.Folder != this) item.Folder.Take(item);
            item.Folder = this;
            lock (Contents)
            {
                if (Contents.Contains(item)) return;
                Contents.Add(item);
            }
            ItemAdded?.Invoke(item);
        }

        internal void Take(ItemObject item)
        {
            bool removed;
            lock (Contents) removed = Contents.Remove(item);
            if (removed) ItemRemoved?.Invoke(item);
        }
    }

    public class ItemsObject : Items
    {
        private readonly FolderObject _folder;
        internal ItemsObject(FolderObject folder) { _folder = folder; }

        public int Count => _folder.Snapshot().Count;
        public IEnumerator GetEnumerator() => _folder.Snapshot().GetEnumerator();

        /// <summary>Creates an item of the given OlItemType or message class for this folder; it is stored on Save.</summary>
        public dynamic Add(object Type = null)
        {
            var session = _folder.StoreObject.Account.NameSpace;
            // Any type other than olContactItem yields a mail item here. Outlook creates
            // appointments, tasks and the other item types that are requested.
            if (Type is OlItemType t ? t == OlItemType.olContactItem : (Type == null && _folder.DefaultItemType == OlItemType.olContactItem))
                return new ContactItemObject(session, _folder);
            var mail = new MailItemObject(session, _folder);
            if (Type is string messageClass) mail.MessageClass = messageClass;
            return mail;
        }

        /// <summary>First item matching a filter such as <c>[Email1Address]='x' or [Email2Address]='y'</c>.</summary>
        public object Find(string Filter)
        {
            // Only equality terms of the form [Property]='value' are understood, joined by and or
            // or without parentheses, and they are compared as case-insensitive strings. Outlook's
            // filter syntax also has other operators, grouping and non-string properties.
            var terms = Regex.Matches(Filter, @"\[(\w+)\]\s*=\s*'((?:[^']|'')*)'|\b(and|or)\b", RegexOptions.IgnoreCase);
            return _folder.Snapshot().FirstOrDefault(item => matches(item, terms));
        }

        private static bool matches(ItemObject item, MatchCollection terms)
        {
            // "or" of "and" groups, read left to right
            bool any = false, group = true;
            foreach (Match m in terms)
            {
                if (m.Groups[3].Success)
                {
                    if (m.Groups[3].Value.Equals("or", StringComparison.OrdinalIgnoreCase)) { any |= group; group = true; }
                    continue;
                }
                var property = item.GetType().GetProperty(m.Groups[1].Value);
                var value = property?.GetValue(item, null) as string;
                group &= string.Equals(value, m.Groups[2].Value.Replace("''", "'"), StringComparison.OrdinalIgnoreCase);
            }
            return any | group;
        }
    }

    /// <summary>Common part of mail and contact items.</summary>
    public abstract class ItemObject
    {
        internal ItemObject(NameSpaceObject session, FolderObject folder)
        {
            Session = session;
            Folder = folder;
            EntryID = Guid.NewGuid().ToString("N").ToUpperInvariant();
            CreationTime = DateTime.Now;
        }

        internal NameSpaceObject Session { get; }
        internal FolderObject Folder { get; set; }
        public string EntryID { get; }
        public dynamic Parent => Folder;
        public DateTime CreationTime { get; }
        public bool Saved { get; protected set; }

        /// <summary>Raised with the property's name when the item changes.</summary>
        internal event Action<string> PropertyChanged;

        protected void changed([CallerMemberName] string property = null)
        {
            Saved = false;
            PropertyChanged?.Invoke(property);
        }

        internal virtual void Store()
        {
            Folder.Put(this);
            Saved = true;
        }
    }

    public class ContactItemObject : ItemObject, ContactItem
    {
        private string _email1, _email2, _mobile;

        internal ContactItemObject(NameSpaceObject session, FolderObject folder) : base(session, folder) { }

        public string Email1Address { get => _email1; set { _email1 = value; changed(); } }
        public string Email2Address { get => _email2; set { _email2 = value; changed(); } }
        public string MobileTelephoneNumber { get => _mobile; set { _mobile = value; changed(); } }

        public void Save() { Store(); }

        /// <summary>Shows the contact in a small dialog; with Modal true it returns when the dialog closes.</summary>
        public void Display(object Modal = null)
        {
            var form = new ContactWindow(this);
            if (Modal is bool modal && modal) form.ShowDialog(); else form.Show();
        }
    }

    public class MailItemObject : ItemObject, MailItem
    {
        private string _subject, _htmlBody, _messageClass = "IPM.Note";
        private OlBodyFormat _bodyFormat = OlBodyFormat.olFormatHTML;
        private Account _sendUsingAccount;
        private readonly RecipientsObject _recipients;
        private readonly AttachmentsObject _attachments;

        internal MailItemObject(NameSpaceObject session, FolderObject folder) : base(session, folder)
        {
            _recipients = new RecipientsObject(this);
            _attachments = new AttachmentsObject(this);
            UserProperties = new UserPropertiesObject(this);
            PropertyAccessor = new PropertyAccessorObject();
        }

        public string MessageClass { get => _messageClass; set { _messageClass = value; changed(); } }
        public string Subject { get => _subject ?? string.Empty; set { _subject = value; changed(); } }
        public string HTMLBody { get => _htmlBody ?? string.Empty; set { _htmlBody = value; changed(); } }
        public OlBodyFormat BodyFormat { get => _bodyFormat; set { _bodyFormat = value; changed(); } }
        public string To { get => _recipients.Line(OlMailRecipientType.olTo); set { _recipients.SetLine(OlMailRecipientType.olTo, value); changed(); } }
        public string CC { get => _recipients.Line(OlMailRecipientType.olCC); set { _recipients.SetLine(OlMailRecipientType.olCC, value); changed(); } }
        public string BCC { get => _recipients.Line(OlMailRecipientType.olBCC); set { _recipients.SetLine(OlMailRecipientType.olBCC, value); changed(); } }

        /// <summary>The account that sends the item: the one set, else the account whose store holds it.</summary>
        public Account SendUsingAccount { get => _sendUsingAccount ?? Folder.StoreObject.Account; set { _sendUsingAccount = value; changed(); } }

        public string SenderName { get; internal set; }
        public string SenderEmailAddress { get; internal set; }
        public DateTime ReceivedTime { get; internal set; }
        public DateTime SentOn { get; internal set; }
        public bool Sent { get; internal set; }
        public Recipients Recipients => _recipients;
        public Attachments Attachments => _attachments;
        public UserProperties UserProperties { get; }
        public PropertyAccessor PropertyAccessor { get; }

        /// <summary>The open window of the item, if any.</summary>
        public Inspector GetInspector => Session.Application.InspectorOf(this);

        internal void Changed(string property = null) { changed(property); }

        public event ItemEvents_10_WriteEventHandler Write;
        public event ItemEvents_10_OpenEventHandler Open;
        public event ItemEvents_10_CloseEventHandler Close;
        public event ItemEvents_10_SendEventHandler Send;
        public event ItemEvents_10_AttachmentAddEventHandler AttachmentAdd;
        public event ItemEvents_10_AttachmentRemoveEventHandler AttachmentRemove;

        internal void OnAttachmentAdd(Attachment attachment) => AttachmentAdd?.Invoke(attachment);
        internal void OnAttachmentRemove(Attachment attachment) => AttachmentRemove?.Invoke(attachment);

        internal bool RaiseOpen()
        {
            bool cancel = false;
            Open?.Invoke(ref cancel);
            return !cancel;
        }

        internal bool RaiseClose()
        {
            bool cancel = false;
            Close?.Invoke(ref cancel);
            return !cancel;
        }

        /// <summary>Stores the item; a draft goes to the Drafts folder of the account that will send it.</summary>
        internal override void Store()
        {
            if (!Sent && Folder == Folder.StoreObject.Folder(OlDefaultFolders.olFolderDrafts))
                ((AccountObject)SendUsingAccount).Store.Folder(OlDefaultFolders.olFolderDrafts).Put(this);
            base.Store();
        }

        void _MailItem.Save()
        {
            bool cancel = false;
            Write?.Invoke(ref cancel);
            if (!cancel) Store();
        }

        /// <summary>
        /// Sends the item: it goes to Sent Items of the sending account, and a copy goes into the Inbox of every
        /// local account among the To, CC and BCC recipients.
        /// </summary>
        void _MailItem.Send()
        {
            bool cancel = false;
            Send?.Invoke(ref cancel);
            if (cancel) return;
            var account = (AccountObject)SendUsingAccount;
            // The SMTP address is used as the sender name here, while Outlook fills SenderName
            // with the sender's display name.
            SenderName = account.SmtpAddress;
            SenderEmailAddress = account.SmtpAddress;
            SentOn = ReceivedTime = DateTime.Now;
            Sent = true;
            Session.Application.CloseInspectorOf(this);
            account.Store.Folder(OlDefaultFolders.olFolderSentMail).Put(this);
            Saved = true;
            // Delivery reaches only recipients whose address belongs to a local account, and other
            // recipients receive nothing. Outlook hands the message to its mail transport for
            // every recipient.
            foreach (var local in _recipients.All.Select(r => Session.AccountOf(r.Address)).Where(a => a != null).Distinct())
                Copy(local.Store.Folder(OlDefaultFolders.olFolderInbox)).Store();
        }

        /// <summary>A delivered copy: what travels with a message, in a new item of the given folder.</summary>
        internal MailItemObject Copy(FolderObject folder)
        {
            var copy = new MailItemObject(Session, folder)
            {
                _subject = _subject, _htmlBody = _htmlBody, _bodyFormat = _bodyFormat,
                SenderName = SenderName, SenderEmailAddress = SenderEmailAddress, ReceivedTime = ReceivedTime, SentOn = SentOn, Sent = true
            };
            foreach (var r in _recipients.All) copy._recipients.Add(r.Address).Type = r.Type;
            foreach (AttachmentObject a in _attachments) copy._attachments.AddCopy(a);
            return copy;
        }

        void _MailItem.Delete()
        {
            Session.Application.CloseInspectorOf(this);
            var deleted = Folder.StoreObject.Folder(OlDefaultFolders.olFolderDeletedItems);
            if (Folder == deleted || !Folder.Holds(this)) Folder.Take(this);
            else deleted.Put(this);
        }

        void _MailItem.Close(OlInspectorClose SaveMode)
        {
            if (SaveMode == OlInspectorClose.olSave) ((_MailItem)this).Save();
            Session.Application.CloseInspectorOf(this);
        }

        /// <summary>
        /// Modal is ignored here. In Outlook, passing true makes Display return only after the
        /// window is closed.
        /// </summary>
        public void Display(object Modal = null)
        {
            Session.Application.Display(this);
        }

        public MailItem Reply() => respond("RE: ", true, false);
        public MailItem ReplyAll() => respond("RE: ", true, true);
        public MailItem Forward() => respond("FW: ", false, false);

        private MailItem respond(string prefix, bool reply, bool all)
        {
            var account = Folder.StoreObject.Account;
            var answer = new MailItemObject(Session, account.Store.Folder(OlDefaultFolders.olFolderDrafts)) { _subject = prefix + Subject };
            answer._htmlBody = "<html><body><br><hr><p><b>From:</b> " + SenderName + "<br><b>Subject:</b> " + Subject + "</p>" + HTMLBody + "</body></html>";
            if (reply)
            {
                if (!string.IsNullOrEmpty(SenderEmailAddress)) answer._recipients.Add(SenderEmailAddress);
                if (all)
                    foreach (var r in _recipients.All.Where(r => r.Type != (int)OlMailRecipientType.olBCC && !string.Equals(r.Address, account.SmtpAddress, StringComparison.OrdinalIgnoreCase) && !string.Equals(r.Address, SenderEmailAddress, StringComparison.OrdinalIgnoreCase)))
                        answer._recipients.Add(r.Address).Type = r.Type;
            }
            else
            {
                foreach (AttachmentObject a in _attachments) answer._attachments.AddCopy(a);
            }
            return answer;
        }

        MailItem _MailItem.Reply() => Reply();
        MailItem _MailItem.ReplyAll() => ReplyAll();
        MailItem _MailItem.Forward() => Forward();
        void _MailItem.Display(object Modal) => Display(Modal);

        // Host-side calls (the interface methods share their names with the item events).
        public void SaveItem() => ((_MailItem)this).Save();
        public void SendItem() => ((_MailItem)this).Send();
        public void DeleteItem() => ((_MailItem)this).Delete();
    }

    public class RecipientsObject : Recipients
    {
        private readonly MailItemObject _item;
        internal readonly List<RecipientObject> All = new List<RecipientObject>();

        internal RecipientsObject(MailItemObject item) { _item = item; }

        public int Count => All.Count;
        public Recipient this[object Index] => All[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => All.ToList().GetEnumerator();

        public Recipient Add(string Name)
        {
            var recipient = new RecipientObject(Name, (int)OlMailRecipientType.olTo);
            All.Add(recipient);
            _item.Changed("To");
            return recipient;
        }

        internal string Line(OlMailRecipientType type)
        {
            return string.Join("; ", All.Where(r => r.Type == (int)type).Select(r => r.Address));
        }

        internal void SetLine(OlMailRecipientType type, string line)
        {
            All.RemoveAll(r => r.Type == (int)type);
            foreach (var address in (line ?? string.Empty).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()).Where(a => a.Length > 0))
                All.Add(new RecipientObject(address, (int)type));
        }
    }

    public class RecipientObject : Recipient
    {
        internal RecipientObject(string address, int type)
        {
            AddressEntry = new AddressEntryObject(address);
            Type = type;
        }

        public string Name => AddressEntry.Name;
        public string Address => AddressEntry.Address;
        public int Type { get; set; }
        public AddressEntry AddressEntry { get; set; }
    }

    /// <summary>An SMTP address; the host has no directory, so there are no exchange users or lists.</summary>
    public class AddressEntryObject : AddressEntry
    {
        internal AddressEntryObject(string address) { Address = address; }
        public string Name => Address;
        public string Address { get; }
        public OlAddressEntryUserType AddressEntryUserType => OlAddressEntryUserType.olSmtpAddressEntry;
        public ExchangeUser GetExchangeUser() => null;
        public ExchangeDistributionList GetExchangeDistributionList() => null;
    }

    public class AttachmentsObject : Attachments
    {
        private readonly MailItemObject _item;
        private readonly List<AttachmentObject> _list = new List<AttachmentObject>();

        internal AttachmentsObject(MailItemObject item) { _item = item; }

        public int Count => _list.Count;
        public IEnumerator GetEnumerator() => _list.ToList().GetEnumerator();

        /// <summary>Attaches a copy of the file at Source (a path).</summary>
        public Attachment Add(object Source, object Type = null)
        {
            // Source must be a file path, so passing an item throws InvalidCastException, and Type
            // is ignored. Outlook also attaches Outlook items and uses Type to attach by value, by
            // reference or as an embedded item.
            var path = (string)Source;
            var attachment = new AttachmentObject(this, Path.GetFileName(path), File.ReadAllBytes(path));
            _list.Add(attachment);
            _item.Changed();
            _item.OnAttachmentAdd(attachment);
            return attachment;
        }

        internal void AddCopy(AttachmentObject source)
        {
            var copy = new AttachmentObject(this, source.FileName, source.Data);
            copy.Properties.CopyFrom(source.Properties);
            _list.Add(copy);
        }

        public void Remove(int Index)
        {
            var attachment = _list[Index - 1];
            _list.RemoveAt(Index - 1);
            _item.Changed();
            _item.OnAttachmentRemove(attachment);
        }

        internal int IndexOf(AttachmentObject attachment) => _list.IndexOf(attachment) + 1;
    }

    public class AttachmentObject : Attachment
    {
        private readonly AttachmentsObject _owner;
        internal readonly PropertyAccessorObject Properties = new PropertyAccessorObject();

        internal AttachmentObject(AttachmentsObject owner, string fileName, byte[] data)
        {
            _owner = owner;
            FileName = fileName;
            Data = data;
        }

        public string FileName { get; }
        public byte[] Data { get; }
        public int Index => _owner.IndexOf(this);
        public PropertyAccessor PropertyAccessor => Properties;
        public void SaveAsFile(string Path) => File.WriteAllBytes(Path, Data);
    }

    public class UserPropertiesObject : UserProperties
    {
        private readonly MailItemObject _item;
        private readonly List<UserPropertyObject> _list = new List<UserPropertyObject>();

        internal UserPropertiesObject(MailItemObject item) { _item = item; }

        public int Count => _list.Count;
        public IEnumerator GetEnumerator() => _list.ToList().GetEnumerator();

        /// <summary>
        /// Type, AddToFolderFields and DisplayFormat are ignored, and Value accepts any object.
        /// Outlook creates the property with the given type.
        /// </summary>
        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
        {
            var property = (UserPropertyObject)Find(Name, null);
            if (property == null)
            {
                property = new UserPropertyObject(_item, Name);
                _list.Add(property);
                _item.Changed();
            }
            return property;
        }

        public UserProperty Find(string Name, object Custom = null)
        {
            return _list.FirstOrDefault(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));
        }

        public void Remove(int Index)
        {
            _list.RemoveAt(Index - 1);
            _item.Changed();
        }
    }

    public class UserPropertyObject : UserProperty
    {
        private readonly MailItemObject _item;
        private object _value;
        internal UserPropertyObject(MailItemObject item, string name) { _item = item; Name = name; }
        public string Name { get; }
        public object Value { get => _value; set { _value = value; _item.Changed(); } }
    }

    /// <summary>Properties by schema name; the string types 001E and 001F of one property tag are the same property.</summary>
    public class PropertyAccessorObject : PropertyAccessor
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        private static string key(string schemaName)
        {
            return Regex.Replace(schemaName, "(/proptag/0x[0-9A-Fa-f]{4})001[EF]$", "$1001F");
        }

        /// <summary>
        /// A property that was never set gives null in this stub. Outlook raises an error when the
        /// property cannot be found.
        /// </summary>
        public dynamic GetProperty(string SchemaName)
        {
            object value;
            return _values.TryGetValue(key(SchemaName), out value) ? value : null;
        }

        public void SetProperty(string SchemaName, object Value) { _values[key(SchemaName)] = Value; }

        internal void CopyFrom(PropertyAccessorObject other)
        {
            foreach (var pair in other._values) _values[pair.Key] = pair.Value;
        }
    }
}
