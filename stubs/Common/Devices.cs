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

        /// <summary>Gets the index of the first menu item of the node type, or -1 when there is none.</summary>
        void GetFirstMenuItem(string nodeType, out int menuItemIndex);

        /// <summary>Gets the index of the first sub menu item of a menu item, or -1 when there is none.</summary>
        void GetFirstSubMenuItem(string nodeType, int menuItemIndex, out int subMenuItemIndex);

        /// <summary>Advances the index to the next menu item on the same level, or to -1 after the last one.</summary>
        void GetNextMenuItem(string nodeType, ref int menuItemIndex);
    }

    /// <summary>The properties of a device.</summary>
    public interface IDeviceProperties2
    {
        /// <summary>Reads a property.</summary>
        void GetProperty(string name, out object value);

        /// <summary>Gets whether a property exists (non-zero) or not.</summary>
        int IsProperty(string name);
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

        /// <summary>Appends a string.</summary>
        void Add(string value);

        /// <summary>Gets the zero-based index of the string, or -1 when it is not contained.</summary>
        int Find(string value);

        /// <summary>Gets the string at the zero-based index.</summary>
        string Item(int index);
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

        /// <summary>Fills a SYSTEMTIME structure (fields wYear .. wMilliseconds) with the current UTC time.</summary>
        public static void GetSystemTime<T>(ref T systemTime) where T : struct
        {
            DateTime now = DateTime.UtcNow;
            object boxed = systemTime;
            SetSystemTimeField(boxed, "wYear", now.Year);
            SetSystemTimeField(boxed, "wMonth", now.Month);
            SetSystemTimeField(boxed, "wDayOfWeek", (int)now.DayOfWeek);
            SetSystemTimeField(boxed, "wDay", now.Day);
            SetSystemTimeField(boxed, "wHour", now.Hour);
            SetSystemTimeField(boxed, "wMinute", now.Minute);
            SetSystemTimeField(boxed, "wSecond", now.Second);
            SetSystemTimeField(boxed, "wMilliseconds", now.Millisecond);
            systemTime = (T)boxed;
        }

        /// <summary>Converts a SYSTEMTIME structure (UTC) to a file time; false when it is no valid time.</summary>
        public static bool SystemTimeToFileTime<T>(ref T systemTime, out System.Runtime.InteropServices.ComTypes.FILETIME fileTime) where T : struct
        {
            fileTime = default(System.Runtime.InteropServices.ComTypes.FILETIME);
            object boxed = systemTime;
            try
            {
                var time = new DateTime(
                    GetSystemTimeField(boxed, "wYear"), GetSystemTimeField(boxed, "wMonth"), GetSystemTimeField(boxed, "wDay"),
                    GetSystemTimeField(boxed, "wHour"), GetSystemTimeField(boxed, "wMinute"), GetSystemTimeField(boxed, "wSecond"),
                    GetSystemTimeField(boxed, "wMilliseconds"), DateTimeKind.Utc);
                long ticks = time.ToFileTimeUtc();
                fileTime.dwLowDateTime = unchecked((int)(ticks & 0xFFFFFFFF));
                fileTime.dwHighDateTime = unchecked((int)(ticks >> 32));
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        private static System.Reflection.FieldInfo SystemTimeField(object systemTime, string name)
        {
            return systemTime.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                ?? throw new ArgumentException("The structure has no field " + name + ".", nameof(systemTime));
        }

        private static void SetSystemTimeField(object systemTime, string name, int value)
        {
            System.Reflection.FieldInfo field = SystemTimeField(systemTime, name);
            field.SetValue(systemTime, Convert.ChangeType(value, field.FieldType));
        }

        private static int GetSystemTimeField(object systemTime, string name)
        {
            return Convert.ToInt32(SystemTimeField(systemTime, name).GetValue(systemTime));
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

        private static readonly Dictionary<string, Stopwatch> Timers = new Dictionary<string, Stopwatch>();

        /// <summary>Starts (again from zero) the named timer.</summary>
        public static void StartTimer(string name)
        {
            lock (Timers)
            {
                if (!Timers.TryGetValue(name, out Stopwatch timer))
                {
                    timer = new Stopwatch();
                    Timers.Add(name, timer);
                }
                timer.Restart();
            }
        }

        /// <summary>Stops the named timer; a timer that was never started is ignored.</summary>
        public static void StopTimer(string name)
        {
            lock (Timers)
            {
                if (Timers.TryGetValue(name, out Stopwatch timer))
                {
                    timer.Stop();
                }
            }
        }

        /// <summary>Gets the time the named timer has measured, zero for an unknown timer.</summary>
        public static TimeSpan GetElapsedTime(string name)
        {
            lock (Timers)
            {
                return Timers.TryGetValue(name, out Stopwatch timer) ? timer.Elapsed : TimeSpan.Zero;
            }
        }
    }
}
