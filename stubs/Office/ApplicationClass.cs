// Stand-in for the mail client that hosts the add-in: the application object, which also loads add-ins and
// runs the explorer window. Create it with the e-mail addresses of its accounts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Office.Stub;
using Microsoft.Office.Tools.Outlook;

namespace Microsoft.Office.Interop.Outlook
{
    public class ApplicationClass : Application, IServiceProvider
    {
        private readonly InspectorsObject _inspectors = new InspectorsObject();
        private readonly List<LoadedAddIn> _addIns = new List<LoadedAddIn>();
        private ExplorerWindow _explorer;
        private InspectorWindow _activeInspector;
        private readonly int _uiThread = Thread.CurrentThread.ManagedThreadId;

        /// <summary>A host with one account (Inbox, Drafts, Outbox, Sent Items, Deleted Items, Contacts) per address.</summary>
        public ApplicationClass(params string[] accounts)
        {
            NameSpace = new NameSpaceObject(this);
            foreach (var address in accounts) NameSpace.AccountList.Add(new AccountObject(NameSpace, address));
            Factory = new FactoryObject();
            LanguageSettings = new LanguageSettingsObject();
        }

        public NameSpaceObject NameSpace { get; }
        public NameSpace Session => NameSpace;
        public object Parent => null;
        public Inspectors Inspectors => _inspectors;
        public Microsoft.Office.Core.LanguageSettings LanguageSettings { get; }
        public Factory Factory { get; }
        public IReadOnlyList<LoadedAddIn> AddIns => _addIns;

        /// <summary>True while Run shows the windows; otherwise windows are made but not shown (tests).</summary>
        public bool Interactive { get; private set; }

        public NameSpace GetNamespace(string Type) => NameSpace;

        public Explorer ActiveExplorer() => Explorer;

        public ExplorerWindow Explorer
        {
            get
            {
                if (_explorer == null)
                {
                    _explorer = new ExplorerWindow(this);
                    _explorer.Ribbon.Rebuild();
                }
                return _explorer;
            }
        }

        public Inspector ActiveInspector() => _activeInspector;

        /// <summary>A new mail item of the default account, not yet stored in a folder.</summary>
        public object CreateItem(OlItemType ItemType)
        {
            var drafts = NameSpace.AccountList[0].Store.Folder(ItemType == OlItemType.olContactItem ? OlDefaultFolders.olFolderContacts : OlDefaultFolders.olFolderDrafts);
            return drafts.Items.Add(ItemType);
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            return serviceType.IsInstanceOfType(this) ? this : null;
        }

        /// <summary>
        /// Loads an add-in: creates it with (Factory, IServiceProvider), calls Initialize, asks for its ribbon object,
        /// calls FinishInitialization (Startup) and takes its form-region factories.
        /// </summary>
        public OutlookAddInBase LoadAddIn(Type addInType)
        {
            var addIn = (OutlookAddInBase)Activator.CreateInstance(addInType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { Factory, this }, null);
            addIn.HostInitialize();
            var loaded = new LoadedAddIn(addIn, addIn.HostCreateRibbon(), new RibbonUIObject(this));
            _addIns.Add(loaded);
            addIn.HostStart();
            loaded.Factories.AddRange(addIn.HostFactories() ?? new IFormRegionFactory[0]);
            Explorer.Ribbon.Rebuild();
            return addIn;
        }

        /// <summary>Shows the explorer and runs the message loop until it is closed, then quits.</summary>
        public void Run()
        {
            Interactive = true;
            System.Windows.Forms.Application.Idle += (s, e) => RibbonBar.PumpDispatcher();
            System.Windows.Forms.Application.Run(Explorer);
            Quit();
        }

        /// <summary>Closes the windows and shuts the add-ins down.</summary>
        public void Quit()
        {
            foreach (var inspector in _inspectors.Open.ToList()) inspector.CloseByHost();
            foreach (var loaded in _addIns)
            {
                try
                {
                    loaded.AddIn.HostShutdown();
                }
                catch (System.Exception ex)
                {
                    // As the host does, a failing add-in is reported and the others still shut down.
                    Console.Error.WriteLine("Add-in {0} failed at shutdown: {1}", loaded.AddIn.Identifier, ex);
                }
            }
            _addIns.Clear();
            Interactive = false;
        }

        /// <summary>Opens (or brings forward) the inspector of an item; null when its Open event was cancelled.</summary>
        public InspectorWindow Display(MailItemObject item) => OnUi(() => display(item));

        private InspectorWindow display(MailItemObject item)
        {
            var open = _inspectors.Open.FirstOrDefault(i => i.Item == item);
            if (open != null)
            {
                _activeInspector = open;
                if (Interactive) open.Activate();
                return open;
            }
            if (!item.RaiseOpen()) return null;
            var inspector = new InspectorWindow(this, item);
            inspector.Activated += (s, e) => _activeInspector = inspector;
            _inspectors.Open.Add(inspector);
            _activeInspector = inspector;
            _inspectors.OnNewInspector(inspector);
            inspector.Build();
            if (Interactive) inspector.Show();
            return inspector;
        }

        internal InspectorWindow InspectorOf(MailItemObject item) => _inspectors.Open.FirstOrDefault(i => i.Item == item);

        internal void CloseInspectorOf(MailItemObject item)
        {
            OnUi(() => { _inspectors.Open.FirstOrDefault(i => i.Item == item)?.CloseByHost(); return 0; });
        }

        /// <summary>As the host runs calls of other threads on its own, windows are made and closed on the UI thread.</summary>
        internal T OnUi<T>(Func<T> call)
        {
            if (Interactive && _explorer != null && Thread.CurrentThread.ManagedThreadId != _uiThread) return (T)_explorer.Invoke(call);
            return call();
        }

        internal void Forget(InspectorWindow inspector)
        {
            _inspectors.Open.Remove(inspector);
            if (_activeInspector == inspector) _activeInspector = _inspectors.Open.LastOrDefault();
        }

        internal void InvalidateRibbons()
        {
            _explorer?.Ribbon.RefreshRibbon();
            foreach (var inspector in _inspectors.Open.ToList()) inspector.Ribbon.RefreshRibbon();
        }
    }
}
