using torneTec.Common.Serialization;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using System;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    /// <summary>
    /// Represents a SyncGroup on distributed hardware
    /// </summary>
    internal class SyncGroup
    {
        /// <summary>
        /// The sync group manager
        /// </summary>
        private readonly SyncGroupManager syncGroupManager;

        #region properties

        /// <summary>
        /// Constant for an empty sync group master 
        /// </summary>
        internal const string NoPreferredMaster = "<automatic>";

        /// <summary>
        /// Gets the DisplayName of this sync group
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets the name of this sync group
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the associated member platforms of this sync group
        /// </summary>
        public List<IPlatformObject> MemberPlatforms { get; }

        /// <summary>
        /// Gets or sets the preferred master for this sync group
        /// </summary>
        public IPlatformObject PreferredMaster { get; set; }

        /// <summary>
        /// Gets the reference clock master platform for this sync group
        /// </summary>
        public IPlatformObject ReferenceClockMaster
        {
            // Scans all members and returns the last one flagged as master, or null when none is
            // flagged.
            get
            {
                IPlatformObject result = null;
                foreach (var member in MemberPlatforms)
                {
                    if (member is IPlatformSyncGroupMember syncMember && syncMember.SyncGroupMaster)
                    {
                        result = member;
                    }
                }
                return result;
            }
        }
        #endregion

        /// <summary>
        /// The added members in the context of the overall sync group platform managemend
        /// </summary>
        private readonly List<IPlatformObject> enabledPlatforms;

        /// <summary>
        /// Create a new instance of a SyncGroup for distributed hardware
        /// </summary>
        /// <param name="displayName">Display name for a syncgroup</param>
        /// <param name="guid">Name for a syncgroup represents the guid</param>
        /// <param name="addPlatformProvider">The provider which is responsible for the configuration</param>
        [Obsolete("Try to use only alternative ctor!", true)]
        public SyncGroup(string displayName, string guid, AddPlatformProvider addPlatformProvider) :
            this(displayName, guid, addPlatformProvider.SyncGroupManager)
        { }

        public SyncGroup(string displayName, string guid, SyncGroupManager syncGroupManager)
        {
            DisplayName = displayName;
            Name = guid;
            MemberPlatforms = new List<IPlatformObject>();
            enabledPlatforms = new List<IPlatformObject>();
            this.syncGroupManager = syncGroupManager;

            // No preferred master at first, so the automatic priority order applies until one is
            // set.
            PreferredMaster = null;
        }

        /// <summary>
        /// Query if the given specific device is a compatible sync group member
        /// </summary>
        public static bool IsMemberCompatible(IPlatformObject specificDevice,
            out bool supportsGetSimTime,
            out bool hasApplicationWithoutVariableDescription)
        {
            bool result;
            if (specificDevice is ISupportedDAQFeatures features)
            {
                // Devices exposing DAQ features are compatible only if they support GetSimTime;
                // devices without that interface count as compatible but without sim timestamps.
                result = supportsGetSimTime = features.SupportsGetSimTime;
            }
            else
            {
                result = true;
                supportsGetSimTime = false;
            }

            // A device with a non-empty active application path makes the result false and clears
            // supportsGetSimTime, overriding whatever the DAQ feature check gave.
            hasApplicationWithoutVariableDescription = HasApplicationWithoutVariableDescription(specificDevice);
            if (hasApplicationWithoutVariableDescription)
            {
                result = supportsGetSimTime = false;
            }
            return result;
        }

        /// <summary>
        /// Query if the given device has an application file without a variable description
        /// </summary>
        public static bool HasApplicationWithoutVariableDescription(IPlatformObject specificDevice)
        {
            var appAccess = specificDevice as IPlatformApplicationImageAccess;

            // A null device or one without image access yields false.
            return appAccess != null && !string.IsNullOrEmpty(appAccess.GetActiveApplicationPath());
        }

        /// <summary>
        /// Prepare the members (takes care of the proper state and of the sync group member configuration).
        /// </summary>
        public void PrepareMembers(List<IPlatformSyncGroupMember> validMembers, out List<IPlatformSyncGroupMember> incompatibleMembers, SyncGroupManager.ConsistencyCheckSyncGroupOutputType outputType)
        {
            // Flags must be set first, so that the master is chosen only from the members that
            // survived the compatibility filter.
            SetMembershipFlags(validMembers, out incompatibleMembers);
            ManageReferenceClockHandling(validMembers);
        }
        /// <summary>
        /// Sets the boolean values for the different members of the sync group
        /// </summary>
        public void SetMembershipFlags(List<IPlatformSyncGroupMember> validMembers, out List<IPlatformSyncGroupMember> incompatibleMembers)
        {
            incompatibleMembers = new List<IPlatformSyncGroupMember>();
            // Iterates backwards because incompatible members are removed from validMembers in
            // place; a forward loop would skip the element after each removal.
            for (int index = validMembers.Count - 1; index >= 0; index--)
            {
                var member = validMembers[index];
                if (IsMemberCompatible(member as IPlatformObject, out bool isGetSimTimeSupported,
                    out bool hasApplicationWihtoutVariableDescription))
                {
                    member.UseSimTimestamps = isGetSimTimeSupported;
                    member.SyncGroupMember = true;
                }
                else
                {
                    // Devices rejected because of the application path are dropped silently; only
                    // the other rejected devices are reported through incompatibleMembers.
                    if (!hasApplicationWihtoutVariableDescription)
                    {
                        incompatibleMembers.Add(member);
                    }
                    member.UseSimTimestamps = false;
                    member.SyncGroupMember = false;
                    // After this loop validMembers holds only compatible members, which
                    // ManageReferenceClockHandling relies on when choosing the master.
                    validMembers.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Query if all member platforms in tool are disabled, so that they are not in gui tree
        /// </summary>
        /// <returns>true if all member platforms are disabled</returns>
        public bool AllMembersDisabled() => enabledPlatforms.Count == 0;

        /// <summary>
        /// Query if this object contains member platform
        /// </summary>
        /// <param name="platformName">Name of the platform.</param>
        /// <returns>true if yes, false if no</returns>
        public bool ContainsMemberPlatform(string platformName) => MemberPlatforms.Any(po => po.PoExperimentName == platformName);

        /// <summary>
        /// Disables the member in tool by removing it from the tree
        /// </summary>
        /// <param name="memberPlatform">The member platform.</param>
        public void DisableMember(IPlatformObject memberPlatform)
        {
            SetTreeState(memberPlatform, false);
        }

        /// <summary>
        /// Enables the member in tool by adding it to the tree
        /// </summary>
        /// <param name="memberPlatform">The member platform.</param>
        public void EnableMember(IPlatformObject memberPlatform)
        {
            SetTreeState(memberPlatform, true);
        } 

        /// <summary>
        /// Gets all member platforms that are able to measure variables
        /// </summary>
        /// <returns>list of platforms</returns>
        public List<IPlatformObject> GetEnabledMeasuringMembers()
        {
            List<IPlatformObject> result = new List<IPlatformObject>();
            foreach (var platform in enabledPlatforms)
            {
                if (platform.PoInternalInterfaces is Common.InterfaceDefinitions.DeviceInterfacesLib.IDeviceState device)
                {
                    // Only platforms whose state value for index 2 is an int equal to 65536 are
                    // counted as measuring; other state types are skipped.
                    device.GetState(2, out var measurementState);
                    if (measurementState is int iMeasurementState &&
                        iMeasurementState == 65536)
                    {
                        result.Add(platform);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Is the given member platform disabled in the gui tree
        /// </summary>
        /// <param name="memberPlatform">The member platform.</param>
        public bool IsMemberDisabled(IPlatformObject memberPlatform) => !enabledPlatforms.Contains(memberPlatform);

        /// <summary>
        /// Manages the reference clock handling for specific device (part of app activating / deactivating).
        /// </summary>
        public bool ManageSyncGroupReferenceClockHandlingSpecificDevice(IPlatformObject specificDevice, GlobalStateEventArgs evtArgs)
        {
            // This method always returns false.
            bool result = false;
            bool isDeviceInTreeValid = true;

            bool isGetSimTimeSupported;
            bool isCompatible = IsMemberCompatible(specificDevice, out isGetSimTimeSupported, out _);
            bool specificDeviceIsSyncGroupMaster = GetSpecificDeviceIsMaster(specificDevice);
            IsExecutedInRealTime(specificDevice);

            if (isCompatible)
            {
                if (evtArgs.State == GlobalState.Started)
                {
                    // On start, only a StateInfo of 1 keeps the device in the tree; any other
                    // value removes it.
                    isDeviceInTreeValid = (evtArgs.StateInfo == 1);
                    // A newly started device joins the existing master's clock only when a master
                    // exists and the device is not the master itself.
                    if (isDeviceInTreeValid && ReferenceClockMaster != null && !specificDeviceIsSyncGroupMaster)
                    {
                        var syncMember = specificDevice as IPlatformSyncGroupMember;
                        if (syncMember != null)
                        {
                            syncMember.SyncGroupMember = true;
                            syncMember.UseSimTimestamps = isGetSimTimeSupported;
                            syncMember.enableMasterReferenceClock(((IPlatformSyncGroupMember)ReferenceClockMaster).getReferenceClock());
                            syncMember.UseTimeStampRounding = PlatformHelper.IsUseTimeStampRoundingAllowed();
                        }
                    }
                }
            }
            else
            {
                // An incompatible device is always taken out of the tree and its reference clock
                // configuration is reset.
                isDeviceInTreeValid = false;
                SyncGroupManager.ResetReferenceClockConfigurationSpecificDevice(specificDevice);
            }

            // The tree state is updated on every call, whatever branch was taken.
            SetTreeState(specificDevice, isDeviceInTreeValid);
            return result;
        }

        /// <summary>
        /// Removes the platform with the given name.
        /// </summary>
        /// <param name="platformName">Name of the platform.</param>
        public void RemoveByName(string platformName)
        {
            // Only the first member with the given name is removed; others with the same name
            // stay.
            if (ContainsMemberPlatform(platformName))
            {
                var platformToRemove = MemberPlatforms.FirstOrDefault(x => x.PoExperimentName == platformName);
                MemberPlatforms.Remove(platformToRemove);
            }
        }

        /// <summary>
        /// Query if the given specific device is executed in real-time. 
        /// An application that does not support real-time execution at all is also considered real-time.
        /// </summary>
        /// <param name="specificDevice">The specific device.</param>
        internal static bool IsExecutedInRealTime(IPlatformObject specificDevice)
        {
            // Devices without validation properties count as real-time.
            var validationProperties = specificDevice as IVirtualValidationProperties;
            return validationProperties == null || validationProperties.ModelIsExecutedInRealTime;
        }

        /// <summary>
        /// Queries if the stopMeasurementForSpecificdevice is allowed
        /// </summary>
        /// <param name="specificDevice">The IPlatformObject</param>
        internal bool IsStopMeasurementForSpecifcDeviceAllowed(IPlatformObject specificDevice)
        {
            var specificDeviceIsSyncGroupMaster = GetSpecificDeviceIsMaster(specificDevice);
            var executedInRealTime = IsExecutedInRealTime(specificDevice);
            // A real-time master may stop measuring only when no other enabled member is still
            // measuring, because the others depend on its clock.
            if (specificDeviceIsSyncGroupMaster & executedInRealTime)
            {
                var enabledMeasuringMembers = GetEnabledMeasuringMembers();
                // The device is taken out of the copy so that it does not block its own stop.
                if (enabledMeasuringMembers.Contains(specificDevice))
                {
                    enabledMeasuringMembers.Remove(specificDevice);
                }
                if (enabledMeasuringMembers.Count > 0)
                {
                    return false;
                }
            }
            return true;
        }

        #region private methods

        /// <summary>
        /// The master is picked in fixed priority: the preferred master if it is still valid and
        /// enabled, then the first enabled RTI1006 or RTI1007 platform, then the first enabled
        /// extension platform, then the first active and enabled one. The list order decides ties.
        /// </summary>
        private void ManageReferenceClockHandling(List<IPlatformSyncGroupMember> validMembers)
        {
            IPlatformSyncGroupMember masterMember = null;
            if (PreferredMaster != null &&
                validMembers.Contains(PreferredMaster as IPlatformSyncGroupMember) &&
                PlatformHelper.IsPlatformEnabled(PreferredMaster))
            {
                masterMember = PreferredMaster as IPlatformSyncGroupMember;
            }

            if (masterMember == null)
            {
                masterMember = validMembers.FirstOrDefault(plt =>
                {
                    var platform = (IPlatformObject)plt;
                    return ((platform.ProvidedPlatformType ==
                             PfmPlatformType.eRapidProtoPlatformRTI1006) ||
                            (platform.ProvidedPlatformType ==
                             PfmPlatformType.eMicroAutoBoxPlatformRTI1007)) && PlatformHelper.IsPlatformEnabled(platform);
                });
            }

            if (masterMember == null)
            {
                masterMember = validMembers.FirstOrDefault(plt =>
                    PlatformHelper.IsPlatformExtensionNG(plt as IPlatformObject) && PlatformHelper.IsPlatformEnabled(plt as IPlatformObject));
            }

            if (masterMember == null)
            {
                masterMember = validMembers.FirstOrDefault(plt =>
                    (plt as IPlatformObject).PoActive && PlatformHelper.IsPlatformEnabled(plt as IPlatformObject));
            }

            // With no candidate, no master is set and no member gets a reference clock.
            if (masterMember != null)
            {
                masterMember.SyncGroupMaster = true;

                var referenceClock = masterMember.getReferenceClock();
                // Every other valid member takes the master's clock, so all of them share one time
                // base; the master itself is excluded by reference.
                foreach (var platformToManage in validMembers.FindAll(plt => plt != masterMember))
                {
                    platformToManage.enableMasterReferenceClock(referenceClock);
                    platformToManage.UseTimeStampRounding = PlatformHelper.IsUseTimeStampRoundingAllowed();
                }
            }
        }

        /// <summary>
        /// A null device is never reported as master, even when no master is set and
        /// ReferenceClockMaster is null too.
        /// </summary>
        private bool GetSpecificDeviceIsMaster(IPlatformObject specificDevice) => specificDevice != null && ReferenceClockMaster == specificDevice;

        private void SetTreeState(IPlatformObject specificDevice, bool enableInTree)
        {
            // Devices not in MemberPlatforms are ignored, so the tree and the manager are never
            // told about non-members.
            if (MemberPlatforms.Contains(specificDevice))
            {
                if (enableInTree)
                {
                    // The Contains checks keep enabledPlatforms free of duplicates, so
                    // AllMembersDisabled and IsMemberDisabled stay correct.
                    if (!enabledPlatforms.Contains(specificDevice))
                    {
                        enabledPlatforms.Add(specificDevice);
                    }
                }
                else
                {
                    if (enabledPlatforms.Contains(specificDevice))
                    {
                        enabledPlatforms.Remove(specificDevice);
                    }
                }
                // The manager is notified even when the state did not change.
                syncGroupManager.SetSyncGroupMemberStateInTree(this, specificDevice, enableInTree);
            }
        }

        /// <summary>
        /// Only a chosen preferred master is saved; automatic selection writes nothing.
        /// </summary>
        private bool NeedsSerialization() => PreferredMaster != null;

        public void Serialize(IDSSerialize stream)
        {
            if (NeedsSerialization() && stream != null)
            {
                string Section = "SimulationTimeGroups";
                int hr = stream.OpenSection(ref Section);
                // Zero means success; on failure nothing is written and no section is closed.
                if (hr == 0)
                {
                    hr = stream.NewSection("Item");

                    if (hr == 0)
                    {
                        stream.WriteData("Name", Name);
                        stream.WriteData("Master", PreferredMaster.PoExperimentName);
                        // Closes the Item section; the next CloseSection closes
                        // SimulationTimeGroups.
                        stream.CloseSection();
                    }
                    stream.CloseSection();
                }
            }
        }

        #endregion private methods
    }
}
