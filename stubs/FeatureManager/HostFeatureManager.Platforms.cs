// Stand-in for the host's feature manager: the selected platform, the supported platforms, the
// GUI element events and the platform registration events.
using System;
using System.Collections;
using System.Collections.Generic;
using torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.Common.FeatureManager
{
    /// <summary>The host's feature manager (selection, supported platforms and further events).</summary>
    public partial class HostFeatureManager
    {
        private readonly Dictionary<PfmPlatformType, string[]> supportedPlatforms = new Dictionary<PfmPlatformType, string[]>();

        /// <summary>Gets or sets the experiment name of the selected platform.</summary>
        public string SelectedPlatform { get; set; }

        /// <summary>Gets the supported platforms: by type, {licence, name, description, factory class}.</summary>
        public IDictionary SupportedPlatforms => supportedPlatforms;

        /// <summary>Adds or replaces the entry of a supported platform type.</summary>
        public void AddSupportedPlatform(PfmPlatformType type, params string[] entry)
        {
            supportedPlatforms[type] = entry ?? new string[0];
        }

        /// <summary>Raises OnInsertGUIElements.</summary>
        public void InsertGUIElements()
        {
            Raise(nameof(OnInsertGUIElements), OnInsertGUIElements);
        }

        /// <summary>Raises OnRemoveGUIElements.</summary>
        public void RemoveGUIElements()
        {
            Raise(nameof(OnRemoveGUIElements), OnRemoveGUIElements);
        }

        /// <summary>Raises OnCheckPlatformLicense for a created platform.</summary>
        public void RaiseCheckPlatformLicense(IPlatformObject platform)
        {
            OnCheckPlatformLicense?.Invoke(this, new PlatformObjectEventArgs(platform, PlatformObjectEventArgs.EventReason.Added));
        }

        /// <summary>Raises OnRegisterPlatform for a registered real platform.</summary>
        public void RaiseRegisterPlatform(IPlatformObject platform)
        {
            OnRegisterPlatform?.Invoke(this, new PlatformObjectEventArgs(platform, PlatformObjectEventArgs.EventReason.Added));
        }

        /// <summary>Raises OnRemovingPlatform; false when a subscriber refuses the removal.</summary>
        public bool RaiseRemovingPlatform(IPlatformObject platform)
        {
            var args = new RemovingPlatformEventArgs(platform, PlatformObjectEventArgs.EventReason.RemovingPlatform);
            OnRemovingPlatform?.Invoke(this, args);
            return !args.Cancel;
        }

        /// <inheritdoc/>
        public event EventHandler<ComponentStateEventArgs> OnInsertGUIElements;

        /// <inheritdoc/>
        public event EventHandler<ComponentStateEventArgs> OnRemoveGUIElements;

        /// <inheritdoc/>
        public event EventHandler<PlatformObjectEventArgs> OnCheckPlatformLicense;

        /// <inheritdoc/>
        public event EventHandler<PlatformObjectEventArgs> OnRegisterPlatform;

        /// <inheritdoc/>
        public event EventHandler<RemovingPlatformEventArgs> OnRemovingPlatform;
    }
}
