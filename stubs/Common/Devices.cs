// Stand-ins for host device interfaces, timers, strings and native functions.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib
{
    /// <summary>The navigator nodes of a device with their context menu entries.</summary>
    public interface INavigatorNodes2
    {
        /// <summary>Gets an attribute of a menu item.</summary>
        void GetMenuItemAttribute(string nodeType, int menuItemId, int attribute, out object value);

        /// <summary>Calls the handler of a menu item.</summary>
        void CallMenuItemHandler(string nodeType, int menuItemId, ref object promptName, ref object handlerProgId, ref object resource, ref object resourceId);
    }

    /// <summary>The properties of a device.</summary>
    public interface IDeviceProperties2
    {
    }
}

namespace torneTec.Common.InterfaceDefinitions.DevicePropInterfacesLib
{
}

namespace torneTec.Common.InterfaceDefinitions.DevicePropInterfacesEnums
{
}

namespace torneTec.Common.Base
{
}

namespace torneTec.Common.Serialization
{
}

namespace torneTec.Runtime.InteropServices
{
}

namespace torneTec.Common.DataTypes
{
    /// <summary>A collection of strings.</summary>
    public interface IStrings : IEnumerable<string>
    {
        /// <summary>Gets the number of strings.</summary>
        int Count { get; }
    }
}

namespace torneTec.Common.Foundation.NativeFunctionsImporter
{
    /// <summary>Native functions of the host.</summary>
    public static class NativeFunctionsImporter
    {
        /// <summary>Gets the frequency of the performance counter.</summary>
        public static bool QueryPerformanceFrequency(out long frequency)
        {
            frequency = Stopwatch.Frequency;
            return Stopwatch.IsHighResolution;
        }

        /// <summary>Gets the performance counter.</summary>
        public static bool QueryPerformanceCounter(out long count)
        {
            count = Stopwatch.GetTimestamp();
            return true;
        }
    }
}

namespace torneTec.Common.Foundation.GUIDataStructures.Misc
{
    /// <summary>The host's performance timers, paused while modal dialogs are open.</summary>
    public static class DSPerformanceTimer
    {
        /// <summary>Gets whether the timers are paused.</summary>
        public static bool Paused { get; private set; }

        /// <summary>Pauses all timers.</summary>
        public static void PauseAllTimers()
        {
            Paused = true;
        }

        /// <summary>Resumes all timers.</summary>
        public static void ResumeAllTimers()
        {
            Paused = false;
        }
    }
}
