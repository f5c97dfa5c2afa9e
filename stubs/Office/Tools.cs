// Stand-in for the host's add-in runtime (Microsoft.Office.Tools.Outlook): the add-in base class, form-region
// factories, manifests and the two form-region bases. The host that loads the add-in is not available here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Stub;
using OL = Microsoft.Office.Interop.Outlook;

namespace Microsoft.Office.Tools.Outlook
{
    public enum FormRegionKindConstants { WindowsForms = 0, Ofs = 1 }
    public enum FormRegionType { Adjoining = 0, Separate = 1, Replacement = 2, ReplaceAll = 3 }

    public interface FormRegionManifest
    {
        FormRegionType FormRegionType { get; set; }
        string Title { get; set; }
        string FormRegionName { get; set; }
        string Description { get; set; }
        bool ShowInspectorCompose { get; set; }
        bool ShowInspectorRead { get; set; }
        bool ShowReadingPane { get; set; }
        bool Hidden { get; set; }
    }

    public interface FormRegionInitializingEventArgs
    {
        object OutlookItem { get; }
        OL.OlFormRegionMode FormRegionMode { get; }
        OL.OlFormRegionSize FormRegionSize { get; }
        bool Cancel { get; set; }
    }
    public delegate void FormRegionInitializingEventHandler(object sender, FormRegionInitializingEventArgs e);

    public interface Factory
    {
        FormRegionManifest CreateFormRegionManifest();
        FormRegionInitializingEventArgs CreateFormRegionInitializingEventArgs(object outlookItem, OL.OlFormRegionMode formRegionMode, OL.OlFormRegionSize formRegionSize, bool cancel);
    }

    public interface IFormRegion { }

    public interface IFormRegionFactory
    {
        FormRegionManifest Manifest { get; }
        FormRegionKindConstants Kind { get; }
        event FormRegionInitializingEventHandler FormRegionInitializing;
        IFormRegion CreateFormRegion(OL.FormRegion formRegion);
        byte[] GetFormRegionStorage(object outlookItem, OL.OlFormRegionMode formRegionMode, OL.OlFormRegionSize formRegionSize);
        bool IsDisplayedForItem(object outlookItem, OL.OlFormRegionMode formRegionMode, OL.OlFormRegionSize formRegionSize);
    }

    /// <summary>Message class a form-region factory serves, e.g. "IPM.Note".</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class FormRegionMessageClassAttribute : Attribute
    {
        public const string Note = "IPM.Note";
        public FormRegionMessageClassAttribute(string messageClass) { MessageClass = messageClass; }
        public string MessageClass { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class FormRegionNameAttribute : Attribute
    {
        public FormRegionNameAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>The form regions open in one window.</summary>
    public abstract class FormRegionCollectionBase : IEnumerable<IFormRegion>
    {
        private readonly IList<IFormRegion> _list;
        protected FormRegionCollectionBase(IList<IFormRegion> list) { _list = list ?? new List<IFormRegion>(); }
        public int Count => _list.Count;
        public IFormRegion this[int index] => _list[index];
        public IEnumerator<IFormRegion> GetEnumerator() => _list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();
    }

    /// <summary>A form region drawn by the add-in itself as a UserControl; as in the host, it has its window before FormRegionShowing.</summary>
    public class FormRegionBase : UserControl, IFormRegion, IHostedRegion
    {
        private readonly OL.FormRegion _formRegion;

        public FormRegionBase() { }
        public FormRegionBase(Factory factory, OL.FormRegion formRegion) { _formRegion = formRegion; }

        public object OutlookItem => _formRegion?.Item;
        public OL.FormRegion OutlookFormRegion => _formRegion;
        public IFormRegionFactory Factory { get; set; }

        public event EventHandler FormRegionShowing;
        public event EventHandler FormRegionClosed;

        Control IHostedRegion.Show() { CreateControl(); FormRegionShowing?.Invoke(this, EventArgs.Empty); return this; }
        void IHostedRegion.Closed() { FormRegionClosed?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>
    /// A form region whose controls come from a stored layout: the byte[] its factory's GetFormRegionStorage
    /// returns, in the host's plain layout format (see Stub/FormLayout.cs).
    /// </summary>
    public abstract class ImportedFormRegionBase : IFormRegion, IHostedRegion
    {
        private readonly OL.FormRegion _formRegion;
        private FormLayout _layout;

        protected ImportedFormRegionBase(Factory factory, OL.FormRegion formRegion) { _formRegion = formRegion; }

        public object OutlookItem => _formRegion?.Item;
        public OL.FormRegion OutlookFormRegion => _formRegion;
        public IFormRegionFactory Factory { get; set; }

        public event EventHandler FormRegionShowing;
        public event EventHandler FormRegionClosed;

        /// <summary>Binds the add-in's fields to the layout's controls through GetFormRegionControl.</summary>
        protected virtual void InitializeControls() { }

        protected object GetFormRegionControl(string name)
        {
            return _layout.GetControl(name);
        }

        Control IHostedRegion.Show()
        {
            var region = _formRegion as FormRegionObject;
            var mode = region != null ? region.Mode : OL.OlFormRegionMode.olFormRegionRead;
            byte[] storage = Factory.GetFormRegionStorage(OutlookItem, mode, OL.OlFormRegionSize.olFormRegionTypeSeparate);
            _layout = FormLayout.Build(storage, OutlookItem as MailItemObject);
            InitializeControls();
            FormRegionShowing?.Invoke(this, EventArgs.Empty);
            return _layout.Panel;
        }

        void IHostedRegion.Closed()
        {
            _layout?.Detach();
            FormRegionClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Base of the add-in's start-up class. The host creates it with (Factory, IServiceProvider), calls
    /// Initialize, asks it for its ribbon object, calls FinishInitialization (which raises Startup) and
    /// collects its form-region factories; OnShutdown runs when the host quits.
    /// </summary>
    public abstract class OutlookAddInBase
    {
        private readonly IServiceProvider _serviceProvider;

        protected OutlookAddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            _serviceProvider = serviceProvider;
            Identifier = identifier;
        }

        public string Identifier { get; }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected virtual void Initialize() { }
        protected virtual void FinishInitialization() { OnStartup(); }
        protected virtual void OnStartup() { Startup?.Invoke(this, EventArgs.Empty); }
        protected virtual void OnShutdown() { Shutdown?.Invoke(this, EventArgs.Empty); }

        /// <summary>Returns the host object of the given type (the Application).</summary>
        protected T GetHostItem<T>(Type type, string primaryCookie)
        {
            return (T)_serviceProvider.GetService(type);
        }

        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject() { return null; }

        /// <summary>The form-region factories of the add-in; the host shows their regions for matching items.</summary>
        protected virtual IFormRegionFactory[] CreateFormRegionFactories() { return new IFormRegionFactory[0]; }

        /// <summary>The form regions open in the given window (Inspector), in creation order.</summary>
        public IList<IFormRegion> GetFormRegions(OL.Inspector inspector)
        {
            var window = inspector as InspectorWindow;
            return window != null ? window.FormRegionsOf(this) : new List<IFormRegion>();
        }

        internal void HostInitialize() { Initialize(); }
        internal IRibbonExtensibility HostCreateRibbon() { return CreateRibbonExtensibilityObject(); }
        internal void HostStart() { FinishInitialization(); }
        internal IFormRegionFactory[] HostFactories() { return CreateFormRegionFactories(); }
        internal void HostShutdown() { OnShutdown(); }
    }
}
