// Stand-in for the mail client's object model (Microsoft.Office.Interop.Outlook): the host that loads the
// add-in is not available here. Only the members the add-in calls; the objects behind them are in Stub/.
using System;
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0, olAppointmentItem = 1, olContactItem = 2 }
    public enum OlDefaultFolders { olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6, olFolderContacts = 10, olFolderDrafts = 16 }
    public enum OlBodyFormat { olFormatUnspecified = 0, olFormatPlain = 1, olFormatHTML = 2, olFormatRichText = 3 }
    public enum OlInspectorClose { olSave = 0, olDiscard = 1, olPromptForSave = 2 }
    public enum OlAttachmentType { olByValue = 1, olByReference = 4, olEmbeddeditem = 5, olOLE = 6 }
    public enum OlMailRecipientType { olOriginator = 0, olTo = 1, olCC = 2, olBCC = 3 }
    /// <summary>
    /// Only olText is defined in this stub, while the public OlUserPropertyType enum also has
    /// number, date, yes/no and other property types.
    /// </summary>
    public enum OlUserPropertyType { olText = 1 }
    public enum OlFormRegionMode { olFormRegionRead = 0, olFormRegionCompose = 1, olFormRegionPreview = 2 }
    public enum OlFormRegionSize { olFormRegionTypeSeparate = 0, olFormRegionTypeAdjoining = 1 }
    public enum OlAddressEntryUserType
    {
        olExchangeUserAddressEntry = 0, olExchangeDistributionListAddressEntry = 1, olExchangePublicFolderAddressEntry = 2,
        olExchangeAgentAddressEntry = 3, olExchangeOrganizationAddressEntry = 4, olExchangeRemoteUserAddressEntry = 5,
        olOutlookContactAddressEntry = 10, olOutlookDistributionListAddressEntry = 11, olLdapAddressEntry = 20,
        olSmtpAddressEntry = 30, olOtherAddressEntry = 40
    }

    public interface _Application
    {
        NameSpace Session { get; }
        Inspectors Inspectors { get; }
        Microsoft.Office.Core.LanguageSettings LanguageSettings { get; }
        Explorer ActiveExplorer();
        Inspector ActiveInspector();
        object CreateItem(OlItemType ItemType);
        NameSpace GetNamespace(string Type);
    }
    public interface Application : _Application { }

    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);
    public interface Inspectors : IEnumerable
    {
        int Count { get; }
        event InspectorsEvents_NewInspectorEventHandler NewInspector;
    }

    public interface NameSpace
    {
        Accounts Accounts { get; }
        Recipient CurrentUser { get; }
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
        dynamic GetItemFromID(string EntryIDItem, object EntryIDStore);
    }

    public interface Accounts : IEnumerable
    {
        int Count { get; }
    }
    public interface Account
    {
        Recipient CurrentUser { get; }
        Store DeliveryStore { get; }
        NameSpace Session { get; }
    }

    public interface Store
    {
        string StoreID { get; }
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
    }
    public interface MAPIFolder
    {
        string Name { get; }
        string EntryID { get; }
        string StoreID { get; }
        Store Store { get; }
        Items Items { get; }
        OlItemType DefaultItemType { get; }
    }
    public interface Folder : MAPIFolder { }

    public interface Items : IEnumerable
    {
        int Count { get; }
        dynamic Add(object Type);
        object Find(string Filter);
    }

    public interface Explorer
    {
        object ActiveInlineResponse { get; }
        MAPIFolder CurrentFolder { get; }
    }

    public delegate void InspectorEvents_10_CloseEventHandler();
    public interface InspectorEvents_10_Event
    {
        event InspectorEvents_10_CloseEventHandler Close;
    }
    public interface _Inspector
    {
        int Left { get; }
        int Top { get; }
        int Width { get; }
        int Height { get; }
        NameSpace Session { get; }
        object CurrentItem { get; }
        void Close(OlInspectorClose SaveMode);
    }
    public interface Inspector : _Inspector, InspectorEvents_10_Event { }

    public delegate void ItemEvents_10_WriteEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_OpenEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_CloseEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_SendEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_AttachmentAddEventHandler(Attachment Attachment);
    public delegate void ItemEvents_10_AttachmentRemoveEventHandler(Attachment Attachment);
    public interface ItemEvents_10_Event
    {
        event ItemEvents_10_WriteEventHandler Write;
        event ItemEvents_10_OpenEventHandler Open;
        event ItemEvents_10_CloseEventHandler Close;
        event ItemEvents_10_SendEventHandler Send;
        event ItemEvents_10_AttachmentAddEventHandler AttachmentAdd;
        event ItemEvents_10_AttachmentRemoveEventHandler AttachmentRemove;
    }

    public interface _MailItem
    {
        string EntryID { get; }
        dynamic Parent { get; }
        string MessageClass { get; set; }
        string Subject { get; set; }
        string To { get; set; }
        string CC { get; set; }
        string BCC { get; set; }
        string HTMLBody { get; set; }
        OlBodyFormat BodyFormat { get; set; }
        Account SendUsingAccount { get; set; }
        string SenderName { get; }
        DateTime CreationTime { get; }
        DateTime ReceivedTime { get; }
        bool Saved { get; }
        Recipients Recipients { get; }
        Attachments Attachments { get; }
        UserProperties UserProperties { get; }
        PropertyAccessor PropertyAccessor { get; }
        Inspector GetInspector { get; }
        void Save();
        void Send();
        void Delete();
        void Close(OlInspectorClose SaveMode);
        void Display(object Modal);
        MailItem Reply();
        MailItem ReplyAll();
        MailItem Forward();
    }
    public interface MailItem : _MailItem, ItemEvents_10_Event { }

    public interface _ContactItem
    {
        string EntryID { get; }
        string Email1Address { get; set; }
        string Email2Address { get; set; }
        string MobileTelephoneNumber { get; set; }
        bool Saved { get; }
        void Save();
        void Display(object Modal);
    }
    public interface ContactItem : _ContactItem { }

    public interface Recipients : IEnumerable
    {
        int Count { get; }
        Recipient this[object Index] { get; }
        Recipient Add(string Name);
    }
    public interface Recipient
    {
        string Name { get; }
        string Address { get; }
        int Type { get; set; }
        AddressEntry AddressEntry { get; set; }
    }
    public interface AddressEntry
    {
        string Name { get; }
        string Address { get; }
        OlAddressEntryUserType AddressEntryUserType { get; }
        ExchangeUser GetExchangeUser();
        ExchangeDistributionList GetExchangeDistributionList();
    }
    public interface AddressEntries : IEnumerable { }
    public interface ExchangeUser : AddressEntry
    {
        string PrimarySmtpAddress { get; }
    }
    public interface ExchangeDistributionList : AddressEntry
    {
        AddressEntries GetExchangeDistributionListMembers();
    }

    public interface Attachments : IEnumerable
    {
        int Count { get; }
        Attachment Add(object Source, object Type);
        void Remove(int Index);
    }
    public interface Attachment
    {
        int Index { get; }
        string FileName { get; }
        PropertyAccessor PropertyAccessor { get; }
        void SaveAsFile(string Path);
    }

    public interface UserProperties : IEnumerable
    {
        int Count { get; }
        UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat);
        UserProperty Find(string Name, object Custom);
        void Remove(int Index);
    }
    public interface UserProperty
    {
        string Name { get; }
        object Value { get; set; }
    }

    public interface PropertyAccessor
    {
        dynamic GetProperty(string SchemaName);
        void SetProperty(string SchemaName, object Value);
    }

    /// <summary>Handle of a form region shown in a window, handed to the add-in's region constructors.</summary>
    public interface FormRegion
    {
        Inspector Inspector { get; }
        object Item { get; }
    }

    // Controls of imported form regions; each is also a Microsoft.Vbe.Interop.Forms.Control.
    public delegate void OlkLabelEvents_ClickEventHandler();
    public interface OlkLabel
    {
        string Caption { get; set; }
        uint BackColor { get; set; }
        stdole.StdFont Font { get; }
        event OlkLabelEvents_ClickEventHandler Click;
    }
    public delegate void OlkTextBoxEvents_ChangeEventHandler();
    public delegate void OlkTextBoxEvents_ClickEventHandler();
    public interface OlkTextBox
    {
        dynamic Value { get; set; }
        event OlkTextBoxEvents_ChangeEventHandler Change;
        event OlkTextBoxEvents_ClickEventHandler Click;
    }
    public delegate void OlkCommandButtonEvents_ClickEventHandler();
    public interface OlkCommandButton
    {
        bool Enabled { get; set; }
        event OlkCommandButtonEvents_ClickEventHandler Click;
    }
    public delegate void OlkListBoxEvents_ClickEventHandler();
    public delegate void OlkListBoxEvents_ChangeEventHandler();
    public interface OlkListBox
    {
        int ListCount { get; }
        void AddItem(object ItemText, object Index = null);
        void RemoveItem(int Index);
        void Clear();
        bool GetSelected(int Index);
        event OlkListBoxEvents_ClickEventHandler Click;
        event OlkListBoxEvents_ChangeEventHandler Change;
    }
    public interface _DRecipientControl { }
    public interface _DDocSiteControl { }
}

namespace Microsoft.Office.Interop.Outlook.Exception
{
    /// <summary>Holds the namespace that FormComposer's alias names; the code uses System.Exception.</summary>
    public interface RecurrenceException { }
}
