// Stand-in for the mail client that hosts the add-in: the ribbon of a window, drawn from the ribbon XML the
// add-in returns (GetCustomUI) with its callbacks called by reflection, plus the host's own commands.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Stub
{
    /// <summary>A command of the host itself (New mail, Send, Reply...), which an add-in may repurpose.</summary>
    public class HostCommand
    {
        public HostCommand(string idMso, string label, string tabIdMso, string groupIdMso, Action action)
        {
            IdMso = idMso; Label = label; TabIdMso = tabIdMso; GroupIdMso = groupIdMso; Action = action;
        }
        public string IdMso { get; }
        public string Label { get; }
        public string TabIdMso { get; }
        public string GroupIdMso { get; }
        public Action Action { get; }
    }

    public class RibbonControlObject : IRibbonControl
    {
        internal RibbonControlObject(string id, object context) { Id = id; Context = context; }
        public string Id { get; }
        public object Context { get; }
    }

    /// <summary>The IRibbonUI an add-in gets in its onLoad callback: Invalidate re-reads every getter in every window.</summary>
    public class RibbonUIObject : IRibbonUI
    {
        private readonly Microsoft.Office.Interop.Outlook.ApplicationClass _application;
        internal RibbonUIObject(Microsoft.Office.Interop.Outlook.ApplicationClass application) { _application = application; }
        public void Invalidate() { _application.InvalidateRibbons(); }
    }

    /// <summary>The tabs of a window: the host's commands and what the loaded add-ins' ribbon XML adds.</summary>
    public class RibbonBar : TabControl
    {
        private class Item
        {
            public LoadedAddIn AddIn;
            public XElement Element;
            public string Id;
            public HostCommand Command;
            public Control Ui;
            public bool Enabled = true, Visible = true, Pressed;
            public string Label;
            public RibbonControlObject Control;
        }

        private readonly Microsoft.Office.Interop.Outlook.ApplicationClass _application;
        private readonly object _window;
        private readonly string _ribbonId;
        private readonly List<HostCommand> _commands;
        private readonly List<Item> _items = new List<Item>();
        private readonly ToolTip _tips = new ToolTip();
        private bool _refreshing;

        internal RibbonBar(Microsoft.Office.Interop.Outlook.ApplicationClass application, object window, string ribbonId, IEnumerable<HostCommand> commands)
        {
            _application = application;
            _window = window;
            _ribbonId = ribbonId;
            _commands = commands.ToList();
            Dock = DockStyle.Top;
            Height = 124;
        }

        public string RibbonId => _ribbonId;

        /// <summary>Builds the tabs again from the host commands and every loaded add-in's XML.</summary>
        public void Rebuild()
        {
            TabPages.Clear();
            _items.Clear();
            foreach (var command in _commands)
                addItem(null, groupPanel(tab(command.TabIdMso, null, null), command.GroupIdMso, null, null), null, command);
            foreach (var addIn in _application.AddIns)
            {
                XElement root = addIn.CustomUI(_ribbonId);
                if (root == null) continue;
                // Every tab element anywhere under the root becomes a page, including tabs inside
                // contextualTabs, which Office shows only while their context is active.
                foreach (var tabElement in root.Descendants().Where(e => e.Name.LocalName == "tab"))
                {
                    var page = tab(attr(tabElement, "idMso") ?? attr(tabElement, "id"), addIn, tabElement);
                    foreach (var group in tabElement.Elements().Where(e => e.Name.LocalName == "group"))
                    {
                        var panel = groupPanel(page, attr(group, "idMso") ?? attr(group, "id"), addIn, group);
                        foreach (var child in group.Elements()) addControl(addIn, panel, child);
                    }
                }
            }
            refreshItems();
        }

        private static string attr(XElement e, string name) => e == null ? null : (string)e.Attribute(name);

        private TabPage tab(string id, LoadedAddIn addIn, XElement element)
        {
            var page = TabPages.Cast<TabPage>().FirstOrDefault(p => p.Name == id);
            if (page == null)
            {
                page = new TabPage(hostLabel(id)) { Name = id };
                page.Controls.Add(new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false });
                TabPages.Add(page);
            }
            if (element != null && attr(element, "id") != null)
                _items.Add(new Item { AddIn = addIn, Element = element, Id = attr(element, "id"), Ui = page, Control = new RibbonControlObject(attr(element, "id"), _window) });
            return page;
        }

        private static string hostLabel(string idMso)
        {
            switch (idMso)
            {
                case "TabMail": return "Home";
                case "TabNewMailMessage":
                case "TabReadMessage": return "Message";
                case "GroupMailNew": return "New";
                case "GroupSend": return "Send";
                case "GroupRespond": return "Respond";
                default: return idMso;
            }
        }

        private FlowLayoutPanel groupPanel(TabPage page, string id, LoadedAddIn addIn, XElement element)
        {
            var groups = (FlowLayoutPanel)page.Controls[0];
            var box = groups.Controls.Cast<Control>().FirstOrDefault(c => c.Name == id) as GroupBox;
            if (box == null)
            {
                box = new GroupBox { Name = id, Text = hostLabel(id), AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, MinimumSize = new Size(60, 84) };
                box.Controls.Add(new FlowLayoutPanel { Location = new Point(4, 16), AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false });
                groups.Controls.Add(box);
            }
            if (element != null)
                _items.Add(new Item { AddIn = addIn, Element = element, Id = id, Ui = box, Control = new RibbonControlObject(id, _window) });
            return (FlowLayoutPanel)box.Controls[0];
        }

        private void addControl(LoadedAddIn addIn, FlowLayoutPanel panel, XElement element)
        {
            switch (element.Name.LocalName)
            {
                case "box":
                case "buttonGroup":
                case "splitButton":
                case "menu":
                    // Containers are flattened here: the children of box, buttonGroup, splitButton
                    // and menu become plain controls side by side in the group, whereas Office
                    // draws a menu or split button as a drop-down list of its children.
                    foreach (var child in element.Elements()) addControl(addIn, panel, child);
                    break;
                case "separator":
                case "menuSeparator":
                    panel.Controls.Add(new Panel { Width = 2, Height = 60, BorderStyle = BorderStyle.Fixed3D });
                    break;
                default:
                    var idMso = attr(element, "idMso");
                    var command = idMso != null ? _commands.FirstOrDefault(c => c.IdMso == idMso) : null;
                    // An idMso that is not one of this window's host commands is dropped, whereas
                    // Office shows its own built-in control for any valid idMso.
                    if (idMso != null && command == null) break;
                    addItem(addIn, panel, element, command);
                    break;
            }
        }

        private void addItem(LoadedAddIn addIn, FlowLayoutPanel panel, XElement element, HostCommand command)
        {
            var item = new Item { AddIn = addIn, Element = element, Command = command, Id = command != null ? command.IdMso : attr(element, "id") };
            item.Control = new RibbonControlObject(item.Id, _window);
            bool large = element != null && attr(element, "size") == "large";
            switch (element?.Name.LocalName ?? "button")
            {
                case "toggleButton":
                    var check = new CheckBox { Appearance = System.Windows.Forms.Appearance.Button, AutoCheck = false, AutoSize = true, MinimumSize = new Size(0, large ? 60 : 26), TextImageRelation = large ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText };
                    check.Click += (s, e) => ClickControl(item.Id);
                    item.Ui = check;
                    break;
                case "dropDown":
                case "comboBox":
                    var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 140 };
                    // Entries come only from static item elements. getItemCount, getItemLabel and
                    // getItemID are never called, so dynamic lists stay empty, unlike Office. A
                    // comboBox is a fixed list here, with no free text entry and no onChange.
                    foreach (var option in element.Elements().Where(e => e.Name.LocalName == "item"))
                        combo.Items.Add(attr(option, "label") ?? attr(option, "id"));
                    combo.SelectionChangeCommitted += (s, e) => SelectItem(item.Id, combo.SelectedIndex);
                    item.Ui = combo;
                    break;
                case "labelControl":
                    item.Ui = new System.Windows.Forms.Label { AutoSize = true, Padding = new Padding(0, 6, 0, 0) };
                    break;
                // Every other element falls through to a plain button, including checkBox, editBox
                // and gallery. So a checkBox has no pressed state and its onAction gets only the
                // control, where Office passes the pressed flag as well.
                default:
                    var button = new Button { AutoSize = true, MinimumSize = new Size(0, large ? 60 : 26), TextImageRelation = large ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText };
                    button.Click += (s, e) => ClickControl(item.Id);
                    item.Ui = button;
                    break;
            }
            item.Ui.Name = item.Id;
            panel.Controls.Add(item.Ui);
            _items.Add(item);
        }

        /// <summary>Re-reads every getter (label, screentip, image, enabled, visible, pressed, selection).</summary>
        public void RefreshRibbon()
        {
            if (IsHandleCreated && InvokeRequired) BeginInvoke((MethodInvoker)refreshItems);
            else refreshItems();
        }

        private void refreshItems()
        {
            _refreshing = true;
            try
            {
                foreach (var item in _items) refresh(item);
            }
            finally { _refreshing = false; }
        }

        private void refresh(Item item)
        {
            var e = item.Element;
            item.Label = item.Command != null && e == null ? item.Command.Label : get<string>(item, "getLabel") ?? attr(e, "label") ?? item.Command?.Label ?? item.Id;
            item.Visible = get<bool?>(item, "getVisible") ?? (e == null || attr(e, "visible") != "false");
            item.Enabled = get<bool?>(item, "getEnabled") ?? (e == null || attr(e, "enabled") != "false");
            if (item.Ui is TabPage) { item.Ui.Text = item.Label; return; }
            item.Ui.Visible = item.Visible;
            if (item.Ui is GroupBox) { item.Ui.Text = item.Label; return; }
            item.Ui.Enabled = item.Enabled;
            bool showLabel = e == null || attr(e, "showLabel") != "false";
            if (!(item.Ui is ComboBox)) item.Ui.Text = showLabel ? item.Label : string.Empty;
            _tips.SetToolTip(item.Ui, get<string>(item, "getScreentip") ?? (e != null ? attr(e, "screentip") : null) ?? item.Label);
            // Only the getImage callback supplies an image here. The image and imageMso attributes
            // are never drawn, whereas Office shows the add-in's named image or the built-in icon.
            var image = get<Image>(item, "getImage");
            if (image != null && item.Ui is ButtonBase b)
            {
                int size = attr(e, "size") == "large" ? 32 : 16;
                b.Image = new Bitmap(image, new Size(size, size));
            }
            if (item.Ui is CheckBox check)
            {
                item.Pressed = get<bool?>(item, "getPressed") ?? false;
                check.Checked = item.Pressed;
            }
            if (item.Ui is ComboBox combo)
            {
                var index = get<int?>(item, "getSelectedItemIndex");
                var id = get<string>(item, "getSelectedItemID");
                if (id != null) index = e.Elements().Where(x => x.Name.LocalName == "item").Select(x => attr(x, "id")).ToList().IndexOf(id);
                if (index.HasValue && index.Value < combo.Items.Count) combo.SelectedIndex = index.Value;
            }
        }

        private T get<T>(Item item, string callback)
        {
            var name = item.Element != null ? attr(item.Element, callback) : null;
            if (name == null) return default(T);
            var value = item.AddIn.Call(name, item.Control);
            if (value == null) return default(T);
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsInstanceOfType(value)) return (T)value;
            return value is IConvertible && typeof(IConvertible).IsAssignableFrom(type) ? (T)Convert.ChangeType(value, type) : default(T);
        }

        private Item find(string id)
        {
            return _items.FirstOrDefault(i => i.Id == id && !(i.Ui is TabPage) && !(i.Ui is GroupBox))
                ?? throw new ArgumentException("No ribbon control " + id + " in " + _ribbonId);
        }

        public IEnumerable<string> ControlIds => _items.Select(i => i.Id);
        public string GetLabel(string id) => find(id).Label;
        public bool IsEnabled(string id) => find(id).Enabled;
        public bool IsVisible(string id) => find(id).Visible;
        public bool IsPressed(string id) => find(id).Pressed;

        /// <summary>Clicks a button, toggle button or host command as the user would; false when it is hidden or disabled.</summary>
        public bool ClickControl(string id)
        {
            var item = find(id);
            if (!item.Visible || !item.Enabled) return false;
            if (item.Command != null)
            {
                ExecuteCommand(item.Command.IdMso);
                return true;
            }
            var onAction = attr(item.Element, "onAction");
            if (item.Element.Name.LocalName == "toggleButton")
            {
                item.Pressed = !item.Pressed;
                if (item.Ui is CheckBox check && check.Checked != item.Pressed) check.Checked = item.Pressed;
                if (onAction != null) item.AddIn.Call(onAction, item.Control, item.Pressed);
            }
            else if (onAction != null) item.AddIn.Call(onAction, item.Control);
            PumpDispatcher();
            return true;
        }

        /// <summary>Selects an entry of a drop-down (onAction gets the entry's id and index).</summary>
        public void SelectItem(string id, int index)
        {
            if (_refreshing) return;
            var item = find(id);
            var option = item.Element.Elements().Where(e => e.Name.LocalName == "item").ElementAt(index);
            if (item.Ui is ComboBox combo && combo.SelectedIndex != index) combo.SelectedIndex = index;
            var onAction = attr(item.Element, "onAction");
            if (onAction != null) item.AddIn.Call(onAction, item.Control, attr(option, "id"), index);
            PumpDispatcher();
        }

        /// <summary>
        /// Runs a host command: each add-in that repurposes it (&lt;command idMso onAction&gt;) is called with
        /// ref bool cancel; the host's own action runs when no one cancelled. Returns whether it ran.
        /// </summary>
        public bool ExecuteCommand(string idMso)
        {
            var command = _commands.First(c => c.IdMso == idMso);
            foreach (var addIn in _application.AddIns)
            {
                var element = addIn.CustomUI(_ribbonId)?.Descendants().FirstOrDefault(e => e.Name.LocalName == "command" && attr(e, "idMso") == idMso);
                var onAction = element != null ? attr(element, "onAction") : null;
                if (onAction == null) continue;
                var args = new object[] { new RibbonControlObject(idMso, _window), false };
                addIn.Call(onAction, args);
                PumpDispatcher();
                if ((bool)args[1]) return false;
            }
            command.Action();
            return true;
        }

        /// <summary>
        /// Runs what was posted to this thread's dispatcher, as the host's message loop does after a callback
        /// returns (the WinForms loop alone does not run it here).
        /// </summary>
        public static void PumpDispatcher()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }
    }

    /// <summary>An add-in the host has loaded, with its ribbon object.</summary>
    public class LoadedAddIn
    {
        private readonly Dictionary<string, XElement> _customUI = new Dictionary<string, XElement>();

        internal LoadedAddIn(Microsoft.Office.Tools.Outlook.OutlookAddInBase addIn, IRibbonExtensibility ribbon, RibbonUIObject ribbonUI)
        {
            AddIn = addIn; Ribbon = ribbon; RibbonUI = ribbonUI;
        }

        public Microsoft.Office.Tools.Outlook.OutlookAddInBase AddIn { get; }
        public IRibbonExtensibility Ribbon { get; }
        internal RibbonUIObject RibbonUI { get; }
        internal List<Microsoft.Office.Tools.Outlook.IFormRegionFactory> Factories { get; } = new List<Microsoft.Office.Tools.Outlook.IFormRegionFactory>();

        /// <summary>The add-in's ribbon XML for a ribbon id, asked once; its onLoad runs the first time.</summary>
        internal XElement CustomUI(string ribbonId)
        {
            XElement root;
            if (_customUI.TryGetValue(ribbonId, out root)) return root;
            var xml = Ribbon?.GetCustomUI(ribbonId);
            root = string.IsNullOrEmpty(xml) ? null : XElement.Parse(xml);
            _customUI[ribbonId] = root;
            var onLoad = root != null ? (string)root.Attribute("onLoad") : null;
            if (onLoad != null) Call(onLoad, RibbonUI);
            return root;
        }

        /// <summary>Calls a callback of the ribbon object by name; ref arguments are copied back into args.</summary>
        public object Call(string name, params object[] args)
        {
            var method = Ribbon.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                Console.Error.WriteLine("Ribbon callback {0} with {1} arguments not found", name, args.Length);
                return null;
            }
            try
            {
                return method.Invoke(Ribbon, args);
            }
            catch (TargetInvocationException ex)
            {
                // As the host does, a failing callback is reported and the ribbon carries on.
                Console.Error.WriteLine("Ribbon callback {0} failed: {1}", name, ex.InnerException);
                return null;
            }
        }
    }
}
