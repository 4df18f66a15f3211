/*
 * Loads and saves the platform part of projects and experiments, and converts legacy experiment
 * files into the current device stream layout. Create hooks the component connection events. On
 * connect, the provider subscribes to seven project/experiment events, caches the device
 * coordinator, icon and add-platform features, and registers two load-sequence steps; on removal
 * these subscriptions and the registration are reversed. Reading walks the DeviceFactory section,
 * creating one platform per Device and then collecting simulation time group entries, while saving
 * writes project or experiment platforms and all sync groups. A legacy read leaves a converter and
 * a converted stream in two fields; the PreLoadExperiment step reads them, finalizes the devices
 * and clears both, and navigator insert and reload events bind tree items to the platform objects
 * created this way.
 */
#region Usings

using torneTec.Common.MessageHandler.MessageWrapper;
using torneTec.ControlDesk.Devices;
using torneTec.ControlDeskSequenceController;
using torneTec.ControlDeskSequenceController.Behavior;
using torneTec.ControlDeskSequenceController.Enums;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.Platform.PlatformFoundation.Serialization;
using torneTec.PlatformManagement.Dialogs;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages;
using torneTec.PlatformManagement.Foundation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;

using torneTec.COORDINAOTRINTERFACESLib2;

using torneTec.Common;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using torneTec.Common.Foundation.BasicDataStructures.Containers;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.Common.Serialization;
using torneTec.Common.Utility.AssemblyDiagnostics.ReflectionBasedAssemblyLoader;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Assignment;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.InterfaceDefinitions.PlatformManagement.MPPlatformInterfaces;
using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties;
using torneTec.PlatformManagement.MessageAdaptors;
using BasicDataFactory = torneTec.Common.Foundation.BasicDataStructureInterfaces.TypeFactories.Factory;


using NLog;

using SyncGroupType = torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums.SyncGroupType;
using SyncMode = torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums.SyncMode;
#endregion

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    using ExceptionLogger = torneTec.ExceptionLogger.UnexpectedExceptionLogFactory;
    /// <summary>
    /// Experiment load and save of information from/to file
    /// </summary>
    public class ExperimentSerialisationProvider : FeatureProviderBase, ICSCClientIdentity
    {
        /// <summary>
        /// Class-wide NLog logger; the two load-sequence steps below write an entry to it when they
        /// run.
        /// </summary>
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        #region Variables

        /// <summary>
        /// temp strategy Object
        /// </summary>
        private ControlDeskStrategy converter = null;
        /// <summary>
        /// temp strategy Object
        /// </summary>
        private IDSSerializeExt tempStream = null;
        #region Constants

        private const string moduleName = "LoadExperimentProvider";

        #endregion

        #region Member variables

        /// <summary>
        /// Platform object access taken from the feature manager in Create; the legacy converter
        /// receives it and casts it to IPlatformObjectManager2 to reach the recent hardware list.
        /// </summary>
        private IPlatformObjectAccess pom;
        /// <summary>
        /// Device coordinator cached on component connect and cleared again on removal;
        /// DetectAndConnectPlatforms calls it, so that sequence step needs the connect event to
        /// have run first.
        /// </summary>
        private _DeviceCoordinator6 deviceCoordinatorProvider;
        private IPlatformNavigatorProvider navigatorProvider;
        /// <summary>
        /// Icon feature whose IconOffset and StateIconOffset shift the raw icon indices taken from
        /// platform nodes into the navigator's icon list.
        /// </summary>
        private IPlatformIconProvider experimentIconsProvider;
        /// <summary>
        /// Project/experiment helper cached on connect; the navigator handlers and the save routine
        /// call it directly, so they need the connect event to have found the feature.
        /// </summary>
        private IProjectExperimentHelper4 projectExperimentHelper;
        /// <summary>
        /// Add-platform feature through its internal interface; several methods cast it further to
        /// AddPlatformProvider to reach SyncGroupManager, SyncGroups and ExperimentPlatforms, and
        /// the MP member creation uses its name server.
        /// </summary>
        private IAddPlatformProviderInternal platformProvider;
        #endregion
        #endregion

        #region IPlatformManagementComponent implementation

        /// <inheritdoc />
        public override bool Create(object featureManager, object configuration)
        {
            // A failed base creation stops here and reports failure before any event is hooked.
            if(!base.Create(featureManager, configuration))
            {
                return false;
            }

            // Platform object access is taken at creation time, while all other features are
            // looked up only once the connect event fires.
            pom = (IPlatformObjectAccess)FeatureManager.GetPlatformObjectAccess();

            // Without component state events the provider could never receive the connect event
            // that wires it up, so creation reports failure in that case.
            IComponentStateEvents poStates = FeatureManager as IComponentStateEvents;
            if(poStates != null)
            {
                // The connect handler subscribes to the other features and the remove handler
                // undoes it; both handlers are attached here so that either event can be raised
                // after creation.
                poStates.OnConnectToOtherComponents += new EventHandler<ComponentStateEventArgs>(poStates_OnConnectToOtherComponents);
                poStates.OnRemoveComponentConnections += new EventHandler<ComponentStateEventArgs>(poStates_OnRemoveComponentConnections);
            }
            else
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Parsed from the resource string on each access; a resource value that is not an integer
        /// makes int.Parse throw.
        /// </summary>
        protected override int SubModuleNumber => int.Parse(Resources.IDS_SUBMODULENUMBER);

        #region Event handlers

        /// <summary>
        /// Handles the poStates_OnRemoveComponentConnections event
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event arguments</param>
        private void poStates_OnRemoveComponentConnections(object sender, ComponentStateEventArgs e)
        {
            try
            {
                // The feature is looked up again rather than taken from projectExperimentHelper;
                // removing a new delegate instance still detaches the handler because delegate
                // removal matches on target and method.
                IProjectExperimentSupportEvents peEvents = (IProjectExperimentSupportEvents)FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport);
                if (peEvents != null)
                {
                    // Each of the seven handlers attached in the connect handler is removed here,
                    // so a later project or experiment event no longer reaches this provider.
                    peEvents.OnReadProjectInformation -= new OnExperimentInformationSerialisationHandler(peEvents_OnReadProjectInformation);
                    peEvents.OnSaveProjectInformation -= new OnExperimentInformationSerialisationHandler(peEvents_OnSaveProjectInformation);
                    peEvents.OnReadExperimentInformation -= new OnExperimentInformationSerialisationHandler(peEvents_OnReadExperimentInformation);
                    peEvents.OnSaveExperimentInformation -= new OnExperimentInformationSerialisationHandler(peEvents_OnSaveExperimentInformation);
                    peEvents.OnInsertItems -= new OnInsertItemsEventHandler(peEvents_OnInsertItems);
                    peEvents.OnReloadItemData -= new OnItemEventHandler(peEvents_OnReloadItemData);
                    peEvents.OnReadLegacyExperimentInformation -= new OnExperimentInformationSerialisationHandler(peEvents_OnReadLegacyExperimentInformation);
                }
                // Only the device coordinator is dropped here; the other cached features stay
                // referenced until the next connect overwrites them.
                deviceCoordinatorProvider = null;

                // Detaches both load-sequence steps so that a later experiment load no longer
                // calls back into this provider.
                unregisterFromSequenceController();
            }
            catch(Exception ex)
            {
                // Failures during teardown are logged under the declaring type's name and are not
                // passed back to the feature manager.
                ExceptionLogger.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
            }
        }

        /// <summary>
        /// Handles the poStates_OnConnectToOtherComponents event
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event arguments</param>
        private void poStates_OnConnectToOtherComponents(object sender, ComponentStateEventArgs e)
        {
            try
            {
                // Cached for the navigator handlers; if the feature does not implement
                // IProjectExperimentHelper4 the field is null, the events cast below is null as
                // well, and no event is subscribed.
                projectExperimentHelper = FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport) as IProjectExperimentHelper4;

                IProjectExperimentSupportEvents peEvents = projectExperimentHelper as IProjectExperimentSupportEvents;
                if (peEvents != null)
                {
                    // Project and experiment reads both end in ReadProjectExperimentInformation;
                    // the two saves differ only in the sourceIsExperiment flag passed to
                    // SaveProjectExperimentInformation.
                    peEvents.OnReadProjectInformation += new OnExperimentInformationSerialisationHandler(peEvents_OnReadProjectInformation);
                    peEvents.OnSaveProjectInformation += new OnExperimentInformationSerialisationHandler(peEvents_OnSaveProjectInformation);
                    peEvents.OnReadExperimentInformation += new OnExperimentInformationSerialisationHandler(peEvents_OnReadExperimentInformation);
                    peEvents.OnSaveExperimentInformation += new OnExperimentInformationSerialisationHandler(peEvents_OnSaveExperimentInformation);
                    peEvents.OnInsertItems += new OnInsertItemsEventHandler(peEvents_OnInsertItems);
                    peEvents.OnReloadItemData += new OnItemEventHandler(peEvents_OnReloadItemData);
                    peEvents.OnReadLegacyExperimentInformation += new OnExperimentInformationSerialisationHandler(peEvents_OnReadLegacyExperimentInformation);
                }
                // Each as-cast leaves its field null when the feature is missing or has another
                // type; the coordinator is the one dropped again on removal.
                deviceCoordinatorProvider = FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderDeviceCoordinatorProvider) as _DeviceCoordinator6;
                navigatorProvider = FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderNavigator) as IPlatformNavigatorProvider;
                experimentIconsProvider = FeatureManager.GetFeature("PlatformIcons") as IPlatformIconProvider;
                platformProvider = FeatureManager.GetFeature("AddPlatform") as IAddPlatformProviderInternal;

                // Registration comes last, after the fields that the sequence steps read have been
                // filled.
                registerAtSequenceController();
            }
            catch (Exception ex)
            {
                // Connection failures are logged under the declaring type's name; fields assigned
                // before the failure keep their values.
                ExceptionLogger.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
            }
        }

        /// <summary>
        /// Matches the creator string against the product prefix in the pattern followed by a
        /// one-digit major and one-digit minor version, and returns true only for 5.0 or 4.3. For
        /// example a version ending in 5.0.2 gives major 5, minor 0 and true, 4.2 gives false, and
        /// a two-digit major such as 10.0 does not match the pattern, so false.
        /// </summary>
        private bool isOfflineSupportingVersion(string version)
        {
            bool retVal = false;
            Regex pattern = new Regex(@"ControlDesk NG\s*(\d)\.(\d)(\.\d)*.*");
            if (pattern != null)
            {
                MatchCollection matches = pattern.Matches(version);
                // Only the first match is used; group 1 holds the major digit and group 2 the
                // minor digit, and both must parse as integers.
                if ((null != matches) && (0 < matches.Count) && (3 <= matches[0].Groups.Count))
                {
                    int major = 0;
                    int minor = 0;
                    if (int.TryParse(matches[0].Groups[1].Value, out major)
                            && int.TryParse(matches[0].Groups[2].Value, out minor))
                    {
                        if (((major == 5) && (minor == 0)) || ((major == 4) && (minor == 3)))
                        {
                            retVal = true;
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Joins the experiment's working root and its name with a backslash and normalizes the
        /// result with Path.GetFullPath; for example root R and name N give the full form of R\N,
        /// and a null experiment gives an empty string.
        /// </summary>
        private string getExperimentFullPath(ProjectExperimentInternalLib5.IDSExperiment experiment)
        {
            string experimentPath = string.Empty;
            if (null != experiment)
            {
                string experimentName = experiment.Name;
                string projectPath = experiment.WorkingRoot;

                experimentPath = Path.GetFullPath(String.Format(@"{0}\{1}", projectPath, experimentName));
            }
            return experimentPath;
        }

        /// <summary>
        /// Returns true when the experiment file's creator version is accepted by
        /// isOfflineSupportingVersion, or otherwise when the file lacks
        /// PlatformManagement/SimulationTimeGroupSupported below its root element. An argument that
        /// is not an experiment, a missing file or a failure while loading the XML gives false, and
        /// load failures are logged.
        /// </summary>
        private bool isSimulationTimeGroupNecessaryForOfflineSimulation(object experiment1)
        {
            bool retVal = false;
            ProjectExperimentInternalLib5.IDSExperiment experiment = experiment1 as ProjectExperimentInternalLib5.IDSExperiment;
            if (null != experiment)
            {
                FileInfo file = new FileInfo(getExperimentFullPath(experiment));
                if ((null != file) && file.Exists)
                {
                    try
                    {
                        // The file is opened read-only but with read-write sharing, so other
                        // handles may keep reading or writing it while it is inspected.
                        using (var stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            XmlDocument document = new XmlDocument();
                            if (null != document)
                            {
                                // With no resolver set, loading does not fetch external DTDs or
                                // entities that the file references.
                                document.XmlResolver = null;
                                document.Load(stream);

                                // Only the first creator element is read, wherever it sits in the
                                // document.
                                XmlNodeList creatorNodeList = document.GetElementsByTagName("creator");
                                if ((null != creatorNodeList) && (0 < creatorNodeList.Count))
                                {
                                    string version = creatorNodeList[0].InnerText;
                                    retVal = isOfflineSupportingVersion(version);
                                }
                                if (!retVal)
                                {
                                    // The element name matches the flag that
                                    // SaveProjectExperimentInformation writes on experiment saves;
                                    // for example a file with another creator version and no such
                                    // node gives true, while the same file with the node gives
                                    // false.
                                    XmlNode pmNode = document.DocumentElement.SelectSingleNode(@"PlatformManagement/SimulationTimeGroupSupported");
                                    if (null == pmNode)
                                    {
                                        retVal = true;
                                    }
                                }
                            }

                            stream.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionLogger.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
                    }

                }
            }
            return retVal;
        }

        /// <summary>
        /// Builds a new converter for each legacy read and runs it on the host stream;
        /// PerformStrategy may swap tempStream for an in-memory stream of converted devices. Both
        /// fields stay set for ReadSettingsAndFinalizeDevices, which reads and clears them in the
        /// PreLoadExperiment step, so a second legacy read before that step replaces the state of
        /// the first. Nothing happens when the add-platform feature is missing.
        /// </summary>
        private void peEvents_OnReadLegacyExperimentInformation(OnExperimentInformationSerialisationArgs e)
        {
            IAddPlatformProvider platformProvider = FeatureManager.GetFeature("AddPlatform") as IAddPlatformProvider;

            if (null != platformProvider)
            {
                // The converter gets the add-platform feature for FinalizeDevices and the platform
                // object access for the recent hardware lookup.
                converter = new ControlDeskStrategy(platformProvider, pom);

                tempStream = (IDSSerializeExt)e.Stream;
                try
                {
                    // The field is passed by ref, so it receives the converted stream directly; if
                    // conversion throws a SystemException it is logged, the converter stays set
                    // and the field keeps its last assigned stream, which the later step still
                    // reads.
                    converter.PerformStrategy(ref tempStream);
                }
                catch (SystemException ex)
                {
                    ExceptionLogger.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
                }
            }
        }

        /// <summary>
        /// Handles the peEvents_OnSaveProjectInformation event
        /// </summary>
        /// <param name="e">Event arguments</param>
        private void peEvents_OnSaveProjectInformation(OnExperimentInformationSerialisationArgs e)
        {
            // Project saves pass false, so only platforms that the helper places in the project
            // are written, plus all sync groups.
            SaveProjectExperimentInformation((IDSSerialize)e.Stream, false);
        }

        /// <summary>
        /// Handles the peEvents_OnReadProjectInformation event
        /// </summary>
        /// <param name="e">Event arguments</param>
        private void peEvents_OnReadProjectInformation(OnExperimentInformationSerialisationArgs e)
        {
            // Project information is read by the same routine as experiment information; both
            // expect an extended stream and cast the event's stream to it.
            ReadProjectExperimentInformation((IDSSerializeExt)e.Stream);
        }

        /// <summary>
        /// Handles the peEvents_OnSaveExperimentInformation event
        /// </summary>
        /// <param name="e">Event arguments</param>
        private void peEvents_OnSaveExperimentInformation(OnExperimentInformationSerialisationArgs e)
        {
            // Experiment saves pass true, which also writes the SimulationTimeGroupSupported flag
            // that is checked when an experiment is loaded.
            SaveProjectExperimentInformation((IDSSerialize)e.Stream, true);
        }

        /// <summary>
        /// Gives the sync group item a fixed icon index, 81 above the icon feature's offset, and
        /// lets the sync group manager rebuild the group from the event arguments; for example an
        /// IconOffset of 200 gives icon 281. The item is always reported as handled.
        /// </summary>
        private bool InsertSyncGroupItem(InsertItemsEventArgs e)
        {
            // The icon feature is fetched again here rather than taken from the cached field of
            // the same name.
            IPlatformIconProvider experimentIconsProvider = FeatureManager.GetFeature("PlatformIcons") as IPlatformIconProvider;

            projectExperimentHelper.SetNavigatorItemIcon(e.NavigatorItem, experimentIconsProvider.IconOffset + 81); //CR30029
            (platformProvider as AddPlatformProvider).SyncGroupManager.DeserializeSyncGroup(e);

            return true;
        }

        /// <summary>
        /// Links a child navigator item to its sync group by the two items' names and always
        /// reports the item as handled.
        /// </summary>
        private bool InsertSyncGroupChildItem(InsertItemsEventArgs e)
        {
            string childItemName = projectExperimentHelper.GetNavigatorItemName(e.NavigatorItem);
            string parentItemName = projectExperimentHelper.GetNavigatorItemName(e.NavigatorParentItem);

            (platformProvider as AddPlatformProvider).SyncGroupManager.AddPlatformObjectToSyncGroup(childItemName, parentItemName);

            return true;
        }

        /// <summary>
        /// Binds a platform navigator item to its platform object. Objects whose internal
        /// interfaces expose INavigatorNodes are handled as single devices, objects implementing
        /// IExperimentTree as groups; each branch sets display name, icons, removal flag, targets
        /// and membership state and returns true, while an object with neither returns false.
        /// </summary>
        private bool InsertPlatformItem(InsertItemsEventArgs e)
        {
            bool isItemBindable = false;
            IPlatformObject platformObject = projectExperimentHelper.GetCorrespondingPlatformObject(e.NavigatorItem);
            // With no platform object, a device that the provider lists as discontinued is hidden
            // and marked for deletion and still counts as handled; any other unknown device
            // returns false.
            if (null == platformObject)
            {
                string deviceName = projectExperimentHelper.GetNavigatorItemName(e.NavigatorItem);

                IDiscontinuedPlatformProvider platformProvider = FeatureManager.GetFeature("AddPlatform") as IDiscontinuedPlatformProvider;
                //CR30694 - platform discontinued warning
                if (null != platformProvider && platformProvider.IsPlatformDiscontinued(deviceName))
                {
                    (projectExperimentHelper as ProjectExperimentSupportProvider).SetNavigatorItemHidden(e.NavigatorItem, true);
                    (projectExperimentHelper as ProjectExperimentSupportProvider).SetNavigatorItemToBeDeleted(e.NavigatorItem, true);
                    return true;
                }

                return false;
            }

            // Items that support it get the add-platform feature as their automation object
            // provider.
            IAutomationObjectProviderAccess cceCmdTarget_Access = e.NavigatorItem as IAutomationObjectProviderAccess;
            if (null != cceCmdTarget_Access)
            {
                cceCmdTarget_Access.AutomationObjectProvider = FeatureManager.GetFeature("AddPlatform") as IAutomationObjectProviderWithContext;
            }

            INavigatorNodes navigatorNodes = platformObject.PoInternalInterfaces as INavigatorNodes;
            if (null != navigatorNodes)
            {
                projectExperimentHelper.SetNavigatorItemDisplayName(e.NavigatorItem, platformObject.PoDisplayName);
                // Existing user data is kept; only an empty slot receives the platform's internal
                // interfaces.
                if (null == projectExperimentHelper.GetNavigatorItemUserDataUnknown(e.NavigatorItem))
                {
                    projectExperimentHelper.SetNavigatorItemUserDataUnknown(e.NavigatorItem, platformObject.PoInternalInterfaces);
                }
                int treeIcon;
                // The raw tree icon of the Device node is the base for the item icon.
                navigatorNodes.GetNodeTreeIcon("Device", out treeIcon);

                int result;
                // A disabled platform gets icon index 87 instead, and that value is also written
                // back to the Device node's sub node 2.
                if (!PlatformHelper.IsPlatformEnabled(platformObject))
                {
                    const int subNodeId = 2; //fixed value. see iNavigatorNodes description
                    treeIcon = 87;
                    navigatorNodes.SetNodeAttribute("Device", subNodeId, treeIcon);
                }

                // Raw indices are shifted by the icon feature's offset; for example tree icon 3
                // with an offset of 100 gives navigator icon 103.
                treeIcon += experimentIconsProvider.IconOffset;
                projectExperimentHelper.SetNavigatorItemIcon(e.NavigatorItem, treeIcon);

                // The state icon comes from a second read of the Device node's tree icon: 5 maps
                // to StateIconOffset + 1, 6 to StateIconOffset + 2, and any other value to
                // StateIconOffset itself. For a disabled platform this read follows the write of
                // 87 above.
                navigatorNodes.GetNodeTreeIcon("Device", out result);
                if (result != 5 && result != 6)
                {
                    result = experimentIconsProvider.StateIconOffset;
                }
                else
                {
                    result = result - 4 + experimentIconsProvider.StateIconOffset;
                }
                projectExperimentHelper.SetNavigatorItemStateIcon(e.NavigatorItem, result);

                // Platforms that the provider reports as hidden experiment platforms cannot be
                // custom-removed; all others can.
                if (platformProvider.IsHiddenExperimentPlatform(platformObject.PoExperimentName))
                {
                    projectExperimentHelper.SetNavigatorItemCustomRemove(e.NavigatorItem, false);
                }
                else
                {
                    projectExperimentHelper.SetNavigatorItemCustomRemove(e.NavigatorItem, true);
                }

                // In the local experiment scope the device itself is told it is contained in the
                // experiment; in other scopes the platform's membership value is stepped instead.
                if (projectExperimentHelper.GetItemScope(e.NavigatorItem) == ItemDomain.LocalExperiment)
                {
                    (platformObject.PoInternalInterfaces as IDeviceProperties).SetProperty("IsDeviceInExperiment",
                      DeviceMembershipValue.DeviceContainedInExperiment);
                }
                else
                {
                    IPlatformProperties platProperties = platformObject as IPlatformProperties;
                    if (null != platProperties)
                    {
                        object deviceInExperiment;

                        platProperties.GetProperty(PlatformProperty.DeviceInExperiment, out deviceInExperiment);
                        // The read value is unboxed and mapped: contained-in-experiment becomes
                        // loaded-from-experiment, and any other value becomes in-model, so an
                        // in-model platform stays in-model.
                        if ((DeviceMembershipValue)deviceInExperiment == DeviceMembershipValue.DeviceContainedInExperiment)
                        {
                            platProperties.SetProperty(PlatformProperty.DeviceInExperiment, DeviceMembershipValue.DeviceLoadedFromExperiment);
                        }
                        else
                        {
                            platProperties.SetProperty(PlatformProperty.DeviceInExperiment, DeviceMembershipValue.DeviceInModel);
                        }
                    }

                    // Only items that are not links to another item receive the platform's target
                    // name, and only when it is not already among their targets, so repeated
                    // inserts add it once.
                    if (null == projectExperimentHelper.GetNavigatorItemLinkedItem(e.NavigatorItem))
                    {
                        string platformTargetConstName = projectExperimentHelper.GetPlatformTargetName(platformObject.PoExperimentName);
                        if (!projectExperimentHelper.NavigatorItemContainsTarget(e.NavigatorItem, platformTargetConstName))
                        {
                            projectExperimentHelper.SetNavigatorItemTargets(e.NavigatorItem, platformTargetConstName);
                        }
                    }
                }

                isItemBindable = true;
            }
            else if (platformObject is IExperimentTree)
            {
                // In the group branch the tree's root node supplies display text and icons; when
                // the root is null nothing is set, but the item still counts as bindable.
                IExperimentNode node = (platformObject as IExperimentTree).Root;
                if (null != node)
                {
                    projectExperimentHelper.SetNavigatorItemDisplayName(e.NavigatorItem, node.NodeDisplayText);
                    if (null == projectExperimentHelper.GetNavigatorItemUserDataUnknown(e.NavigatorItem))
                    {
                        projectExperimentHelper.SetNavigatorItemUserDataUnknown(e.NavigatorItem, platformObject.PoInternalInterfaces);
                    }
                    projectExperimentHelper.SetNavigatorItemIcon(e.NavigatorItem, (node.NodeIcon + experimentIconsProvider.IconOffset));
                    projectExperimentHelper.SetNavigatorItemStateIcon(e.NavigatorItem, (node.StateIcon + experimentIconsProvider.StateIconOffset));

                    // The item is custom-removable only when one of the provider's experiment
                    // platforms has the same experiment name; otherwise custom removal is turned
                    // off.
                    bool allowRemove = true;
                    if (null != platformProvider)
                    {
                        if (null != (platformProvider as AddPlatformProvider).ExperimentPlatforms)
                        {
                            OrderedDictionary<string, IPlatformObject> experimentPlatforms = (platformProvider as AddPlatformProvider).ExperimentPlatforms;
                            if (null != experimentPlatforms)
                            {
                                // The first entry with a matching experiment name ends the scan;
                                // null entries are skipped.
                                foreach (KeyValuePair<string, IPlatformObject> kvp in experimentPlatforms)
                                {
                                    if (null != kvp.Value)
                                    {
                                        if (kvp.Value.PoExperimentName.Equals(platformObject.PoExperimentName))
                                        {
                                            projectExperimentHelper.SetNavigatorItemCustomRemove(e.NavigatorItem, true);
                                            allowRemove = false;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (allowRemove)
                    {
                        projectExperimentHelper.SetNavigatorItemCustomRemove(e.NavigatorItem, false);
                    }

                    // In the local experiment scope the group gets its target name and is marked
                    // contained in the experiment; only the group itself is set here, not its
                    // children.
                    if (projectExperimentHelper.GetItemScope(e.NavigatorItem) == ItemDomain.LocalExperiment)
                    {
                        string platformTargetConstName = projectExperimentHelper.GetPlatformTargetName(platformObject.PoExperimentName);
                        if (!projectExperimentHelper.NavigatorItemContainsTarget(e.NavigatorItem, platformTargetConstName))
                        {
                            projectExperimentHelper.SetNavigatorItemTargets(e.NavigatorItem, platformTargetConstName);
                        }

                        // CR50955: LoadExperiment: For MpGroup the status `deviceInExperiment` needs to be set for all children
                        IPlatformProperties platProperties = platformObject as IPlatformProperties;
                        if (null != platProperties)
                        {
                            platProperties.SetProperty(PlatformProperty.DeviceInExperiment, DeviceMembershipValue.DeviceContainedInExperiment);
                        }
                    }

                    else
                    {
                        // Outside the local scope the membership is stepped only when the property
                        // can be read, and the new value is copied to every child of a platform
                        // group; for example a contained group and all its children become
                        // loaded-from-experiment.
                        IPlatformProperties platProperties = platformObject as IPlatformProperties;
                        if (null != platProperties && platProperties.GetProperty(PlatformProperty.DeviceInExperiment, out object deviceInExperiment))
                        {
                            if ((DeviceMembershipValue)deviceInExperiment == DeviceMembershipValue.DeviceContainedInExperiment)
                            {
                                platProperties.SetProperty(PlatformProperty.DeviceInExperiment, DeviceMembershipValue.DeviceLoadedFromExperiment);

                                // CR50955: LoadExperiment: For MpGroup the status `deviceInExperiment` needs to be set for all children
                                if (platformObject is IPlatformGroup)
                                {
                                    foreach (IPlatformObject childPlatform in ((IPlatformGroup)platProperties).GetChildren())
                                    {
                                        IPlatformProperties platformChildProperties = childPlatform as IPlatformProperties;
                                        if (null != platformChildProperties)
                                        {
                                            platformChildProperties.SetProperty(PlatformProperty.DeviceInExperiment, DeviceMembershipValue.DeviceLoadedFromExperiment);
                                        }
                                    }
                                }

                            }
                            else
                            {
                                platProperties.SetProperty(PlatformProperty.DeviceInExperiment, DeviceMembershipValue.DeviceInModel);

                                // CR50955: LoadExperiment: For MpGroup the status `deviceInExperiment` needs to be set for all children
                                if (platformObject is IPlatformGroup)
                                {
                                    foreach (IPlatformObject childPlatform in ((IPlatformGroup)platProperties).GetChildren())
                                    {
                                        IPlatformProperties platformChildProperties = childPlatform as IPlatformProperties;
                                        if (null != platformChildProperties)
                                        {
                                            platformChildProperties.SetProperty(PlatformProperty.DeviceInExperiment, DeviceMembershipValue.DeviceInModel);
                                        }
                                    }
                                }
                            }
                        }

                        if (null == projectExperimentHelper.GetNavigatorItemLinkedItem(e.NavigatorItem))
                        {
                            string platformTargetConstName = projectExperimentHelper.GetPlatformTargetName(platformObject.PoExperimentName);
                            if (!projectExperimentHelper.NavigatorItemContainsTarget(e.NavigatorItem, platformTargetConstName))
                            {
                                projectExperimentHelper.SetNavigatorItemTargets(e.NavigatorItem, platformTargetConstName);
                            }
                        }

                        //ensure the mpGroup's children are bound within the navigator tree
                        if (platformObject is IPlatformGroup && projectExperimentHelper.IsNavigatoritemLink(e.NavigatorItem) )
                        {
                            // For a linked group item, each navigator child is bound through
                            // InsertMpMemberItem with this item as parent and the same flags; the
                            // results of those calls do not change this method's result.
                            foreach (var navItemChild in projectExperimentHelper.GetNavigatorItemChildren(e.NavigatorItem))
                            {
                                InsertItemsEventArgs NavArgs = new InsertItemsEventArgs(navItemChild, e.NavigatorItem, e.Flags);
                                InsertMpMemberItem(NavArgs);
                            }
                        }

                    }
                }

                isItemBindable = true;
            }

            return isItemBindable;
        }

        /// <summary>
        /// Binds a navigator item that may be a member of a multi-platform group. When the object
        /// found for the item turns out to be the group rather than the member, nothing is changed
        /// and false is returned; otherwise user data, icons and membership state are set and true
        /// is returned.
        /// </summary>
        private bool InsertMpMemberItem(InsertItemsEventArgs e)
        {
            bool isItemBindable = false;
            IPlatformObject platformObject = projectExperimentHelper.GetCorrespondingPlatformObject(e.NavigatorItem);
            // Unknown devices are handled as in InsertPlatformItem: a discontinued one is hidden,
            // marked for deletion and counts as handled, any other returns false.
            if (null == platformObject)
            {
                string deviceName = projectExperimentHelper.GetNavigatorItemName(e.NavigatorItem);

                IDiscontinuedPlatformProvider platformProvider = FeatureManager.GetFeature("AddPlatform") as IDiscontinuedPlatformProvider;
                //CR30694 - platform discontinued warning
                if (null != platformProvider && platformProvider.IsPlatformDiscontinued(deviceName))
                {
                    (projectExperimentHelper as ProjectExperimentSupportProvider).SetNavigatorItemHidden(e.NavigatorItem, true);
                    (projectExperimentHelper as ProjectExperimentSupportProvider).SetNavigatorItemToBeDeleted(e.NavigatorItem, true);
                    return true;
                }

                return false;
            }

            bool isMpGroupMember = false;
            // The found object is taken as the group when the item is flagged as a member, its
            // display name begins with the object's display name and its name differs from the
            // object's experiment name; for example an object shown as Grp with experiment name g0
            // and an item named m1 shown as Grp m1 is a group match.
            if (projectExperimentHelper.IsMpMemberItem(e.NavigatorItem))
            {
                string itemName = projectExperimentHelper.GetNavigatorItemName(e.NavigatorItem);

                string itemDisplayName = projectExperimentHelper.GetNavigatorItemDisplayName(e.NavigatorItem);
                if (!String.IsNullOrEmpty(itemName)
                    && !String.IsNullOrEmpty(itemDisplayName)
                    && itemDisplayName.StartsWith(platformObject.PoDisplayName)
                    && !itemName.Equals(platformObject.PoExperimentName))
                {
                    /* in this case the navigator item is an MP member and the
                     * found platformObject belongs to the MP group, not to the item
                     */
                    isMpGroupMember = true;
                }
            }

            if (!isMpGroupMember)
            {
                if (null == projectExperimentHelper.GetNavigatorItemUserDataUnknown(e.NavigatorItem))
                {
                    projectExperimentHelper.SetNavigatorItemUserDataUnknown(e.NavigatorItem, platformObject.PoInternalInterfaces);
                }

                INavigatorNodes navigatorNodes = platformObject.PoInternalInterfaces as INavigatorNodes;
                if (null != navigatorNodes)
                {
                    int treeIcon;
                    navigatorNodes.GetNodeTreeIcon("Device", out treeIcon);
                    treeIcon += experimentIconsProvider.IconOffset;
                    projectExperimentHelper.SetNavigatorItemIcon(e.NavigatorItem, treeIcon);

                    int stateIcon;
                    // The state value uses the same mapping as InsertPlatformItem: 5 and 6 become
                    // StateIconOffset plus 1 and 2, any other value becomes StateIconOffset.
                    navigatorNodes.GetNodeTreeIcon("Device", out stateIcon);
                    if (stateIcon != 5 && stateIcon != 6)
                    {
                        stateIcon = experimentIconsProvider.StateIconOffset;
                    }
                    else
                    {
                        stateIcon = stateIcon - 4 + experimentIconsProvider.StateIconOffset;
                    }
                    projectExperimentHelper.SetNavigatorItemStateIcon(e.NavigatorItem, stateIcon);
                }
                else
                {
                    // Without INavigatorNodes the icons come from the parent group's experiment
                    // tree, using the first node whose Name equals the object's experiment name
                    // and shifting its icons by the two offsets; no parent tree or no match leaves
                    // the icons unchanged.
                    IExperimentTree parentTree = projectExperimentHelper.GetMpGroupParent(e.NavigatorItem) as IExperimentTree;
                    if (null != parentTree)
                    {
                        IExperimentNode node = parentTree.FindNodes(
                            (x) => Object.Equals(x.Name, platformObject.PoExperimentName)).FirstOrDefault();
                        if (null != node)
                        {
                            projectExperimentHelper.SetNavigatorItemIcon(e.NavigatorItem, node.NodeIcon + experimentIconsProvider.IconOffset);
                            projectExperimentHelper.SetNavigatorItemStateIcon(e.NavigatorItem, (node.StateIcon + experimentIconsProvider.StateIconOffset));
                        }
                    }
                }

                IPlatformProperties platProperties = platformObject as IPlatformProperties;
                if (null != platProperties)
                {
                    // Membership follows the same rule as for platform items, but only on the
                    // platform properties, without the separate IsDeviceInExperiment device
                    // property.
                    if (projectExperimentHelper.GetItemScope(e.NavigatorItem) == ItemDomain.LocalExperiment)
                    {
                        platProperties.SetProperty(PlatformProperty.DeviceInExperiment, DeviceMembershipValue.DeviceContainedInExperiment);
                    }
                    else
                    {
                        object deviceInExperiment;
                        platProperties.GetProperty(PlatformProperty.DeviceInExperiment, out deviceInExperiment);
                        if ((DeviceMembershipValue)deviceInExperiment == DeviceMembershipValue.DeviceContainedInExperiment)
                        {
                            platProperties.SetProperty(PlatformProperty.DeviceInExperiment, DeviceMembershipValue.DeviceLoadedFromExperiment);
                        }
                        else
                        {
                            platProperties.SetProperty(PlatformProperty.DeviceInExperiment, DeviceMembershipValue.DeviceInModel);
                        }
                    }
                }

                isItemBindable = true;

            }

            return isItemBindable;
        }

        /// <summary>
        /// Dispatches an insert to the first matching case: the item is a sync group, its parent is
        /// a sync group, it is a platform item, or it is a multi-platform member. result is 1 when
        /// the chosen handler returns true and 0 otherwise, including when no case matches; for
        /// example a platform item under a sync group goes to the sync group child path, not to
        /// InsertPlatformItem.
        /// </summary>
        private void peEvents_OnInsertItems(InsertItemsEventArgs e, out int result)
        {
            result = 0;

            // Both classifications are taken before the branches, but the two sync group checks
            // still take priority over them.
            bool isPlatformItem = projectExperimentHelper.IsPlatformItem(e.NavigatorItem);
            bool isMpMemberItem = projectExperimentHelper.IsMpMemberItem(e.NavigatorItem);

            if (projectExperimentHelper.IsSyncGroupItem(e.NavigatorItem))
            {
                result = InsertSyncGroupItem(e) ? 1 : 0;
            }
            else if (projectExperimentHelper.IsSyncGroupItem(e.NavigatorParentItem))
            {
                result = InsertSyncGroupChildItem(e) ? 1 : 0;
            }
            else if (isPlatformItem)
            {
                result = InsertPlatformItem(e) ? 1 : 0;
            }
            else if (isMpMemberItem)
            {
                result = InsertMpMemberItem(e) ? 1 : 0;
            }
        }

        /// <summary>
        /// Handles the peEvents_OnReadExperimentInformation event
        /// </summary>
        /// <param name="e">Event arguments</param>
        private void peEvents_OnReadExperimentInformation(OnExperimentInformationSerialisationArgs e)
        {
            // Experiment information goes through the same reader as project information, so its
            // DeviceFactory and SimulationTimeGroups sections are read in the same way.
            ReadProjectExperimentInformation((IDSSerializeExt)e.Stream);
        }

        /// <summary>
        /// Refreshes a platform item when its data is reloaded. Null arguments, non-platform items
        /// and items without a platform object are left untouched; otherwise user data, icons,
        /// removal flag and targets are set again.
        /// </summary>
        private void peEvents_OnReloadItemData(ItemEventArgs e)
        {
            if (null == e)
            {
                return;
            }

            if (!projectExperimentHelper.IsPlatformItem(e.NavigatorItem))
            {
                return;
            }

            IPlatformObject platformObject = projectExperimentHelper.GetCorrespondingPlatformObject(e.NavigatorItem);
            if (null == platformObject)
            {
                return;
            }

            bool isDefault = false;
            IPlatformProperties platProperties = platformObject as IPlatformProperties;
            if (null != platProperties)
            {
                object defaultBoard;
                // Only a boxed bool true counts as default board; a missing value or a value of
                // any other type, such as the string true, leaves isDefault false.
                platProperties.GetProperty(PlatformProperty.IsDefaultBoard, out defaultBoard);
                if (defaultBoard != null && typeof(bool) == defaultBoard.GetType() && ((bool)defaultBoard))
                {
                    isDefault = true;
                }
            }

            if (null == projectExperimentHelper.GetNavigatorItemUserDataUnknown(e.NavigatorItem))
            {
                projectExperimentHelper.SetNavigatorItemUserDataUnknown(e.NavigatorItem, platformObject.PoInternalInterfaces);
            }

            INavigatorNodes navigatorNodes = platformObject.PoInternalInterfaces as INavigatorNodes;
            if (null != navigatorNodes)
            {
                int treeIcon;
                navigatorNodes.GetNodeTreeIcon("Device", out treeIcon);
                treeIcon += experimentIconsProvider.IconOffset;
                projectExperimentHelper.SetNavigatorItemIcon(e.NavigatorItem, treeIcon);

                int stateIcon;
                // Here the state value comes from the Device node's state overlay rather than its
                // tree icon; 5 and 6 still become StateIconOffset plus 1 and 2, and any other
                // value StateIconOffset.
                navigatorNodes.GetNodeStateOverlay("Device", out stateIcon);
                if (stateIcon != 5 && stateIcon != 6)
                {
                    stateIcon = experimentIconsProvider.StateIconOffset;
                }
                else
                {
                    stateIcon = stateIcon - 4 + experimentIconsProvider.StateIconOffset;
                }
                projectExperimentHelper.SetNavigatorItemStateIcon(e.NavigatorItem, stateIcon);
            }

            // The default board cannot be custom-removed; every other platform item can.
            if (isDefault)
            {
                projectExperimentHelper.SetNavigatorItemCustomRemove(e.NavigatorItem, false);
            }
            else
            {
                projectExperimentHelper.SetNavigatorItemCustomRemove(e.NavigatorItem, true);
            }

            // Items in the local experiment always get the target name when it is missing; items
            // in other scopes get it only when they are not links.
            if (projectExperimentHelper.GetItemScope(e.NavigatorItem) == ItemDomain.LocalExperiment)
            {
                string platformTargetConstName = projectExperimentHelper.GetPlatformTargetName(platformObject.PoExperimentName);
                if (!projectExperimentHelper.NavigatorItemContainsTarget(e.NavigatorItem, platformTargetConstName))
                {
                    projectExperimentHelper.SetNavigatorItemTargets(e.NavigatorItem, platformTargetConstName);
                }
            }
            else
            {
                if (null == projectExperimentHelper.GetNavigatorItemLinkedItem(e.NavigatorItem))
                {
                    string platformTargetConstName = projectExperimentHelper.GetPlatformTargetName(platformObject.PoExperimentName);
                    if (!projectExperimentHelper.NavigatorItemContainsTarget(e.NavigatorItem, platformTargetConstName))
                    {
                        projectExperimentHelper.SetNavigatorItemTargets(e.NavigatorItem, platformTargetConstName);
                    }
                }
            }
        }

        /// <summary>
        /// Checks if the passed version string (with ControlDeskProject version
        /// information only) is related to ControlDesk 2010b, which is the
        /// software version written to project files before version 5.0b.
        /// </summary>
        /// <param name="xmlStream">Handle to the streaming object passed from CD.</param>
        private bool IsControlDeskExperimentVersion(IDSSerializeExt xmlStream)
        {
            const string sectionName = "HierarchyBrowser";
            if (xmlStream.SectionName == sectionName)
            {
                // Check for projects created by CD 2010b: 
                string rootSectionName = "File1";  // root node section
                xmlStream.OpenSection(ref rootSectionName);
                if (xmlStream.SectionName == rootSectionName)
                {
                    xmlStream.CloseSection(); // CloseSection File1
                    xmlStream.CloseSection(); // CloseSection HierarchyBrowser

                    return true;
                }
                else
                {
                    xmlStream.CloseSection(); // CloseSection HierarchyBrowser

                    return false;
                }
            }
            else return false;
        }

        /// <summary>
        /// Writes platforms and sync groups to the stream. A project save writes each platform that
        /// the helper places in the project, an experiment save each platform placed in the
        /// experiment, and platforms in neither are skipped. Sync groups are written on both kinds
        /// of save, and nothing at all is written when the add-platform feature lacks
        /// IExperimentPlatformAccess.
        /// </summary>
        private void SaveProjectExperimentInformation(IDSSerialize stream, bool sourceIsExperiment)
        {
            IExperimentPlatformAccess platformAccess = FeatureManager.GetFeature("AddPlatform") as IExperimentPlatformAccess;
            if (null != platformAccess)
            {
                if (sourceIsExperiment)
                {
                    IDSSerializeExt xmlStream = stream as IDSSerializeExt;
                    if (null != xmlStream)
                    {
                        // Written first on experiment saves, and only for extended streams;
                        // isSimulationTimeGroupNecessaryForOfflineSimulation treats a file without
                        // this flag as needing the simulation time group.
                        xmlStream.WriteData("SimulationTimeGroupSupported", true);
                    }
                }
                // The platform sequence is copied into a list before any platform is serialized.
                List<IPlatformObject> platforms = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.All));

                for (int iPlatform = 0; iPlatform < platforms.Count; iPlatform++)
                {
                    IPlatformObject platform = platforms[iPlatform];
                    // Project membership is tested first, so a platform that the helper reports in
                    // both is handled only as a project platform and is skipped on experiment
                    // saves.
                    if (projectExperimentHelper.IsPlatformInProject(platform))
                    {
                        if (!sourceIsExperiment)
                        {
                            // save project environment only (in SetExperimentInformation)
                            IPlatformSerialization currPlatformSerialization = platform as IPlatformSerialization;

                            if (null != currPlatformSerialization)
                            {
                                currPlatformSerialization.Serialize(stream, null);
                            }
                        }
                    }
                    else if (projectExperimentHelper.IsPlatformInExperiment(platform))
                    {
                        if (sourceIsExperiment)
                        {
                            // save experiment environment only (in SetExperimentInformation)
                            IPlatformSerialization currPlatformSerialization = platform as IPlatformSerialization;

                            if (null != currPlatformSerialization)
                            {
                                currPlatformSerialization.Serialize(stream, null);
                            }
                        }
                    }
                }
                // Sync groups come from the cached provider cast to AddPlatformProvider; when that
                // cast fails or SyncGroups is null, no groups are written.
                AddPlatformProvider providerInternal = platformProvider as AddPlatformProvider;
                if (null != providerInternal)
                {
                    if (null != providerInternal.SyncGroups)
                    {
                        foreach (SyncGroup syncGroup in providerInternal.SyncGroups)
                        {
                            syncGroup.Serialize(stream);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// liest PropertyValue zur passsenden PropertyKey aus
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="propertyKey"></param>
        /// <returns></returns>
        private string ReadPropertyFromStream(IDSSerializeExt stream, string propertyKey)
        {
            // Reads one key from the current section and returns it only if it is a string; a
            // value of any other type comes back as null, which the callers treat as absent. For
            // example a key stored as an integer returns null.
            object value = string.Empty;
            stream.ReadData(ref propertyKey, out value);
            return value as string;
        }

        /// <summary>
        /// liest DeviceName aus
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        private string ReadPlatformName(IDSSerializeExt stream)
        {
            object value = string.Empty;
            string propertyKey = "DeviceName";
            stream.ReadData(ref propertyKey, out value);
            return value as string;
        }

        /// <summary>
        /// liest DeviceType aus
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        private string ReadPlatformType(IDSSerializeExt stream)
        {
            object value = string.Empty;
            string propertyKey = "DeviceType";
            stream.ReadData(ref propertyKey, out value);
            return value as string;
        }

        /// <summary>
        /// Prueft, ob die gegebene Plattform zuweisbar ist
        /// </summary>
        /// <param name="platform">TestPlatform</param>
        /// <returns></returns>
        private bool IsAssignablePlatform(IPlatformObject platform)
        {
            return PlatformHelper.IsAssignablePlatform(platform, FeatureManager);
        }

        /// <summary>
        /// Erstellt eine Liste mit MpMembern und zieht die Plattformen in die MpGruppe
        /// </summary>
        /// <param name="stream">Streamparameter</param>
        private void CreateMpMembersFromStream(torneTec.InterfaceDefinitions.PlatformManagement.MPPlatformInterfaces.IMPConfiguration mpGroup, IDSSerializeExt stream)
        {
            // Creates a hidden experiment platform for every Device section under the
            // DeviceFactory of the current section and then inserts them into the group without
            // raising the add-child event. Devices without a name or type, or with a non-numeric
            // type, are skipped, and a missing display name falls back to the device name.
            List<IPlatformObject> memberPlatformsList = new List<IPlatformObject>();

            string factoryString = stream.SectionName;

            string propertyString = "DeviceFactory";
            // OpenSection returns 0 on success; passing null opens the next child section, and its
            // name comes back through the ref argument, which the loop relies on to pick out
            // Device sections.
            bool DeviceFactoryIsOpen = (0 == stream.OpenSection(ref propertyString));
            if (DeviceFactoryIsOpen)
            {
                try
                {
                    propertyString = null;
                    bool deviceIsOpen = (0 == stream.OpenSection(ref propertyString));
                    while (deviceIsOpen)
                    {
                        try
                        {
                            if (!string.IsNullOrEmpty(propertyString) && propertyString.Equals("Device"))
                            {
                                string deviceName = ReadPropertyFromStream(stream, "DeviceName");
                                string deviceTypeStr = ReadPropertyFromStream(stream, "DeviceType");
                                string displayName = ReadPropertyFromStream(stream, "DisplayName");

                                if (string.IsNullOrEmpty(displayName))
                                {
                                    displayName = deviceName;
                                }

                                if ((deviceName != null)
                                    && (deviceTypeStr != null)
                                    && (displayName != null))
                                {
                                    long deviceType = 0;
                                    if (long.TryParse(deviceTypeStr, out deviceType))
                                    {
                                        // The stored number goes through
                                        // PlatformObjectTypeConverter before it is cast to
                                        // PfmPlatformType.
                                        deviceType = PlatformObjectTypeConverter.GetPlatformType(deviceType);

                                        var memberPlatform = platformProvider.CreateNamedHiddenExperimentPlatform((PfmPlatformType)deviceType, deviceName, displayName);
                                        // When the created platform's display name differs from
                                        // the one read, the read name is cleaned up in the name
                                        // server: an info string that lists inactive among its
                                        // comma-separated values causes the name to be removed,
                                        // and the name is then marked hidden. For example the info
                                        // experiment,inactive contains inactive, so the name is
                                        // removed first.
                                        if (!Object.Equals(displayName, memberPlatform.PoDisplayName))
                                        {
                                            //Platform inactive removen, falls vorhanden und nach update definieecn
                                            string inactiveList = platformProvider.PlatformNameServer.GetPlatformNameInfo(displayName) as string;
                                            if (!String.IsNullOrEmpty(inactiveList))
                                            {
                                                List<string> names = new List<string>(inactiveList.Split(new char[] { ',' }));
                                                if (names.Contains("inactive"))
                                                {
                                                    platformProvider.PlatformNameServer.RemovePlatformNames(new string[] { displayName });
                                                }
                                            }
                                            platformProvider.PlatformNameServer.SetPlatformNameInfo(displayName, "hidden");
                                        }

                                        memberPlatformsList.Add(memberPlatform);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // Each child section is closed in finally, whether or not it was a
                            // Device and even if reading it threw, and the next sibling is opened
                            // there, so the loop ends when no further child opens.
                            stream.CloseSection();  // CloseSection Device
                            propertyString = null;
                            deviceIsOpen = (0 == stream.OpenSection(ref propertyString));
                        }
                        ;
                    }
                }
                finally
                {
                    // DeviceFactory is closed in finally, so DeserializePlatform, which
                    // CreatePlatformFromStream calls next on the same stream, starts again from
                    // the Device section.
                    stream.CloseSection();  // CloseSection DeviceFactory
                }
            }

            // With no group the created platforms stay unattached; each failed insert is logged
            // and the remaining members are still inserted.
            if (null != mpGroup)
            {
                foreach (var platform in memberPlatformsList)
                {
                    try
                    {
                        mpGroup.Platforms.InsertNoAddChildEvent(platform);
                    }
                    catch (Exception e)
                    {
                        ExceptionLogger.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(e);
                    }
                }
            }
        }

        /// <summary>
        /// Erstellt eine Liste mit MpMembern und zieht die Plattformen in den gegebenen AssignmentInfoContainer
        /// </summary>
        /// <param name="stream">Streamparameter</param>
        private void GetMpMemberAssignmentInfoFromStream(ref Dictionary<string, IAssignmentInfo> assignmentInfo, IDSSerializeExt stream)
        {
            List<IPlatformObject> memberPlatformsList = new List<IPlatformObject>();

            string factoryString = stream.SectionName;

            string propertyString = "DeviceFactory";
            bool DeviceFactoryIsOpen = (0 == stream.OpenSection(ref propertyString));
            if (DeviceFactoryIsOpen)
            {
                try
                {
                    propertyString = null;
                    bool deviceIsOpen = (0 == stream.OpenSection(ref propertyString));
                    while (deviceIsOpen)
                    {
                        try
                        {
                            if (!string.IsNullOrEmpty(propertyString) && propertyString.Equals("Device"))
                            {
                                string deviceName = ReadPropertyFromStream(stream, "DeviceName");
                                string deviceTypeStr = ReadPropertyFromStream(stream, "DeviceType");
                                string displayName = ReadPropertyFromStream(stream, "DisplayName");

                                if (string.IsNullOrEmpty(displayName))
                                {
                                    displayName = deviceName;
                                }

                                if ((deviceName != null)
                                    && (deviceTypeStr != null)
                                    && (displayName != null))
                                {
                                    long deviceType = 0;
                                    if (long.TryParse(deviceTypeStr, out deviceType))
                                    {
                                        var assignmentInfo_ = (pom as IPlatformObjectManager2).AssignmentManager.CreateAssignmentInfoFromSource((PfmPlatformType)deviceType, stream);
                                        assignmentInfo[displayName] = assignmentInfo_;
                                    }
                                }
                            }
                        }
                        finally
                        {
                            stream.CloseSection();  // CloseSection Device
                            propertyString = null;
                            deviceIsOpen = (0 == stream.OpenSection(ref propertyString));
                        }
                        ;
                    }
                }
                finally
                {
                    stream.CloseSection();  // CloseSection DeviceFactory
                }
            }
        }

        /// <summary>
        /// Liefert die Namen der Platfomen eines Mp-Gruppen Members aus dem Stream
        /// </summary>
        /// <param name="stream">Datenstrom</param>
        /// <returns></returns>
        private IEnumerable<string> GetMpMemberNamesFromStream(IDSSerializeExt stream)
        {
            List<string> memberPlatformsList = new List<string>();

            string factoryString = stream.SectionName;

            string propertyString = "DeviceFactory";
            bool DeviceFactoryIsOpen = (0 == stream.OpenSection(ref propertyString));
            if (DeviceFactoryIsOpen)
            {
                try
                {
                    propertyString = null;
                    bool deviceIsOpen = (0 == stream.OpenSection(ref propertyString));
                    while (deviceIsOpen)
                    {
                        try
                        {
                            if (!string.IsNullOrEmpty(propertyString) && propertyString.Equals("Device"))
                            {
                                string deviceName = ReadPlatformName(stream);
                                
                                if(null != deviceName)
                                {
                                    memberPlatformsList.Add(deviceName);
                                }
                            }
                        }
                        finally
                        {
                            stream.CloseSection();  // CloseSection Device
                            propertyString = null;
                            deviceIsOpen = (0 == stream.OpenSection(ref propertyString));
                        }
                        ;
                    }
                }
                finally
                {
                    stream.CloseSection();  // CloseSection DeviceFactory
                }
            }

            return memberPlatformsList;
        }

        /// <summary>
        /// (De)Serialisiert die gegebene Plattform
        /// </summary>
        /// <param name="stream">Datenstrom</param>
        private void DeserializePlatform(IDSSerializeExt stream, IPlatformObject platform)
        {
            // Hands the stream to the platform's own deserializer; platforms without
            // IPlatformSerialization are left as they were created.
            var platformSerialization = platform as IPlatformSerialization;
            if (null != platformSerialization)
            {
                platformSerialization.Deserialize(stream);
            }
        }

        /// <summary>
        /// Erstellt eine Plattform anhand eines Datenstroms
        /// </summary>
        /// <param name="stream">Datenstrom</param>
        private IPlatformObject CreatePlatformFromStream(IDSSerializeExt stream)
        {
            // Creates the platform described by the current Device section and returns it, or null
            // when nothing was created: a missing field, a non-numeric type, a discontinued type,
            // or a display name already used by another platform in the active project.
            IPlatformObject platform = null;

            string factoryString = stream.SectionName;

            string deviceName = ReadPropertyFromStream(stream, "DeviceName");
            string deviceTypeStr = ReadPropertyFromStream(stream, "DeviceType");
            string displayName = ReadPropertyFromStream(stream, "DisplayName");

            // An empty or missing display name falls back to the device name, so only name and
            // type decide whether the section can be used.
            if (string.IsNullOrEmpty(displayName))
            {
                displayName = deviceName;
            }

            if ((deviceName != null) && (deviceTypeStr != null) && (displayName != null))
            {
                IDiscontinuedPlatformProvider platformProvider = FeatureManager.GetFeature("AddPlatform") as IDiscontinuedPlatformProvider;

                bool isPlatformDiscontinued = false;
                long deviceType = 0;
                if (long.TryParse(deviceTypeStr, out deviceType))
                {
                    // The number from the file is converted by PlatformObjectTypeConverter before
                    // it is compared with PfmPlatformType values below.
                    deviceType = PlatformObjectTypeConverter.GetPlatformType(deviceType);

                    //CR21076: Test and MP platform treatment
                    //new version: solving at deserialization because the device name(s), which are registered to the MPConfiguration
                    //will not appear because of having hidden status and therefore no connection to the existing profile 
                    //will be made (the same issue at occurance with the Generic-, IDS-IP-RemoteControl- and the MPSoCControl platform
                    if (deviceType == (long)PfmPlatformType.DesktopPlatform)
                    {
                        // A desktop platform can list substitutes under SubstituteFactory; the
                        // first substitute whose type the provider reports as discontinued
                        // replaces the device type and flags the device as discontinued.
                        string substituteFactoryString = "SubstituteFactory";
                        const string SUBSTITUTESTRING = "Substitute";

                        if (0 == stream.OpenSection(ref substituteFactoryString))  //SubstituteFactory
                        {
                            string propertyString = null;
                            while (0 == stream.OpenSection(ref propertyString))  //Substitutes
                            {
                                try
                                {
                                    if (!string.IsNullOrEmpty(propertyString) && propertyString.Equals(SUBSTITUTESTRING))  //Substitute
                                    {
                                        deviceTypeStr = ReadPropertyFromStream(stream, "DeviceType");
                                        PfmPlatformType? pType = PlatformObjectTypeConverter.ConvertPlatformType(deviceTypeStr);
                                        if (pType.HasValue && (null != platformProvider) && platformProvider.IsPlatformDiscontinued(pType.Value))
                                        {
                                            //CR30694 - platform discontinued warning
                                            isPlatformDiscontinued = true;
                                            deviceType = (long)pType.Value;
                                            // break runs the finally block first, so the
                                            // Substitute section is closed before
                                            // SubstituteFactory is closed below.
                                            break;
                                        }
                                    }
                                }
                                finally
                                {
                                    stream.CloseSection();
                                    propertyString = null;
                                };

                            }

                            stream.CloseSection();
                        }
                    }

                    // wenn es sich um eine deprecated Plattform handelt
                    //CR30694 - platform discontinued warning
                    if ((null != platformProvider && platformProvider.IsPlatformDiscontinued((PfmPlatformType)deviceType)) || isPlatformDiscontinued)
                    {
                        // fehlermeldung anzeigen und platformname merken
                        MessageWrapper.Submit(new IDS_WARNING_UNSUPPORTED_PLATFORM2(((PfmPlatformType)deviceType).ToString(), displayName));
                        // A discontinued device only produces a warning message naming its type
                        // and display name and is recorded by device name; no platform is created
                        // for it, and InsertPlatformItem later asks the provider about such
                        // devices by name.
                        platformProvider.AddDiscontinuedPlatform(deviceName);
                    }
                    // override & platform not yet created (CR 25660 duplicated platform names (one active, other inactive)
                    else
                    {
                        IAddPlatformProviderInternal platformProvider2 = FeatureManager.GetFeature("AddPlatform") as IAddPlatformProviderInternal;
                        if (null != platformProvider2)
                        {
                            //CR18607
                            IPlatformIdServer idServer = platformProvider2.PlatformNameServer as IPlatformIdServer;
                            //check if the current platform name (displayname) is used as inactive
                            List<string> inactiveNames = new List<string>(platformProvider2.PlatformNameServer.GetPlatformNames("inactive"));
                            // A display name registered as inactive is freed together with the
                            // device id, so the platform created below can take it over.
                            if (inactiveNames.Contains(displayName))
                            {
                                platformProvider2.PlatformNameServer.RemovePlatformNames(new string[] { displayName });
                                if (null != idServer)
                                {
                                    idServer.RemovePlatformIds(new string[] { deviceName });
                                }
                            }

                            //check if the current platform name (displayName) is not used in a current experiment 
                            bool displaynameInUse = false;
                            if (null != idServer)
                            {
                                // The display name counts as in use when a platform of the active
                                // project, or a child of a multi-platform group there, has it
                                // (ignoring case) under a different experiment name. For example
                                // an existing Board1 with experiment name dev_a blocks reading
                                // board1 for dev_b, while the same name for dev_a does not block.
                                // The scan only runs when an id server exists.
                                foreach (IPlatformObject existingPlatform in projectExperimentHelper.GetAllPlatformObjectsFromActiveProject())
                                {
                                    if (existingPlatform.PoDisplayName.Equals(displayName, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        if (!existingPlatform.PoExperimentName.Equals(deviceName))
                                        {
                                            displaynameInUse = true;
                                        }
                                    }
                                    // check for mpMembers
                                    if (!displaynameInUse)
                                    {
                                        if (PlatformHelper.IsPlatformMpPlatform(existingPlatform))
                                        {
                                            foreach (IPlatformObject existingChild in ((IPlatformGroup)existingPlatform).GetChildren())
                                            {
                                                if (existingChild.PoDisplayName.Equals(displayName, StringComparison.InvariantCultureIgnoreCase))
                                                {
                                                    if (!existingChild.PoExperimentName.Equals(deviceName))
                                                    {
                                                        displaynameInUse = true;
                                                        break; // foreach child
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                            }

                            if (!displaynameInUse)
                            {
                                if ((null != platform) && (platform is IHardwareTree))
                                {
                                    // if platform is a hardware tree, we need create the new hardware (maybe used in an MPSoC) and override platform
                                    IPlatformObject tempPlatform = null;
                                    tempPlatform = platformProvider2.CreateNamedPlatform((PfmPlatformType)deviceType, deviceName, displayName, false);
                                    if (null != tempPlatform)
                                    {
                                        platformProvider2.PlatformNameServer.SetPlatformNameInfo(displayName, "experiment");
                                        if (null != idServer)
                                        {
                                            idServer.AddPlatformId(deviceName);
                                        }

                                        if (tempPlatform is IMPConfiguration)
                                        {
                                            // if it is a MpGroup, we need handle the members & MPCS dependencies
                                            CreateMpMembersFromStream((IMPConfiguration)tempPlatform, stream);
                                        }

                                        DeserializePlatform(stream, tempPlatform);

                                        IPlatformAssignment2 assignsTo = tempPlatform as IPlatformAssignment2;
                                        if (null != assignsTo)
                                        {
                                            assignsTo.SetAssignedPlatform(platform);
                                        }
                                        platform = tempPlatform;
                                    }
                                }
                                else if ((null != platform) && (platform is IMPConfiguration))
                                {
                                    // if platform is an MPGroup, we need handle the members & existing platform assignment
                                    platformProvider2.AddPlatform(platform, deviceName);

                                    if (null != platform as IPlatformGroup)
                                    {
                                        //get the MPmember assignments
                                        Dictionary<string, IAssignmentInfo> assignmentInfo = new Dictionary<string, IAssignmentInfo>();
                                        GetMpMemberAssignmentInfoFromStream(ref assignmentInfo, stream);
                                        //check the existens of platforms and assign it within the mpGroup
                                        List<IPlatformObject> children = new List<IPlatformObject>((((IPlatformGroup)platform).GetChildren()));

                                        foreach (var expDisplayName in assignmentInfo.Keys)
                                        {
                                            var platformMatch = children.FirstOrDefault(x =>
                                                {
                                                    bool isMatching = false;

                                                    var registerInfo = ((IPlatformRegister)x).RegisterInfo;
                                                    var assignmentInfoMatch = assignmentInfo[expDisplayName];

                                                    bool interfaceConnectionMatch = registerInfo.ConnectionType == assignmentInfoMatch.ConnectionType;
                                                    if (interfaceConnectionMatch && (registerInfo.ConnectionType == PfmInterfaceConnectionType.Net))
                                                    {
                                                        interfaceConnectionMatch = registerInfo.IPAddress == assignmentInfoMatch.NetClient;
                                                    }
                                                    if (interfaceConnectionMatch)
                                                    {
                                                        if (assignmentInfoMatch.Mode == PfmAssignmentMode.PfmAssignmentModeBoard)
                                                        {
                                                            if (!String.IsNullOrEmpty(assignmentInfoMatch.BoardName))
                                                            {
                                                                interfaceConnectionMatch = registerInfo.BoardName == assignmentInfoMatch.BoardName;
                                                                isMatching = interfaceConnectionMatch;
                                                            }
                                                            if (interfaceConnectionMatch)
                                                            {
                                                                if (assignmentInfoMatch.PortAddress != 0)  //port address 0 means <0 ... 223>
                                                                {
                                                                    isMatching = registerInfo.PortAddress == assignmentInfoMatch.PortAddress;
                                                                }
                                                            }
                                                        }
                                                        else if (assignmentInfoMatch.Mode == PfmAssignmentMode.PfmAssignmentModeSerialNumber)
                                                        {
                                                            isMatching = (registerInfo.SerialNumber == assignmentInfoMatch.SerialNumber);
                                                        }
                                                    }

                                                    return isMatching;
                                                });
                                            if (null != platformMatch)
                                            {
                                                //unused displaynames from inactive list
                                                if (inactiveNames.Contains(expDisplayName))
                                                {
                                                    platformProvider2.PlatformNameServer.RemovePlatformNames(new string[] { expDisplayName });
                                                }
                                                platformMatch.PoDisplayName = expDisplayName;
                                                platformProvider2.PlatformNameServer.AddPlatformName(expDisplayName, "hidden");
                                                children.Remove(platformMatch);
                                            }
                                        }
                                    }

                                    DeserializePlatform(stream, platform);
                                }
                                else if (null == platform)
                                {
                                    // if platform is not defined create it
                                    platform = platformProvider2.CreateNamedPlatform((PfmPlatformType)deviceType, deviceName, displayName, false);
                                    // The new platform's display name is marked experiment and its
                                    // id registered; a group also gets its member platforms from
                                    // the nested DeviceFactory before the platform's own data is
                                    // deserialized from the same Device section.
                                    if (null != platform)
                                    {
                                        platformProvider2.PlatformNameServer.SetPlatformNameInfo(displayName, "experiment");
                                        if (null != idServer)
                                        {
                                            idServer.AddPlatformId(deviceName);
                                        }

                                        if (platform is IMPConfiguration)
                                        {
                                            // if it is an MpGroup, we need handle the members & MPCS dependencies
                                            CreateMpMembersFromStream((IMPConfiguration)platform, stream);
                                        }

                                        DeserializePlatform(stream, platform);
                                    }
                                }
                                else
                                {
                                    // if platform is assignable to HardwareOrGtx, we just need add it to experiment area
                                    platformProvider2.AddPlatform(platform, deviceName);
                                    DeserializePlatform(stream, platform);
                                }
                            }

                        }
                    }
                }
            }
            // The caller in ReadProjectExperimentInformation does not use this result; the
            // platform is reachable through the provider once created.
            return platform;
        }

        /// <summary>
        /// Liest gesamte ProjectExperimentInfo aus Stream. Benutzt Factory um die einzelnen Plattfomen zu erzeugen.
        /// </summary>
        /// <param name="stream">Datenstrom</param>
        private void ReadProjectExperimentInformation(IDSSerializeExt stream)
        {
            // Reads every Device under DeviceFactory through CreatePlatformFromStream, then the
            // simulation time groups stored beside DeviceFactory, so all platforms exist before
            // sync group data is stored. A null stream is ignored.
            if (null != stream)
            {
                string factoryString = stream.SectionName;

                // read all device objects (DeviceType, DeviceName/ID, Assignment-Infos)
                string DeviceFactoryString = "DeviceFactory";
                // Same child iteration as in CreateMpMembersFromStream: a null name opens the next
                // child, and finally closes it and opens the following one.
                bool DeviceFactoryIsOpen = (0 == stream.OpenSection(ref DeviceFactoryString));
                if (DeviceFactoryIsOpen)
                {
                    try
                    {
                        DeviceFactoryString = null;
                        bool deviceIsOpen = (0 == stream.OpenSection(ref DeviceFactoryString));
                        while (deviceIsOpen)
                        {
                            try
                            {
                                if (!string.IsNullOrEmpty(DeviceFactoryString) && DeviceFactoryString.Equals("Device"))
                                {
                                    CreatePlatformFromStream(stream);
                                }
                            }
                            finally
                            {
                                stream.CloseSection();  //CloseSection Device
                                DeviceFactoryString = null;
                                deviceIsOpen = (0 == stream.OpenSection(ref DeviceFactoryString));
                            }
                            ;
                        }
                    }
                    finally
                    {
                        stream.CloseSection();  //CloseSection DeviceFactory
                    }
                }

                // read SimulationTimeGroup settings
                ReadSyncGroupInformation(stream);
            }
        }
        #endregion
        #endregion

    #region MetHod
        private void InitializeDevicesFromStream(IDSSerialize xmlStream, Dictionary<string, IPlatformObject> platforms)
        {
            foreach (IPlatformObject deviceObj in platforms.Values)
            {
                IPlatformSerialization xmlSerialize = deviceObj as IPlatformSerialization;
                if (xmlSerialize != null)
                {
                    xmlSerialize.Deserialize(xmlStream);
                }
            }
        }

        /// <summary>
        /// Collects Name to Master pairs from the Item sections of SimulationTimeGroups and hands
        /// them to the sync group manager. Entries with an empty name or master are skipped and the
        /// first entry for a name wins; for example items (A, M1), (A, M2), (B, empty) give only A
        /// mapped to M1. Nothing is handed over when the section is missing, no entry survives, or
        /// the provider is not an AddPlatformProvider.
        /// </summary>
        private void ReadSyncGroupInformation(IDSSerializeExt stream)
        {
            var data = new Dictionary<string, string>();

            string simulationTimeGroupsSectionName = "SimulationTimeGroups";
            var simulationTimeGroupHasBeenOpenedSuccessfully = 0.Equals(stream.OpenSection(ref simulationTimeGroupsSectionName));

            if (simulationTimeGroupHasBeenOpenedSuccessfully)
            {
                try
                {
                    string propertyKeyForGrouping = null;
                    var isKeyValueFilled = 0.Equals(stream.OpenSection(ref propertyKeyForGrouping));
                    while (isKeyValueFilled)
                    {
                        try
                        {
                            if (!string.IsNullOrEmpty(propertyKeyForGrouping) && propertyKeyForGrouping.Equals("Item"))
                            {
                                string key = ReadPropertyFromStream(stream, "Name");
                                string value = ReadPropertyFromStream(stream, "Master");

                                if (!(string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value)) && !data.ContainsKey(key)) data[key] = value;
                            }
                        }
                        finally
                        {
                            stream.CloseSection();  // CloseSection Item
                            propertyKeyForGrouping = null;
                            isKeyValueFilled = 0.Equals(stream.OpenSection(ref propertyKeyForGrouping));
                        }
                    }
                }
                finally
                {
                    // SimulationTimeGroups is closed even when reading one of its items throws.
                    stream.CloseSection();
                }
                if (data.Any())
                {
                    if (platformProvider is AddPlatformProvider genericPlatformProvider) genericPlatformProvider.SyncGroupManager.SerializedSyncGroupInformations = data;
                }
            }
        }
        #endregion

        #region experiment loading interface

        /// <summary>
        /// Attaches both steps to the sequence of load-experiment feature providers:
        /// PreLoadExperiment reads any converted legacy stream and finalizes its devices, and the
        /// detect step connects the platforms. Removal goes through the same sequence type, so
        /// registration and removal pair up.
        /// </summary>
        private void registerAtSequenceController()
        {
            CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsLoadExperiment>(SequenceTypes.LoadExperimentFeatureProviders, sequence =>
            {
                sequence.PreLoadExperiment += ReadSettingsAndFinalizeDevices;
                sequence.LoadExperimentDetectAndConnectPlatforms += DetectAndConnectPlatforms;
            });
        }

        private void unregisterFromSequenceController()
        {
            CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsLoadExperiment>(SequenceTypes.LoadExperimentFeatureProviders, sequence =>
            {
                sequence.PreLoadExperiment -= ReadSettingsAndFinalizeDevices;
                sequence.LoadExperimentDetectAndConnectPlatforms -= DetectAndConnectPlatforms;
            });
        }

        /// <summary>
        /// Runs during experiment load. When the experiment file needs it, the sync group manager
        /// forces a simulation time group for older offline simulation platforms; then the device
        /// coordinator detects and connects the experiment's devices.
        /// </summary>
        private void DetectAndConnectPlatforms(ICSCContext context)
        {
            Log.Info(MethodBase.GetCurrentMethod());

            // special case for 5.0 offline simulation platforms (CR30949)
            if (isSimulationTimeGroupNecessaryForOfflineSimulation((context as ICSCContextLoadExperiment).Experiment))
            {
                (platformProvider as AddPlatformProvider).SyncGroupManager.ForceSimulationTimeGroupForOldOfflineSimulationPlatforms();
            }

            // Under automation every exception from detection is swallowed; in interactive use it
            // propagates to the sequence.
            if (AutomationFlag.IsAutomated)
            {
                try
                {
                    deviceCoordinatorProvider.DetectAndConnectDevicesExperiment();
                }
                catch (Exception)
                {
                } // otherwise it can happen during automation that we get into the modal dialog for device locking failures
            }
            else
            {
                deviceCoordinatorProvider.DetectAndConnectDevicesExperiment();
            }
        }

        /// <summary>
        /// Runs in PreLoadExperiment and does anything only when a legacy read left a converter
        /// behind: the stream in tempStream is read like normal experiment information, and the
        /// converter then adds each platform it created to the migrated experiment. Clearing both
        /// fields afterwards makes the step act once per legacy read.
        /// </summary>
        private void ReadSettingsAndFinalizeDevices(ICSCContext context)
        {
            Log.Info("ReadSettingsAndFinalizeDevices");
            //CD migration - your last chance
            if (null != converter)
            {
                ReadProjectExperimentInformation(tempStream);
                // The converted stream is the plug-in's own: it is closed once read and released
                // below; the host's stream, kept when nothing was converted, is left to the host.
                if (tempStream is DSSerializeLib3.MemSerializeClass)
                {
                    tempStream.CloseStream();
                }

                // FinalizeDevices looks platforms up by name, so it must run after the read above
                // has created them.
                converter.FinalizeDevices();

                converter = null;
                tempStream = null;
            }
        }

        /// <summary>
        /// Fixed identity string this provider reports as a client of the sequence controller.
        /// </summary>
        public string Name => "ExperimentSerialisationProvider";
        #endregion

        #region ControlDeskMigrationStrategy
        /// <summary>
        /// Stellt die Funktionalitaet bei Laden eines Cd-Experiments zur verfuegung
        /// </summary>
        private class ControlDeskStrategy
        {
            /// <summary>
            /// Used by FinalizeDevices to look up and migrate the platforms named in
            /// serializedDevices.
            /// </summary>
            private IAddPlatformProvider addPlatformProvider;

            /// <summary>
            /// Board type from the legacy file mapped to device type, name and support level;
            /// filled once by InitializeDeviceMap in the constructor.
            /// </summary>
            private Dictionary<long, DeviceMapping> deviceMapping = new Dictionary<long, DeviceMapping>();
            /// <summary>
            /// Names of the devices written to the converted stream, in file order; FinalizeDevices
            /// walks this list.
            /// </summary>
            private List<String> serializedDevices = new List<string>();

            /// <summary>
            /// Used only to reach the recent hardware list through IPlatformObjectManager2.
            /// </summary>
            private IPlatformObjectAccess pom = null;

            /// <summary>
            /// Konstruktor, der eine CDMigrationStrategy erstellt
            /// </summary>
            public ControlDeskStrategy(IAddPlatformProvider addPlatformProvider, IPlatformObjectAccess pOM)
            {
                this.pom = pOM;
                this.addPlatformProvider = addPlatformProvider;

                InitializeDeviceMap();
            }

            /// <summary>
            /// Fills assignment properties from the first recent hardware entry whose name equals
            /// the device name and whose platform type string equals the converted platform type's
            /// enum name; with no recent hardware or no match the properties keep their earlier
            /// values. A match sets connection type, the network client for net connections and
            /// board assignment mode, then by platform type number: 18 adds nothing, 0 and 16 add
            /// the board name unless connected over the network, any other adds the port address.
            /// </summary>
            private void ReadDeviceInfoFromIni(ref IDevicePropertiesInternal deviceProperties)
            {
                IEnumerable<IPlatformRegisterInfo> listOfHardware = (pom as IPlatformObjectManager2).PlatformRegisterInfoServer.RecentHardware.GetItems(null, false);
                if (listOfHardware.Count() > 0)
                {
                    object oValue;
                    deviceProperties.GetProperty("DeviceName", out oValue);
                    string deviceName = Convert.ToString(oValue);
                    deviceProperties.GetProperty("DeviceType", out oValue);
                    long deviceType = Convert.ToInt64(oValue);
                    long platformTypeNumber = PlatformObjectTypeConverter.GetPlatformType(deviceType);
                    PfmPlatformType platformType = (PfmPlatformType)platformTypeNumber;

                    IPlatformRegisterInfo regInfo = listOfHardware.FirstOrDefault(x => x.Name.Equals(deviceName) && x.PlatformType.Equals(platformType.ToString()));
                    if (null != regInfo)
                    {
                        deviceProperties.SetProperty("AssignmentInterfaceConnection", (int)regInfo.ConnectionType);
                        if (regInfo.ConnectionType == PfmInterfaceConnectionType.Net)
                        {
                            deviceProperties.SetProperty("AssignmentNetClient", regInfo.IPAddress);
                        }
                        deviceProperties.SetProperty("AssignmentMode", (int)PfmAssignmentMode.PfmAssignmentModeBoard);
                        switch (platformTypeNumber)
                        {
                            case 18:
                                break;
                            case 0:
                            case 16:
                                if (regInfo.ConnectionType == PfmInterfaceConnectionType.Net)
                                {
                                    break;
                                }
                                else
                                {
                                    deviceProperties.SetProperty("AssignmentBoardName", regInfo.Name);
                                }
                                break;
                            default:
                                deviceProperties.SetProperty("AssignmentPortAddress", regInfo.PortAddress);
                                break;
                        }

                    }

                }
            }

            /// <summary>
            /// Liest letzte Verbindung aus Registry und schreibt es in die DeviceProperties
            /// </summary>
            /// <param name="deviceProperties">Properties des zu erzeigenden Devices</param>
            private void ReadCurrentConnectionFromRegistry(ref IDevicePropertiesInternal deviceProperties)
            {
                // Copies the last used connection from the current user's registry settings: a
                // LastConnection other than 0 or 1 is stored as 0, and 1 also stores LastClient as
                // the network client. A missing key changes nothing, and any SystemException, such
                // as a failed cast of a missing or non-integer value, is swallowed with the
                // properties as set so far.
                try
                {
                    object value;
                    Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\torneTec\SCOUT\Settings");

                    if (key != null)
                    {
                        value = key.GetValue("LastConnection");
                        if (((int)value != 0) && ((int)value != 1))
                        {
                            value = 0;
                        }
                        deviceProperties.SetProperty("AssignmentInterfaceConnection", value);

                        if ((int)value == 1)
                        {
                            value = (String)key.GetValue("LastClient");
                            deviceProperties.SetProperty("AssignmentNetClient", value);
                        }

                        key.Close();
                    }
                }
                catch (SystemException)
                {
                }
            }


            /// <summary>
            /// liest und formatiert experiment
            /// </summary>
            /// <param name="currentStream"></param>
            public void PerformStrategy(ref IDSSerializeExt currentStream)
            {
                // Converts a legacy hierarchy stream into an in-memory stream of device sections.
                // When HierarchyBrowser opens, FileCount files are converted one by one into a
                // write stream named by a new GUID, which is closed and then reopened for reading
                // under that name and handed back through currentStream. A null stream, or one
                // without HierarchyBrowser, is returned unchanged.
                if (null != currentStream)
                {


                    IDSSerializeExt tempStream = new DSSerializeLib3.MemSerializeClass();

                    // The GUID name is the only link between the write stream closed below and the
                    // read stream opened under the same name at the end.
                    string s = Guid.NewGuid().ToString();

                    string tempString;
                    bool hierachyIsOpen;
                    if (OpenSection("HierarchyBrowser", currentStream, out hierachyIsOpen))
                    {
                        tempString = "FileCount";
                        object value;
                        currentStream.ReadData(ref tempString, out value);
                        // FileCount is parsed as an int and files are numbered from 1, so a count
                        // of 3 converts File1, File2 and File3.
                        int count = int.Parse((string)value);

                        // Opened only once the files can be converted, so that no write stream
                        // is left open when HierarchyBrowser or FileCount is missing.
                        tempStream.OpenStream(StreamMode.WriteDynamic | StreamMode.WriteStaticOnClose, s);
                        for (int i = 1; i <= count; i++)
                        {
                            CreateDeviceProperties(i, tempStream, currentStream);
                        }
                        tempStream.CloseStream();

                        // hierachyIsOpen is false when the stream already sat at HierarchyBrowser,
                        // so a section this method did not open is not closed here.
                        if (hierachyIsOpen)
                        {
                            currentStream.CloseSection();
                        }

                        // The written data is read back by name through a new memory stream opened
                        // for dynamic reading, and assigning it to the ref argument hands it to
                        // the caller.
                        currentStream = new DSSerializeLib3.MemSerializeClass();
                        currentStream.OpenStream(StreamMode.ReadDynamic, s);
                    }

                }

            }

            /// <summary>
            /// alle BoardTypes mit Methode fuefen
            /// </summary>
            private void InitializeDeviceMap()
            {
                // Registers the two convertible board types, keyed by their numeric board type and
                // both marked Supported; CreateDeviceProperties skips files with any other board
                // type.
                DeviceTypeToPlatformTypeMapping mapping = new DeviceTypeToPlatformTypeMapping();

                AddBoardType(1401L, "DS1401",
                        DeviceTypes.dsDeviceDS1401, "DS1401",
                        ControlDeskSupport.Supported);

                AddBoardType(1104L, "DS1104",
                        DeviceTypes.dsDeviceDS1104, "DS1104",
                        ControlDeskSupport.Supported);
            }

            /// <summary>
            /// liest Daten aus streams (temporaer, permanent) aus 
            /// </summary>
            /// <param name="deviceProperties"></param>
            /// <param name="iStream"></param>
            private void ReadDataGroups(IDevicePropertiesInternal deviceProperties, IDSSerializeExt iStream)
            {
                // Turns the data groups in AppServerManager that target this device into numbered
                // time trace properties. Matching groups are numbered from 1 in list order, each
                // copied field carries that number in its property name, and TimeTraceCount holds
                // the total; for example groups targeting dev, other, dev on device dev give
                // indices 1 and 2 and a count of 2. Without an AppServerManager section no time
                // trace property is added.
                object value;
                string DeviceName;
                int numberOfMeasureGroup = 0;
                List<string> DataGroupNames = new List<string>();

                deviceProperties.GetProperty("DeviceName", out value);
                DeviceName = (string)value;

                bool appServerManagerWasOpen;
                if (OpenSection("AppServerManager", iStream, out appServerManagerWasOpen))
                {
                    // NumberOfDataGroups must be present and numeric; DataGroup1 to DataGroupN
                    // give the group section names, and missing entries are skipped.
                    int numberOfDataGroup = int.Parse((string)ReadFromStream("NumberOfDataGroups", iStream));

                    for (int i = 1; i <= numberOfDataGroup; i++)
                    {
                        value = ReadFromStream("DataGroup" + i, iStream);

                        if (value != null)
                        {
                            DataGroupNames.Add((string)value);
                        }
                    }

                    // IsProperty returning 0 is taken as absent, so the property is added once and
                    // on later calls only reset to 0.
                    if (deviceProperties.IsProperty("SingleShotTasknumber") == 0)
                    {
                        deviceProperties.AddProperty("SingleShotTasknumber", 0);
                    }
                    else
                    {
                        deviceProperties.SetProperty("SingleShotTasknumber", 0);
                    }

                    foreach (String dataGroup in DataGroupNames)
                    {
                        bool dataGroupIsOpen;
                        if (OpenSection(dataGroup, iStream, out dataGroupIsOpen))
                        {
                            value = ReadFromStream("TargetName", iStream);

                            // Only groups whose TargetName equals the device name exactly are
                            // counted; a missing TargetName does not match.
                            if (DeviceName.Equals((string)value))
                            {
                                numberOfMeasureGroup++;

                                value = ReadFromStream("TaskNumber", iStream);
                                if (value != null)
                                {
                                    // Each optional field is copied only when present, always
                                    // under the number of the current matching group.
                                    AddTimeTraceProperty(deviceProperties, "TimeTraceTasknumber_%d", numberOfMeasureGroup, value);
                                }

                                value = ReadFromStream("MeasureListSize", iStream);
                                if (value != null)
                                {
                                    AddTimeTraceProperty(deviceProperties, "TT_MeasureListSize_%d", numberOfMeasureGroup, value);
                                }

                                value = ReadFromStream("TimeBase", iStream);
                                if (value != null)
                                {
                                    AddTimeTraceProperty(deviceProperties, "TT_TimeBase_%d", numberOfMeasureGroup, value);
                                }

                                value = ReadFromStream("Length", iStream);
                                if (value != null)
                                {
                                    AddTimeTraceProperty(deviceProperties, "TT_Length_%d", numberOfMeasureGroup, value);
                                }

                                value = ReadFromStream("Delay", iStream);
                                if (value != null)
                                {
                                    AddTimeTraceProperty(deviceProperties, "TT_Delay_%d", numberOfMeasureGroup, value);
                                }

                                value = ReadFromStream("Downsampling", iStream);
                                if (value != null)
                                {
                                    AddTimeTraceProperty(deviceProperties, "TT_Downsampling_%d", numberOfMeasureGroup, value);
                                }

                                value = ReadFromStream("AutoRepeat", iStream);
                                if (value != null)
                                {
                                    AddTimeTraceProperty(deviceProperties, "TT_AutoRepeat_%d", numberOfMeasureGroup, value);
                                }

                                value = ReadFromStream("AutoStart", iStream);
                                if (value != null)
                                {
                                    AddTimeTraceProperty(deviceProperties, "TT_AutoStart_%d", numberOfMeasureGroup, value);
                                }

                                value = ReadFromStream("TriggerType", iStream);
                                if (value != null)
                                {
                                    AddTimeTraceProperty(deviceProperties, "TT_TriggerType_%d", numberOfMeasureGroup, value);
                                }

                                value = ReadFromStream("TriggerLevel", iStream);
                                if (value != null)
                                {
                                    AddTimeTraceProperty(deviceProperties, "TT_TriggerLevel_%d", numberOfMeasureGroup, value);
                                }

                                value = ReadFromStream("TriggerSignal", iStream);
                                if (value != null)
                                {
                                    AddTimeTraceProperty(deviceProperties, "TT_TriggerSignal_%d", numberOfMeasureGroup, value);
                                }

                                value = ReadFromStream("StartPlotAtZero", iStream);
                                if (value != null)
                                {
                                    AddTimeTraceProperty(deviceProperties, "TT_StartPlotAtZero_%d", numberOfMeasureGroup, value);
                                }

                                value = ReadFromStream("UseTimestamping", iStream);
                                if (value != null)
                                {
                                    AddTimeTraceProperty(deviceProperties, "TT_TimeStamping_%d", numberOfMeasureGroup, value);
                                }

                                // Acquisition mode is written as 0 for every matching group,
                                // whatever the file holds.
                                AddTimeTraceProperty(deviceProperties, "TT_AcquisitionMode_%d", numberOfMeasureGroup, 0);

                                // Trigger state on becomes 1 and off becomes 0; any other text
                                // adds no property.
                                value = ReadFromStream("TriggerState", iStream);
                                if (value != null)
                                {
                                    if (((string)value).Equals("on"))
                                    {
                                        AddTimeTraceProperty(deviceProperties, "TT_TriggerState_%d", numberOfMeasureGroup, 1);
                                    }
                                    if (((string)value).Equals("off"))
                                    {
                                        AddTimeTraceProperty(deviceProperties, "TT_TriggerState_%d", numberOfMeasureGroup, 0);
                                    }
                                }

                                // Trigger edge pos becomes 1 and neg becomes 0; any other text
                                // adds no property.
                                value = ReadFromStream("TriggerEdge", iStream);
                                if (value != null)
                                {
                                    if (((string)value).Equals("pos"))
                                    {
                                        AddTimeTraceProperty(deviceProperties, "TT_TriggerEdge_%d", numberOfMeasureGroup, 1);
                                    }
                                    if (((string)value).Equals("neg"))
                                    {
                                        AddTimeTraceProperty(deviceProperties, "TT_TriggerEdge_%d", numberOfMeasureGroup, 0);
                                    }
                                }
                            }

                            // The data group section is closed only if OpenSection opened it here.
                            if (dataGroupIsOpen)
                            {
                                iStream.CloseSection(); //CloseSection DataGroup
                            }
                        }
                    }
                    // Added once, after all data groups, with the number of matching groups.
                    deviceProperties.AddProperty("TimeTraceCount", numberOfMeasureGroup);
                    if (appServerManagerWasOpen)
                    {
                        iStream.CloseSection(); //CloseSection AppServerManager
                    }
                }
            }

            /// <summary>
            /// Substitutes the group number for %d and adds the property; for example TT_Delay_%d
            /// with 3 adds TT_Delay_3.
            /// </summary>
            private void AddTimeTraceProperty(IDevicePropertiesInternal deviceProperties, string property,
                    int timeTraceNumber, object value)
            {
                property = property.Replace("%d", timeTraceNumber.ToString());
                deviceProperties.AddProperty(property, value);
            }

            /// <summary>
            /// Returns the raw value from ReadData; callers test it for null and cast it to string
            /// themselves.
            /// </summary>
            private object ReadFromStream(string key, IDSSerializeExt stream)
            {

                object value = null;
                stream.ReadData(ref key, out value);

                return value;

            }

            /// <summary>
            /// Closes sections until the stream reports the empty root name, from whatever depth it
            /// was at.
            /// </summary>
            private void ResetStreamToRoot(IDSSerializeExt stream)
            {
                while (stream.SectionName != string.Empty)
                {
                    stream.CloseSection();
                }
            }

            /// <summary>
            /// Makes sure the stream is in section key. If it already is, returns true with nothing
            /// to close; otherwise it tries to open the section, sets closeSection when the open
            /// returned 0, and returns whether the current section name now equals key. Callers
            /// close only when closeSection is true, so sections they did not open stay open.
            /// </summary>
            private bool OpenSection(string key, IDSSerializeExt stream, out bool closeSection)
            {
                closeSection = false;
                if (stream.SectionName.Equals(key))
                {
                    return true;
                }
                closeSection = (0 == stream.OpenSection(ref key));
                if (stream.SectionName.Equals(key))
                {
                    return true;
                }

                return false;

            }
            /// <summary>
            /// Each board type can be added only once; Dictionary.Add throws on a repeated key.
            /// </summary>
            private void AddBoardType(long boardType, String boardName, DeviceTypes iDeviceType, String iDeviceName, ControlDeskSupport iSupported)
            {
                DeviceMapping mapping = new DeviceMapping(boardName, iDeviceType, iDeviceName, iSupported);
                this.deviceMapping.Add(boardType, mapping);

            }

            /// <summary>
            /// For each converted device name, the platform of that name, if the provider has one,
            /// is added to the migrated experiment; names without a platform are skipped.
            /// </summary>
            public void FinalizeDevices()
            {
                foreach (String deviceName in serializedDevices)
                {
                    IPlatformObject platform = addPlatformProvider.GetPlatform(deviceName);
                    if (platform != null)
                    {
                        (addPlatformProvider as IAddPlatformProviderInternal).AddPlatformToMigratedExperiment(platform);
                    }
                }
            }

            /// <summary>
            /// Converts File&lt;iFileNr&gt; under HierarchyBrowser into a device property set and
            /// writes it into tempStream. Only files whose BoardType is a key of deviceMapping are
            /// converted; for example board type 1104 is converted, while 9999 is skipped and adds
            /// no name to serializedDevices. Assignment values start as defaults, then the registry
            /// and then recent hardware may overwrite them, so the last matching source wins.
            /// </summary>
            private void CreateDeviceProperties(int iFileNr, IDSSerializeExt tempStream, IDSSerializeExt xmlStream)
            {
                IDevicePropertiesInternal deviceProperties = BasicDataFactory.CreateObjectQualified<IDevicePropertiesInternal>(ObjectFactoryTypeNames.DevicePropertiesImplClass);
                string deviceStreamName = string.Empty;
                DeviceMapping deviceType;
                string oldDeviceName;
                int connectionType = 0; //ControlDesk Value
                bool isAutorun;

                bool hierarchyIsOpen;
                if (OpenSection("HierarchyBrowser", xmlStream, out hierarchyIsOpen))
                {
                    bool fileIsOpen;
                    if (OpenSection("File" + iFileNr, xmlStream, out fileIsOpen))
                    {
                        // board type
                        deviceStreamName = (string)ReadFromStream("BoardType", xmlStream);

                        if (deviceMapping.ContainsKey(int.Parse(deviceStreamName)))
                        {
                            // The parsed board type selects the mapping whose device type is
                            // written into the properties and the serialized stream.
                            deviceType = deviceMapping[int.Parse(deviceStreamName)];

                            // board name
                            oldDeviceName = (string)ReadFromStream("BoardName", xmlStream);

                            // connectionType dient das Property "AssignmentInterfaceConnection" zu setzen
                            var connValue = ReadFromStream("ConnectionType", xmlStream);
                            if (connValue != null)
                            {
                                // -1 in the file stands for the current connection, which the
                                // registry lookup guarded by connectionType == -1 below reads.
                                connectionType = Convert.ToInt32(connValue);
                            }

                            if (((string)ReadFromStream("AutorunApplication", xmlStream)) != string.Empty)
                            {
                                isAutorun = true;
                            }
                            else
                            {
                                isAutorun = false;
                            }

                            // Returns to the root so ReadDataGroups can open AppServerManager from
                            // the top; this also leaves HierarchyBrowser, which the next file's
                            // OpenSection call opens again.
                            ResetStreamToRoot(xmlStream);

                            // set basic properties
                            deviceProperties.AddProperty("DeviceType", (int)deviceType.DeviceType);
                            // The legacy board name becomes the device name, which FinalizeDevices
                            // later uses to look up the platform.
                            deviceProperties.AddProperty("DeviceName", oldDeviceName);
                            deviceProperties.AddProperty("AssignmentMode", 0);
                            //connectionType holt sich den Typ aus dem Xml-Stream falls es definiert ist, ansonsten Current Connection
                            deviceProperties.AddProperty("AssignmentInterfaceConnection", connectionType);
                            deviceProperties.AddProperty("AssignmentBoardName", string.Empty);
                            deviceProperties.AddProperty("AssignmentNetClient", string.Empty);
                            deviceProperties.AddProperty("AssignmentPortAddress", 0);
                            deviceProperties.AddProperty("AssignmentSerialNumber", 0);
                            deviceProperties.AddProperty("RunOnExperimentLoad", isAutorun);

                            // Runs after the defaults are added, so the registry values overwrite
                            // them through SetProperty.
                            if (connectionType == -1)
                            {
                                ReadCurrentConnectionFromRegistry(ref deviceProperties);
                            }

                            // Both registered board types are Supported, so the recent hardware
                            // lookup runs for every converted file and, on a match, overwrites the
                            // connection set above.
                            if (deviceType.IsSupported == ControlDeskSupport.Supported)
                            {
                                ReadDeviceInfoFromIni(ref deviceProperties);
                            }

                            // timetracing stuff
                            ReadDataGroups(deviceProperties, xmlStream);

                            //temporary config to activate the TimeStamping for any applicable SingleShootChannels (alwasy used with TimeTracing)
                            object ttCount;
                            deviceProperties.GetProperty("TimeTraceCount", out ttCount);
                            // TimeTraceCount, the number of matching data groups, bounds the loop;
                            // a missing or non-int value gives zero iterations.
                            int numberTimeTracing = (ttCount != null && ttCount is int) ? (int)ttCount : 0;

                            // Every time trace with a stored TimeStamping value that does not
                            // parse as true is switched to true; for example a stored False
                            // becomes true, a stored True is left, and a missing entry is skipped.
                            for (int i = 1; i <= numberTimeTracing; i++)
                            {
                                ttCount = null;
                                bool enabled = false;
                                if (1 == (deviceProperties.IsProperty("TT_TimeStamping_%d"
                                                                        .Replace("%d", i.ToString()))))
                                {
                                    deviceProperties.GetProperty("TT_TimeStamping_%d".Replace("%d", i.ToString()), out ttCount);
                                    if (ttCount != null)
                                    {
                                        Boolean.TryParse((string)ttCount, out enabled);
                                        if (!enabled)
                                        {
                                            deviceProperties.SetProperty("TT_TimeStamping_%d".Replace("%d", i.ToString()), true);
                                        }
                                    }
                                }
                            }

                            // serialize Platform
                            deviceProperties.SerializeDeviceStream(oldDeviceName, (int)deviceType.DeviceType, tempStream, 0);

                            // Recorded only after the device was written, so FinalizeDevices sees
                            // only devices that were converted.
                            serializedDevices.Add(oldDeviceName);
                        }

                        if (fileIsOpen)
                        {
                            xmlStream.CloseSection(); //CloseSection File
                        }
                    }
                    if (hierarchyIsOpen)
                    {
                        xmlStream.CloseSection(); //CloseSection HierarchyBrowser
                    }
                }

            }


            /// <summary>
            /// Immutable record of one convertible board type: its name, target device type, device
            /// name and support level.
            /// </summary>
            private class DeviceMapping
            {
                private string boardName;
                public string BoardName
                {
                    get { return boardName; }
                }

                private DeviceTypes deviceType;
                public DeviceTypes DeviceType
                {
                    get { return this.deviceType; }
                }

                private string deviceName;
                public string DeviceName
                {
                    get { return this.deviceName; }
                }

                private ControlDeskSupport isSupported;
                public ControlDeskSupport IsSupported
                {
                    get { return this.isSupported; }
                }

                public DeviceMapping(string iBoardName, DeviceTypes iDeviceType, string iDeviceName, ControlDeskSupport iIsSupported)
                {
                    this.boardName = iBoardName;
                    this.deviceType = iDeviceType;
                    this.deviceName = iDeviceName;
                    this.isSupported = iIsSupported;
                }
            }

            /// <summary>
            /// Support level of a board type; CreateDeviceProperties tests only for Supported.
            /// </summary>
            private enum ControlDeskSupport
            {
                Supported,
                Converted,
                NotSupported
            }

            /// <summary>
            /// Statisches Mapping zwischen DeviceType (DM) und PlatformType (PM)
            /// </summary>
            private class DeviceTypeToPlatformTypeMapping
            {
                public Dictionary<long, long> Dm2Pm { get; }
                public Dictionary<long, long> Pm2Dm { get; }

                public DeviceTypeToPlatformTypeMapping()
                {
                    Dm2Pm = new Dictionary<long, long>();
                    Dm2Pm.Add(20L, 6L);
                    Dm2Pm.Add(30L, 2L);
                    Dm2Pm.Add(40L, 4L);
                    Dm2Pm.Add(50L, 12L);
                    Dm2Pm.Add(60L, 10L);
                    Dm2Pm.Add(70L, 11L);
                    Dm2Pm.Add(90L, 13L);
                    Dm2Pm.Add(100L, 7L);
                    Dm2Pm.Add(110L, 0L);
                    Dm2Pm.Add(150L, 1L);
                    Dm2Pm.Add(160L, 14L);
                    Dm2Pm.Add(170L, 5L);
                    Dm2Pm.Add(180L, 8L);
                    Dm2Pm.Add(210L, 16L);
                    Dm2Pm.Add(220L, 9L);
                    Dm2Pm.Add(240L, 22L);
                    Dm2Pm.Add(250L, 19L);
                    Dm2Pm.Add(260L, 20L);
                    Dm2Pm.Add(280L, 21L);

                    Pm2Dm = new Dictionary<long, long>();
                    Pm2Dm.Add(6L, 20L);
                    Pm2Dm.Add(2L, 30L);
                    Pm2Dm.Add(4L, 40L);
                    Pm2Dm.Add(12L, 50L);
                    Pm2Dm.Add(10L, 60L);
                    Pm2Dm.Add(11L, 70L);
                    Pm2Dm.Add(13L, 90L);
                    Pm2Dm.Add(7L, 100L);
                    Pm2Dm.Add(0L, 110L);
                    Pm2Dm.Add(3L, 130L);
                    Pm2Dm.Add(1L, 150L);
                    Pm2Dm.Add(14L, 160L);
                    Pm2Dm.Add(5L, 170L);
                    Pm2Dm.Add(8L, 180L);
                    Pm2Dm.Add(15L, 190L);
                    Pm2Dm.Add(16L, 210L);
                    Pm2Dm.Add(9L, 220L);
                    Pm2Dm.Add(17L, 230L);
                    Pm2Dm.Add(22L, 240L);
                    Pm2Dm.Add(19L, 250L);
                    Pm2Dm.Add(20L, 260L);
                    Pm2Dm.Add(21L, 280L);
                    Pm2Dm.Add(18L, 300L);
                }
            }
        }
        #endregion
    }
}
