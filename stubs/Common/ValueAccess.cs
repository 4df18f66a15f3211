// Stand-in for the host's value access object: keeps the states the platform management
// passes on, and the names of the removed platforms.
using System.Collections.Generic;
using torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.CmnDSValueAccess
{
    /// <summary>The host's value access.</summary>
    [System.Runtime.InteropServices.Guid("07314A08-EA99-4692-ACC5-DB5E8C7F4C53")]
    public class DSCValueAccess
    {
        /// <summary>Initializes the value access on the platforms of the experiment.</summary>
        public DSCValueAccess(IExperimentPlatformAccess platformAccess)
        {
            PlatformAccess = platformAccess;
        }

        /// <summary>Gets the platform access.</summary>
        public IExperimentPlatformAccess PlatformAccess { get; }

        /// <summary>Gets whether the platforms are online.</summary>
        public bool IsOnline { get; private set; }

        /// <summary>Gets whether a measurement runs.</summary>
        public bool IsMeasuring { get; private set; }

        /// <summary>Gets whether the start has completed and shutdown has not begun.</summary>
        public bool IsStarted { get; private set; }

        /// <summary>Gets the names of the removed platforms.</summary>
        public List<string> RemovedPlatforms { get; } = new List<string>();

        /// <summary>Sets the online state.</summary>
        public void NotifyOnlineState(bool online)
        {
            IsOnline = online;
        }

        /// <summary>Sets the measurement state.</summary>
        public void NotifyMeasuremenetState(bool measuring)
        {
            IsMeasuring = measuring;
        }

        /// <summary>Notes the start.</summary>
        public void NotifyStartup()
        {
            IsStarted = true;
        }

        /// <summary>Notes the shutdown.</summary>
        public void NotifyShutdown()
        {
            IsStarted = false;
        }

        /// <summary>Notes a removed platform.</summary>
        public void NotifyPlatformRemoved(string name)
        {
            RemovedPlatforms.Add(name);
        }
    }
}
