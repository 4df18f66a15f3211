// Stand-in for the host's small services: performance log, settings reader and verification.
using System;
using System.Collections.Generic;

namespace torneTec.Common.Performance
{
    /// <summary>The host's performance log.</summary>
    public static class Logging
    {
        /// <summary>Gets the written lines in order.</summary>
        public static List<string> Lines { get; } = new List<string>();

        /// <summary>Writes a line for the component, action and phase.</summary>
        public static void WriteMessage(string component, string action, string phase)
        {
            lock (Lines)
            {
                Lines.Add(DateTime.Now.ToString("HH:mm:ss.fff") + " " + component + " " + action + " " + phase);
            }
        }
    }
}

namespace torneTec.Common.PerfLog
{
    /// <summary>The host's performance logger.</summary>
    public static class PerfLogger
    {
    }
}

namespace torneTec.Common.Configuration
{
    /// <summary>Reads the host's settings.</summary>
    [System.Runtime.InteropServices.Guid("A4D2C8E1-5B36-4F70-9E2A-61C8B0D7F349")]
    public interface IReadSettings
    {
        /// <summary>Reads an integer setting, or the default when it is missing.</summary>
        int ReadInt32(string section, string key, int defaultValue);
    }

    /// <summary>The host's settings, kept in memory.</summary>
    public class SettingsStore : IReadSettings
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Sets a setting.</summary>
        public void Write(string section, string key, object value)
        {
            lock (values)
            {
                values[section + "\\" + key] = value;
            }
        }

        /// <inheritdoc/>
        public int ReadInt32(string section, string key, int defaultValue)
        {
            lock (values)
            {
                if (values.TryGetValue(section + "\\" + key, out object value) && int.TryParse(Convert.ToString(value), out int result))
                {
                    return result;
                }
            }
            return defaultValue;
        }
    }
}

namespace torneTec.Common.ComBase
{
    /// <summary>A verification run over the objects of the application.</summary>
    public interface IVerification
    {
        /// <summary>Gets or sets the worst severity found.</summary>
        int Result { get; set; }

        /// <summary>Checks the object; stops at the first error when breakable.</summary>
        void BreakableCheck(object application, object target, int flags);
    }

    /// <summary>The host's verification; the stand-in host has no checks of its own, so the result stays as set.</summary>
    public class VerificationClass : IVerification
    {
        /// <summary>Gets the targets checked so far.</summary>
        public List<object> CheckedTargets { get; } = new List<object>();

        /// <inheritdoc/>
        public int Result { get; set; }

        /// <inheritdoc/>
        public void BreakableCheck(object application, object target, int flags)
        {
            CheckedTargets.Add(target);
        }
    }
}

namespace torneTec.Platform.PlatformManagement.Interfaces
{
    /// <summary>The names of the platform properties (imported with using static).</summary>
    public static class PropertyNames
    {
    }
}
