#define TRACE

using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.Common.Automation.Implementation;
using torneTec.Common.ComBase;
using torneTec.Common.FeatureManager;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using torneTec.Common.Foundation.BasicDataStructures.Containers;
using torneTec.Common.Foundation.Misc;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums;
using torneTec.Common.MessageHandlerInterfaces;
using torneTec.Common.PlatformServices;
using torneTec.Common.ServiceProviderInterfaces;
using torneTec.ExceptionLogger;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using static torneTec.InterfaceDefinitions.PlatformManagement.PlatformObjectEventArgs;
using torneTec.InterfaceDefinitions.Recording;
using torneTec.PlatformManagement.Dialogs;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.MessageHandling;
using torneTec.PlatformObjects.Common;
using torneTec.ProjectExperimentInternalLib5;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using PerfLogger = torneTec.Common.PerfLog.PerfLogger;
using torneTec.CmnDSMDMInterfacesLib;
using torneTec.GlobalStateManagerNXInternalLib;
using torneTec.PlatformManagement.ProjectExperimentManagement.Controllers;
using torneTec.PlatformManagement.Recording;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    /// <summary>
    /// This type implements the AddPlatformProvider which is a part of the PlatformManagement in ControlDeskNG.
    /// </summary>
    public partial class AddPlatformProvider :
        FeatureProviderBase,
        IAddPlatformProvider,
        IAddPlatformProviderInternal,
        IXDeskCommand,
        IExperimentPlatformAccess,
        IAddPlatformPropertyObjectInternal,
        IExperimentPlatformCOMAccess,
        IPlatformNameProvider,
        IPlatformNameProviderEvents,
        ISimulationTimeGroupProvider,
        IRenamePlatformProvider,
        IAutomationObjectProviderWithContext,
        IDiscontinuedPlatformProvider,
        ICSCClientIdentity
    {
        #region Internal event triggering

        /// <summary>
        /// Raises the platform removal events.
        /// </summary>
        /// <param name="platformName">Name of the platform.</param>
        /// <param name="platform">The platform.</param>
        /// <param name="eventHandler">The event handler.</param>
        private void RaisePlatformRemovalEvents(string platformName, IPlatformObject platform, EventHandler<ExperimentPlatformAccessEventArgs> eventHandler)
        {
            // A null platform raises no removal event.
            if (platform == null)
            {
                return;
            }
            var e = new ExperimentPlatformAccessEventArgs
            {
                PlatformName = platformName
            };
            // Removal events are raised only when projectExperimentHelper exists, and their scope
            // is always Experiment.
            if (projectExperimentHelper != null)
            {
                Trace.WriteLine("platform removed from experiment");
                projectExperimentHelper.IsPlatformInProject(platform);
                e.Scope = ExperimentPlatformAccessScope.Experiment;

                // Fire the Experiment / Project scope removed event
                if (eventHandler != null)
                {
                    DynamicDelegateInvoker.InvokeEvent(
                        eventHandler,
                        this,
                        e,
                        (_) => { });
                }
            }
        }

        /// <summary>
        /// Raises the external PlatformRemoving events (platform alias is only set,
        /// if the platform did not come from the registry)
        /// </summary>
        /// <param name="platform">The platform.</param>
        private void RaiseExternalPlatformRemovingEvents(IPlatformObject platform)
        {
            // Uses the platform's current experiment name, while the Removed variant takes the
            // name as a separate argument.
            RaisePlatformRemovalEvents(platform.PoExperimentName, platform, PlatformRemoving);
            OnExperimentPlatformEvent(ExperimentPlatformRemoving, platform.PoExperimentName);
            (FeatureManager.Coordinator as IPlatformManagementCoordinatorInternal).RaisePlatformRemovingEvent(platform, null);
        }

        /// <summary>
        /// Raises the external PlatformRemoved events 
        /// </summary>
        /// <param name="platformName">The platform name</param>
        /// <param name="platform">The platform.</param>
        private void RaiseExternalPlatformRemovedEvents(string platformName, IPlatformObject platform)
        {
            RaisePlatformRemovalEvents(platformName, platform, PlatformRemoved);
            OnExperimentPlatformEvent(ExperimentPlatformRemoved, platform.PoExperimentName);

            var coordinatorInternal = FeatureManager.Coordinator as IPlatformManagementCoordinatorInternal;
            if (coordinatorInternal != null)
            {
                coordinatorInternal.RaisePlatformRemovedEvent(platform, null);
            }
        }

        /// <summary>
        /// Raises the internal platform added events.
        /// </summary>
        /// <param name="platform">The platform.</param>
        /// <param name="reason">The reason.</param>
        /// <param name="tag">The tag.</param>
        private void RaiseInternalPlatformAddedEvents(IPlatformObject platform, EventReason reason, object tag)
        {
            if (PlatformAddedToExperiment != null)
            {
                var args = new PlatformObjectEventArgs(platform.ProvidedPlatformType, platform)
                {
                    Reason = reason,
                    Tag = tag
                };
                // Each handler is called in turn with the same args instance. An exception thrown
                // by one handler stops the remaining handlers and propagates to the caller.
                foreach (Delegate handler in PlatformAddedToExperiment.GetInvocationList())
                {
                    ((AddPlatformEventHandler)handler)(args);
                }
            }
        }

        /// <summary>
        /// Raises the internal PlatformRemovedFromExperiment event
        /// </summary>
        /// <param name="platform">The platform.</param>
        /// <param name="tag">The tag.</param>
        private void RaiseInternalPlatformRemovedEvents(IPlatformObject platform, object tag)
        {
            if (PlatformRemovedFromExperiment != null)
            {
                var args = new PlatformObjectEventArgs(platform.ProvidedPlatformType, platform)
                {
                    Reason = EventReason.RemovedFromExperiment,
                    Tag = tag
                };
                PlatformRemovedFromExperiment(args);
            }
        }

        #endregion
        #region Message adaptor handling
        private void UpdateDisableEnabledDeviceDisplayState(ICSCContext context)
        {
            PlatformCheckboxProvider.UpdateDisableEnabledDeviceDisplayState(FeatureManager);
        }

        /// <summary>
        /// Removes the device message adaptor. Has to be triggered, after an unloaded CD project device is closed.
        /// </summary>
        /// <param name="context"></param>
        private void RemoveDeviceMessageAdaptor(ICSCContext context)
        {
            Log.Info(MethodBase.GetCurrentMethod());
            // The key check makes this a no-op when no Device adaptor is registered.
            if (MessageDispatcher.GetMessageAdaptors().Any(z => z.Key == PlatformFamily.Device))
            {
                MessageDispatcher.RemoveMessageAdaptor(PlatformFamily.Device);
            }
        }

        /// <summary>
        /// Registers the Device message adaptor. Has to be triggered, after a device object has been added and no device message adaptor has been subscribed yet
        /// </summary>
        /// <param name="context"></param>
        private void SubscribeDeviceMessageAdaptor(ICSCContext context)
        {
            Log.Info(MethodBase.GetCurrentMethod());
            // At most one Device adaptor is added. Calling this again while one exists does
            // nothing.
            if (MessageDispatcher.GetMessageAdaptors().All(z => z.Key != PlatformFamily.Device))
            {
                MessageDispatcher.AddMessageAdaptor(PlatformFamily.Device, new DeviceMessageAdaptor(FeatureManager));
#pragma warning disable CA1806 // Do not ignore method results
                // The subscription's out result is discarded.
                MessageDispatcher.SubscribePlatform(new MessagePlatformInfo { ConnectionInfo = "DeviceCoordinatorProvider", Family = PlatformFamily.Device, MessageAlias = "dummy" }, out _);
#pragma warning restore CA1806 // Do not ignore method results
            }
        }
        #endregion

        #region ProjectExperiment relation handling

        // The following cases may occur when an extension element is removed and its
        // counter part is renamed
        // Case 1
        // The platform item exists in the experiment and in the project
        // In that case both items may be renamed and don't have to be removed
        // Case 2
        // The platform item exists only in the project
        // Then the experiment navigator item does not exist and only the navigator item of the project has to be deleted
        // Case 3
        // The platform item exists only in the experiment
        // Then the
        //      - (a) there might be no alias in the project for the platform and
        //      - (b) project navigator item does not exist and only the navigator item of the project has to be deleted
        //      - (c) or there might be an alias in the project therefore (as in Case 1)) 
        // the navigator item of the experiment has to be deleted

        /// <summary>
        /// Removes the navigator item for a MpMember.
        /// </summary>
        /// <param name="parent">The owner of the MPMember.</param>
        /// <param name="mpMember">The MpMember.</param>
        private void RemoveProjectExperimentNodeForMpMember(IPlatformObject parent, IPlatformObject mpMember)
        {
            if (mpMember is IPlatformProperties platformProperties)
            {
                platformProperties.GetProperty(PlatformProperty.PlatformProjectExperimentMembership, out var _);

                var isInProject = projectExperimentHelper.IsMPMemberInProject(mpMember);
                var isInExperiment = projectExperimentHelper.IsMPMemberInExperiment(mpMember);

                if (isInExperiment)
                {
                    var item = projectExperimentHelper.GetCorrespondingMpMemberItem(mpMember, false);

                    // The experiment item is removed only while an experiment is active.
                    if (item != null && projectExperimentHelper.GetActiveExperiment() != null)
                    {
                        projectExperimentHelper.RemoveNavigatorItem(item, false);
                    }
                }

                if (isInProject)
                {
                    var item = projectExperimentHelper.GetCorrespondingMpMemberItem(mpMember, true);

                    // The project item is removed only while a project is active.
                    if (item != null && projectExperimentHelper.GetActiveProject() != null)
                    {
                        projectExperimentHelper.RemoveNavigatorItem(item, true);
                    }
                }

                // The member's items are removed above, so it is marked NotMember.
                UpdatePlatformProjectExperimentMembershipProperty(mpMember, false);
            }

        }

        /// <summary>
        /// Removes the navigator item for a platform object.
        /// </summary>
        /// <param name="platform">The platform object.</param>
        /// <param name="fromProject">if set to <c>true</c>, remove the node from the project tree too.</param>
        /// <remarks>The platform alias is still set in the aliasnametable of the AddPlatformProvider at the point of entry of this method</remarks>
        private void RemoveProjectExperimentNodeForPlatform(IPlatformObject platform, bool fromProject)
        {
            // The name is read once before any navigator item is removed, and the key check below
            // uses this value.
            var name = platform.PoExperimentName.Clone() as string;
            if (fromProject)
            {
                var item = projectExperimentHelper.GetCorrespondingPlatformItem(platform, true);
                if (item != null && projectExperimentHelper.GetActiveProject() != null)
                {
                    projectExperimentHelper.RemoveNavigatorItem(item, true);
                }
            }

            // The experiment item is removed only when the name is still a key in
            // ExperimentPlatforms. The remarks state that the alias is still registered on entry.
            if (ExperimentPlatforms.Keys.Contains(name))
            {
                var item = projectExperimentHelper.GetCorrespondingPlatformItem(platform, false);
                if (item != null && projectExperimentHelper.GetActiveExperiment() != null)
                {
                    projectExperimentHelper.RemoveNavigatorItem(item, false);
                }
            }
        }

        /// <summary>
        /// Creates the navigator item for a child extension.
        /// </summary>
        /// <param name="parent">The parents IPlatformObject.</param>
        /// <param name="child">The child extensions IPlatformObject.</param>
        private void CreateProjectExperimentNodeForMpMember(IPlatformObject parent, IPlatformObject child)
        {
            var experimentMember = projectExperimentHelper.IsPlatformInExperiment(parent);
            // Navigator items are created only when the parent platform is in the experiment. The
            // membership property and the added event are updated in every case.
            if (experimentMember)
            {
                // Platform has been created when the experiment has been created (adding a Platform, importing an .sdf or reading an .xdxf)
                //Check, if the node already exists (ctor read .Xdf context)
                if (!projectExperimentHelper.IsMPMemberInExperiment(child))
                {
                    var parentItem = projectExperimentHelper.GetCorrespondingPlatformItem(parent, false);
                    if (parentItem != null)
                    {
                        var mpMemberItem = projectExperimentHelper.CreateNavigatorItemForPlatformGroupMember(child, GetIconOffset(), GetStateIconOffset());
                        //Check, if there exists a project or experiment and if the project parent must be used
                        if (projectExperimentHelper.GetActiveExperiment() != null)
                        {
                            projectExperimentHelper.AddItemToExperiment(mpMemberItem, parentItem);
                            // The parent's checkbox is initialised again once the child item is
                            // attached.
                            PlatformCheckboxProvider.InitCheckBox((IDSNavigatorItem7)parentItem, parent);
                        }
                    }
                }
            }

            UpdatePlatformProjectExperimentMembershipProperty(child, experimentMember);
            RaiseInternalPlatformAddedEvents(parent, EventReason.AddedToExperiment, child); // platform already added to experiment
        }

        /// <summary>
        /// Updates the navigator item e.g. after a substitute rename.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExperimentNodeModifiedEventArgs" /> instance containing the event data.</param>
        private void ExperimentNode_NodeModified(object sender, ExperimentNodeModifiedEventArgs e)
        {
            // Only Extension and Substitute nodes are handled. For any other node type nothing
            // happens, including for its added and removed children.
            if (e.Node.NodeType.Equals("Extension")
            || e.Node.NodeType.Equals("Substitute"))
            {
                var isInProject = projectExperimentHelper.IsPlatformInProject(e.Node.Source as IPlatformObject);
                // A substitute source must resolve to a platform item. If it does not, the source
                // is looked up as a member item in the same tree.
                var node = projectExperimentHelper.GetCorrespondingPlatformItem(e.Node.Source as IPlatformObject, isInProject); // SING2017-748: must return a substitute platform item
                if (node == null)
                {
                    //child
                    node = projectExperimentHelper.GetCorrespondingMpMemberItem(e.Node.Source as IPlatformObject, isInProject);
                }

                if (node != null)
                {
                    projectExperimentHelper.SetNavigatorItemDisplayName(node, e.Node.NodeDisplayText);
                    // Node icon indices are relative to the icon provider's range. For example, an
                    // offset of 40 and a NodeIcon of 3 give icon 43. State icons work the same way
                    // with their own offset.
                    projectExperimentHelper.SetNavigatorItemIcon(node, GetIconOffset() + e.Node.NodeIcon);
                    projectExperimentHelper.SetNavigatorItemStateIcon(node, GetStateIconOffset() + e.Node.StateIcon);
                    projectExperimentHelper.SetNavigatorItemEnabled(node, e.Node.EnabledState);
                }

                // also add experiment nodes (platform dependent)
                CreateProjectExperimentNodesForSubNodes(e.AddedChildren);

                //Attention: use node informations from e.Node ONLY in this event handler. Using other IPlatformObject information leads to infinite events
                foreach (IExperimentNode newChild in e.AddedChildren)
                {
                    // Added children are subscribed to this same handler so their later renames
                    // and icon changes also reach the navigator. Removed children are unsubscribed
                    // below so detached nodes stop updating items.
                    newChild.NodeModified += ExperimentNode_NodeModified;
                }
                foreach (IExperimentNode subNode in e.RemovedChildren)
                {
                    subNode.NodeModified -= ExperimentNode_NodeModified;

                    // Loadable application children are removed through the project item helper.
                    // Every other removed child goes through the member removal path, using the
                    // removed child's owner extension and source.
                    if (subNode.NodeType.Equals("LoadableApplication"))
                    {
                        var projectItemHelper = projectExperimentHelper as IProjectNavigatorItemHelper;
                        projectItemHelper?.RemoveItem(subNode);
                    }
                    else
                    {
                        RemoveProjectExperimentNodeForMpMember(subNode.OwnerExtension, subNode.Source as IPlatformObject);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the project experiment navigator item.
        /// </summary>
        /// <param name="candidate">The candidate.</param>
        /// <param name="registerEvent">if set to <c>true</c>, register for node modified event updates.</param>
        /// <returns>Returns the created navigator item</returns>
        private object CreateExperimentNavigatorItem(object candidate, bool registerEvent)
        {
            object item = null;
            // A tree candidate uses its root node, and a null root yields null. Only tree
            // candidates can subscribe to NodeModified; a plain platform object gets an item
            // without change tracking. Any other candidate type yields null.
            if (candidate is IExperimentTree)
            {
                var node = (candidate as IExperimentTree).Root;

                if (node != null)
                {
                    item = projectExperimentHelper.CreateNavigatorItemForExperimentNode(node, GetIconOffset(), GetStateIconOffset());
                    if (registerEvent)
                    {
                        node.NodeModified += ExperimentNode_NodeModified;
                    }
                }
            }
            else if (candidate is IPlatformObject)
            {
                item = projectExperimentHelper.CreateNavigatorItemForPlatformObject(candidate as IPlatformObject, GetIconOffset(), GetStateIconOffset());
            }
            return item;
        }

        /// <summary>
        /// Creates project experiment nodes for e.g. substitutes.
        /// </summary>
        /// <param name="subNodes">The sub nodes.</param>
        private void CreateProjectExperimentNodesForSubNodes(IEnumerable<IExperimentNode> subNodes)
        {
            // Returns on null or an empty sequence; First() below needs at least one element.
            if (subNodes == null || subNodes.Any() == false)
            {
                return;
            }

            // The owner of the first node is used for the whole sequence, so all nodes passed in
            // are expected to share one owner extension.
            var owner = subNodes.First().OwnerExtension;
            var experimentMember = projectExperimentHelper.IsPlatformInExperiment(owner);
            if (experimentMember)
            {
                // Platform has been created when the experiment has been created (adding a Platform, importing an .sdf or reading an .xdxf)

                var ownerItem = projectExperimentHelper.GetCorrespondingPlatformItem(owner, false);
                if (ownerItem != null)
                {
                    // Add sub nodes and all their children to the project experiment tree

                    var items = projectExperimentHelper.CreateNavigatorItemsForExperimentNodes(subNodes, GetIconOffset(), GetStateIconOffset());

                    //Check, if there already is a project or the navigator project item
                    //has to be builded to.
                    if (projectExperimentHelper.GetActiveExperiment() != null)
                    {
                        projectExperimentHelper.AddItemsToExperiment(items.Values, ownerItem);
                        PlatformCheckboxProvider.InitCheckBox((IDSNavigatorItem7)ownerItem, owner);
                    }
                }
            }
            // Membership and the added event are handled per node even when no navigator items
            // were built. Each node's source is passed as the event tag, with the owner as the
            // platform.
            foreach (var node in subNodes)
            {
                UpdatePlatformProjectExperimentMembershipProperty(node.Source as IPlatformObject, experimentMember);
                RaiseInternalPlatformAddedEvents(owner, EventReason.AddedToExperiment, node.Source as IPlatformObject); // platform already added to experiment
            }
        }

        /// <summary>
        /// Creates the navigator item for a platform object.
        /// </summary>
        /// <param name="platformObject">The platform object.</param>
        private void CreateProjectExperimentNodeForPlatformObject(IPlatformObject platformObject)
        {
            try
            {
                if (platformObject != null)
                {
                    object item = null;
                    // Check if the project Experiment exists and if so, if the project parent must be used
                    if (projectExperimentHelper.GetActiveProject() != null)
                    {
                        item = CreateExperimentNavigatorItem(platformObject, true);

                        if (projectExperimentHelper.GetActiveExperiment() != null)
                        {
                            // A null parent adds the platform item at the experiment's top level.
                            projectExperimentHelper.AddItemToExperiment(item, null);

                            // Only items exposing IAutomationObjectProviderAccess get this
                            // provider assigned.
                            if (item != null && item is IAutomationObjectProviderAccess aopAccess)
                            {
                                aopAccess.AutomationObjectProvider = this;
                            }
                        }

                        // Membership follows whether an item was created, even when no experiment
                        // was active to add it to.
                        UpdatePlatformProjectExperimentMembershipProperty(platformObject, item != null);
                        // Order matters for listeners: the internal added event comes first, then
                        // the external events, and only then are the sub-nodes created and their
                        // own added events raised.
                        RaiseInternalPlatformAddedEvents(platformObject, EventReason.Added, null); // Platform added to platform management at this point of time
                        RaiseExternalPlatformAddedEvents(platformObject);
                        if (platformObject is IExperimentTree && (platformObject as IExperimentTree).Root != null)
                        {
                            CreateProjectExperimentNodesForSubNodes((platformObject as IExperimentTree).Root.Children);
                        }
                        IDSNavigatorItem7 item7 = null;
                        if (item != null)
                        {
                            item7 = (IDSNavigatorItem7)item;
                        }
                        // Called with null when no navigator item was created.
                        PlatformCheckboxProvider.InitCheckBox(item7, platformObject);
                    }
                }
            }
            catch (NullReferenceException ex)
            {
                // Only NullReferenceException is caught and logged. Any other exception propagates
                // to the caller.
                UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
            }

        }

        /// <summary>
        /// Updates the UserProperty &gt;PlatformProjectExperimentMembership&lt;.
        /// </summary>
        /// <param name="platformObject">The platform object.</param>
        /// <param name="experimentMember">if set to <c>true</c> the platform object is member of the experiment.</param>
        private void UpdatePlatformProjectExperimentMembershipProperty(IPlatformObject platformObject, bool experimentMember)
        {
            if (platformObject is IPlatformProperties platformProperties)
            {
                platformProperties.GetProperty(PlatformProperty.PlatformProjectExperimentMembership, out var _);
                DeviceMembershipValue membershipValue = DeviceMembershipValue.NotMember;
                if (experimentMember)
                {
                    membershipValue = DeviceMembershipValue.Member;
                }
                else
                {
                    membershipValue = DeviceMembershipValue.NotMember;
                }

                platformProperties.SetProperty(PlatformProperty.PlatformProjectExperimentMembership, membershipValue);
                if (platformObject is IPlatformGroup platformGroup)
                {
                    foreach (IPlatformObject child in platformGroup.GetChildren())
                    {
                        var childMembership = membershipValue;
                        // A child keeps Member only if the parent is a member and the child has
                        // its own experiment item. For example, a Member parent with a child
                        // lacking an item gives the child NotMember, and a NotMember parent gives
                        // every child NotMember.
                        if (!membershipValue.Equals(DeviceMembershipValue.NotMember) &&
                            !projectExperimentHelper.IsMPMemberInExperiment(child))
                        {
                            childMembership = DeviceMembershipValue.NotMember;
                        }
                        if (child is IPlatformProperties childProperties)
                        {
                            childProperties.SetProperty(PlatformProperty.PlatformProjectExperimentMembership,
                                childMembership);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets the icon offset.
        /// </summary>
        /// <returns>returns the icon offset</returns>
        private int GetIconOffset()
        {
            var iconOffset = 0;
            // Without a PlatformIcons feature that is an IPlatformIconProvider, the offset is 0
            // and node icon indices are used unchanged.
            if (FeatureManager.GetFeature("PlatformIcons") is IPlatformIconProvider iconProvider)
            {
                iconOffset = iconProvider.IconOffset;
            }
            return iconOffset;
        }

        /// <summary>
        /// Gets the state icon offset.
        /// </summary>
        /// <returns>returns the state icon offset</returns>
        private int GetStateIconOffset()
        {
            var stateIconOffset = 0;
            if (FeatureManager.GetFeature("PlatformIcons") is IPlatformIconProvider iconProvider)
            {
                stateIconOffset = iconProvider.StateIconOffset;
            }
            return stateIconOffset;
        }

        /// <inheritdoc />
        public override bool Create(object featureManager, object configuration)
        {
            // The base must be created first, because FeatureManager is used below.
            if (base.Create(featureManager, configuration) == false)
            {
                return false;
            }

            // Each Create starts with an empty platform table.
            ExperimentPlatforms = [];

            nameServer = new ExperimentNameServer(FeatureManager);

            // Without component state events, Create returns false after the base was created and
            // the name server was set. In that case no services are registered and the
            // configuration flag is not stored.
            if (FeatureManager is IComponentStateEvents stateEvents)
            {
                stateEvents.OnConnectToOtherComponents += poStates_OnConnectToOtherComponents;
                stateEvents.OnRemoveComponentConnections += poStates_OnRemoveComponentConnections;
            }
            else
            {
                return false;
            }

            // Defaults to configurable when no IDSFeatureManager service is registered.
            var pmConfigurable = true;

            var serviceProvider = TypeFactoryHelper.ServiceProvider;
            serviceProvider.RegisterService(this, typeof(IExperimentPlatformAccess).GUID);
            serviceProvider.RegisterService(this, typeof(IExperimentPlatformCOMAccess).GUID);
            serviceProvider.RegisterService(this, typeof(IPlatformNameProvider).GUID);

            if (serviceProvider.GetService(typeof(IDSFeatureManager).GUID) is IDSFeatureManager dsFeatureManager)
            {
                // The feature value must be a boxed bool; null or any other type makes this cast
                // throw.
                pmConfigurable = (bool)dsFeatureManager.GetFeatureValue("PlatformManagement.ConfigurePlatforms");
            }

            // Stored in the app domain as a two-element array: the configurable flag, then the
            // not-allowed message.
            AppDomain.CurrentDomain.SetData(appDataConfigurationAllowed, new object[] { pmConfigurable, Resources.IDS_NOT_ALLOWED });

            return true;
        }
    }
}
