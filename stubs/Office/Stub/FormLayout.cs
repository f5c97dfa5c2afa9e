// Stand-in for the mail client that hosts the add-in: the controls of imported form regions, drawn from the
// host's plain layout format and backed by WinForms controls.
//
// Layout format (UTF-8 text): one control a line, "Type Name[:Field] Left Top Width Height [Text...]"; lines
// starting with '#' are comments. Type is one of OlkTextBox OlkLabel OlkCommandButton OlkListBox
// _DRecipientControl _DDocSiteControl UserForm Label. A control lying inside an earlier UserForm is drawn
// inside it. A control is bound to the item's Field, else to the field of its name: Subject, To, CC, BCC,
// From (the sender when reading; while composing the sending account, an OlkTextBox then being a choice of
// the host's accounts) and SentOn (the sent time, read-only); a _DDocSiteControl shows the body. In read mode
// bound fields are read-only.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Forms = Microsoft.Vbe.Interop.Forms;
using WinControl = System.Windows.Forms.Control;
using WinLabel = System.Windows.Forms.Label;

namespace Microsoft.Office.Stub
{
    public class FormLayout
    {
        private static readonly Regex Line = new Regex(@"^(\S+)\s+(\S+)\s+(-?\d+)\s+(-?\d+)\s+(\d+)\s+(\d+)(?:\s+(.*))?$");
        private readonly Dictionary<string, FormControl> _controls = new Dictionary<string, FormControl>(StringComparer.OrdinalIgnoreCase);
        private readonly MailItemObject _item;

        private FormLayout(MailItemObject item) { _item = item; Panel = new Panel { Dock = DockStyle.Fill, BackColor = SystemColors.Window }; }

        public Panel Panel { get; }

        public object GetControl(string name)
        {
            FormControl control;
            if (!_controls.TryGetValue(name, out control)) throw new ArgumentException("The form region has no control named " + name);
            return control;
        }

        /// <summary>Draws the controls of a layout for an item (null: nothing is bound).</summary>
        public static FormLayout Build(byte[] storage, MailItemObject item)
        {
            var layout = new FormLayout(item);
            bool compose = item == null || !item.Sent;
            var lines = Encoding.UTF8.GetString(storage ?? new byte[0]).Split('\n').Select(l => l.Trim().TrimStart('\uFEFF'))
                .Where(l => l.Length > 0 && !l.StartsWith("#")).Select(l => Line.Match(l)).Where(m => m.Success).ToList();
            int right = lines.Select(m => int.Parse(m.Groups[3].Value) + int.Parse(m.Groups[5].Value)).DefaultIfEmpty(0).Max();
            int bottom = lines.Select(m => int.Parse(m.Groups[4].Value) + int.Parse(m.Groups[6].Value)).DefaultIfEmpty(0).Max();
            layout.Panel.Size = new Size(right + 8, bottom + 8);
            Rectangle body = Rectangle.Empty;
            var frames = new List<FormControl>();
            foreach (var m in lines)
            {
                var binding = m.Groups[2].Value.Split(new[] { ':' }, 2);
                var name = binding[0];
                var field = binding[binding.Length - 1];
                bool choice = item != null && compose && field.Equals("From", StringComparison.OrdinalIgnoreCase);
                var control = create(m.Groups[1].Value, choice ? item.Session.AccountList.Select(a => a.SmtpAddress) : null);
                if (control == null) continue;
                var bounds = new Rectangle(int.Parse(m.Groups[3].Value), int.Parse(m.Groups[4].Value), int.Parse(m.Groups[5].Value), int.Parse(m.Groups[6].Value));
                control.Ui.Name = name;
                if (m.Groups[7].Success) control.Ui.Text = m.Groups[7].Value;
                var frame = frames.LastOrDefault(f => f.Bounds.Contains(bounds));
                if (frame != null)
                {
                    bounds.Offset(-frame.Bounds.X, -frame.Bounds.Y);
                    control.Ui.Bounds = bounds;
                    frame.Ui.Controls.Add(control.Ui);
                }
                else
                {
                    control.Ui.Bounds = bounds;
                    var anchor = AnchorStyles.Top | AnchorStyles.Left;
                    if (bounds.Right >= right - 4) anchor |= AnchorStyles.Right;
                    if (control is DocSiteControl) { anchor |= AnchorStyles.Bottom; body = bounds; }
                    else if (body != Rectangle.Empty && bounds.Top >= body.Bottom) anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                    control.Ui.Anchor = anchor;
                    layout.Panel.Controls.Add(control.Ui);
                    control.Ui.BringToFront();
                }
                control.Bounds = bounds;
                // a low button shows its caption only in a smaller font
                if (control.Ui is Button && bounds.Height < 24) control.Ui.Font = new Font(control.Ui.Font.FontFamily, 7f);
                if (control is UserFormControl) frames.Add(control);
                layout._controls[name] = control;
                if (item != null) layout.bind(control, field, compose);
            }
            return layout;
        }

        private static FormControl create(string type, IEnumerable<string> accounts)
        {
            switch (type)
            {
                case "OlkTextBox": return accounts != null ? new OlkTextBoxControl(accounts) : new OlkTextBoxControl();
                case "OlkLabel": return new OlkLabelControl();
                case "OlkCommandButton": return new OlkCommandButtonControl();
                case "OlkListBox": return new OlkListBoxControl();
                case "_DRecipientControl": return new RecipientControl();
                case "_DDocSiteControl": return new DocSiteControl();
                case "UserForm": return new UserFormControl();
                case "Label": return new LabelControl();
                default: return null;
            }
        }

        private void bind(FormControl control, string name, bool compose)
        {
            var box = control.Ui;
            if (!(box is TextBox || box is ComboBox)) return;
            Func<string> read;
            Action<string> write = null;
            string property = name;
            // The host shows the formatted body here, but this stub shows only the text that
            // HtmlToText extracts. While composing, any edit in the box replaces HTMLBody with
            // that text wrapped by TextToHtml, so the body's formatting is lost.
            if (control is DocSiteControl)
            {
                property = "HTMLBody";
                read = () => HtmlToText(_item.HTMLBody);
                write = text => _item.HTMLBody = TextToHtml(text);
            }
            else
            {
                switch (name.ToUpperInvariant())
                {
                    case "SUBJECT": read = () => _item.Subject; write = v => _item.Subject = v; break;
                    case "TO": read = () => _item.To; write = v => _item.To = v; break;
                    case "CC": read = () => _item.CC; write = v => _item.CC = v; break;
                    case "BCC": read = () => _item.BCC; write = v => _item.BCC = v; break;
                    case "FROM":
                        property = compose ? "SendUsingAccount" : "SenderName";
                        read = () => compose ? ((AccountObject)_item.SendUsingAccount).SmtpAddress : _item.SenderName;
                        write = v => { var account = _item.Session.AccountOf(v); if (account != null) _item.SendUsingAccount = account; };
                        break;
                    case "SENTON": read = () => _item.Sent ? _item.SentOn.ToString("g") : string.Empty; break;
                    default: return;
                }
            }
            if (box is TextBox) ((TextBox)box).ReadOnly = !compose || write == null;
            bool loading = true;
            box.Text = read() ?? string.Empty;
            loading = false;
            bool writing = false;
            control.BeforeChange = () => { if (!loading && compose && write != null) { writing = true; write(box.Text); writing = false; } };
            Action<string> changed = p =>
            {
                if (p != property || writing) return;
                MethodInvoker update = () => { var text = read() ?? string.Empty; if (box.Text != text) { loading = true; box.Text = text; loading = false; } };
                if (box.IsHandleCreated && box.InvokeRequired) box.BeginInvoke(update); else update();
            };
            _item.PropertyChanged += changed;
            _detach += () => _item.PropertyChanged -= changed;
        }

        private Action _detach;

        /// <summary>Stops following the item (the region closed).</summary>
        public void Detach() { _detach?.Invoke(); _detach = null; }

        public static string HtmlToText(string html)
        {
            var text = Regex.Replace(html ?? string.Empty, @"<(head|style|script)[^>]*>.*?</\1>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"\r?\n", " ");
            text = Regex.Replace(text, @"<(br|/p|/div|/tr|hr)[^>]*>", "\r\n", RegexOptions.IgnoreCase);
            return WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", string.Empty)).Trim();
        }

        public static string TextToHtml(string text)
        {
            return "<html><body>" + WebUtility.HtmlEncode(text ?? string.Empty).Replace("\r\n", "<br>").Replace("\n", "<br>") + "</body></html>";
        }
    }

    /// <summary>A form control; every one is also an MSForms Control (Visible, Height).</summary>
    public abstract class FormControl : Forms.Control
    {
        private bool _visible = true;
        protected FormControl(WinControl ui) { Ui = ui; }
        public WinControl Ui { get; }
        internal Rectangle Bounds;
        internal Action BeforeChange;
        public bool Visible { get => _visible; set { _visible = value; Ui.Visible = value; } }
        /// <summary>
        /// MSForms measures Height in points, but this stub reads and writes the WinForms control's
        /// Height in pixels and drops any fraction of a set value.
        /// </summary>
        public float Height { get => Ui.Height; set => Ui.Height = (int)value; }
    }

    public class FontObject : stdole.StdFont
    {
        private readonly WinControl _ui;
        internal FontObject(WinControl ui) { _ui = ui; }
        public bool Underline
        {
            get => _ui.Font.Underline;
            set => _ui.Font = new Font(_ui.Font, value ? _ui.Font.Style | FontStyle.Underline : _ui.Font.Style & ~FontStyle.Underline);
        }
    }

    public class OlkLabelControl : FormControl, OlkLabel
    {
        public OlkLabelControl() : base(new WinLabel { AutoEllipsis = true }) { Ui.Click += (s, e) => Click?.Invoke(); }
        public string Caption { get => Ui.Text; set => Ui.Text = value; }
        public uint BackColor { get => (uint)ColorTranslator.ToOle(Ui.BackColor); set => Ui.BackColor = ColorTranslator.FromOle((int)value); }
        public stdole.StdFont Font => new FontObject(Ui);
        public event OlkLabelEvents_ClickEventHandler Click;
    }

    public class OlkTextBoxControl : FormControl, OlkTextBox
    {
        public OlkTextBoxControl() : this(new TextBox()) { }

        /// <summary>A choice of the given accounts (the From field while composing): one Change per choice.</summary>
        internal OlkTextBoxControl(IEnumerable<string> accounts) : this(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList })
        {
            ((ComboBox)Ui).Items.AddRange(accounts.ToArray<object>());
        }

        protected OlkTextBoxControl(WinControl box) : base(box)
        {
            EventHandler changed = (s, e) => { BeforeChange?.Invoke(); Change?.Invoke(); };
            if (box is ComboBox) ((ComboBox)box).SelectedIndexChanged += changed; else box.TextChanged += changed;
            box.Click += (s, e) => Click?.Invoke();
        }
        public dynamic Value { get => Ui.Text; set => Ui.Text = Convert.ToString(value); }
        public event OlkTextBoxEvents_ChangeEventHandler Change;
        public event OlkTextBoxEvents_ClickEventHandler Click;
    }

    public class RecipientControl : FormControl, _DRecipientControl
    {
        public RecipientControl() : base(new TextBox()) { ((TextBox)Ui).TextChanged += (s, e) => BeforeChange?.Invoke(); }
        public string Text { get => Ui.Text; set => Ui.Text = value; }
    }

    public class DocSiteControl : FormControl, _DDocSiteControl
    {
        public DocSiteControl() : base(new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, AcceptsReturn = true }) { ((TextBox)Ui).TextChanged += (s, e) => BeforeChange?.Invoke(); }
        public string Text { get => Ui.Text; set => Ui.Text = value; }
    }

    public class OlkCommandButtonControl : FormControl, OlkCommandButton
    {
        public OlkCommandButtonControl() : base(new Button { BackColor = SystemColors.Control }) { Ui.Click += (s, e) => Click?.Invoke(); }
        public string Caption { get => Ui.Text; set => Ui.Text = value; }
        public bool Enabled { get => Ui.Enabled; set => Ui.Enabled = value; }
        public event OlkCommandButtonEvents_ClickEventHandler Click;

        /// <summary>Clicks the button as the user would.</summary>
        public void PerformClick() { if (Ui.Enabled) Click?.Invoke(); }
    }

    public class OlkListBoxControl : FormControl, OlkListBox
    {
        private ListBox List => (ListBox)Ui;
        public OlkListBoxControl() : base(new ListBox { SelectionMode = SelectionMode.MultiExtended, IntegralHeight = false })
        {
            Ui.Click += (s, e) => Click?.Invoke();
            List.SelectedIndexChanged += (s, e) => Change?.Invoke();
        }
        public int ListCount => List.Items.Count;
        public void AddItem(object ItemText, object Index = null)
        {
            if (Index == null) List.Items.Add(ItemText); else List.Items.Insert(Convert.ToInt32(Index), ItemText);
        }
        public void RemoveItem(int Index) => List.Items.RemoveAt(Index);
        public void Clear() => List.Items.Clear();
        public bool GetSelected(int Index) => List.GetSelected(Index);
        public void SetSelected(int Index, bool selected) => List.SetSelected(Index, selected);
        public event OlkListBoxEvents_ClickEventHandler Click;
        public event OlkListBoxEvents_ChangeEventHandler Change;
    }

    public class UserFormControl : FormControl, Forms.UserForm
    {
        public UserFormControl() : base(new Panel()) { Ui.Click += (s, e) => Click?.Invoke(); }
        public int BackColor { get => ColorTranslator.ToOle(Ui.BackColor); set => Ui.BackColor = ColorTranslator.FromOle(value); }
        public void Repaint() => Ui.Invalidate(true);
        public event Forms.FormEvents_ClickEventHandler Click;
    }

    public class LabelControl : FormControl, Forms.Label
    {
        public LabelControl() : base(new WinLabel { AutoEllipsis = true }) { Ui.Click += (s, e) => Click?.Invoke(); }
        public string Caption { get => Ui.Text; set => Ui.Text = value; }
        public int BackColor { get => ColorTranslator.ToOle(Ui.BackColor); set => Ui.BackColor = ColorTranslator.FromOle(value); }
        public event Forms.LabelEvents_ClickEventHandler Click;
    }
}
