using System;
using System.Windows.Forms;

namespace torneTec.PlatformManagement.Foundation.Utils
{
    /// <summary>
    /// Wraps a native window handle (e.g. the application window) as the owner of dialogs.
    /// </summary>
    public class NativeWindowWrapper : IWin32Window
    {
        /// <summary>Wraps the handle.</summary>
        public NativeWindowWrapper(IntPtr handle)
        {
            Handle = handle;
        }

        /// <summary>Gets the wrapped handle.</summary>
        public IntPtr Handle { get; }
    }
}
