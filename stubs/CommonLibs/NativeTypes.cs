// Stand-in for the host's native types: the Win32 SYSTEMTIME structure, the window handle
// wrapper of the message wrapper, and the nodal states of the state object library.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace torneTec.Common.Foundation.NativeFunctionsImporter
{
    /// <summary>A date and time in the layout of the Win32 SYSTEMTIME structure.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SYSTEMTIME
    {
        /// <summary>The year.</summary>
        public ushort wYear;
        /// <summary>The month (1 to 12).</summary>
        public ushort wMonth;
        /// <summary>The day of the week (0 is Sunday).</summary>
        public ushort wDayOfWeek;
        /// <summary>The day of the month.</summary>
        public ushort wDay;
        /// <summary>The hour.</summary>
        public ushort wHour;
        /// <summary>The minute.</summary>
        public ushort wMinute;
        /// <summary>The second.</summary>
        public ushort wSecond;
        /// <summary>The millisecond.</summary>
        public ushort wMilliseconds;
    }
}

namespace torneTec.Common.StateObject
{
    /// <summary>The nodal states of a device's state object.</summary>
    public enum StateObject
    {
        /// <summary>Not created.</summary>
        E_NODAL_STATE_UNDEFINED = 0,
        /// <summary>Created.</summary>
        E_NODAL_STATE_CREATED = 1,
        /// <summary>Initialized.</summary>
        E_NODAL_STATE_INITIALIZED = 2,
        /// <summary>Configured.</summary>
        E_NODAL_STATE_CONFIGURED = 3,
        /// <summary>Running.</summary>
        E_NODAL_STATE_RUNNING = 4,
    }
}
