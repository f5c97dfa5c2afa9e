// Stand-in for the browser engine behind Mono's WebBrowser control (engine "webkit", loaded as the assembly
// mono-webkit when MONO_BROWSER_ENGINE=webkit): no browser engine is installed here. It keeps the page as HTML
// text, finds elements by tag name, changes their attributes in that text and shows the page's text in the control.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    public class WebBrowser : IWebBrowser
    {
        private readonly Document _document;
        private readonly Navigation _navigation;
        private LoadFinishedEventHandler _loadFinished;
        private TextBox _view;

        public WebBrowser()
        {
            _document = new Document(this);
            _navigation = new Navigation(this);
        }

        private void createView(Control host)
        {
            if (host == null)
                return;
            _view = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, BorderStyle = BorderStyle.None };
            host.Controls.Add(_view);
        }

        internal void load(string url, string html)
        {
            _document.Url = url;
            _document.Html = html ?? Document.Blank;
            _loadFinished?.Invoke(this, new LoadFinishedEventArgs(url));
        }

        internal void showText(string html)
        {
            if (_view == null)
                return;
            // Nothing is laid out or drawn, unlike a browser engine, which renders the HTML as a
            // page. Here head, style and script blocks and spans styled exactly display:none are
            // cut, and br, hr and the ends of p, div, tr and headings become line breaks. Every
            // other tag is then dropped and entities are decoded, leaving plain text for the text
            // box.
            string text = Regex.Replace(html, @"<(head|style|script)\b.*?</\1>|<span style=""display:none"">.*?</span>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<(br|/p|/div|/tr|hr|/h\d)\b[^>]*>", "\r\n", RegexOptions.IgnoreCase);
            _view.Text = HttpUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", "")).Trim();
        }

        bool IWebBrowser.Initialized { get { return true; } }
        IWindow IWebBrowser.Window { get { throw new NotSupportedException(); } }
        IDocument IWebBrowser.Document { get { return _document; } }
        Boolean IWebBrowser.Offline { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        INavigation IWebBrowser.Navigation { get { return _navigation; } }
        event NodeEventHandler IWebBrowser.KeyDown { add { } remove { } }
        event NodeEventHandler IWebBrowser.KeyPress { add { } remove { } }
        event NodeEventHandler IWebBrowser.KeyUp { add { } remove { } }
        event NodeEventHandler IWebBrowser.MouseClick { add { } remove { } }
        event NodeEventHandler IWebBrowser.MouseDoubleClick { add { } remove { } }
        event NodeEventHandler IWebBrowser.MouseDown { add { } remove { } }
        event NodeEventHandler IWebBrowser.MouseEnter { add { } remove { } }
        event NodeEventHandler IWebBrowser.MouseLeave { add { } remove { } }
        event NodeEventHandler IWebBrowser.MouseMove { add { } remove { } }
        event NodeEventHandler IWebBrowser.MouseUp { add { } remove { } }
        event EventHandler IWebBrowser.Focus { add { } remove { } }
        event CreateNewWindowEventHandler IWebBrowser.CreateNewWindow { add { } remove { } }
        event AlertEventHandler IWebBrowser.Alert { add { } remove { } }
        event LoadStartedEventHandler IWebBrowser.LoadStarted { add { } remove { } }
        event LoadCommitedEventHandler IWebBrowser.LoadCommited { add { } remove { } }
        event ProgressChangedEventHandler IWebBrowser.ProgressChanged { add { } remove { } }
        event LoadFinishedEventHandler IWebBrowser.LoadFinished { add { _loadFinished += value; } remove { _loadFinished -= value; } }
        event StatusChangedEventHandler IWebBrowser.StatusChanged { add { } remove { } }
        event SecurityChangedEventHandler IWebBrowser.SecurityChanged { add { } remove { } }
        event ContextMenuEventHandler IWebBrowser.ContextMenuShown { add { } remove { } }
        event NavigationRequestedEventHandler IWebBrowser.NavigationRequested { add { } remove { } }
        bool IWebBrowser.Load(IntPtr handle, int width, int height) { createView(Control.FromHandle(handle)); return true; }
        void IWebBrowser.Shutdown() { }
        void IWebBrowser.FocusIn(FocusOption focus) { }
        void IWebBrowser.FocusOut() { }
        void IWebBrowser.Activate() { }
        void IWebBrowser.Deactivate() { }
        void IWebBrowser.Resize(int width, int height) { }
        void IWebBrowser.Render(byte[] data) { load("about:blank", Encoding.UTF8.GetString(data)); }
        void IWebBrowser.Render(string html) { load("about:blank", html); }
        void IWebBrowser.Render(string html, string uri, string contentType) { load(uri, html); }
        /// <summary>
        /// Scripts never run in this stub: ExecuteScript throws NotSupportedException, whereas a
        /// browser engine runs the script in the page.
        /// </summary>
        void IWebBrowser.ExecuteScript(String script) { throw new NotSupportedException(); }
    }

    internal class Navigation : INavigation
    {
        private readonly WebBrowser _browser;

        internal Navigation(WebBrowser browser)
        {
            _browser = browser;
        }

        bool INavigation.CanGoBack { get { return false; } }
        bool INavigation.CanGoForward { get { return false; } }
        Int32 INavigation.HistoryCount { get { throw new NotSupportedException(); } }
        Boolean INavigation.Back() { throw new NotSupportedException(); }
        Boolean INavigation.Forward() { throw new NotSupportedException(); }
        void INavigation.Home() { throw new NotSupportedException(); }
        void INavigation.Reload() { }
        void INavigation.Reload(ReloadOption option) { }
        void INavigation.Stop() { }
        void INavigation.Go(Int32 index) { throw new NotSupportedException(); }
        void INavigation.Go(Int32 index, Boolean relative) { throw new NotSupportedException(); }
        /// <summary>
        /// No request is made for the URL, unlike a browser engine, which fetches the page. Here
        /// the URL is only recorded, the blank page is loaded and LoadFinished is raised before Go
        /// returns.
        /// </summary>
        void INavigation.Go(string url) { _browser.load(url, null); }
        void INavigation.Go(string url, LoadFlags flags) { _browser.load(url, null); }
    }

    /// <summary>A node of the page: the document itself or one of its elements.</summary>
    internal abstract class Node : INode
    {
        internal abstract Document OwnerDocument { get; }

        IAttributeCollection INode.Attributes { get { throw new NotSupportedException(); } }
        INodeList INode.ChildNodes { get { throw new NotSupportedException(); } }
        INode INode.FirstChild { get { throw new NotSupportedException(); } }
        INode INode.LastChild { get { throw new NotSupportedException(); } }
        String INode.LocalName { get { throw new NotSupportedException(); } }
        INode INode.Next { get { throw new NotSupportedException(); } }
        IDocument INode.Owner { get { return OwnerDocument; } }
        INode INode.Parent { get { throw new NotSupportedException(); } }
        INode INode.Previous { get { throw new NotSupportedException(); } }
        NodeType INode.Type { get { throw new NotSupportedException(); } }
        String INode.Value { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        IntPtr INode.AccessibleObject { get { throw new NotSupportedException(); } }
        event NodeEventHandler INode.Click { add { } remove { } }
        event NodeEventHandler INode.DoubleClick { add { } remove { } }
        event NodeEventHandler INode.KeyDown { add { } remove { } }
        event NodeEventHandler INode.KeyPress { add { } remove { } }
        event NodeEventHandler INode.KeyUp { add { } remove { } }
        event NodeEventHandler INode.MouseDown { add { } remove { } }
        event NodeEventHandler INode.MouseEnter { add { } remove { } }
        event NodeEventHandler INode.MouseLeave { add { } remove { } }
        event NodeEventHandler INode.MouseMove { add { } remove { } }
        event NodeEventHandler INode.MouseOver { add { } remove { } }
        event NodeEventHandler INode.MouseUp { add { } remove { } }
        event NodeEventHandler INode.OnFocus { add { } remove { } }
        event NodeEventHandler INode.OnBlur { add { } remove { } }
        INode INode.InsertBefore(INode newChild, INode refChild) { throw new NotSupportedException(); }
        INode INode.ReplaceChild(INode newChild, INode oldChild) { throw new NotSupportedException(); }
        INode INode.RemoveChild(INode child) { throw new NotSupportedException(); }
        INode INode.AppendChild(INode child) { throw new NotSupportedException(); }
        void INode.FireEvent(String eventName) { throw new NotSupportedException(); }
        int INode.GetHashCode() { return GetHashCode(); }
        bool INode.Equals(object obj) { return Equals(obj); }
        void INode.AttachEventHandler(String eventName, EventHandler handler) { throw new NotSupportedException(); }
        void INode.DetachEventHandler(String eventName, EventHandler handler) { throw new NotSupportedException(); }
        void INode.AttachEventHandler(String eventName, Delegate handler) { throw new NotSupportedException(); }
        void INode.DetachEventHandler(String eventName, Delegate handler) { throw new NotSupportedException(); }
    }

    internal class Document : Node, IDocument
    {
        internal const string Blank = "<html><head></head><body></body></html>";
        private readonly WebBrowser _browser;
        private string _html = Blank;

        internal Document(WebBrowser browser)
        {
            _browser = browser;
        }

        internal override Document OwnerDocument { get { return this; } }
        internal string Url { get; set; }

        internal string Html
        {
            get { return _html; }
            set
            {
                _html = value.IndexOf("<html", StringComparison.OrdinalIgnoreCase) >= 0 ? value : "<html><body>" + value + "</body></html>";
                _browser.showText(_html);
            }
        }

        /// <summary>The elements of a tag, in page order; each is known by its tag and position.</summary>
        internal IEnumerable<Element> find(string tag)
        {
            int count = tags(tag).Count;
            // Elements in this stub are positions, not nodes: the index counts matching opening
            // tags in the current page text, including any inside comments or scripts. An edit
            // that adds or removes such a tag shifts which tag an Element points at, whereas a DOM
            // element stays the same node.
            return Enumerable.Range(0, count).Select(i => new Element(this, tag.ToLowerInvariant(), i));
        }

        private MatchCollection tags(string tag)
        {
            return Regex.Matches(_html, "<" + Regex.Escape(tag) + @"(\s[^>]*)?/?>", RegexOptions.IgnoreCase);
        }

        internal string TagText(Element element)
        {
            MatchCollection found = tags(element.Tag);
            return element.Index < found.Count ? found[element.Index].Value : null;
        }

        internal static Match FindAttribute(string tagText, string name)
        {
            return Regex.Match(tagText, @"\s" + Regex.Escape(name) + @"\s*=\s*(""(?<v>[^""]*)""|'(?<v>[^']*)'|(?<v>[^\s>]+))", RegexOptions.IgnoreCase);
        }

        internal void SetAttribute(Element element, string name, string value)
        {
            // Setting an attribute rewrites the whole page text and refills the text box, where a
            // DOM changes only the node. The value is attribute-encoded and written in double
            // quotes, whatever quoting the old one had. When the attribute is absent, it is
            // inserted right after "<tag". An index beyond the tags now found makes this indexer
            // throw ArgumentOutOfRangeException.
            Match tag = tags(element.Tag)[element.Index];
            Match attribute = FindAttribute(tag.Value, name);
            string text = " " + name + "=\"" + HttpUtility.HtmlAttributeEncode(value) + "\"";
            string changed = attribute.Success
                ? tag.Value.Substring(0, attribute.Index) + text + tag.Value.Substring(attribute.Index + attribute.Length)
                : tag.Value.Insert(1 + element.Tag.Length, text);
            Html = _html.Substring(0, tag.Index) + changed + _html.Substring(tag.Index + tag.Length);
        }

        IElement IDocument.Active { get { throw new NotSupportedException(); } }
        String IDocument.ActiveLinkColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        IElementCollection IDocument.Anchors { get { throw new NotSupportedException(); } }
        IElementCollection IDocument.Applets { get { throw new NotSupportedException(); } }
        String IDocument.Background { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        String IDocument.BackColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        IElement IDocument.Body { get { return find("body").FirstOrDefault(); } }
        String IDocument.Charset { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        String IDocument.Cookie { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        IElement IDocument.DocumentElement { get { return find("html").FirstOrDefault(); } }
        IDocumentType IDocument.DocType { get { throw new NotSupportedException(); } }
        String IDocument.Domain { get { throw new NotSupportedException(); } }
        String IDocument.ForeColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        IElementCollection IDocument.Forms { get { throw new NotSupportedException(); } }
        IElementCollection IDocument.Images { get { return new ElementCollection(find("img")); } }
        IDOMImplementation IDocument.Implementation { get { throw new NotSupportedException(); } }
        String IDocument.LinkColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        /// <summary>
        /// Only a elements with an href count here; the DOM's links collection also holds area
        /// elements that have an href.
        /// </summary>
        IElementCollection IDocument.Links { get { return new ElementCollection(find("a").Where(x => x.GetAttribute("href") != null)); } }
        IStylesheetList IDocument.Stylesheets { get { throw new NotSupportedException(); } }
        String IDocument.Title { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string IDocument.Url { get { return Url; } }
        String IDocument.VisitedLinkColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        IWindow IDocument.Window { get { throw new NotSupportedException(); } }
        event EventHandler IDocument.LoadStopped { add { } remove { } }
        IAttribute IDocument.CreateAttribute(String name) { throw new NotSupportedException(); }
        IElement IDocument.CreateElement(String tagName) { throw new NotSupportedException(); }
        IElement IDocument.GetElementById(String id) { throw new NotSupportedException(); }
        IElement IDocument.GetElement(Int32 x, Int32 y) { throw new NotSupportedException(); }
        IElementCollection IDocument.GetElementsByTagName(string id) { return new ElementCollection(find(id)); }
        void IDocument.Write(string text) { Html = Html == Blank ? text : Html + text; }
        String IDocument.InvokeScript(String script) { throw new NotSupportedException(); }
        int IDocument.GetHashCode() { return GetHashCode(); }
    }

    internal class Element : Node, IElement
    {
        private readonly Document _document;
        private readonly string _tag;

        internal Element(Document document, string tag, int index)
        {
            _document = document;
            _tag = tag;
            Index = index;
        }

        internal override Document OwnerDocument { get { return _document; } }
        internal string Tag { get { return _tag; } }
        internal int Index { get; }

        internal string GetAttribute(string name)
        {
            string text = _document.TagText(this);
            Match attribute = text != null ? Document.FindAttribute(text, name) : Match.Empty;
            return attribute.Success ? HttpUtility.HtmlDecode(attribute.Groups["v"].Value) : null;
        }

        public override bool Equals(object obj)
        {
            Element other = obj as Element;
            return other != null && other._document == _document && other._tag == _tag && other.Index == Index;
        }

        public override int GetHashCode()
        {
            return _tag.GetHashCode() ^ Index;
        }

        IElementCollection IElement.All { get { throw new NotSupportedException(); } }
        IElementCollection IElement.Children { get { throw new NotSupportedException(); } }
        Int32 IElement.ClientWidth { get { throw new NotSupportedException(); } }
        Int32 IElement.ClientHeight { get { throw new NotSupportedException(); } }
        Int32 IElement.ScrollHeight { get { throw new NotSupportedException(); } }
        Int32 IElement.ScrollWidth { get { throw new NotSupportedException(); } }
        Int32 IElement.ScrollLeft { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        Int32 IElement.ScrollTop { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        Int32 IElement.OffsetHeight { get { throw new NotSupportedException(); } }
        Int32 IElement.OffsetWidth { get { throw new NotSupportedException(); } }
        Int32 IElement.OffsetLeft { get { throw new NotSupportedException(); } }
        Int32 IElement.OffsetTop { get { throw new NotSupportedException(); } }
        IElement IElement.OffsetParent { get { throw new NotSupportedException(); } }
        String IElement.InnerText { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        String IElement.InnerHTML { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        String IElement.OuterText { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        /// <summary>
        /// For any tag but html, OuterHTML gives just the opening tag's text, not the element with
        /// its content as a DOM does, and null once that tag is gone. Setting it works only on
        /// html, where it replaces the whole page.
        /// </summary>
        string IElement.OuterHTML { get { return _tag == "html" ? _document.Html : _document.TagText(this); } set { if (_tag == "html") _document.Html = value ?? string.Empty; else throw new NotSupportedException(); } }
        String IElement.Style { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        Int32 IElement.TabIndex { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string IElement.TagName { get { return _tag.ToUpperInvariant(); } }
        Boolean IElement.Disabled { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        System.IO.Stream IElement.ContentStream { get { throw new NotSupportedException(); } }
        IElement IElement.AppendChild(IElement child) { throw new NotSupportedException(); }
        void IElement.Blur() { throw new NotSupportedException(); }
        void IElement.Focus() { throw new NotSupportedException(); }
        bool IElement.HasAttribute(string name) { return GetAttribute(name) != null; }
        string IElement.GetAttribute(string name) { return GetAttribute(name); }
        IElementCollection IElement.GetElementsByTagName(String id) { throw new NotSupportedException(); }
        int IElement.GetHashCode() { return GetHashCode(); }
        void IElement.ScrollIntoView(Boolean alignWithTop) { throw new NotSupportedException(); }
        void IElement.SetAttribute(string name, string value) { _document.SetAttribute(this, name, value); }
    }

    internal class ElementCollection : ArrayList, IElementCollection
    {
        internal ElementCollection(IEnumerable<Element> elements)
            : base(elements.ToList())
        {
        }

        IElement IElementCollection.this[int index] { get { return (IElement)this[index]; } set { this[index] = value; } }
        int IElementCollection.GetHashCode() { return GetHashCode(); }
        INode INodeList.this[int index] { get { return (INode)this[index]; } set { this[index] = value; } }
        int INodeList.GetHashCode() { return GetHashCode(); }
    }
}
