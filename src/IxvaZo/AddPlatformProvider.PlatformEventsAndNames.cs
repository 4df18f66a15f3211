/*
 * Handles platform lifecycle events and name lookups for the experiment's platforms.
 * Platform-object events (dirty, connected, disconnected, plugged, unplugged) update navigator
 * items, display names and icons, and are then passed on to the coordinator when it implements the
 * internal coordinator interface. A plug change during a running measurement becomes a bookmark,
 * marshalled through the invoker when the call is on another thread. Multiprocessor group events
 * create hidden child platforms from assignment children and switch navigator items on or off. The
 * name methods translate between experiment names (IDs) and display names by searching
 * ExperimentPlatforms and the members of multiprocessor platforms, and the list properties flatten
 * top-level platforms together with their members.
 */
using torneTec.CmnDSMDMInterfacesLib;
using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.Common;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using torneTec.Common.DataTypes;
using torneTec.Common.NativeApi;
using torneTec.Common.PlatformServices;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.ConfigurationManagement.Interfaces;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Assignment;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.InterfaceDefinitions.PlatformManagement.MPPlatformInterfaces;
using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
using torneTec.Modeling.Implementation.Variables.ManagementInterfaces;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.Foundation.Utils;
using torneTec.PlatformObjects.Common;
using torneTec.ProjectExperimentNXInternalLib5;
using torneTec.Common.ServiceProviderInterfaces;
using torneTec.VOCoordinatorLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SourceTypes = torneTec.InterfaceDefinitions.ConfigurationManagement.Types.Configurations.Sources.SourceTypes;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    /// <summary>
    /// class to initialize a platform on create from the property page
    /// </summary>
    public partial class AddPlatformProvider : FeatureProviderBase, IAddPlatformProvider, IAddPlatformProviderInternal, IXDeskCommand, IExperimentPlatformAccess, IAddPlatformPropertyObjectInternal, IExperimentPlatformCOMAccess, torneTec.Common.PlatformServices.IPlatformNameProvider, torneTec.Common.PlatformServices.IPlatformNameProviderEvents, torneTec.PlatformObjects.Common.ISimulationTimeGroupProvider, IRenamePlatformProvider, IAutomationObjectProviderWithContext, IDiscontinuedPlatformProvider, torneTec.ControlDeskSequenceController.Interfaces.ICSCClientIdentity
    {
        /// <summary>
        /// Keeps track of the visibility of the clone experiment platform in the project navigator 
        /// when the corresponding platform in the current platform configuration is hidden
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void mpGroup_SetPlatformVisibility(object sender, SetVisibilityEventArgs e)
        {
            //The visibility of platform item has been set
            object navItem = projectExperimentHelper.GetCorrespondingMpMemberItem(e.Platform, false);
            // The item is first looked up with the flag false, and that lookup may return null; in
            // that case nothing is changed and no error is raised.
            if (navItem != null) projectExperimentHelper.SetNavigatorItemEnabled(navItem, e.Visible);
            // A second navigator item, looked up with the flag true, is only touched when the
            // platform is an MP member in the project, so both entries end up with the same
            // enabled state.
            if (projectExperimentHelper.IsMPMemberInProject(e.Platform))
            {
                //The visibility of the platform member has been set
                navItem = projectExperimentHelper.GetCorrespondingMpMemberItem(e.Platform, true);
                if (navItem != null) projectExperimentHelper.SetNavigatorItemEnabled(navItem, e.Visible);
            }

        }

        /// <summary>
        /// creates hidden platform objects from platform assignments of all children of a given platform(multiprocessor) assignment.
        /// Called from MPConfigurationEx ChildrenRequested.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void mpGroup_ChildrenRequested(object sender, CollectionEventArgs e)
        {
            // Only assignments are handled; any other platform object in the event args leaves the
            // request unanswered and creates no children.
            IPlatformAssignment mpPlatformAssignment = e.Platform as IPlatformAssignment;
            if (mpPlatformAssignment != null)
            {
                List<IPlatformObject> children = new List<IPlatformObject>();

                // Each child assignment info yields at most one hidden platform. For example, an
                // assignment with three children gives up to three platform objects, and fewer
                // when creation returns null.
                foreach (IAssignmentInfo childAssignmentInfo in mpPlatformAssignment.AssignmentInfo.Children)
                {
                    // create registration info.
                    IPlatformRegisterInfo childRegisterInfo = torneTec.PlatformManagement.Foundation.PlatformRegisterInfo.Create(childAssignmentInfo);
                    // create platform object without database information and process events like LoadDefaultsOnCreation.
                    torneTec.InterfaceDefinitions.PlatformManagement.PfmPlatformType platformType = (torneTec.InterfaceDefinitions.PlatformManagement.PfmPlatformType)Enum.Parse(typeof(torneTec.InterfaceDefinitions.PlatformManagement.PfmPlatformType), childRegisterInfo.PlatformType);
                    // The platform type comes from the register info's string via Enum.Parse,
                    // which throws if the string names no PfmPlatformType member and stops the
                    // loop for the remaining children.
                    IPlatformObject childPlatformObject = CreateHiddenExperimentPlatform(platformType, null);
                    if (childPlatformObject != null)
                    {
                        // set assingment info (assigns already existing interface object to newly created platform)
                        IPlatformAssignment childPlatformObjectAssignment = childPlatformObject as IPlatformAssignment;
                        // A created object that is not an assignment is still added to the
                        // children list, just without assignment info.
                        if (childPlatformObjectAssignment != null)
                            childPlatformObjectAssignment.AssignmentInfo = childAssignmentInfo;
                        children.Add(childPlatformObject);
                    }
                }


                // Children are only inserted when the parent assignment is also an MP
                // configuration; otherwise the platforms created above are left unused.
                IMPConfiguration mpConfig = mpPlatformAssignment as IMPConfiguration;
                if (mpConfig != null)
                {
                    foreach (IPlatformObject platformObject in children)
                    {
                        // The insert that raises no add-child event is used while answering this
                        // request, and each inserted member then gets a project experiment node
                        // under the parent platform.
                        mpConfig.Platforms.InsertNoAddChildEvent(platformObject); //ADD PLATFORM TO MP COLLECTION
                        CreateProjectExperimentNodeForMpMember(e.Platform, platformObject);
                    }

                }
            }
        }

        /// <summary>
        /// Marks the platform's navigator item as modified when the platform reports it is dirty;
        /// the sender is cast with as, so a sender that is not a platform reaches the lookup as
        /// null.
        /// </summary>
        void po_OnPlatformDirty(object sender, PlatformDirtyEventArgs e)
        {
            IPlatformObject platformObject = sender as IPlatformObject;
            object navItem = projectExperimentHelper.GetCorrespondingPlatformItem(platformObject, false);
            if (navItem != null)
                projectExperimentHelper.SetNavigatorItemModified(navItem, true);
        }

        void po_PlatformConnected(object sender, System.EventArgs e)
        {
            // A platform recognised as forgotten is registered again as a forgotten platform
            // object when it connects.
            if (PlatformHelper.IsForgottenPlatform(sender as IPlatformObject))
                PlatformHelper.AddForgottenPlatformObject(sender as IPlatformObject);

            // Display name and icon refresh runs only for platforms whose experiment name is not
            // an MP member.
            if (!PlatformHelper.IsPlatformMpMember((sender as IPlatformObject).PoExperimentName))
            {
                PlatformHelper.UpdateExperimentDisplayName(sender as IPlatformObject, FeatureManager);
                PlatformHelper.UpdateExperimentIcons(sender as IPlatformObject, FeatureManager);
            }

            // The connected event is raised again through the coordinator only when it implements
            // the internal interface; otherwise the notification ends here.
            IPlatformManagementCoordinatorInternal coordinator = FeatureManager.Coordinator as IPlatformManagementCoordinatorInternal;
            if (coordinator != null)
                coordinator.RaisePlatformConnectedEvent(sender, e);
        }

        /// <summary>
        /// On disconnect the steps run in this order: remove the object from platform object access
        /// if it is obsolete, refresh names and icons for platforms that are not MP members,
        /// unassign, then notify the coordinator.
        /// </summary>
        void po_PlatformDisconnected(object sender, System.EventArgs e)
        {
            (FeatureManager.GetPlatformObjectAccess() as IPlatformObjectAccessInternal).RemoveIfObsolete((sender as IPlatformObject).PoName);

            if (!PlatformHelper.IsPlatformMpMember((sender as IPlatformObject).PoExperimentName))
            {
                PlatformHelper.UpdateExperimentDisplayName(sender as IPlatformObject, FeatureManager);
                PlatformHelper.UpdateExperimentIcons(sender as IPlatformObject, FeatureManager);
            }

            // Unassigning runs before the coordinator is told, so subscribers to the disconnected
            // event are notified after the platform is unassigned.
            UnassignPlatform(sender as IPlatformObject);

            IPlatformManagementCoordinatorInternal coordinator = FeatureManager.Coordinator as IPlatformManagementCoordinatorInternal;
            if (coordinator != null)
                coordinator.RaisePlatformDisconnectedEvent(sender, e);
        }

        void po_PlatformPlugged(object sender, System.EventArgs e)
        {
            // Unlike connect and disconnect, a plug change refreshes name and icons for every
            // platform, MP members included.
            PlatformHelper.UpdateExperimentDisplayName(sender as IPlatformObject, FeatureManager);
            PlatformHelper.UpdateExperimentIcons(sender as IPlatformObject, FeatureManager);

            IPlatformMeasurement platformMeasurement = sender as IPlatformMeasurement;
            // A bookmark is only set while a measurement is running on a platform that supports
            // measurement; other platforms only get the display refresh.
            if (platformMeasurement != null && torneTec.PlatformManagement.Automation.MeasurementState.Running == platformMeasurement.GetMeasurementState())
            {
                // When the call is not on the invoker's thread, the private
                // setPlugStateChangedBookmark is bound by name through Delegate.CreateDelegate and
                // run via the invoker. Renaming that method would make the binding throw at
                // runtime.
                if (invoker.InvokeRequired)
                {
                    var callWrapper = Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<object, DSTBookmarkType>), this, "setPlugStateChangedBookmark") as torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<object, DSTBookmarkType>;
                    invoker.Call(callWrapper, sender, CmnDSMDMInterfacesLib.DSTBookmarkType.PlatformPluggedBookmark);
                }
                else
                    setPlugStateChangedBookmark(sender, CmnDSMDMInterfacesLib.DSTBookmarkType.PlatformPluggedBookmark);
            }
        }

        /// <summary>
        /// Does the same as the plugged handler; only the bookmark type passed on differs.
        /// </summary>
        void po_PlatformUnplugged(object sender, System.EventArgs e)
        {
            PlatformHelper.UpdateExperimentDisplayName(sender as IPlatformObject, FeatureManager);
            PlatformHelper.UpdateExperimentIcons(sender as IPlatformObject, FeatureManager);

            IPlatformMeasurement platformMeasurement = sender as IPlatformMeasurement;
            if (platformMeasurement != null && torneTec.PlatformManagement.Automation.MeasurementState.Running == platformMeasurement.GetMeasurementState())
            {
                if (invoker.InvokeRequired)
                {
                    var callWrapper = Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<object, DSTBookmarkType>), this, "setPlugStateChangedBookmark") as torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<object, DSTBookmarkType>;
                    invoker.Call(callWrapper, sender, CmnDSMDMInterfacesLib.DSTBookmarkType.PlatformUnpluggedBookmark);
                }
                else
                    setPlugStateChangedBookmark(sender, CmnDSMDMInterfacesLib.DSTBookmarkType.PlatformUnpluggedBookmark);
            }
        }

        /// <summary>
        /// Turns a plug change into a call on the variable object coordinator, which is fetched
        /// from the service provider by the coordinator COM type's GUID. A missing service
        /// provider, a sender that is not a platform, a missing coordinator or any other bookmark
        /// type makes the call do nothing.
        /// </summary>
        private void setPlugStateChangedBookmark(object sender, CmnDSMDMInterfacesLib.DSTBookmarkType bookmarkType)
        {
            IPlatformObject pfo = sender as IPlatformObject;
            ISpServiceProvider serviceProvider = TypeFactoryHelper.ServiceProvider;            
            if (serviceProvider != null && pfo != null)
            {
                IVariableObjectCoordinator3 globalStateMgr = serviceProvider.GetService (typeof(COORDINAOTRINTERFACESLib2._VariableObjectCoordinator).GUID) as IVariableObjectCoordinator3;
                if (globalStateMgr != null)
                {
                    // Bookmark ok
                    if (DSTBookmarkType.PlatformPluggedBookmark == bookmarkType)
                    {
                        // The resource caption is formatted with the display name. For example, a
                        // caption with a {0} placeholder and display name Rig A gives a message
                        // with Rig A in place of {0}, which is sent together with the experiment
                        // name.
                        string msg = string.Format(torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties.Resources.IDS_PLATFORM_PLUGGED_CAPTION, pfo.PoDisplayName);
                        globalStateMgr.PlatformWasPlugged(pfo.PoExperimentName, msg);                            
                    }
                    // Bookmark nok
                    else if (DSTBookmarkType.PlatformUnpluggedBookmark == bookmarkType)
                    {
                        string msg = string.Format(torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties.Resources.IDS_PLATFORM_UNPLUGGED_CAPTION, pfo.PoDisplayName);
                        globalStateMgr.PlatformWasUnplugged(pfo.PoExperimentName, msg);
                    }
                }                    
            }
        }


        /// <summary>
        /// Get Automation Object
        /// </summary>
        public object GetAutomationObject(object context)
        {
            // The context is mapped to a platform object. A platform implementing IFacadeFactory
            // is wrapped in a new facade created with a null argument, and anything else, null
            // included, is returned as it is.
            object automationObject = projectExperimentHelper.GetCorrespondingPlatformObject(context);

            // Wrap platform itself
            if (automationObject is IFacadeFactory)
            {
                automationObject = ((IFacadeFactory)automationObject).NewFacade(null);
            }

            return automationObject;
        }

        public object Controller { get; set; }
        public string PlatformName { get; set; }
        public bool PropertyPageInitialized { get; set; }

        // interface IAddPlatformPropertyObjectInternal

        /// <summary>
        /// Get a platform object by name
        /// </summary>
        /// <param name="name">Name of platform, must match a platform in the configuration</param>
        /// <returns>a new platform object if found or null</returns>
        public IPlatformObject GetExperimentPlatform(string name)
        {
            // Delegates to GetPlatform, so that method's matching rules decide the result.
            return GetPlatform(name);
        }

        public torneTec.Common.DataTypes.IStrings GetExperimentPlatformNames()
        {
            var list = new ArrayList ();

            // Collects the experiment names, not display names, of all platforms in the All scope;
            // unlike PlatformIDs, multiprocessor members are not expanded here.
            GetPlatforms(ExperimentPlatformAccessScope.All).ToList().ForEach (pfo => list.Add (pfo.PoExperimentName));

            return new StringsImpl(list);
        }

        // Forward Interfaceevents

        /// <summary>
        /// raised when a platform was added to the experiment.
        /// </summary>
        public event ExperimentPlatformEventHandler ExperimentPlatformAdded;

        /// <summary>
        /// raised when a platform was removed from the experiment.
        /// </summary>
        public event ExperimentPlatformEventHandler ExperimentPlatformRemoved;

        /// <summary>
        /// raised when a platform is about to be removed from the experiment. the platform may not be removed from the experiment
        /// </summary>
        public event ExperimentPlatformEventHandler ExperimentPlatformRemoving;
		
        /// <summary>
        /// raised when the platforms have been initialized from the database.
        /// </summary>
        public event ExperimentPlatformsEventHandler ExperimentPlatformsInitialized;

        /// <summary>
        /// Invokes each subscriber separately, so an exception from one is logged and the remaining
        /// subscribers still run. A null handler means there are no subscribers and nothing
        /// happens.
        /// </summary>
        private void OnExperimentPlatformsEvent(ExperimentPlatformsEventHandler handler, IList platforms)
        {
            if (handler != null)
            {
                // call each handler independant
                var invocationList = handler.GetInvocationList();
                foreach (var d in invocationList)
                {
                    try
                    {
                        ((ExperimentPlatformsEventHandler)d)(platforms);
                    }
                    catch (Exception ex)
                    {
                        // The logger is named after the declaring type of the current method,
                        // found by reflection on each failure.
                        var logger = torneTec.ExceptionLogger.UnexpectedExceptionLogFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType?.Name);
                        logger.Error(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same per-subscriber isolation as OnExperimentPlatformsEvent, but passes a
        /// single platform name instead of a list.
        /// </summary>
        private void OnExperimentPlatformEvent(ExperimentPlatformEventHandler handler, string platform)
        {
            if (handler != null)
            {
                // call each handler independant
                var invocationList = handler.GetInvocationList();
                foreach (var d in invocationList)
                {
                    try
                    {
                        ((ExperimentPlatformEventHandler)d)(platform);
                    }
                    catch (Exception ex)
                    {
                        var logger = torneTec.ExceptionLogger.UnexpectedExceptionLogFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType?.Name);
                        logger.Error(ex);
                    }
                }
            }
        }

        public void AddPlatformObjectToSyncGroup(string platformName, string syncGroupName)
        {
            // The check is given display names: the platform ID is turned into its display name,
            // and the sync group GUID into the group's display name, falling back to the given
            // string when no group has that GUID. If the check throws, the add below is never
            // reached.
            SyncGroupManager.CanAddPlatformToSyncGroup(GetPlatformDisplayName(platformName), SyncGroupManager.GetSyncGroupByGuid(syncGroupName)?.DisplayName ?? syncGroupName);
            SyncGroupManager.AddPlatformObjectToSyncGroup(platformName, syncGroupName);
        }

        public void RemovePlatformObjectFromSyncGroup(string platformName, string syncGroupName)
        {
            // A plain pass-through; unlike adding, removal runs no check first.
            SyncGroupManager.RemovePlatformObjectFromSyncGroup(platformName, syncGroupName);
        }

        public void GetSyncGroupByContainingPlatform(string platformName, out string syncGroupName)
        {
            SyncGroupManager.GetSyncGroupByContainingPlatform(platformName, out syncGroupName);
        }

        /// <summary>
        /// A direct lookup in ExperimentPlatforms is tried first; otherwise the members of
        /// multiprocessor platforms are searched by experiment name, ignoring case. For example, ID
        /// mp1_core2 matches a member named MP1_Core2. An unknown, null or empty ID yields
        /// string.Empty.
        /// </summary>
        public string GetPlatformDisplayName(string PlatformID)
        {
            if (!string.IsNullOrEmpty(PlatformID))
            {
                IPlatformObject result = null;
                if (ExperimentPlatforms.TryGetValue(PlatformID, out result))
                {
                    return result.PoDisplayName;
                }
                else
                {
                    foreach (var item in ExperimentPlatforms)
                    {
                        if (item.Value is torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces.IMultiprocessorPlatform)
                        {
                            foreach (IPlatformObject pf in ((torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces.IMultiprocessorPlatform)item.Value).Platforms)
                            {
                                // Both sides are lowercased, so the comparison ignores case but
                                // follows the current culture's lowercasing rules.
                                if (pf.PoExperimentName.ToLower() == PlatformID.ToLower())
                                {
                                    return pf.PoDisplayName;
                                }
                            }
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Works in two passes. The first matches display names ignoring case, checking the
        /// top-level platform and then the members of multiprocessor platforms; top-level platforms
        /// with an empty display name are skipped together with their members. If nothing matched,
        /// the second pass treats the input as an experiment name. The result is the experiment
        /// name, or string.Empty when neither pass matches.
        /// </summary>
        public string GetPlatformID(string platformDisplayName)
        {
            string platformId = string.Empty;
            if (!string.IsNullOrEmpty(platformDisplayName))
            {

                // it is not assigned to modelroot.  search for given PlatformDisplayName in the existing platfromConfigurations
                foreach (var item in ExperimentPlatforms)
                {
                    if (item.Value.PoDisplayName != string.Empty)
                    {
                        if (item.Value.PoDisplayName.ToLower() == platformDisplayName.ToLower())
                        {
                            platformId = item.Value.PoExperimentName;
                            break;
                        }
                        else if (item.Value is torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces.IMultiprocessorPlatform)
                        {
                            foreach (IPlatformObject pf in ((torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces.IMultiprocessorPlatform)item.Value).Platforms)
                            {
                                if (pf.PoDisplayName.ToLower() == platformDisplayName.ToLower())
                                {
                                    platformId = pf.PoExperimentName;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // For example, an input equal to an existing experiment name but to no display name
            // comes back unchanged as that experiment name.
            if (string.IsNullOrEmpty(platformId) && !string.IsNullOrEmpty(platformDisplayName))
            {
                string pfDispName = platformDisplayName;
                // it is not assigned to modelroot.  search for given PlatformDisplayName in the existing platfromConfigurations
                foreach (var item in ExperimentPlatforms)
                {
                    if (item.Value.PoExperimentName != string.Empty)
                    {
                        // In this pass the top-level comparison is case-sensitive, while the
                        // member comparison below ignores case.
                        if (item.Value.PoExperimentName == pfDispName)
                        {
                            platformId = item.Value.PoExperimentName;
                            break;
                        }
                        else if (item.Value is torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces.IMultiprocessorPlatform)
                        {
                            foreach (IPlatformObject pf in ((torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces.IMultiprocessorPlatform)item.Value).Platforms)
                            {
                                if (pf.PoExperimentName.ToLower() == pfDispName.ToLower())
                                {
                                    platformId = pf.PoExperimentName;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return platformId;
        }

        /// <summary>
        /// Flattens every platform in the All scope and places each multiprocessor member right
        /// after its parent; FindAll with an always-true predicate selects all members. For
        /// example, one single-processor platform and one MP platform with two members give four
        /// entries.
        /// </summary>
        public IList PlatformDisplayNames
        {
            get
            {
                var list = new ArrayList();

                GetPlatforms(ExperimentPlatformAccessScope.All).ToList().ForEach(pfo =>
                {
                    list.Add(pfo.PoDisplayName);
                    if (pfo is IMultiprocessorPlatform)
                    {
                        (pfo as IMultiprocessorPlatform).Platforms.FindAll(child => true)
                            .ToList().ForEach(child => list.Add(child.PoDisplayName));
                    }
                });
                return list;
            }
        }

        /// <summary>
        /// Built the same way as PlatformDisplayNames but from experiment names, so the two lists
        /// line up entry for entry as long as GetPlatforms returns the platforms in the same order.
        /// </summary>
        public IList PlatformIDs
        {
            get
            {
                var list = new ArrayList();

                GetPlatforms(ExperimentPlatformAccessScope.All).ToList().ForEach(pfo =>
                {
                    list.Add(pfo.PoExperimentName);
                    if (pfo is IMultiprocessorPlatform)
                    {
                        (pfo as IMultiprocessorPlatform).Platforms.FindAll(child => true)
                            .ToList().ForEach(child => list.Add(child.PoExperimentName));
                    }
                });
                return list;
            }
        }

        /// <summary>
        /// Leaves out platforms that PlatformHelper classes as MP platforms but still adds the
        /// members of every multiprocessor platform. With the example above, and the MP platform
        /// classed as one, this gives three entries: the single platform and the two members.
        /// </summary>
        public IList PlatformDisplayNamesExceptParents
        {
            get
            {
                var list = new ArrayList();

                GetPlatforms(ExperimentPlatformAccessScope.All).ToList().ForEach(pfo =>
                {
                    if (!PlatformHelper.IsPlatformMpPlatform(pfo))
                    {
                        list.Add(pfo.PoDisplayName);
                    }
                    if (pfo is IMultiprocessorPlatform)
                    {
                        (pfo as IMultiprocessorPlatform).Platforms.FindAll(child => true)
                            .ToList().ForEach(child => list.Add(child.PoDisplayName));
                    }
                });
                return list;
            }
        }

        /// <summary>
        /// The experiment-name counterpart of PlatformDisplayNamesExceptParents, using the same
        /// filtering and order.
        /// </summary>
        public IList PlatformIDsExceptParents
        {
            get
            {
                var list = new ArrayList();

                GetPlatforms(ExperimentPlatformAccessScope.All).ToList().ForEach(pfo =>
                {
                    if (!PlatformHelper.IsPlatformMpPlatform(pfo))
                    {
                        list.Add(pfo.PoExperimentName);
                    }
                    if (pfo is IMultiprocessorPlatform)
                    {
                        (pfo as IMultiprocessorPlatform).Platforms.FindAll(child => true)
                            .ToList().ForEach(child => list.Add(child.PoExperimentName));
                    }
                });
                return list;
            }
        }


        //Implement interface IPlatformNameProviderEvents
        /// <summary>
        ///  Inform the subscriber that a platform has been renamed.
        /// </summary>
        public event PlatformRenameHandler PlatformRenamed;

        /// <summary>
        /// The rename only proceeds when renaming is allowed and no online state is active. Each
        /// failing check throws a COMException with a resource message; the checks run in this
        /// order, so the not-allowed message wins when both apply.
        /// </summary>
        public void RenamePlatformDisplaynameInternal(IPlatformObject platform, string platformDisplayName)
        {

            if (IsRenamePlatformAllowed() == false)
                throw new System.Runtime.InteropServices.COMException(String.Format(Properties.Resources.IDS_RENAME_ERRORNOTALLOWED));
            if (IsOnlineStateActive() == true)
                throw new System.Runtime.InteropServices.COMException(String.Format(Properties.Resources.IDS_RENAME_IMPOSSIBLE_STATE));

            RenamePlatform(platform, platformDisplayName);
        }

        /// <summary>
        /// Starts as true; DisplayNameCheckIsRequired returns it whatever display name is passed.
        /// </summary>
        private bool CheckDisplayNameIsRequired { get; set; } = true;

        public bool DisplayNameCheckIsRequired(string displayname)
        {
            // even if this value is synchronized with an external storage we need a local bool here.
            return CheckDisplayNameIsRequired;
        }

        /// <summary>
        /// Builds a new array on every read, so a held array does not show later changes to the
        /// manager's sync groups.
        /// </summary>
        internal SyncGroup[] SyncGroups => this.SyncGroupManager.SyncGroups.ToArray();

        /// <summary>
        /// Resolved lazily from the service provider by the interface GUID and cached in
        /// bookmarkManager. While the provider or the service is unavailable it stays null, and
        /// each read tries again.
        /// </summary>
        private IDSMeasurementBookmarkManager BookmarkManager
        {
            get
            {
                if (bookmarkManager == null)
                {
                    ISpServiceProvider serviceProvider = TypeFactoryHelper.ServiceProvider;
                    if (serviceProvider != null)
                    {
                        bookmarkManager = serviceProvider.GetService(typeof(torneTec.CmnDSMDMInterfacesLib.IDSMeasurementBookmarkManager).GUID) as IDSMeasurementBookmarkManager;
                    }
                }
                return bookmarkManager;
            }
        }
        /// <summary>
        /// Scans the keys of the discontinued platform table for the type's integer value and stops
        /// at the first match; a type that is not listed is reported as not discontinued.
        /// </summary>
        public bool IsPlatformDiscontinued(PfmPlatformType type)
        {
            {
                bool isDiscontinued = false;
                foreach (int key in confReader.DiscontinuedPlatforms.Keys)
                {
                    if (key == (int)type)
                    {
                        isDiscontinued = true;
                        break;
                    }
                }
                return isDiscontinued;
            }
        }
    }
}
#pragma warning restore 3009
