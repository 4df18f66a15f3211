using System.Collections.Generic;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Types
{
    /// <summary>
    /// The result of the configure-sync-group dialog: the display names of the platforms inside
    /// and outside the group and the display name of the preferred master (null: automatic).
    /// </summary>
    internal sealed class ConfigureSyncGroupResult
    {
        private readonly SyncGroup syncGroup;

        /// <summary>
        /// Initializes an empty result for the sync group; the caller fills the lists.
        /// </summary>
        public ConfigureSyncGroupResult(SyncGroup syncGroup)
        {
            this.syncGroup = syncGroup;
            Inside = new List<string>();
            Outside = new List<string>();
        }

        /// <summary>Gets the display names of the platforms that are (or shall be) members.</summary>
        public List<string> Inside { get; }

        /// <summary>Gets the display names of the platforms that can join but are (or shall be) no members.</summary>
        public List<string> Outside { get; }

        /// <summary>Gets or sets the display name of the preferred master, or null for automatic choice.</summary>
        public string PreferredMaster { get; set; }
    }
}
