// Stand-in for the host's shared office library (Microsoft.Office.Core, stdole), the MSForms controls of
// imported form regions (Microsoft.Vbe.Interop.Forms) and the add-in runtime namespaces that the add-in
// imports: the host that loads the add-in is not available here.
namespace Microsoft.Office.Core
{
    public enum MsoAppLanguageID { msoLanguageIDInstall = 1, msoLanguageIDUI = 2, msoLanguageIDHelp = 3 }

    public interface LanguageSettings
    {
        int this[MsoAppLanguageID Id] { get; }
    }

    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
        void Invalidate();
    }

    public interface IRibbonControl
    {
        string Id { get; }
        /// <summary>The window (Explorer or Inspector) the control is drawn in.</summary>
        object Context { get; }
    }
}

namespace stdole
{
    public interface Font
    {
        bool Underline { get; set; }
    }
    public interface StdFont : Font { }
    public interface StdPicture { }
}

namespace Microsoft.Vbe.Interop.Forms
{
    public interface Control
    {
        bool Visible { get; set; }
        float Height { get; set; }
    }

    public delegate void FormEvents_ClickEventHandler();
    public interface UserForm
    {
        int BackColor { get; set; }
        void Repaint();
        event FormEvents_ClickEventHandler Click;
    }

    public delegate void LabelEvents_ClickEventHandler();
    public interface Label
    {
        string Caption { get; set; }
        int BackColor { get; set; }
        event LabelEvents_ClickEventHandler Click;
    }
}

namespace Microsoft.Vbe.Interop
{
    /// <summary>The host's macro environment; nothing of it is used, the namespace is imported.</summary>
    public interface VBE { }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    /// <summary>Marks the add-in's start-up class, as the add-in tooling generates it.</summary>
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : System.Attribute
    {
        public StartupObjectAttribute(int index) { Index = index; }
        public int Index { get; }
    }
}
