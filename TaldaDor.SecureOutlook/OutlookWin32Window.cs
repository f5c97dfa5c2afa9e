/*
 * Wraps a native window handle as a Windows Forms IWin32Window so it can be passed as a dialog
 * owner. The handle comes either from a COM object implementing IOLEWindow or from a raw numeric
 * value.
 */
namespace TaldaDor.SecureOutlook
{
    /// <summary>
    /// The interface id and the method order must match the COM IOLEWindow vtable, because calls
    /// bind by slot and not by name.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("00000114-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOLEWindow
    {
        // Get the window handle.
        void GetWindow(out System.IntPtr phwnd);
        // Enter/Exit ShiftF1 help mode.
        void ContextSensitiveHelp([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] bool fEnterMode);
    }

    public class OutlookWin32Window : System.Windows.Forms.IWin32Window
    {
        private System.IntPtr _windowHandle = System.IntPtr.Zero;

        public System.IntPtr Handle
        {
            get { return _windowHandle; }
        }

        public OutlookWin32Window(IOLEWindow window)
        {
            // With a null window, the handle stays IntPtr.Zero.
            if (window != null) window.GetWindow(out _windowHandle);
        }

        public OutlookWin32Window(long handle)
        {
            _windowHandle = new System.IntPtr(handle);
        }
    }

}
