using torneTec.Common.Automation;
using torneTec.Common.FeatureManager;
using torneTec.Common.Foundation.GUIDataStructures.Misc;
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandler.MessageWrapper;
using torneTec.Common.ServiceProviderInterfaces;
using torneTec.Common.Types.Wizard;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Dialogs;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Types;
using torneTec.PlatformManagement.Foundation.Utils;
using torneTec.PlatformObjects.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    /// <summary>
    /// The sync group manager controls the sync groups creation, deletion and other views.
    /// </summary>
    public class SyncGroupManager : ISimulationTimeGroupProvider
    {
        #region Nested types

        public enum ConsistencyCheckSyncGroupOutputType
        {
            None = 0,
            PreOnline = 1,
            PostOnline = 2,
            StartMeasurement = 3
        }

        internal enum ModelIsExecutedInRealTimeGroupState
        {
            Unknown,
            Consistent,
            InconsistentIrreparable,
            InconsistentAllPossible,
            InconsistentOnlyTruePossible,
            InconsistentOnlyFalsePossible,
            NoneDetermined = InconsistentAllPossible,
            AnyMixed = InconsistentIrreparable,
            PartlyYesDetermined = InconsistentOnlyTruePossible,
            PartlyNoDetermined = InconsistentOnlyFalsePossible
        }

        #endregion Nested types

        #region Private fields

        /// <summary>
        /// The AddPlatformProvider that is used to add platforms.
        /// </summary>
        private readonly AddPlatformProvider addPlatformProvider;

        /// <summary>
        /// The FeatureManager that is used to get other feature providers from other modules.
        /// </summary>
        private readonly IFeatureManager featureManager;

        private IDSFeatureManager idsFeatureManager;

        /// <summary>
        /// The message wrapper that is used to submits messages.
        /// </summary>
        private readonly IMessageWrapper messageWrapper;

        /// <summary>
        /// The objectFactory that is used to create out-of-process-objects.
        /// </summary>
        private readonly IObjectFactory objectFactory;

        /// <summary>
        /// The projectExperimentHelper that is used to do modifications at the project tree.
        /// </summary>
        private readonly IProjectExperimentHelper5 projectExperimentHelper;

        /// <summary>
        /// The id of the submodule.
        /// </summary>
        private readonly int subModuleNumber;

        /// <summary>
        /// The list with all sync groups.
        /// </summary>
        private readonly List<SyncGroup> syncGroups;

        #endregion Private fields

        #region Public methods

        /// <summary>
        /// Adds an existing platform object to a sync group.
        /// </summary>
        [SuppressMessage("Microsoft.MSInternal", "CA903:InternalNamespaceShouldNotContainPublicTypes", Justification = "Is not internal -> -> Compiler-Warning")]
        public void AddPlatformObjectToSyncGroup(string platformName, string syncGroupName)
        {
            // The group may be passed by display name or by GUID. A name that parses as a GUID, or
            // matches no display name, is passed through unchanged and then simply matches no
            // group.
            syncGroupName = GetSyncGroupGuid(syncGroupName);
            // platformName is the experiment key of the platform, not its display name. Unknown
            // platforms are ignored without a message.
            if (addPlatformProvider.ExperimentPlatforms.Keys.Contains(platformName))
            {
                IPlatformObject currentPlatformObject = addPlatformProvider.ExperimentPlatforms[platformName];
                SyncGroup currentSyncGroup = GetSyncGroupByGuid(syncGroupName);
                // Adding a platform that is already a member does nothing, so the tree is not
                // given a duplicate child.
                if (currentSyncGroup != null && !currentSyncGroup.MemberPlatforms.Contains(currentPlatformObject))
                {
                    currentSyncGroup.MemberPlatforms.Add(currentPlatformObject);
                    // The member is enabled explicitly, since a platform re-added after a disable
                    // must not stay excluded from the reference clock checks.
                    currentSyncGroup.EnableMember(currentPlatformObject);

                    // Find corresponding sync group navigator group item.
                    object syncGroupItem = projectExperimentHelper.GetCorrespondingSyncGroupItem(syncGroupName);

                    // Get sync group child item if it exists.
                    object childItem = projectExperimentHelper.GetSyncGroupChildItem(syncGroupItem, platformName);
                    // The cast happens before the null check. When a new item is created below,
                    // this is reassigned from the new item.
                    IAutomationObjectProviderAccess apoaChildItem = childItem as IAutomationObjectProviderAccess;
                    // An existing child item from an earlier membership is re-enabled rather than
                    // created again. A new one is only created when the icon provider exists and
                    // the group node is found. Otherwise the member exists in the list with no
                    // tree item.
                    if (childItem == null)
                    {
                        // Create navigator item
                        IPlatformIconProvider iconProvider = featureManager.GetFeature("PlatformIcons") as IPlatformIconProvider;
                        if (iconProvider != null)
                        {
                            object item = projectExperimentHelper.CreateChildItemForSyncGroup(currentPlatformObject, iconProvider.IconOffset, iconProvider.StateIconOffset);
                            if (syncGroupItem != null && item != null)
                            {
                                projectExperimentHelper.AddItemToExperiment(item, syncGroupItem);
                                apoaChildItem = item as IAutomationObjectProviderAccess;
                            }
                        }
                    }
                    else
                    {
                        projectExperimentHelper.EnableSyncGroupChildItem(childItem);
                    }

                    if (apoaChildItem != null)
                    {
                        // The automation provider is set on both new and reused child items so
                        // automation calls on the item reach the platform provider.
                        apoaChildItem.AutomationObjectProvider = addPlatformProvider;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a sync group.
        /// </summary>
        /// <param name="newName">Optional name of the sync group.</param>
        /// <returns>The display name of the created sync group</returns>
        public string AddSyncGroup(string newName = null)
        {
            // When the feature is disabled, an error is submitted and an empty string is returned.
            // Callers test for string.Empty to detect this.
            if (!IsAddSimulationTimeGroupsAllowed())
            {
                messageWrapper.Submit(new ErrorNotAllowed());
                return string.Empty;
            }

            // A given name is not checked for uniqueness. If it matches an existing group's
            // display name, that group's GUID is reused below and no second group is created.
            string displayName = newName ?? UniqueSyncGroupName;
            string syncGroupGuid = Guid.NewGuid().ToString();
            bool syncGroupGuidWasSet = false;

            // Reusing the GUID of an existing group makes the call idempotent for restore: adding
            // a group with the same name finds the same tree node and list entry.
            if (TryGetSyncGroupGuidFromDisplayName(displayName, out string guid))
            {
                syncGroupGuid = guid;
                syncGroupGuidWasSet = true;
            }

            object syncGroupItem;
            if (!syncGroupGuidWasSet)
            {
                // For a new group the lookup uses the display name. The tree node's name is only
                // set to the GUID after it is created.
                syncGroupItem = projectExperimentHelper.GetCorrespondingSyncGroupItem(displayName);
            }
            else
            {
                syncGroupItem = projectExperimentHelper.GetCorrespondingSyncGroupItem(syncGroupGuid);
            }

            if (syncGroupItem == null)
            {
                int iconOffset = 0;
                IPlatformIconProvider iconProvider = featureManager.GetFeature("PlatformIcons") as IPlatformIconProvider;
                if (iconProvider != null)
                {
                    iconOffset = iconProvider.IconOffset;
                }

                syncGroupItem = projectExperimentHelper.CreateNavigatorItemForSyncGroup(displayName, iconOffset);

                if (syncGroupItem != null)
                {
                    // The node's internal name holds the GUID and its display name holds the
                    // user-visible name. All later lookups go by GUID.
                    projectExperimentHelper.SetSyncGroupItemName(syncGroupItem, syncGroupGuid);
                    projectExperimentHelper.AddItemToExperiment(syncGroupItem, projectExperimentHelper.GetRootItem());
                }
            }

            // If the tree node cannot be created, no SyncGroup is added, but the display name is
            // still returned.
            if (syncGroupItem != null)
            {
                // Create and add to list only if not yet exist (multiplatform restore)
                if (GetSyncGroupByGuid(syncGroupGuid) == null)
                {
                    // The list entry is keyed by GUID, so a node restored earlier through
                    // DeserializeSyncGroup is not added twice.
                    SyncGroups.Add(new SyncGroup(displayName, syncGroupGuid, this));
                }

                SimulationTimeGroupsProvider stgp = SimulationTimeGroupsProvider;
                stgp?.Refresh();
            }

            return displayName;
        }

        /// <summary>
        /// Returns a the name of the SyncGroup where the platform is contained
        /// </summary>
        /// <param name="platformName">Name of a platform</param>
        [SuppressMessage("Microsoft.MSInternal", "CA903:InternalNamespaceShouldNotContainPublicTypes", Justification = "Is not internal -> -> Compiler-Warning")]
        public void GetSyncGroupByContainingPlatform(string platformName, out string syncGroupName)
        {
            syncGroupName = null;
            // The first group that contains the platform wins. The result is the group's GUID, not
            // its display name, and it stays null if the platform is in no group.
            SyncGroup currentGroup = SyncGroups.FirstOrDefault(group => group.ContainsMemberPlatform(platformName));
            if (currentGroup != null)
            {
                syncGroupName = currentGroup.Name;
            }
        }

        /// <summary>
        /// Removes a platform object from a sync group.
        /// </summary>
        [SuppressMessage("Microsoft.MSInternal", "CA903:InternalNamespaceShouldNotContainPublicTypes", Justification = "Is not internal -> -> Compiler-Warning")]
        public void RemovePlatformObjectFromSyncGroup(string platformName, string syncGroupName)
        {
            syncGroupName = GetSyncGroupGuid(syncGroupName);
            if (addPlatformProvider.ExperimentPlatforms.Keys.Contains(platformName))
            {
                IPlatformObject currentPlatformObject = addPlatformProvider.ExperimentPlatforms[platformName];
                SyncGroup currentSyncGroup = GetSyncGroupByGuid(syncGroupName);
                // Removing a non-member does nothing. The member is taken out of the list before
                // its tree child is removed.
                if (currentSyncGroup != null && currentSyncGroup.MemberPlatforms.Contains(currentPlatformObject))
                {
                    currentSyncGroup.MemberPlatforms.Remove(currentPlatformObject);

                    // Find corresponding sync group navigator group item.
                    object syncGroupItem = projectExperimentHelper.GetCorrespondingSyncGroupItem(syncGroupName);

                    // Get sync group child item.
                    object childItem = projectExperimentHelper.GetSyncGroupChildItem(syncGroupItem, platformName);
                    // The child item is only removed when both the group node and the child exist.
                    // A missing node leaves only the list change.
                    if (syncGroupItem != null && childItem != null)
                    {
                        projectExperimentHelper.RemoveNavigatorItem(childItem);
                    }
                }
            }
        }

        /// <summary>
        /// Changes the display name of sync group.
        /// </summary>
        [SuppressMessage("Microsoft.MSInternal", "CA903:InternalNamespaceShouldNotContainPublicTypes", Justification = "Is not internal -> -> Compiler-Warning")]
        public void RenameSyncGroup(string currentName, string newName)
        {
            // A display name is turned into the GUID unless it already parses as a GUID. An
            // unknown display name is passed on unchanged and then matches no node or group.
            if (!System.Guid.TryParse(currentName, out Guid guid) && TryGetSyncGroupGuidFromDisplayName(currentName, out string syncGroupNameGuid))
            {
                currentName = syncGroupNameGuid;
            }

            // A new name already used by any group, including this one, is silently ignored. This
            // also makes renaming a group to its current name do nothing.
            if (!GetAllSyncGroupDisplayNames().Contains(newName))
            {
                // Find corresponding sync group navigator group item.
                object navigatorGroupItem = projectExperimentHelper.GetCorrespondingSyncGroupItem(currentName);

                // Change navigator group item display name.
                projectExperimentHelper.SetNavigatorItemDisplayName(navigatorGroupItem, newName);

                SyncGroup currentSyncGroup = GetSyncGroupByGuid(currentName);
                if (currentSyncGroup != null)
                {
                    currentSyncGroup.DisplayName = newName;
                }
            }
        }

        #endregion Public methods

        #region Properties

        /// <summary>
        /// Gets the FeatureProvider
        /// </summary>
        private IDSFeatureManager IDSFeatureManager
        {
            get
            {
                // The service is looked up until it is found once and then cached. While it is
                // missing, the lookup repeats on every access.
                if (idsFeatureManager == null)
                {
                    if (TypeFactoryHelper.ServiceProvider?.GetService(typeof(IDSFeatureManager).GUID) is IDSFeatureManager fm)
                    {
                        idsFeatureManager = fm;
                    }
                }

                return idsFeatureManager;
            }
        }

        /// <summary>
        /// Gets the SimulationTimeGroupsProvider
        /// </summary>
        private SimulationTimeGroupsProvider SimulationTimeGroupsProvider
        {
            get
            {
                object o = featureManager.GetFeature("SimulationTimeGroupsProvider");

                // Returns null if the feature is missing or is of another type. Callers use ?. on
                // the result.
                return o != null ? o as SimulationTimeGroupsProvider : null;
            }
        }

        /// <summary>
        /// Gets the unique name of a new sync group.
        /// </summary>
        private string UniqueSyncGroupName
        {
            get
            {
                string result;
                // The names are copied once so the loop does not enumerate the group list again
                // for each candidate.
                IReadOnlyList<string> existingSyncGroupDisplayNames = GetAllSyncGroupDisplayNames().ToList();
                int counter = 1;
                // Counting starts at 1 and takes the first free number. For example, with groups
                // named with numbers 1 and 3, the result uses 2.
                do
                {
                    result = string.Format("{0} {1}", Resources.IDS_SYNC_GROUP_DEFAULT_NAME, counter);
                    counter++;
                }
                while (existingSyncGroupDisplayNames.Contains(result));
                return result;
            }
        }

        /// <summary>
        /// Gets the unique name of a new sync group for VEOS.
        /// </summary>
        private string UniqueVEOSSyncGroupName
        {
            get
            {
                string result;
                // Same numbering as UniqueSyncGroupName, but with the VEOS default prefix, so both
                // name series count independently.
                IReadOnlyList<string> existingSyncGroupDisplayNames = GetAllSyncGroupDisplayNames().ToList();
                int counter = 1;
                do
                {
                    result = string.Format("{0} {1}", Resources.IDS_SYNC_GROUP_DEFAULT_VEOS_NAME, counter);
                    counter++;
                }
                while (existingSyncGroupDisplayNames.Contains(result));
                return result;
            }
        }

        /// <summary>
        /// Gets or sets the saved information
        /// </summary>
        /// <value>
        /// Contains information about a sync group which shouldn't to be lost on serialize or create a new sync group
        /// </value>
        internal Dictionary<string, string> SerializedSyncGroupInformations { get; set; }

        /// <summary>
        /// Gets the SyncGroups
        /// </summary>
        internal List<SyncGroup> SyncGroups
        {
            get
            {
                return syncGroups;
            }
        }

        #endregion Properties

        #region Internal methods

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncGroupManager"/> class.
        /// </summary>
        /// <param name="featureManager">Instance of feature manager</param>
        /// <param name="msgWrapper">Instance of message wrapper</param>
        /// <param name="addPlatProvider">Instance of add platform provider</param>
        internal SyncGroupManager(IFeatureManager featureManager, IMessageWrapper msgWrapper, AddPlatformProvider addPlatProvider)
        {
            // Get features
            this.featureManager = featureManager;
            messageWrapper = msgWrapper;
            addPlatformProvider = addPlatProvider;
            // The hard cast throws if the project experiment feature is missing or does not
            // implement IProjectExperimentHelper5.
            projectExperimentHelper = (IProjectExperimentHelper5)this.featureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport);
            // The feature manager itself is used as the object factory, so it must implement
            // IObjectFactory or construction throws.
            objectFactory = (IObjectFactory)this.featureManager;

            // Create member info.
            subModuleNumber = int.Parse(Resources.IDS_SUBMODULENUMBER);
            // The list is created once here and never replaced. SyncGroups always returns this
            // same instance.
            syncGroups = new List<SyncGroup>();
        }

        /// <summary>
        /// Can Platform addable to a sync group
        /// </summary>
        /// <param name="platformName">name of the platform</param>
        /// <param name="syncGroupName">display name of the sync group</param>
        internal void CanAddPlatformToSyncGroup(string platformName, string syncGroupName)
        {
            string otherSyncGroupName = null;
            // This check never returns true or false. It returns normally only when the platform
            // can be added. Every failure is reported by an exception, and an unknown platform
            // ends in ArgumentException.
            string platformGuid = addPlatformProvider.GetPlatformID(platformName);

            // The platform is looked up by its ID, taken from the display name.
            if (addPlatformProvider.ExperimentPlatforms.TryGetValue(platformGuid, out IPlatformObject platform))
            {
                if (platform is IPlatformSyncGroupMember)
                {
                    SyncGroup existingSyncGroup = SyncGroups.FirstOrDefault(x => x.DisplayName == syncGroupName);
                    if (existingSyncGroup != null)
                    {
                        IEnumerable<string> existingSyncGroupMemberNames = existingSyncGroup.MemberPlatforms.Select(x => x.PoDisplayName);

                        // Inheritance restrictions are only checked against an existing group with
                        // this display name. A failed check submits a message and then throws.
                        if (!CheckSyncGroupInheritanceRestrictions(platformName, existingSyncGroupMemberNames))
                        {
                            throw new InvalidOperationException(Resources.IDS_SYNC_GROUP_INHERITANCE_RESTRICTION_EXEPTION);
                        }
                    }

                    // Returning here is the only success path: the platform supports sync groups
                    // and is in no other group.
                    SyncGroup anotherSyncGroupImplicit = SyncGroups.Where(x => x.DisplayName != syncGroupName).FirstOrDefault(x => x.MemberPlatforms.Any(y => y.PoDisplayName == platformName));
                    if (anotherSyncGroupImplicit == null)
                    {
                        return;
                    }

                    otherSyncGroupName = anotherSyncGroupImplicit.DisplayName;
                }
                else if (AutomationFlag.IsAutomated)
                {
                    // Only under automation does a platform without sync group support raise a
                    // COMException here. Interactively, control falls through and
                    // ArgumentException is thrown.
                    throw new COMException(string.Format(Resources.COMExceptionPlatformNotSupportsSTG, platform.PoDisplayName));
                }
            }

            // Under automation the caller gets a descriptive COMException. Interactively, every
            // rejection is a bare ArgumentException.
            if (AutomationFlag.IsAutomated && platform != null)
            {
                if (otherSyncGroupName != null)
                {
                    throw new COMException(string.Format(Resources.COMExceptionPlatformWithinOtherSTG, platform.PoDisplayName, otherSyncGroupName));
                }
                else
                {
                    throw new COMException(string.Format(Resources.COMExceptionPlatformNotAddableToSTG, platform.PoDisplayName, syncGroupName));
                }
            }
            else
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Can Platform addable to a sync group
        /// </summary>
        /// <param name="platformToAdd">name of the platform to add</param>
        /// <param name="members">the current sync group members</param>
        /// <returns>true, if some restrictions are fullfiled</returns>
        internal bool CheckSyncGroupInheritanceRestrictions(string platformToAdd, IEnumerable<string> members)
        {
            bool restrictionsAreFullfiled = true;

            IPlatformObject platform = addPlatformProvider.GetPlatform(platformToAdd);
            // With an unknown platform or a null member list, there are no restrictions and true
            // is returned.
            if (platform != null && members != null)
            {
                // GetPlatform is called per member. A name it cannot resolve yields null, which is
                // passed to CanInheritFromVeos or dereferenced in the Any below.
                IEnumerable<IPlatformObject> extisingMembers = members.Select(addPlatformProvider.GetPlatform);
                // Adding a virtual ECU requires every existing member to support property
                // inheritance. Adding anything else to a group that already has a virtual ECU
                // requires the new platform to support it. Groups without virtual ECUs are not
                // restricted.
                if (platform.ProvidedPlatformType == PfmPlatformType.PfmPlatformVirtualEcu)
                {
                    restrictionsAreFullfiled = extisingMembers.All(CanInheritFromVeos);
                }
                else if (extisingMembers.Any(x => x.ProvidedPlatformType == PfmPlatformType.PfmPlatformVirtualEcu))
                {
                    restrictionsAreFullfiled = CanInheritFromVeos(platform);
                }
            }

            if(!restrictionsAreFullfiled)
            {
                _ = messageWrapper.Submit(new Messages.IDS_ADD_STG_IMPOSSIBLE_INHERITANCE());
            }

            return restrictionsAreFullfiled;
        }

        /// <summary>
        /// Configures a sync group.
        /// </summary>
        /// <param name="e">CommandEventArgs</param>
        internal void ConfigureSyncGroup(ref CommandEventArgs e)
        {
            if (!IsConfigureSimulationTimeGroupsAllowed())
            {
                messageWrapper.Submit(new ErrorNotAllowed());
                return;
            }

            // Configuring is refused while online, because membership changes would alter the
            // reference clock set-up of running platforms.
            if (!addPlatformProvider.IsOnlineStateActive())
            {
                string syncGroupGuid = projectExperimentHelper.GetNavigatorItemName(e.NavigatorItem);
                SyncGroup syncGroup = GetSyncGroupByGuid(syncGroupGuid);
                if (syncGroup != null)
                {
                    // Pop up ConfigureSyncGroup dialog.
                    WizardDialog configSyncGroupDlg = new WizardDialog();
                    // The result is pre-filled from the group's current state, so Inside and
                    // Outside reflect what the user changed.
                    torneTec.PlatformManagement.FeatureProvider.IxvaZo.Dialogs.ConfigureSyncGroup c = new Dialogs.ConfigureSyncGroup(InitializeConfigurationResult(syncGroup), syncGroup.DisplayName, false);

                    configSyncGroupDlg.AddWizardPane(c);
                    configSyncGroupDlg.StartPosition = FormStartPosition.CenterScreen;
                    configSyncGroupDlg.ShowInTaskbar = false;
                    configSyncGroupDlg.ShowIcon = false;
                    configSyncGroupDlg.TopLevel = true;
                    configSyncGroupDlg.MinimumSize = configSyncGroupDlg.Size;

                    System.Windows.Forms.DialogResult result = configSyncGroupDlg.ShowWizard();
                    configSyncGroupDlg.Dispose();

                    // Take result.
                    if (System.Windows.Forms.DialogResult.OK == result)
                    {
                        // Update current sync group
                        ConfigureSyncGroupResult currentConfigResult = c.ConfigResult;

                        // First remove all members which were marked for remove:
                        foreach (string platformToRemoveDisplayName in currentConfigResult.Outside)
                        {
                            string platformNameToRemove = addPlatformProvider.GetPlatformID(platformToRemoveDisplayName);

                            if (syncGroup.ContainsMemberPlatform(platformNameToRemove))
                            {
                                RemovePlatformObjectFromSyncGroup(platformNameToRemove, syncGroup.Name);
                            }
                        }

                        // With no members inside, the real-time check and the additions are
                        // skipped. Only the removals and the preferred master update apply.
                        if (currentConfigResult.Inside.Count > 0)
                        {
                            List<IPlatformObject> platformsButtonInside = new List<IPlatformObject>();
                            foreach (string currentDisplayName in currentConfigResult.Inside)
                            {
                                // First throws if a display name no longer maps to a platform in
                                // the active experiment.
                                IPlatformObject platform = projectExperimentHelper.GetAllPlatformObjectsFromActiveExperiment().First(x => x.PoExperimentName == addPlatformProvider.GetPlatformID(currentDisplayName));

                                platformsButtonInside.Add(platform);
                            }

                            // The state is computed over the whole requested member set, including
                            // platforms already in the group, not only new ones.
                            switch (GetModelIsExecutedInRealTimeGroupState(platformsButtonInside))
                            {
                                case ModelIsExecutedInRealTimeGroupState.Unknown:
                                    {
                                        // GetModelIsExecutedInRealTimeGroupState never returns
                                        // Unknown, so this case only guards against changes to the
                                        // enum.
                                        throw new ArgumentOutOfRangeException();
                                    }

                                case ModelIsExecutedInRealTimeGroupState.InconsistentIrreparable:
                                    // An irreparable mix only warns. The members are still added
                                    // with conflicting real-time settings.
                                    messageWrapper.Submit(new IDS_WARNING_INCONSISTENT_REAL_TIME_EXECUTION());
                                    break;
                                case ModelIsExecutedInRealTimeGroupState.InconsistentAllPossible:
                                    // Yes makes all editable members real-time and No makes them
                                    // non-real-time. Any other answer leaves them mixed, and the
                                    // members are added anyway.
                                    switch ((DialogResultCode)messageWrapper.Submit(new IDS_Q_DISABLE_ENABLE_MIEIRT()))
                                    {
                                        case DialogResultCode.Yes:
                                            platformsButtonInside.ForEach(platformObject => SetModelIsExecutedInRealTimeProperty(platformObject, true));
                                            break;
                                        case DialogResultCode.No:
                                            platformsButtonInside.ForEach(platformObject => SetModelIsExecutedInRealTimeProperty(platformObject, false));
                                            break;
                                    }

                                    break;
                                case ModelIsExecutedInRealTimeGroupState.InconsistentOnlyTruePossible:
                                    // Only OK applies the change. Declining leaves the conflict in
                                    // place and still adds the members.
                                    if ((DialogResultCode)messageWrapper.Submit(new IDS_Q_ENABLE_MIEIRT()) == DialogResultCode.OK)
                                    {
                                        platformsButtonInside.ForEach(platformObject => SetModelIsExecutedInRealTimeProperty(platformObject, true));
                                    }

                                    break;
                                case ModelIsExecutedInRealTimeGroupState.InconsistentOnlyFalsePossible:
                                    if ((DialogResultCode)messageWrapper.Submit(new IDS_Q_DISABLE_MIEIRT()) == DialogResultCode.OK)
                                    {
                                        platformsButtonInside.ForEach(platformObject => SetModelIsExecutedInRealTimeProperty(platformObject, false));
                                    }

                                    break;
                                case ModelIsExecutedInRealTimeGroupState.Consistent:
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }

                            foreach (string platformToAddDisplayName in currentConfigResult.Inside)
                            {
                                string platformNameToAdd = addPlatformProvider.GetPlatformID(platformToAddDisplayName);
                                if (!syncGroup.ContainsMemberPlatform(platformNameToAdd))
                                {
                                    AddPlatformObjectToSyncGroup(platformNameToAdd, syncGroup.Name);
                                }
                            }
                        }

                        // The preferred master is only kept if it is a member after the changes
                        // and is still in the experiment. Otherwise it is cleared.
                        if (currentConfigResult.PreferredMaster != null)
                        {
                            string preferredMasterId = addPlatformProvider.GetPlatformID(currentConfigResult.PreferredMaster);
                            if (syncGroup.ContainsMemberPlatform(preferredMasterId) && addPlatformProvider.ExperimentPlatforms.Keys.Contains(preferredMasterId))
                            {
                                syncGroup.PreferredMaster = addPlatformProvider.ExperimentPlatforms[preferredMasterId];
                            }
                            else
                            {
                                syncGroup.PreferredMaster = null;
                            }
                        }
                        else
                        {
                            syncGroup.PreferredMaster = null;
                        }

                        // Put all together.
                        _ = ManageSyncGroupReferenceClockHandling();

                        SimulationTimeGroupsProvider stgp = SimulationTimeGroupsProvider;
                        stgp?.Refresh();
                    }
                }
            }
            else
            {
                messageWrapper.Submit(new IDS_CONFIGURE_SYNC_GROUP_IMPOSSIBLE());
            }
        }

        /// <summary>
        /// Deletes a sync group.
        /// </summary>
        /// <param name="e">CommandEventArgs</param>
        internal void DeleteSyncGroup(ref CommandEventArgs e)
        {
            DeleteSyncGroup(e.NavigatorItem, false);
        }

        /// <summary>
        /// Deletes a sync group.
        /// </summary>
        /// <param name="syncGroupName">The display name of the sync group.</param>
        /// <param name="internalOnly">Only internal relationship are deleted</param>
        internal void DeleteSyncGroup(string syncGroupName, bool internalOnly = true)
        {
            // Deleting is refused while online. Because this check runs before the name lookup,
            // DeleteSyncGroups also does nothing while online.
            if (addPlatformProvider.IsOnlineStateActive())
            {
                messageWrapper.Submit(new IDS_DELETE_SYNC_GROUP_IMPOSSIBLE());
                return;
            }

            if (!string.IsNullOrEmpty(syncGroupName))
            {
                // Accepts a display name or a GUID. An unknown name finds no node and nothing is
                // deleted.
                string syncGroupGuid = GetSyncGroupGuid(syncGroupName);

                object currentGroupItem = projectExperimentHelper.GetCorrespondingSyncGroupItem(syncGroupGuid);
                if (currentGroupItem != null)
                {
                    DeleteSyncGroup(currentGroupItem, internalOnly);
                }
            }
        }

        /// <summary>
        /// The torneTec.Common.Automation.Implementation.RemoveItemEventHandler for sync group items.
        /// </summary>
        /// <param name="e">The <see cref="torneTec.InterfaceDefinitions.PlatformManagement.RemoveItemEventArgs" /> instance containing the event data.</param>
        /// <returns>
        /// <c>
        /// true
        /// </c>
        /// If the item should be deleted (default), <c>false</c> otherwise
        /// </returns>
        internal int DeleteSyncGroup(RemoveItemEventArgs e)
        {
            // Current behavior tell to ControlDesk to delete the item (return true == 1)
            int result = 1;

            string syncGroupGuid = projectExperimentHelper.GetNavigatorItemName(e.NavigatorItem);

            SyncGroup sg = GetSyncGroupByGuid(syncGroupGuid);
            if (sg != null)
            {
                // manualDeleteRequested is true because the caller removes the group node itself.
                // Only the member children are removed here.
                result = DeleteSyncGroup(e.NavigatorItem, false, true) ? 1 : 0;
            }

            return result;
        }

        /// <summary>
        /// Deletes a sync group.
        /// </summary>
        /// <param name="syncGroupItem">The sync group item.</param>
        /// <param name="internalOnly">Only internal relationship are deleted</param>
        /// <param name="manualDeleteRequested">Deletes SG also from experiment. Only used in combination with internalOnly == false and called from RemoveItemHandler</param>
        /// <returns>
        /// True if the group node should also be deleted. False otherwise.
        /// </returns>
        internal bool DeleteSyncGroup(object syncGroupItem, bool internalOnly, bool manualDeleteRequested = false)
        {
            if (addPlatformProvider.IsOnlineStateActive())
            {
                messageWrapper.Submit(new IDS_DELETE_SYNC_GROUP_IMPOSSIBLE());
                return false;
            }

            // Get the names of all children (sync group members) to delete.
            string syncGroupNameToDelete = projectExperimentHelper.GetNavigatorItemName(syncGroupItem);

            List<object> syncGroupMemberNames = new List<object>(projectExperimentHelper.GetNavigatorItemChildren(syncGroupItem));

            // Confirm with user.
            bool result = true;
            // Confirmation is only asked for a user-driven delete of a non-empty group when not
            // automated. Internal deletes and automation never prompt.
            if (!internalOnly && !AutomationFlag.IsAutomated && 0 < syncGroupMemberNames.Count)
            {
                DialogResultCode deleteResult = (DialogResultCode)messageWrapper.Submit(new IDS_W_REMOVE_STG());
                if (DialogResultCode.OK != deleteResult)
                {
                    result = false;
                }
            }

            // Declining skips all changes, but the reference clock handling below still runs and
            // false is returned.
            if (result)
            {
                // Delete the sync group.
                SyncGroup syncGroupToDelete = GetSyncGroupByGuid(syncGroupNameToDelete);
                if (syncGroupToDelete != null)
                {
                    // First delete all Sync Group children:
                    foreach (object child in syncGroupMemberNames)
                    {
                        string navigatorName = projectExperimentHelper.GetNavigatorItemName(child);
                        // Members are removed by the name of their tree item. With internalOnly,
                        // the tree children are kept so that only the in-memory relationship is
                        // dropped, for example on experiment unload.
                        syncGroupToDelete.RemoveByName(navigatorName);
                        if (!internalOnly)
                        {
                            projectExperimentHelper.RemoveNavigatorItem(child);
                        }
                    }

                    // Then delete the Sync Group itself
                    SyncGroups.Remove(syncGroupToDelete);
                }

                // Delete the sync group item in the tree if not already done.
                if (!manualDeleteRequested && !internalOnly)
                {
                    projectExperimentHelper.RemoveNavigatorItem(syncGroupItem);
                }

                object simTimeGroupsProvObj = featureManager.GetFeature("SimulationTimeGroupsProvider");
                if (simTimeGroupsProvObj != null)
                {
                    SimulationTimeGroupsProvider stgp = simTimeGroupsProvObj as SimulationTimeGroupsProvider;
                    stgp?.Refresh();
                }
            }

            // The clock settings are rebuilt even when the user declined or the delete was refused
            // later, keeping the device settings in line with the current groups.
            _ = ManageSyncGroupReferenceClockHandling();
            return result;
        }

        /// <summary>
        /// Delete all syncGroups. Called when an experiment is unloaded
        /// </summary>
        internal void DeleteSyncGroups()
        {
            // delete internal SG structures
            string[] syncGroupNamesToDelete = SyncGroups.Select(group => group.Name).ToArray();
            foreach (string groupName in syncGroupNamesToDelete)
            {
                // Uses the default internalOnly true, so the tree nodes are kept and no
                // confirmation is shown.
                DeleteSyncGroup(groupName);
            }
        }

        /// <summary>
        /// Deserialize a syncGroup
        /// </summary>
        /// <param name="e">InsertItemsEventArgs</param>
        /// <returns>true, if operation succeed</returns>
        internal bool DeserializeSyncGroup(InsertItemsEventArgs e)
        {
            // The node name is the group GUID, which serves as the key for both the group list and
            // the saved preferred master.
            string guidWithoutBraces = projectExperimentHelper.GetNavigatorItemName(e.NavigatorItem);
            SyncGroup syncGroup = GetSyncGroupByGuid(guidWithoutBraces);
            // A group already in the list, for example one created by AddSyncGroup during restore,
            // is left unchanged and its preferred master is not restored.
            if (syncGroup == null)
            {
                // Create new empty SyncGroup:
                string displayName = projectExperimentHelper.GetNavigatorItemDisplayName(e.NavigatorItem);
                SyncGroups.Add(new SyncGroup(displayName, guidWithoutBraces, this));
                // Restore preferred master:
                if (SerializedSyncGroupInformations != null && SerializedSyncGroupInformations.ContainsKey(guidWithoutBraces))
                {
                    // find SyncGroup again, because SerializedSyncGroupInformations is mapped by GUID, and SyncGroups was only saved by name
                    SyncGroup createdSyncGroup = GetSyncGroupByGuid(guidWithoutBraces);
                    if (createdSyncGroup != null)
                    {
                        // The saved value is the preferred master's experiment platform key. If
                        // that platform is no longer in the experiment, no master is set.
                        if (addPlatformProvider.ExperimentPlatforms.TryGetValue(SerializedSyncGroupInformations[guidWithoutBraces], out IPlatformObject preferredMaster))
                        {
                            createdSyncGroup.PreferredMaster = preferredMaster;
                        }
                    }
                }
            }

            // Always reports success, even when nothing was created.
            return true;
        }

        /// <summary>
        /// Creates STG for ok models which were saved with an older version
        /// </summary>
        internal void ForceSimulationTimeGroupForOldOfflineSimulationPlatforms()
        {
            List<IPlatformObject> plats = GetModelIsExecutedInRealTimeFalseFromExperiment();

            // A group is created only when there is at least one non-real-time platform and none
            // of them is in any group yet. Once one of them is grouped, nothing happens.
            if (plats?.Count > 0 && plats.All(po => !SyncGroups.Any(sg => sg.ContainsMemberPlatform(po.PoExperimentName))))
            {
                string displayName = AddSyncGroup();
                // An empty string means AddSyncGroup was refused by the feature check, so no
                // members are added.
                if (string.Empty != displayName)
                {
                    // The lookup is by the display name just created and should give that group's
                    // GUID. AddPlatformObjectToSyncGroup would also accept the display name.
                    TryGetSyncGroupGuidFromDisplayName(displayName, out string syncGroupNameGuid);
                    foreach (IPlatformObject po in plats)
                    {
                        AddPlatformObjectToSyncGroup(po.PoExperimentName, syncGroupNameGuid);
                    }

                    _ = ManageSyncGroupReferenceClockHandling();

                    SimulationTimeGroupsProvider stgp = SimulationTimeGroupsProvider;
                    stgp?.Refresh();
                }
            }
        }

        /// <summary>
        /// Returns the SyncGroup with the given name
        /// </summary>
        internal SyncGroup GetSyncGroupByGuid(string syncGroupName)
        {
            // The match is on Name, which holds the group GUID, and is case-sensitive. A display
            // name never matches here.
            return SyncGroups.FirstOrDefault(group => group.Name == syncGroupName);
        }

        internal bool IsGetSyncGroupMasterAllowed()
        {
            return IsMeasuring();
        }

        /// <summary>
        /// Is StopMeasurement allowed for this device
        /// </summary>
        /// <returns>true, if allowed</returns>
        internal bool IsStopMeasurementForSpecifcDeviceAllowed(IPlatformObject thePO)
        {
            // Only the first group that contains the platform decides. A platform in no group may
            // always stop.
            foreach (SyncGroup syncGroup in SyncGroups)
            {
                if (syncGroup.ContainsMemberPlatform(thePO.PoExperimentName))
                {
                    return syncGroup.IsStopMeasurementForSpecifcDeviceAllowed(thePO);
                }
            }

            return true;
        }

        /// <summary>
        /// This method is used to determine, who is allowed to set the reference clock during measurement.
        /// In MIL and XIL this should be done by the master from the sync group.
        /// In HIL this should be done be the master of the complete system
        /// </summary>
        /// <param name="outputType">
        /// decides how the potential status message should be output
        /// </param>
        /// <param name="validPlatforms">In case the Platform provider already added platforms, but they are not part of experiment representation</param>
        /// <returns>
        /// True, if the measurement should be startedm false, if the user has cancelled the message
        /// </returns>
        internal bool ManageSyncGroupReferenceClockHandling(ConsistencyCheckSyncGroupOutputType outputType = ConsistencyCheckSyncGroupOutputType.None, string[] validPlatforms = null)
        {
            // Stays true unless the user cancels the incompatible-members dialog. With outputType
            // None, no dialog is shown and true is always returned.
            bool startMeasurement = true;

            // first we have to reset the reference clock settings for all devices
            ResetReferenceClockConfiguration();

            Dictionary<string, IMessage> incompatiblePlatformMessages = new Dictionary<string, IMessage>();

            IMessageHandler messageHandler = MessageHandlerFactory.CreateMessageHandler(
                                                                      PlatformManagementConstants.s_PlatformManagement,
                                                                      subModuleNumber,
                                                                      PlatformManagementConstants.GetComponentName());

            foreach (SyncGroup syncGroup in SyncGroups)
            {
                List<IPlatformSyncGroupMember> validSyncGroupMembers = new List<IPlatformSyncGroupMember>();
                // PostOnline and StartMeasurement dereference validPlatforms without a null check,
                // so callers must pass an array for these output types.
                if (outputType == ConsistencyCheckSyncGroupOutputType.PostOnline ||
                    outputType == ConsistencyCheckSyncGroupOutputType.StartMeasurement)
                {
                    foreach (IPlatformObject currentMember in syncGroup.MemberPlatforms)
                    {
                        // A member listed in validPlatforms is taken as valid without any online
                        // check. The continue skips the enabled/online check below.
                        if (validPlatforms.Contains(currentMember.PoExperimentName))
                        {
                            if (currentMember is IPlatformSyncGroupMember memberCasted)
                            {
                                validSyncGroupMembers.Add(memberCasted);
                            }

                            // Members not listed in validPlatforms are never added to
                            // validSyncGroupMembers, even when they are online; they can only be
                            // disabled here.
                            continue;
                        }

                        if (PlatformHelper.IsPlatformEnabled(currentMember))
                        {
                            bool isOnline = false;
                            if (currentMember is IPlatformApplicationImageAccess onlineMember)
                            {
                                // A member counts as online only if it exposes an application
                                // image with a non-empty active path. Members without
                                // IPlatformApplicationImageAccess therefore always count as
                                // offline.
                                isOnline = !string.IsNullOrEmpty(onlineMember.GetActiveApplicationPath());
                            }

                            if (!isOnline)
                            {
                                messageWrapper.Submit(new IDS_WARNING_GROUP_MEMBER_NOT_ONLINE(currentMember.PoDisplayName, syncGroup.DisplayName));
                                // The offline member's reference clock flags are cleared again, in
                                // addition to the reset at the start, and the member is disabled
                                // so the group's later checks ignore it.
                                ResetReferenceClockConfigurationSpecificDevice(currentMember);

                                // on the one hand we have to disable this platform for our internal checks
                                syncGroup.DisableMember(currentMember);
                            }
                        }
                    }
                }
                else
                {
                    // add all members to valid sync group members
                    validSyncGroupMembers
                        .AddRange(syncGroup.MemberPlatforms.FindAll(x => x is IPlatformSyncGroupMember)
                        .ConvertAll(y => y as IPlatformSyncGroupMember));
                    foreach (IPlatformObject currentMember in syncGroup.MemberPlatforms)
                    {
                        syncGroup.EnableMember(currentMember);
                    }
                }

                // An empty group, or one with only offline or unlisted members, skips
                // PrepareMembers, so its members keep the reset settings.
                if (validSyncGroupMembers.Count != 0)
                {
                    syncGroup.PrepareMembers(validSyncGroupMembers, out List<IPlatformSyncGroupMember> incompatibleMembers, outputType);

                    // Incompatible members are only collected as child messages for PreOnline. For
                    // the other output types the dictionary stays empty and no dialog follows.
                    if (outputType == ConsistencyCheckSyncGroupOutputType.PreOnline)
                    {
                        if (incompatibleMembers.Count > 0)
                        {
                            foreach (IPlatformObject currentMember in incompatibleMembers.ConvertAll(x => x as IPlatformObject))
                            {
                                IDS_ERROR_GROUP_MEMBER_UNSUPPORTED mesage = new IDS_ERROR_GROUP_MEMBER_UNSUPPORTED(currentMember.PoDisplayName, syncGroup.DisplayName);
                                IMessage childMessage = null;
                                childMessage = messageHandler.SubmitChildMessage(mesage.MessageCode, mesage.Severity, DialogFormat.RetryIgnoreAbortVB, mesage.Parameters, null, PlatformManagementConstants.s_PlatformManagement, int.Parse(Resources.IDS_SUBMODULENUMBER), currentMember.PoDisplayName);

                                // The dictionary is keyed by display name, and Add throws on a
                                // duplicate key. A platform reported incompatible in two groups,
                                // or two platforms with the same display name, would throw here.
                                incompatiblePlatformMessages.Add(currentMember.PoDisplayName, childMessage);
                            }
                        }
                    }
                }
            }

            // The dialog can only open with entries present, and entries are only added for
            // PreOnline. Under automation no dialog is created, buttonResult stays OK and the
            // incompatible members are disabled without asking.
            if (incompatiblePlatformMessages.Count > 0 && outputType != ConsistencyCheckSyncGroupOutputType.None)
            {
                // ask user what to do with incompatible platforms
                System.Windows.Forms.DialogResult buttonResult = System.Windows.Forms.DialogResult.OK;
                ShowIncompatibleMembers child = null;

                if (!AutomationFlag.IsAutomated)
                {
                    child = new ShowIncompatibleMembers(Resources.IDS_STG_INCOMPATIBLE_UPPER, Resources.IDS_STG_INCOMPATIBLE_LOWER, true, incompatiblePlatformMessages, messageHandler);
                }

                if (child != null)
                {
                    IComponentServices componentServices = null;
                    Guid cstype = typeof(IComponentServices).GUID;

                    // The GUID of an interface type is not expected to be empty. The check only
                    // guards the service lookup.
                    if (Guid.Empty != cstype)
                    {
                        componentServices = objectFactory.CreateFromQualifiedName<ISpServiceProvider>(ObjectFactoryTypeNames.ServiceProvider).GetService(cstype) as IComponentServices;
                    }

                    // Without component services the dialog is not shown and buttonResult stays
                    // OK, which has the same effect as the user confirming.
                    if (componentServices != null)
                    {
                        // HUO102693: pause timer before calling ShowDialog
                        DSPerformanceTimer.PauseAllTimers();
                        buttonResult = child.ShowDialog(new NativeWindowWrapper(componentServices.ApplicationWindow));
                        DSPerformanceTimer.ResumeAllTimers();
                    }
                    child.Dispose();
                }

                // Only Cancel stops the measurement. Any other result disables the incompatible
                // members and continues.
                if (buttonResult == System.Windows.Forms.DialogResult.Cancel)
                {
                    startMeasurement = false;
                }
                else
                {
                    // disable simulation time groups for those platforms, which are incompatible
                    // do not enable platforms for xil -> this might cause errors in master ordering
                    foreach (SyncGroup syncGroup in SyncGroups)
                    {
                        foreach (IPlatformObject currentMember in syncGroup.MemberPlatforms)
                        {
                            // Matching is by display name, the same key used when the messages
                            // were collected.
                            if (incompatiblePlatformMessages.Keys.Contains(currentMember.PoDisplayName))
                            {
                                ResetReferenceClockConfigurationSpecificDevice(currentMember);
                                // Members are disabled but never re-enabled here. Re-enabling is
                                // left to a later None or PreOnline pass, as the comment above
                                // explains.
                                syncGroup.DisableMember(currentMember);
                            }
                        }
                    }
                }
            }

            return startMeasurement;
        }

        /// <summary>
        /// Manage ReferenceClock settings for specific device
        /// </summary>
        /// <param name="platform">
        /// device platform
        /// </param>
        /// <param name="evtArgs">
        /// event triggered before change in projectexperimenthelper
        /// </param>
        /// <returns>
        /// save device configuration status (true, if nothing has to be done)
        /// </returns>
        internal bool ManageSyncGroupReferenceClockHandlingSpecificDevice(IPlatformObject platform, GlobalStateEventArgs evtArgs)
        {
            foreach (SyncGroup syncGroup in SyncGroups)
            {
                if (syncGroup.ContainsMemberPlatform(platform.PoExperimentName))
                {
                    return syncGroup.ManageSyncGroupReferenceClockHandlingSpecificDevice(platform, evtArgs);
                }
            }

            // A platform in no group returns false.
            return false;
        }

        /// <summary>
        /// Adds a new sync group with the platform, if the platform is not part of a sync group
        /// </summary>
        /// <param name="veosPlatform">the platform</param>
        internal void OnCreateVEOSPlatform(IPlatformObject veosPlatform)
        {
            GetSyncGroupByContainingPlatform(veosPlatform.PoExperimentName, out string existingGroupDisplayName);

            // A virtual ECU that is already in a group is left where it is.
            if (existingGroupDisplayName == null)
            {
                string syncGroupName = UniqueVEOSSyncGroupName;
                // The name is unique here, so AddSyncGroup creates a new group unless the feature
                // is disabled. In that case the add below finds no group and does nothing.
                AddSyncGroup(syncGroupName);
                AddPlatformObjectToSyncGroup(veosPlatform.PoExperimentName, syncGroupName);
            }
        }

        /// <summary>
        /// Removes the platform from the sync group which contains it.
        /// </summary>
        /// <param name="platformObject">the platform</param>
        internal void RemovePlatformFromSyncGroups(IPlatformObject platformObject)
        {
            GetSyncGroupByContainingPlatform(platformObject.PoExperimentName, out string syncGroupName);

            if (syncGroupName != null)
            {
                RemovePlatformObjectFromSyncGroup(platformObject.PoExperimentName, syncGroupName);
            }
        }

        /// <summary>
        /// Renames a sync group.
        /// </summary>
        /// <param name="e">CommandEventArgs</param>
        internal void RenameSyncGroup(ref CommandEventArgs e)
        {
            if (!IsRenameSimulationTimeGroupsAllowed())
            {
                messageWrapper.Submit(new ErrorNotAllowed());
                return;
            }

            // Renaming is refused while online, as is configuring and deleting.
            if (addPlatformProvider.IsOnlineStateActive())
            {
                messageWrapper.Submit(new IDS_RENAME_SYNC_GROUP_IMPOSSIBLE());
                return;
            }

            string syncGroupGuid = projectExperimentHelper.GetNavigatorItemName(e.NavigatorItem);
            if (GetSyncGroupByGuid(syncGroupGuid) != null)
            {
                System.Windows.Forms.IWin32Window owner = null;
                ISpServiceProvider serviceProvider = objectFactory.CreateFromQualifiedName<ISpServiceProvider>(ObjectFactoryTypeNames.ServiceProvider);
                Guid cstype = typeof(IComponentServices).GUID;

                // If component services are not available, the dialog opens with no owner window.
                if (Guid.Empty != cstype)
                {
                    if (serviceProvider.GetService(cstype) is IComponentServices componentServices)
                    {
                        owner = new NativeWindowWrapper(componentServices.ApplicationWindow);
                    }
                }

                using (RenameSyncGroupDialog renameDialog = new RenameSyncGroupDialog())
                {
                    renameDialog.OldName = projectExperimentHelper.GetNavigatorItemDisplayName(e.NavigatorItem);
                    // The dialog gets the existing names, so it can reject duplicates.
                    // RenameSyncGroup ignores a duplicate anyway.
                    renameDialog.ExistingNames = GetAllSyncGroupDisplayNames().ToArray();

                    if (System.Windows.Forms.DialogResult.OK == renameDialog.ShowDialog(owner))
                    {
                        RenameSyncGroup(syncGroupGuid, renameDialog.NewName);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the display name of the navigator item of a sync group member.
        /// </summary>
        /// <param name="platformObject">the platform</param>
        /// <param name="newDisplayName">the new display name</param>
        internal void RenameSyncGroupMember(IPlatformObject platformObject, string newDisplayName)
        {
            GetSyncGroupByContainingPlatform(platformObject.PoExperimentName, out string syncGroupName);

            if (syncGroupName != null)
            {
                object syncGroupItem = projectExperimentHelper.GetCorrespondingSyncGroupItem(syncGroupName);
                if (syncGroupItem != null)
                {
                    object childItem = projectExperimentHelper.GetSyncGroupChildItem(syncGroupItem, platformObject.PoExperimentName);
                    if (childItem != null)
                    {
                        ((IProjectExperimentHelper6)projectExperimentHelper).SetNavigatorItemRestoreInfoDisplayName(childItem, platformObject.PoExperimentName, newDisplayName);
                    }
                }
            }
        }

        /// <summary>
        /// Enables or disables the navigator item of a sync group member.
        /// </summary>
        /// <param name="currentSyncGroup">the sync group</param>
        /// <param name="currentPlatformObject">the member platform</param>
        /// <param name="enable">true to enable, false to disable</param>
        internal void SetSyncGroupMemberStateInTree(SyncGroup currentSyncGroup, IPlatformObject currentPlatformObject, bool enable)
        {
            object syncGroupItem = projectExperimentHelper.GetCorrespondingSyncGroupItem(currentSyncGroup.Name);
            if (syncGroupItem != null)
            {
                object childItem = projectExperimentHelper.GetSyncGroupChildItem(syncGroupItem, currentPlatformObject.PoExperimentName);
                if (childItem != null)
                {
                    if (enable)
                    {
                        projectExperimentHelper.EnableSyncGroupChildItem(childItem);
                    }
                    else
                    {
                        projectExperimentHelper.DisableSyncGroupChildItem(childItem);
                    }
                }
            }
        }

        /// <summary>
        /// Flags are named oddly: the "IsFix" flags are set when ModelIsExecutedInRealTimeEditable
        /// is true, so they mark members whose value can still be changed, while the plain flags
        /// mark members whose value is fixed. A member that does not implement
        /// IVirtualValidationProperties counts as a fixed true. The checks run in priority order.
        /// Fixed true plus fixed false gives InconsistentIrreparable. Fixed true plus editable
        /// false gives InconsistentOnlyTruePossible. Fixed false plus editable true gives
        /// InconsistentOnlyFalsePossible. Editable true plus editable false gives
        /// InconsistentAllPossible. Everything else, including an empty sequence, gives Consistent.
        /// Unknown is never returned.
        /// </summary>
        internal static ModelIsExecutedInRealTimeGroupState GetModelIsExecutedInRealTimeGroupState(IEnumerable<IPlatformObject> plats)
        {
            ModelIsExecutedInRealTimeGroupState result;

            bool truePlatformExists = false;
            bool falsePlatformExists = false;
            bool truePlatformIsFixExists = false;
            bool falsePlatformIsFixExists = false;
            // Members that are not IVirtualValidationProperties become null here and are handled
            // in the else branch, not skipped.
            foreach (IVirtualValidationProperties virtualValidationProperties in plats.Select(plat => plat as IVirtualValidationProperties))
            {
                if (virtualValidationProperties != null)
                {
                    if (virtualValidationProperties.ModelIsExecutedInRealTimeEditable)
                    {
                        if (virtualValidationProperties.ModelIsExecutedInRealTime)
                        {
                            truePlatformIsFixExists = true;
                        }
                        else
                        {
                            falsePlatformIsFixExists = true;
                        }
                    }
                    else
                    {
                        if (virtualValidationProperties.ModelIsExecutedInRealTime)
                        {
                            truePlatformExists = true;
                        }
                        else
                        {
                            falsePlatformExists = true;
                        }
                    }
                }
                else
                {
                    // A platform without the real-time property is treated as a fixed real-time
                    // member, so grouping it with a fixed non-real-time member is irreparable.
                    truePlatformExists = true;
                }
            }

            // Order matters: a fixed true and fixed false pair must win over any editable
            // combination, because no property change can reconcile them.
            if (truePlatformExists && falsePlatformExists)
            {
                result = ModelIsExecutedInRealTimeGroupState.InconsistentIrreparable;
            }
            else if (truePlatformExists && falsePlatformIsFixExists)
            {
                result = ModelIsExecutedInRealTimeGroupState.InconsistentOnlyTruePossible;
            }
            else if (falsePlatformExists && truePlatformIsFixExists)
            {
                result = ModelIsExecutedInRealTimeGroupState.InconsistentOnlyFalsePossible;
            }
            else if (falsePlatformIsFixExists && truePlatformIsFixExists)
            {
                result = ModelIsExecutedInRealTimeGroupState.InconsistentAllPossible;
            }
            else
            {
                result = ModelIsExecutedInRealTimeGroupState.Consistent;
            }

            return result;
        }

        /// <summary>
        /// Reset ReferenceClock settings for a specific device
        /// </summary>
        /// <param name="currentPlatformObject">specific device</param>
        internal static void ResetReferenceClockConfigurationSpecificDevice(IPlatformObject currentPlatformObject)
        {
            if (currentPlatformObject is IPlatformSyncGroupMember member)
            {
                // Every reference-clock related flag is cleared, so a reset member is no longer a
                // master or member and uses no simulation timestamps or rounding. Non-sync-group
                // platforms are ignored.
                member.disableMasterReferenceClock();
                member.UseSimTimestamps = false;
                member.SyncGroupMaster = false;
                member.SyncGroupMember = false;
                member.UseTimeStampRounding = false;
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Gets the names of all existing sync groups.
        /// </summary>
        private IEnumerable<string> GetAllSyncGroupDisplayNames()
        {
            // The names are produced lazily from the live list. Callers that loop while the list
            // changes must copy them first.
            return SyncGroups.Select(g => g.DisplayName);
        }

        /// <summary>
        /// Gets the list of all platforms with modelIsExecutedInRealTime false from the experiment
        /// </summary>
        /// <returns>list of platforms with modelIsExecutedInRealTime = false</returns>
        private List<IPlatformObject> GetModelIsExecutedInRealTimeFalseFromExperiment()
        {
            List<IPlatformObject> result = new List<IPlatformObject>();

            IEnumerable<IPlatformObject> platforms = addPlatformProvider.GetPlatforms(ExperimentPlatformAccessScope.ExperimentPlatforms);
            if (platforms != null)
            {
                foreach (IPlatformObject platform in platforms)
                {
                    // Only experiment platforms are checked. A null platform list gives an empty
                    // result.
                    if (!SyncGroup.IsExecutedInRealTime(platform))
                    {
                        result.Add(platform);
                    }
                }
            }

            return result;
        }

        private string GetSyncGroupGuid(string syncGroupName)
        {
            // A string that parses as a GUID is taken as a GUID without checking that such a group
            // exists.
            if (!System.Guid.TryParse(syncGroupName, out Guid guid))
            {
                string syncGroupGuid = string.Empty;
                if (TryGetSyncGroupGuidFromDisplayName(syncGroupName, out syncGroupGuid))
                {
                    syncGroupName = syncGroupGuid;
                }
            }

            return syncGroupName;
        }

        /// <summary>
        /// Initializes the results of the configure sync group dialog.
        /// </summary>
        /// <param name="syncGroup">The sync group to initialize.</param>
        private ConfigureSyncGroupResult InitializeConfigurationResult(SyncGroup syncGroup)
        {
            // Write all platform names in names and outside list.
            ConfigureSyncGroupResult result = new ConfigureSyncGroupResult(syncGroup);
            // Find all platform objects.
            List<IPlatformObject> platformObjects = projectExperimentHelper.GetAllPlatformObjectsFromActiveExperiment();

            // Iterate platform objects.
            foreach (IPlatformObject platformObject in platformObjects)
            {
                // If the platform is sync group member.
                if (platformObject is IPlatformSyncGroupMember)
                {
                    string platformName = platformObject.PoExperimentName;
                    // First check the names list.
                    if (syncGroup.ContainsMemberPlatform(platformName))
                    {
                        // Members are listed by display name. The configure result maps them back
                        // to IDs through GetPlatformID.
                        result.Inside.Add(platformObject.PoDisplayName);
                    }
                    else
                    {
                        // Find sync group where the platform is already inside.
                        GetSyncGroupByContainingPlatform(platformName, out string foundSyncGroupName);
                        // Platforms already in another group appear in neither list, so the dialog
                        // cannot move them between groups.
                        if (foundSyncGroupName == null)
                        {
                            // Not found. => Set platform in the right list insertion.
                            result.Outside.Add(platformObject.PoDisplayName);
                        }
                    }
                }
            }

            // Set preferred master.
            if (syncGroup.PreferredMaster != null)
            {
                result.PreferredMaster = syncGroup.PreferredMaster.PoDisplayName;
            }

            return result;
        }

        /// <summary>
        /// Checks if the add simulation time groups is enabled
        /// </summary>
        /// <returns>true if the feature is enabled</returns>
        private bool IsAddSimulationTimeGroupsAllowed()
        {
            return IsFeatureEnabled("PlatformManagement.AddSimulationTimeGroups");
        }

        /// <summary>
        /// Checks if the configure simulation time groups is enabled
        /// </summary>
        /// <returns>true if the feature is enabled</returns>
        private bool IsConfigureSimulationTimeGroupsAllowed()
        {
            return IsFeatureEnabled("PlatformManagement.ConfigureSimulationTimeGroups");
        }

        /// <summary>
        /// Checks if the feature is enabled
        /// </summary>
        /// <param name="featureName">name of the feature</param>
        /// <param name="defaultReturn">default return value if the feature manager is null</param>
        /// <returns>true if the feature is enabled</returns>
        private bool IsFeatureEnabled(string featureName, bool defaultReturn = true)
        {
            // If the feature service is missing, the feature counts as enabled.
            bool result = IDSFeatureManager?.IsFeatureEnabled(featureName) ?? defaultReturn;
            // The result and the not-allowed text are stored in the AppDomain on every check, so
            // the automation layer can read the outcome of the latest check.
            AppDomain.CurrentDomain.SetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed", new object[] { result, Resources.IDS_NOT_ALLOWED });
            return result;
        }

        /// <summary>
        /// Checks if a measurement is running
        /// </summary>
        /// <returns>true if measuring</returns>
        private bool IsMeasuring()
        {
            // Unlike the cached IDSFeatureManager lookup, this dereferences ServiceProvider
            // without a null check.
            ICSCStates states = TypeFactoryHelper.ServiceProvider.GetService(typeof(ISequenceController).GUID) as ICSCStates;
            return states != null && states.IsMeasuring;
        }

        /// <summary>
        /// Checks if the rename simulation time groups is enabled
        /// </summary>
        /// <returns>true if the feature is enabled</returns>
        private bool IsRenameSimulationTimeGroupsAllowed()
        {
            return IsFeatureEnabled("PlatformManagement.RenameSimulationTimeGroups");
        }

        /// <summary>
        /// Resets the reference clock settings for all devices
        /// </summary>
        private void ResetReferenceClockConfiguration()
        {
            IEnumerable<IPlatformObject> existingPlatforms = addPlatformProvider.GetPlatforms(ExperimentPlatformAccessScope.ExperimentPlatforms);

            // Iterates the result without a null check, unlike
            // GetModelIsExecutedInRealTimeFalseFromExperiment.
            foreach (IPlatformObject platform in existingPlatforms)
            {
                ResetReferenceClockConfigurationSpecificDevice(platform);
            }
        }

        private bool TryGetSyncGroupGuidFromDisplayName(string syncGroupDisplayName, out string syncGroupNameGuid)
        {
            bool found = false;
            syncGroupNameGuid = string.Empty;
            // Display names are compared exactly, and the first match wins. On a miss the out
            // value is string.Empty and false is returned.
            SyncGroup syncGroup = SyncGroups.FirstOrDefault(group => group.DisplayName == syncGroupDisplayName);
            if (syncGroup != null)
            {
                syncGroupNameGuid = syncGroup.Name;
                found = true;
            }

            return found;
        }

        /// <summary>
        /// Only vECUs can inherit from vECUs
        /// </summary>
        /// <param name="platform">the platform</param>
        /// <returns>true, if the platform or anyone of its parents is a vECU</returns>
        private static bool CanInheritFromVeos(IPlatformObject platform)
        {
            bool canInherit = false;

            if (platform is IExtensionInformation extensionInfo)
            {
                // Inheritance counts as supported when the platform exposes the properties
                // inheritance extension. Platforms without extension information never support it.
                canInherit = extensionInfo.GetInformation(ExtensionInformation.PropertiesInheritanceExtension) is IPropertiesInheritance;
            }

            return canInherit;
        }

        /// <summary>
        /// Set's the model is executed in real-time property (depending on device type).
        /// </summary>
        /// <param name="currentPlatformObject">The current platform object</param>
        /// <param name="state">bool state for sensor.</param>
        private static void SetModelIsExecutedInRealTimeProperty(IPlatformObject currentPlatformObject, bool state)
        {
            // Only editable members that differ from the requested state are written, so fixed
            // members are left untouched even when the whole group is looped over.
            if (currentPlatformObject is IVirtualValidationProperties virtualValidationProperties &&
                state != virtualValidationProperties.ModelIsExecutedInRealTime &&
                virtualValidationProperties.ModelIsExecutedInRealTimeEditable)
            {
                virtualValidationProperties.ModelIsExecutedInRealTime = state;
            }
        }

        #endregion Private methods
    }
}
