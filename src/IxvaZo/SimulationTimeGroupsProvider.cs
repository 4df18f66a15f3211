using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties;
using torneTec.PlatformManagement.Foundation;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    /// <summary>
    /// The feature "SimulationTimeGroupsProvider": the view of the simulation time (sync) groups of
    /// the experiment. Refresh reads the groups and their members anew from the sync group manager
    /// of the "AddPlatform" feature after the groups have changed.
    /// </summary>
    public class SimulationTimeGroupsProvider : FeatureProviderBase
    {
        private readonly object syncRoot = new object();
        private Dictionary<string, string[]> groups = new Dictionary<string, string[]>(StringComparer.Ordinal);

        /// <summary>Gets the sub module number of the provider.</summary>
        protected override int SubModuleNumber
        {
            get { return int.Parse(Resources.IDS_SUBMODULENUMBER); }
        }

        /// <summary>
        /// Reads the sync groups (display name and the display names of their members) anew; without
        /// the "AddPlatform" feature the view is empty.
        /// </summary>
        public void Refresh()
        {
            var current = new Dictionary<string, string[]>(StringComparer.Ordinal);
            AddPlatformProvider addPlatformProvider = FeatureManager?.GetFeature("AddPlatform") as AddPlatformProvider;
            if (addPlatformProvider != null)
            {
                foreach (SyncGroup group in addPlatformProvider.SyncGroupManager.SyncGroups)
                {
                    string name = group.DisplayName ?? group.Name ?? string.Empty;
                    if (!current.ContainsKey(name))
                    {
                        current.Add(name, group.MemberPlatforms.Where(p => p != null).Select(p => p.PoDisplayName).ToArray());
                    }
                }
            }
            lock (syncRoot)
            {
                groups = current;
            }
        }

        /// <summary>Drops the view when the provider is released.</summary>
        protected override void Dispose(bool disposing)
        {
            lock (syncRoot)
            {
                groups = new Dictionary<string, string[]>(StringComparer.Ordinal);
            }
            base.Dispose(disposing);
        }
    }
}
