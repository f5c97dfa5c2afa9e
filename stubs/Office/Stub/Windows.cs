// Stand-in for the mail client that hosts the add-in: its explorer and inspector windows (WinForms), the form
// regions shown in them, and the runtime's factory objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace Microsoft.Office.Stub
{
    /// <summary>A form region as the host shows it: Show draws it, Closed tells it the window closed.</summary>
    internal interface IHostedRegion
    {
        Control Show();
        void Closed();
    }

    public class FormRegionObject : FormRegion
    {
        internal FormRegionObject(InspectorWindow inspector, object item, OlFormRegionMode mode) { Inspector = inspector; Item = item; Mode = mode; }
        public Inspector Inspector { get; }
        public object Item { get; }
        public OlFormRegionMode Mode { get; }
    }

    public class FormRegionManifestObject : FormRegionManifest
    {
        public FormRegionType FormRegionType { get; set; }
        public string Title { get; set; }
        public string FormRegionName { get; set; }
        public string Description { get; set; }
        public bool ShowInspectorCompose { get; set; } = true;
        public bool ShowInspectorRead { get; set; } = true;
        public bool ShowReadingPane { get; set; } = true;
        public bool Hidden { get; set; }
    }

    public class FormRegionInitializingEventArgsObject : FormRegionInitializingEventArgs
    {
        internal FormRegionInitializingEventArgsObject(object item, OlFormRegionMode mode, OlFormRegionSize size, bool cancel)
        {
            OutlookItem = item; FormRegionMode = mode; FormRegionSize = size; Cancel = cancel;
        }
        public object OutlookItem { get; }
        public OlFormRegionMode FormRegionMode { get; }
        public OlFormRegionSize FormRegionSize { get; }
        public bool Cancel { get; set; }
    }

    public class FactoryObject : Factory
    {
        public FormRegionManifest CreateFormRegionManifest() => new FormRegionManifestObject();
        public FormRegionInitializingEventArgs CreateFormRegionInitializingEventArgs(object outlookItem, OlFormRegionMode formRegionMode, OlFormRegionSize formRegionSize, bool cancel)
            => new FormRegionInitializingEventArgsObject(outlookItem, formRegionMode, formRegionSize, cancel);
    }

    /// <summary>The host's UI language.</summary>
    public class LanguageSettingsObject : Microsoft.Office.Core.LanguageSettings
    {
        /// <summary>
        /// The Id argument is ignored, so every MsoAppLanguageID gives the same value: the current
        /// UI culture's LCID, or 1033 under the invariant culture. Office answers each id (install,
        /// user interface, help and so on) from its own settings.
        /// </summary>
        public int this[Microsoft.Office.Core.MsoAppLanguageID Id] => CultureInfo.CurrentUICulture.LCID == CultureInfo.InvariantCulture.LCID ? 1033 : CultureInfo.CurrentUICulture.LCID;
    }

    public class InspectorsObject : Inspectors
    {
        internal readonly List<InspectorWindow> Open = new List<InspectorWindow>();
        public int Count => Open.Count;
        public IEnumerator GetEnumerator() => Open.ToList().GetEnumerator();
        public event InspectorsEvents_NewInspectorEventHandler NewInspector;
        internal void OnNewInspector(Inspector inspector) => NewInspector?.Invoke(inspector);
    }

    /// <summary>The main window: accounts and folders, the items of the chosen folder, the explorer ribbon.</summary>
    public class ExplorerWindow : Form, Explorer
    {
        private readonly ApplicationClass _application;
        private readonly TreeView _folders = new TreeView { HideSelection = false };
        private readonly ListView _items = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false };
        private FolderObject _current;

        internal ExplorerWindow(ApplicationClass application)
        {
            _application = application;
            Text = "Mail";
            Size = new Size(1000, 650);
            Ribbon = new RibbonBar(application, this, "Microsoft.Outlook.Explorer",
                new[] { new HostCommand("NewMailMessage", "New Email", "TabMail", "GroupMailNew", NewMail) });
            _items.Columns.Add("From", 220);
            _items.Columns.Add("To", 220);
            _items.Columns.Add("Subject", 320);
            _items.Columns.Add("Received", 140);
            _folders.Dock = DockStyle.Left;
            _folders.Width = 240;
            Controls.Add(_items);
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(_folders);
            Controls.Add(Ribbon);
            foreach (var account in application.NameSpace.AccountList)
            {
                var node = _folders.Nodes.Add(account.SmtpAddress);
                node.Tag = account.Store.Root;
                foreach (var folder in account.Store.Root.Folders)
                {
                    node.Nodes.Add(folder.Name).Tag = folder;
                    folder.ItemAdded += i => folderChanged(folder);
                    folder.ItemRemoved += i => folderChanged(folder);
                }
                node.Expand();
            }
            _folders.AfterSelect += (s, e) => SelectFolder((FolderObject)e.Node.Tag);
            _items.DoubleClick += (s, e) => { if (_items.SelectedItems.Count > 0) open(_items.SelectedItems[0].Tag); };
            var first = application.NameSpace.AccountList.FirstOrDefault();
            if (first != null) SelectFolder(first.Store.Folder(OlDefaultFolders.olFolderInbox));
        }

        public RibbonBar Ribbon { get; }
        /// <summary>
        /// There is never an inline response here, so this is always null, whereas Outlook returns
        /// the item being replied to in the reading pane while one is open.
        /// </summary>
        public object ActiveInlineResponse => null;
        public MAPIFolder CurrentFolder => _current;

        public void SelectFolder(MAPIFolder folder)
        {
            _current = (FolderObject)folder;
            var node = _folders.Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<TreeNode>())).FirstOrDefault(n => n.Tag == folder);
            if (node != null && _folders.SelectedNode != node) _folders.SelectedNode = node;
            fill();
        }

        private void folderChanged(FolderObject folder)
        {
            if (folder != _current) return;
            if (IsHandleCreated && InvokeRequired) BeginInvoke((MethodInvoker)fill); else fill();
        }

        private void fill()
        {
            _items.BeginUpdate();
            _items.Items.Clear();
            foreach (var item in _current.Snapshot())
            {
                var mail = item as MailItemObject;
                var contact = item as ContactItemObject;
                var row = mail != null
                    ? new ListViewItem(new[] { mail.SenderName ?? string.Empty, mail.To, mail.Subject, mail.Sent ? mail.ReceivedTime.ToString("g") : string.Empty })
                    : new ListViewItem(new[] { contact.Email1Address ?? string.Empty, contact.MobileTelephoneNumber ?? string.Empty, string.Empty, string.Empty });
                row.Tag = item;
                _items.Items.Add(row);
            }
            _items.EndUpdate();
        }

        private void open(object item)
        {
            if (item is MailItemObject mail) mail.Display(false);
            else ((ContactItem)item).Display(false);
        }

        /// <summary>The host's New-mail command: a new message from the account of the current folder.</summary>
        public void NewMail()
        {
            var account = _current.StoreObject.Account;
            var mail = new MailItemObject(_application.NameSpace, account.Store.Folder(OlDefaultFolders.olFolderDrafts));
            mail.SendUsingAccount = account;
            mail.Display(false);
        }
    }

    /// <summary>The window of one item: its ribbon and its form regions, else a plain editor.</summary>
    public class InspectorWindow : Form, Inspector
    {
        private const string ComposeLayout = "OlkLabel ToLabel 8 10 70 20 To...\nRecipientControl To 80 8 600 22\nOlkLabel CCLabel 8 38 70 20 Cc...\nRecipientControl CC 80 36 600 22\nOlkLabel SubjectLabel 8 66 70 20 Subject\nOlkTextBox Subject 80 64 600 22\nDocSite Message 8 94 672 360\n";
        private const string ReadLayout = "OlkLabel FromLabel 8 10 70 20 From\nRecipientControl From 80 8 600 22\nOlkLabel ToLabel 8 38 70 20 To\nRecipientControl To 80 36 600 22\nOlkLabel CCLabel 8 66 70 20 Cc\nRecipientControl CC 80 64 600 22\nOlkLabel SubjectLabel 8 94 70 20 Subject\nOlkTextBox Subject 80 92 600 22\nDocSite Message 8 122 672 360\n";

        private readonly ApplicationClass _application;
        private readonly Dictionary<LoadedAddIn, List<IFormRegion>> _regions = new Dictionary<LoadedAddIn, List<IFormRegion>>();
        private FormLayout _editor;
        private InspectorEvents_10_CloseEventHandler _close;
        private bool _closed;

        internal InspectorWindow(ApplicationClass application, MailItemObject item)
        {
            _application = application;
            Item = item;
            Compose = !item.Sent;
            Text = (string.IsNullOrEmpty(item.Subject) ? "Untitled" : item.Subject) + " - Message";
            Size = new Size(820, 640);
            var commands = Compose
                ? new[] { new HostCommand("SendDefault", "Send", "TabNewMailMessage", "GroupSend", () => Item.SendItem()) }
                : new[]
                {
                    new HostCommand("Reply", "Reply", "TabReadMessage", "GroupRespond", () => Item.Reply().Display(false)),
                    new HostCommand("ReplyAll", "Reply All", "TabReadMessage", "GroupRespond", () => Item.ReplyAll().Display(false)),
                    new HostCommand("Forward", "Forward", "TabReadMessage", "GroupRespond", () => Item.Forward().Display(false))
                };
            Ribbon = new RibbonBar(application, this, Compose ? "Microsoft.Outlook.Mail.Compose" : "Microsoft.Outlook.Mail.Read", commands);
        }

        public MailItemObject Item { get; }
        public bool Compose { get; }
        public RibbonBar Ribbon { get; }
        public object CurrentItem => Item;
        public NameSpace Session => _application.Session;

        /// <summary>The plain editor's controls (To, CC, Subject, Message; From when reading), when no region replaces it.</summary>
        public FormLayout Editor => _editor;

        /// <summary>The form regions of an add-in shown in this window.</summary>
        public IList<IFormRegion> FormRegionsOf(OutlookAddInBase addIn)
        {
            return _regions.Where(p => p.Key.AddIn == addIn).SelectMany(p => p.Value).ToList();
        }

        event InspectorEvents_10_CloseEventHandler InspectorEvents_10_Event.Close { add { _close += value; } remove { _close -= value; } }

        /// <summary>Draws the regions registered for the item's message class (or the plain editor) and the ribbon.</summary>
        internal void Build()
        {
            var mode = Compose ? OlFormRegionMode.olFormRegionCompose : OlFormRegionMode.olFormRegionRead;
            var matching = _application.AddIns.SelectMany(a => a.Factories.Select(f => new { AddIn = a, Factory = f }))
                .Where(p => serves(p.Factory, Item.MessageClass) && (Compose ? p.Factory.Manifest.ShowInspectorCompose : p.Factory.Manifest.ShowInspectorRead))
                .ToList();
            var replaceAll = matching.FirstOrDefault(p => p.Factory.Manifest.FormRegionType == FormRegionType.ReplaceAll || p.Factory.Manifest.FormRegionType == FormRegionType.Replacement);
            if (replaceAll != null) matching = new[] { replaceAll }.ToList();
            Control whole = null;
            var adjoining = new List<Control>();
            foreach (var p in matching)
            {
                // Every region is asked with olFormRegionTypeSeparate, adjoining ones too, where
                // Outlook passes olFormRegionTypeAdjoining for an adjoining region.
                if (!p.Factory.IsDisplayedForItem(Item, mode, OlFormRegionSize.olFormRegionTypeSeparate)) continue;
                var region = p.Factory.CreateFormRegion(new FormRegionObject(this, Item, mode));
                List<IFormRegion> list;
                if (!_regions.TryGetValue(p.AddIn, out list)) _regions[p.AddIn] = list = new List<IFormRegion>();
                list.Add(region);
                var ui = ((IHostedRegion)region).Show();
                if (p == replaceAll) whole = ui; else adjoining.Add(ui);
            }
            if (whole == null)
            {
                _editor = FormLayout.Build(Encoding.UTF8.GetBytes((Compose ? ComposeLayout : ReadLayout).Replace("RecipientControl", "_DRecipientControl").Replace("DocSite", "_DDocSiteControl")), Item);
                whole = _editor.Panel;
                if (adjoining.Count > 0)
                {
                    var split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
                    split.Panel1.Controls.Add(whole);
                    foreach (var ui in adjoining) { ui.Dock = adjoining.Count == 1 ? DockStyle.Fill : DockStyle.Top; split.Panel2.Controls.Add(ui); }
                    whole = split;
                }
            }
            whole.Dock = DockStyle.Fill;
            Controls.Add(whole);
            Controls.Add(Ribbon);
            Ribbon.Rebuild();
        }

        private static bool serves(IFormRegionFactory factory, string messageClass)
        {
            return factory.GetType().GetCustomAttributes(typeof(FormRegionMessageClassAttribute), true)
                .Cast<FormRegionMessageClassAttribute>().Any(a => string.Equals(a.MessageClass, messageClass, StringComparison.OrdinalIgnoreCase));
        }

        void _Inspector.Close(OlInspectorClose SaveMode)
        {
            _application.OnUi(() => { if (shut(SaveMode, false)) dispose(); return 0; });
        }

        internal void CloseByHost()
        {
            if (shut(OlInspectorClose.olDiscard, true)) dispose();
        }

        private void dispose()
        {
            if (Visible) base.Close();
            if (!IsDisposed) Dispose();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (!_closed && !shut(OlInspectorClose.olPromptForSave, false)) e.Cancel = true;
        }

        private bool shut(OlInspectorClose mode, bool force)
        {
            if (_closed) return false;
            if (!Item.RaiseClose() && !force) return false;
            if (mode == OlInspectorClose.olSave) Item.SaveItem();
            if (mode == OlInspectorClose.olPromptForSave && Compose && !Item.Saved && _application.Interactive)
            {
                var answer = MessageBox.Show(this, "Do you want to save changes?", Text, MessageBoxButtons.YesNoCancel);
                if (answer == DialogResult.Cancel) return false;
                if (answer == DialogResult.Yes) Item.SaveItem();
            }
            _closed = true;
            _editor?.Detach();
            foreach (var region in _regions.Values.SelectMany(l => l)) ((IHostedRegion)region).Closed();
            _close?.Invoke();
            _application.Forget(this);
            return true;
        }
    }

    /// <summary>A contact: e-mail address and mobile number.</summary>
    public class ContactWindow : Form
    {
        internal ContactWindow(ContactItemObject contact)
        {
            Text = "Contact";
            Size = new Size(420, 170);
            var email = new TextBox { Left = 120, Top = 12, Width = 260, Text = contact.Email1Address };
            var mobile = new TextBox { Left = 120, Top = 44, Width = 260, Text = contact.MobileTelephoneNumber };
            var save = new Button { Left = 300, Top = 80, Text = "Save & Close" };
            save.Click += (s, e) =>
            {
                contact.Email1Address = email.Text;
                contact.MobileTelephoneNumber = mobile.Text;
                contact.Save();
                DialogResult = DialogResult.OK;
                Close();
            };
            Controls.AddRange(new Control[]
            {
                new System.Windows.Forms.Label { Left = 8, Top = 15, Width = 110, Text = "E-mail" }, email,
                new System.Windows.Forms.Label { Left = 8, Top = 47, Width = 110, Text = "Mobile phone" }, mobile, save
            });
            AcceptButton = save;
        }
    }
}
