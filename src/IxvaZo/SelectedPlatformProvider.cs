using torneTec.Common.MessageHandler.MessageWrapper;
using torneTec.ControlDeskSequenceController.Enums;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.ExceptionLogger;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using torneTec.Common.Foundation.Misc;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.Foundation.Utils;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums;
using torneTec.ProjectExperimentInternalLib5;
using NLog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    /// <summary>
    /// Instances of this class track which platform in the currently active experiment is currently selected in
    /// IxvaZo.
    /// </summary>
    /// <remarks>
    /// This stores the name of the currently selected platform revision (in selectedPlatform): depending
    /// on the selection, it might be a string representation of a VarDescPlatform, MpMember or MpGroup.
    /// We can never store a platform object itself, since these expire with each data extraction and we can
    /// (almost) never guarantee that we can do a new data extraction just in order to get a current one. Also,
    /// by storing the name, we can identify/restore the selected platform in a different/new experiment.
    /// </remarks>
    public sealed class SelectedPlatformProvider : FeatureProviderBase, IXDeskCommand, ISelectedPlatformProvider, ISelectPlatformNode, ICSCClientIdentity
    {
        // Name of this instance
        private string moduleName = "SelectedPlatformProvider";

        // App variables
        private string platformApplicationVariable = "device";
        private string platformVarDescVariable = "revision";
        /// <summary>
        /// Written to both application variables when no platform resolves or it has no string
        /// description.
        /// </summary>
        private string noPlatform = "-";

        // List of event sinks connected to navigator item evts
        private ArrayList navigatorItemEventSinks = new ArrayList();

        // Contains the name of the currently selected platform revision
        private string selectedPlatform = string.Empty;

        /// <summary>
        /// Receives the item-changed calls of every advised sink.
        /// </summary>
        private PlatformCheckboxProvider checkboxProvider = new PlatformCheckboxProvider();

        private IMessageWrapper msgWrapper;

        // Flag to lock navigator item selection although timing is not supported by ControlDesk API
        private bool lockNavigatorItemSelection;

        // Logger
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Event that occurs when the selected platform has changed.
        /// </summary>
        public event SelectedPlatformChangedHandler SelectedPlatformChanged;

        /// <summary>
        /// Event that occurs when the user has selected a platform.
        /// </summary>
        public event PlatformSelectedHandler PlatformSelected;

        #region 1. Constructor

        /// <summary>
        /// Initializes a new instance of the SelectedPlatformProvider class.
        /// </summary>
        public SelectedPlatformProvider()
        {
        }

        #endregion

        #region 2. Functions / Methods

        #region Project Experiment helper methods

        /// <summary>
        /// Gets the &lt;ProjectExperiment&gt; helper interface
        /// </summary>
        private IProjectExperimentHelper ProjectExperimentHelper
        {
            // Looked up on every access and may be null, so every use checks it first.
            get { return FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport) as IProjectExperimentHelper; }
        }

        /// <summary>
        /// Gets called whenever an item in the project navigator gets clicked.
        /// </summary>
        /// <param name="navItem">the new selected navigator item.</param>
        /// <param name="selectedCount">count of selected items</param>
        private void ItemSelected(object navItem, int selectedCount)
        {
            // Only a single selection is handled; a click that selects several items changes
            // nothing.
            if ((selectedCount == 1) && (ProjectExperimentHelper != null))
            {
                // is MpMember
                if (ProjectExperimentHelper.IsMpMemberItem(navItem))
                {
                    // get the corresponding MpMember
                    IPlatformObject mpMember = ProjectExperimentHelper.GetCorrespondingPlatformObject(navItem);
                    // For an MpMember the platform type passed on is empty. OnSetSelectedPlatform
                    // replaces only null with "Device", so PlatformSelected reports an empty type,
                    // and the member name is turned into its group name there.
                    if (mpMember != null)
                    {
                        // set the selected object in the XGrid to the MpMember.
                        IXGridProvider xgridProvider = FeatureManager.GetFeature("XGridProvider") as IXGridProvider;
                        // Without the grid feature the grid update is skipped, but the selection
                        // is still set.
                        if (xgridProvider != null)
                        {
                            xgridProvider.SetSelectedObject(mpMember, "Device");
                        }

                        // Set the new platform name.
                        string newPlatformName = mpMember.PoExperimentName;

                        // set platform selection.
                        // we do this here manually since the platform selection can *never* be based on the MpMember node in the project navigator
                        SetSelectedPlatform(mpMember.PoExperimentName, string.Empty, SelectionChangedOriginator.ProjectExperimentSupport);
                    }
                }
                // is MpMember or standard platform revision
                else if (ProjectExperimentHelper.IsPlatformItem(navItem))
                {
                    // get the corresponding platform revision
                    IPlatformObject platform = ProjectExperimentHelper.GetCorrespondingPlatformObject(navItem);
                    if (platform != null)
                    {
                        // Set the selected object in the XGrid to the platform.
                        IXGridProvider xgridProvider = FeatureManager.GetFeature("XGridProvider") as IXGridProvider;
                        if (xgridProvider != null)
                        {
                            xgridProvider.SetSelectedObject(platform, "Device");
                        }

                        // Set the new platform name.
                        string newPlatformName = platform.PoExperimentName;

                        // set platform selection.
                        // we do this here manually, since the platform selection can *never* be based on the platform node in the project navigator
                        SetSelectedPlatform(newPlatformName, "Device", SelectionChangedOriginator.ProjectExperimentSupport);
                    }
                }
            }
        }

        /// <summary>
        /// Advises the event sinks of the child platforms of the given platform group.
        /// </summary>
        /// <param name="parentPlatform">the parent platform group</param>
        /// <param name="fromProject">Set this to true if you want to adivise the project MP sinks. The default is false (get experiment MP sinks).</param>
        private void AdvisePlatformGroupNavigatorItemEvents(IPlatformObject parentPlatform, bool fromProject)
        {
            if (ProjectExperimentHelper != null)
            {
                IPlatformGroup parentRevision = parentPlatform as IPlatformGroup;
                if (parentRevision != null)
                {
                    foreach (IPlatformObject childPlatform in parentRevision.GetChildren())
                    {
                        // true asks for the MP sink of each child.
                        INavigatorItemSupportEvents newItemEventSink = ProjectExperimentHelper.GetNewNavigatorEventsObject(childPlatform, true, fromProject);
                        if (newItemEventSink != null)
                        {
                            newItemEventSink.Advise();
                            AdviseNavigatorItemEvents(newItemEventSink);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unadvises the event sinks of the child platforms of the given platform group.
        /// </summary>
        /// <param name="parentPlatform">the parent platform group</param>
        /// <param name="fromProject">Set this to true if you want to unadivise the project MP sinks. The default is false (get experiment MP sinks).</param>
        private void UnadvisePlatformGroupNavigatorItemEvents(IPlatformObject parentPlatform, bool fromProject)
        {
            if (ProjectExperimentHelper != null)
            {
                IPlatformGroup parentRevision = parentPlatform as IPlatformGroup;
                if (parentRevision != null)
                {
                    // Each child's sink is found through its MpMember item; a child without one is
                    // skipped.
                    foreach (IPlatformObject childRevision in parentRevision.GetChildren())
                    {
                        // get the corresponding MP member for this platform object
                        object navigatorItem = ProjectExperimentHelper.GetCorrespondingMpMemberItem(childRevision, fromProject);

                        // Try to find the sink object for the item.
                        if (navigatorItem != null)
                        {
                            UnadviseNavigatorItemEvents(navigatorItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Advises an event sink and places it in the list.
        /// </summary>
        /// <param name="navItemEvents">the new item event sink.</param>
        private void AdviseNavigatorItemEvents(INavigatorItemSupportEvents navItemEvents)
        {
            bool noAdvise = false;
            // try to find the sink
            // if it's already in the list, note it in the flag
            foreach (object sinkObject in navigatorItemEventSinks)
            {
                // The loop does not stop at a match. A sink counts as already present if any
                // stored sink has an equal RelatedItem, so each navigator item has at most one
                // sink in the list.
                noAdvise |= navItemEvents.RelatedItem.Equals(((INavigatorItemSupportEvents)sinkObject).RelatedItem);
            }

            // if not, set the function delegate and connect
            if (!noAdvise)
            {
                // A sink whose Advise fails is neither stored nor given handlers. A duplicate is
                // dropped without this Advise call.
                bool success = navItemEvents.Advise();
                if (success)
                {
                    // Handlers are set only after a successful Advise. The sink is kept so it can
                    // be found and unadvised later by its RelatedItem.
                    navItemEvents.ItemSelectedFunctor = new ItemSelectedHandler(ItemSelected);
                    navigatorItemEventSinks.Add(navItemEvents);
                    navItemEvents.ItemChangedFunctor = new ItemChangedHandler(peItemEventProvider_OnItemChanged);
                }
            }
        }

        /// <summary>
        /// Handles the OnItemChanged event.
        /// </summary>
        /// <param name="item">the changed item.</param>
        /// <param name="property">the changed property.</param>
        private void peItemEventProvider_OnItemChanged(object item, string property)
        {
            checkboxProvider.OnItemChanged(item, property);
        }

        /// <summary>
        /// Unavises all event sinks contained in the list, and removes them from there.
        /// </summary>
        private void UnadviseNavigatorItemEvents()
        {
            // The list is cleared after the loop, because an ArrayList cannot be changed while it
            // is being enumerated.
            foreach (object o in navigatorItemEventSinks)
            {
                ((INavigatorItemSupportEvents)o).Unadvise();
            }

            // after unadvising remove all
            navigatorItemEventSinks.Clear();
        }

        /// <summary>
        /// Unadvises the event sink for the given platform object
        /// </summary>
        /// <param name="platformItem">the platform item (e.g. navitaor item)</param>
        private void UnadviseNavigatorItemEvents(object platformItem)
        {
            INavigatorItemSupportEvents itemEvtsToRemove = null;

            foreach (object o in navigatorItemEventSinks)
            {
                // Only the first sink with a matching RelatedItem is removed; the duplicate check
                // on advising keeps it the only one.
                if (((INavigatorItemSupportEvents)o).RelatedItem.Equals(platformItem))
                {
                    itemEvtsToRemove = o as INavigatorItemSupportEvents;
                    break;
                }
            }

            // remove the object's entry
            if (itemEvtsToRemove != null)
            {
                itemEvtsToRemove.Unadvise();
                navigatorItemEventSinks.Remove(itemEvtsToRemove);
            }
        }
        #endregion

        /// <summary>
        /// Updates the application variables
        /// </summary>
        private void UpdateApplicationVariables()
        {
            // Without the component service neither variable is written, and both keep their
            // previous values.
            IComponentServices compService = TypeFactoryHelper.ServiceProvider.GetService(typeof(IComponentServices).GUID) as IComponentServices;
            if (compService != null)
            {
                // get the platform
                IPlatformObject platform = PlatformHelper.GetPlatformObjectFromExperiment(selectedPlatform);
                // platform is null
                if (platform == null)
                {
                    // Both variables show "-" when the stored name does not resolve to a platform
                    // in the experiment.
                    compService.SetApplicationVariable(platformApplicationVariable, noPlatform);
                    compService.SetApplicationVariable(platformVarDescVariable, noPlatform);
                }
                    // platform is not null
                else
                {
                    // set name to application variable
                    compService.SetApplicationVariable(platformApplicationVariable, platform.PoExperimentName);

                    // set description to application variable
                    object description;
                    ((IPlatformProperties)platform).GetProperty(PlatformProperty.PoDescription, out description);
                    // A missing description, or one that is not a string, is written as "-".
                    if (description is string)
                    {
                        compService.SetApplicationVariable(platformVarDescVariable, (string)description);
                    }
                    else
                    {
                        compService.SetApplicationVariable(platformVarDescVariable, noPlatform);
                    }
                }
            }
        }

        #region IPlatformObjectAssociatedFeature Members

        /// <summary>
        /// Creates the feature provider
        /// </summary>
        /// <param name="featureManager">the postlfight object model manager</param>
        /// <param name="configuration">the configuration object.</param>
        /// <returns>true, if the feature provider could be created</returns>
        public override bool Create(object featureManager, object configuration)
        {
            if (!base.Create(featureManager, configuration))
            {
                return false;
            }

            msgWrapper = MessageWrapperFactory(PlatformManagementConstants.s_PlatformManagement, SubModuleNumber, moduleName);

            IComponentStateEvents componentStates = FeatureManager as IComponentStateEvents;
            if (componentStates != null)
            {
                // Create only hooks these two lifecycle events. Wiring to other features happens
                // in the connect handler.
                componentStates.OnConnectToOtherComponents += new EventHandler<ComponentStateEventArgs>(this.poStates_OnConnectToOtherComponents);
                componentStates.OnRemoveComponentConnections += new EventHandler<ComponentStateEventArgs>(this.poStates_OnRemoveComponentConnections);
            }

            // The direct cast requires featureManager to be an IFeatureManager.
            checkboxProvider.Create((IFeatureManager)featureManager);

            return true;
        }

        /// <summary>
        /// Verifies the configuration of the feature provider.
        /// </summary>
        /// <returns>0 on success, error code otherwise</returns>
        public override long VerifyConfiguration()
        {
            if (base.VerifyConfiguration() != 0L)
            {
                // Any nonzero result from the base check is reported as 2; the base error code is
                // not passed on.
                return 2L;
            }

            return 0L;
        }
        #endregion

        #region FeatureProviderBase Required properties

        /// <summary>
        /// Gets the submodule number of the component
        /// </summary>
        protected override int SubModuleNumber
        {
            // int.Parse throws if the resource text is not an integer. It runs on every access.
            get { return int.Parse(Properties.Resources.IDS_SUBMODULENUMBER); }
        }
        #endregion

        #region Component State Handlers

        /// <summary>
        /// Handles the OnConnectToOtherComponents event.
        /// </summary>
        /// <param name="sender">the invoker</param>
        /// <param name="e">the event args</param>
        internal void poStates_OnConnectToOtherComponents(object sender, ComponentStateEventArgs e)
        {
            try
            {
                // Subscribing to its own event lets every selection change update the navigator
                // and the application variables. It is removed in
                // poStates_OnRemoveComponentConnections, so connect and remove must come in pairs,
                // or the handler runs twice.
                this.SelectedPlatformChanged += new SelectedPlatformChangedHandler(this.SelectedPlatformProvider_SelectedPlatformChanged);

                // register at the command manager
                ICommandManager cmdManager = FeatureManager.Coordinator.CommandManager as ICommandManager;
                if (cmdManager != null)
                {
                    cmdManager.Register(CommandId.SELECTED_PLATFORM_PROVIDER, this);
                }

                // get feature provider object
                IAddPlatformProvider addPlatformProvider = FeatureManager.GetFeature("AddPlatform") as IAddPlatformProvider;

                if (addPlatformProvider != null)
                {
                    addPlatformProvider.PlatformAddedToExperiment += new AddPlatformEventHandler(this.addPlatformProvider_PlatformAddedToExperiment);
                    addPlatformProvider.PlatformRemovedFromExperiment += new RemovePlatformEventHandler(this.addPlatformProvider_PlatformRemovedFromExperiment);
                }

                // get ipowner
                IProjectExperimentSupportEvents peSinkObject = FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport) as IProjectExperimentSupportEvents;
                if (peSinkObject != null)
                {
                    peSinkObject.OnGainFocus += new OnFocusEventHandler(projectExperimentEvents_OnGainFocus);
                }

                // Sets both application variables from the current selection before the provider
                // is offered as a service.
                UpdateApplicationVariables();

                // register the SelectedPlatformProvider as service
                TypeFactoryHelper.ServiceProvider.RegisterService(this, typeof(ISelectedPlatformProvider).GUID);

                registerAtSequenceController();
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed. The steps after the failing one are
                // skipped, so the provider can be left partly connected.
                UnexpectedExceptionLogFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType?.Name)
                    .Error(ex);
            }
        }

        /// <summary>
        /// Handles the OnRemoveComponentConnections event.
        /// </summary>
        /// <param name="sender">the invoker</param>
        /// <param name="e">the event args</param>
        internal void poStates_OnRemoveComponentConnections(object sender, ComponentStateEventArgs e)
        {
            try
            {
                // unregister the PlatformProvider as service
                TypeFactoryHelper.ServiceProvider.UnregisterService(typeof(ISelectedPlatformProvider).GUID);

                this.SelectedPlatformChanged -= new SelectedPlatformChangedHandler(this.SelectedPlatformProvider_SelectedPlatformChanged);

                // unregister from the command manager
                ICommandManager cmdManager = FeatureManager.Coordinator.CommandManager as ICommandManager;
                if (cmdManager != null)
                {
                    cmdManager.Unregister(CommandId.SELECTED_PLATFORM_PROVIDER, this);
                }

                // get feature provider object
                IAddPlatformProvider addPlatformProvider = FeatureManager.GetFeature("AddPlatform") as IAddPlatformProvider;


                if (addPlatformProvider != null)
                {
                    addPlatformProvider.PlatformAddedToExperiment -= new AddPlatformEventHandler(this.addPlatformProvider_PlatformAddedToExperiment);
                    addPlatformProvider.PlatformRemovedFromExperiment -= new RemovePlatformEventHandler(this.addPlatformProvider_PlatformRemovedFromExperiment);
                }

                // get ipowner
                IProjectExperimentSupportEvents peSinkObject =
                  FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport) as IProjectExperimentSupportEvents;
                if (peSinkObject != null)
                {
                    peSinkObject.OnGainFocus -= new OnFocusEventHandler(projectExperimentEvents_OnGainFocus);
                }

                unregisterFromSequenceController();


            }
            catch (Exception ex)
            {
                UnexpectedExceptionLogFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType?.Name)
                    .Error(ex);
            }

            // Reset outside the try, so it is cleared even when a teardown step throws.
            lastSelectedPlatformNode = null;
        }

        /// <summary>
        /// Handles the gain of focus for the controldesk project experiment.
        /// </summary>
        /// <param name="e">the focus event arguments.</param>
        private void projectExperimentEvents_OnGainFocus(FocusEventArgs e)
        {
            IXGridProvider xgridProvider = FeatureManager.GetFeature("XGridProvider") as IXGridProvider;
            if (xgridProvider != null)
            {
                // Every path through this loop either breaks or returns, so only the first
                // selected item is ever examined.
                foreach (object item in e.SelectedItems)
                {
                    if (ProjectExperimentHelper == null)
                    {
                        break;
                    }

                    // Is an ExperimentForms instance
                    ProjectExperimentInternalLib5.IDSNavigatorItem4 navigatorItem = item as ProjectExperimentInternalLib5.IDSNavigatorItem4;


                    // Type is a short, so the enum value is converted before the comparison.
                    if ((navigatorItem != null) && (navigatorItem.Type == Convert.ToInt16(DSNavigatorItemType.DSExperimentForms)))
                    {
                        IExperimentNode experiment = PlatformHelper.GetExperimentNodeFromNavigatorItem(navigatorItem);
                        // The current ApplicationProperties is terminated before Instance is used
                        // to bind the experiment of the focused forms node.
                        ApplicationProperties.Terminate();
                        ApplicationProperties.Instance.SetApplication(experiment);


                        IXGridProvider experimentXGridProvider = FeatureManager.GetFeature("XGridProvider") as IXGridProvider;
                        if (experimentXGridProvider == null)
                        {
                            break;
                        }
                        experimentXGridProvider.SetSelectedObject(ApplicationProperties.Instance, "Device");
                        return;
                    }

                    IPlatformObject platform = ProjectExperimentHelper.GetCorrespondingPlatformObject(item);
                    if (platform == null)
                    {
                        break;
                    }

                    // Set the selected object in the XGrid to the platform.
                    xgridProvider.SetSelectedObject(platform, "Device");

                    return;
                }
            }
        }

        /// <summary>
        /// Handles the internal SelectedPlatformChanged event of SelectedPlatformProvider
        /// </summary>
        /// <param name="sender">the object that invoked the sent.</param>
        /// <param name="e">the event args</param>
        private void SelectedPlatformProvider_SelectedPlatformChanged(object sender, SelectedPlatformChangedEventArgs e)
        { 
            // update the project navigator only if the event is not originated by the project experiment support
            // and locking of navigator item selection is not enforced
            bool updateProjectNavigator = (e.Originator != SelectionChangedOriginator.ProjectExperimentSupport) &&
                                          !lockNavigatorItemSelection;


            // If the name no longer resolves to a platform, the navigator is left as it is, but
            // the application variables below are still refreshed.
            IPlatformObject po = PlatformHelper.GetPlatformObjectFromExperiment(e.CurrentlySelectedPlatform);
            if (po != null)
            {
                // select navigator item
                if (updateProjectNavigator)
                {
                    // Changes raised by ItemSelected and by loading an experiment carry the
                    // ProjectExperimentSupport originator, so they never re-select a navigator
                    // item here. The stand-alone item is tried first. The multiport member item
                    // (second argument true) is tried only when there is none and the platform is
                    // still in the experiment.
                    if (ProjectExperimentHelper != null)
                    {
                        // search for stand alone device item first
                        object navigatorItem = ProjectExperimentHelper.GetCorrespondingPlatformItem(po, false);

                        // item found?
                        if (navigatorItem != null)
                        {
                            ProjectExperimentHelper.SelectNavigatorItem(navigatorItem);
                        }
                        // stand alone device item not found
                        // maybe multiport member?
                        else if (ProjectExperimentHelper.IsPlatformInExperiment(po))
                        {
                            navigatorItem = ProjectExperimentHelper.GetCorrespondingPlatformItem(po, true);

                            // item found?
                            if (navigatorItem != null)
                            {
                                ProjectExperimentHelper.SelectNavigatorItem(navigatorItem);
                            }
                        }
                    }
                }
            }

            UpdateApplicationVariables();
        }

        /// <summary>
        /// Event handler for platform added event.
        /// </summary>
        /// <param name="e">the event args</param>
        private void addPlatformProvider_PlatformAddedToExperiment(PlatformObjectEventArgs e)
        {
            // case 1: single platform has been added to experiment
            if (e.Reason == PlatformObjectEventArgs.EventReason.PlatformAdded)
            {
                if (ProjectExperimentHelper != null)
                {
                    // A single platform gets a stand-alone sink (both arguments false).
                    INavigatorItemSupportEvents newPlatformItemSink = ProjectExperimentHelper.GetNewNavigatorEventsObject(e.PlatformObject, false, false);
                    if (newPlatformItemSink != null)
                    {
                        AdviseNavigatorItemEvents(newPlatformItemSink);
                    }
                }
            }
            // case 2: platform group has been added to experiment
            else if (e.Reason == PlatformObjectEventArgs.EventReason.PlatformGroupAdded)
            {
                // For a group, the root platform comes from e.Tag, not from e.PlatformObject, and
                // only the root's MP sink is advised here.
                IPlatformObject mpRootPlatform = e.Tag as IPlatformObject;

                if (mpRootPlatform != null && ProjectExperimentHelper != null)
                {
                    INavigatorItemSupportEvents newMpItemSink = ProjectExperimentHelper.GetNewNavigatorEventsObject(mpRootPlatform, true, false);
                    if (newMpItemSink != null)
                    {
                        AdviseNavigatorItemEvents(newMpItemSink);
                    }
                }
            }

        }

        /// <summary>
        /// Event handler for platform removed event.
        /// </summary>
        /// <param name="e">event args</param>
        private void addPlatformProvider_PlatformRemovedFromExperiment(PlatformObjectEventArgs e)
        {
            try
            {

                // preserve selected revision in case of an undock operation
                string newSelection = selectedPlatform;

                // case 1: single platform has been removed from experiment
                if (e.Reason == PlatformObjectEventArgs.EventReason.PlatformRemoved)
                {
                    // e.Tag is matched against each stored sink's RelatedItem.
                    UnadviseNavigatorItemEvents(e.Tag);

                    // if the currently selected platform is removed from experiment
                    // it is necessary to update the application objects
                    if (ProjectExperimentHelper != null)
                    {
                        // Compared case-insensitively in the current culture, the same rule
                        // OnSetSelectedPlatform uses for names.
                        if (newSelection.Equals(e.PlatformObject.PoExperimentName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            IPlatformObject platformRevision = null;

                            List<IPlatformObject> poList = ProjectExperimentHelper.GetAllPlatformObjectsFromActiveExperiment();
                            // A replacement is taken from the project only when the experiment
                            // holds no platforms at all. If the experiment lists just the removed
                            // platform, no other is found and newSelection becomes an empty
                            // string.
                            if (poList.Count > 0)
                            {
                                foreach (IPlatformObject l_po in poList)
                                {
                                    if (!l_po.PoExperimentName.Equals(e.PlatformObject.PoExperimentName, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        platformRevision = l_po;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                poList = ProjectExperimentHelper.GetAllPlatformObjectsFromActiveProject();
                                if (poList.Count > 0)
                                {
                                    foreach (IPlatformObject l_po in poList)
                                    {
                                        if (!l_po.PoExperimentName.Equals(e.PlatformObject.PoExperimentName, StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            platformRevision = l_po;
                                            break;
                                        }
                                    }
                                }
                            }

                            newSelection = (platformRevision == null) ? string.Empty : platformRevision.PoExperimentName;

                            SetSelectedPlatform(newSelection, "Device", SelectionChangedOriginator.Other);
                        }
                    }

                }
                // case 2: platform group has been removed from experiment
                else if (e.Reason == PlatformObjectEventArgs.EventReason.PlatformGroupRemoved)
                {
                    if (ProjectExperimentHelper != null)
                    {
                        object navigatorItem = ProjectExperimentHelper.GetCorrespondingMpMemberItem(e.PlatformObject, false);

                        UnadviseNavigatorItemEvents(navigatorItem);
                        // if the currently selected platform is removed from experiment
                        // it is necessary to update the application objects
                        // In this case, after the removal of the multiport platform the 
                        // child platforms will be added to the experiment as standard
                        // platform objects. Therefore, the selected platform
                        // will be the first child platform of the multiport platform.
                        // so there is no need to update.
                    }
                }
            }
            catch (NullReferenceException nre)
            {
                // Only null references and COM failures are logged and swallowed here; any other
                // exception reaches the code that raised the event.
                UnexpectedExceptionLogFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType?.Name)
                   .Error(nre);
            }
            catch (COMException ce)
            {
                UnexpectedExceptionLogFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType?.Name)
                  .Error(ce);
            }
        }

        /// <summary>
        /// Removes all Combobox items that are currently available in Controldesk
        /// </summary>
        private void RemoveAllComboBoxItems()
        {
            UnadviseNavigatorItemEvents();
            SetSelectedPlatform(string.Empty, "Device", SelectionChangedOriginator.Other);

            // The variables are refreshed even when SetSelectedPlatform above resolved nothing and
            // so changed nothing.
            UpdateApplicationVariables();
        }

        private void AdviceNavigatorItemEvents(ICSCContext context)
        {
            if (ProjectExperimentHelper != null)
            {
                string platformRevision = null;

                // get platform objects from active experiment
                List<IPlatformObject> platformObjectList = ProjectExperimentHelper.GetAllPlatformObjectsFromActiveExperiment();
                // Every experiment platform is advised, and the first one becomes the selection.
                // The project's first platform is used only when the experiment has none.
                if (platformObjectList.Count > 0)
                {
                    // advice navigator items from experiment
                    foreach (IPlatformObject platformObjectFromExperiment in platformObjectList)
                    {
                        INavigatorItemSupportEvents newItemEventSink = ProjectExperimentHelper.GetNewNavigatorEventsObject(platformObjectFromExperiment, false, false);
                        if (newItemEventSink != null)
                        {
                            AdviseNavigatorItemEvents(newItemEventSink);
                        }
                    }
                    // set platform revision
                    platformRevision = platformObjectList[0].PoExperimentName;
                }

                // get platform objects from active project
                platformObjectList = ProjectExperimentHelper.GetAllPlatformObjectsFromActiveProject();
                // select platform revision
                if (platformObjectList.Count > 0 && platformRevision == null)
                {
                    platformRevision = platformObjectList[0].PoExperimentName;
                }

                if (platformRevision != null)
                {
                    // The stored name is cleared when it equals the new choice, so that
                    // OnSetSelectedPlatform sees a change and raises SelectedPlatformChanged.
                    // After an experiment loads, the name can be the same while the platform
                    // objects behind it are new. Example: "Dev1" is stored and the first platform
                    // is "DEV1", so the name is cleared and the event fires with an empty former
                    // selection.
                    if (platformRevision.Equals(selectedPlatform, StringComparison.CurrentCultureIgnoreCase))
                    {
                        selectedPlatform = string.Empty;
                    }

                    // The ProjectExperimentSupport originator keeps SelectedPlatformChanged from
                    // re-selecting a navigator item for this change.
                    SetSelectedPlatform(platformRevision, "Device", SelectionChangedOriginator.ProjectExperimentSupport);
                }
                else
                {
                    // With no platform in either the experiment or the project, only the variables
                    // are refreshed and the stored name is kept.
                    UpdateApplicationVariables();
                }
            }
        }
        private void UnadviceNavigatorItemEvents(ICSCContext context)
        {
            // remove the navigatoritems from navigatorItemEventSinks
            // clear the comboboxItems
            string platformRevision = selectedPlatform; // NXRDB00032076
            bool revisionFound = false;             // NXRDB00032076

            if (ProjectExperimentHelper != null)
            {
                foreach (IPlatformObject platformObjectFromExperiment in ProjectExperimentHelper.GetAllPlatformObjectsFromActiveExperiment())
                {
                    revisionFound |= platformObjectFromExperiment.PoExperimentName.Equals(platformRevision, StringComparison.CurrentCultureIgnoreCase); // NXRDB00032076
                    object navigatorItem = ProjectExperimentHelper.GetCorrespondingPlatformItem(platformObjectFromExperiment, false);
                    if (navigatorItem != null)
                    {
                        UnadviseNavigatorItemEvents(navigatorItem);
                    }
                }

                if (revisionFound)
                {
                    List<IPlatformObject> platformObjectList = ProjectExperimentHelper.GetAllPlatformObjectsFromActiveProject(); // NXRDB00032076
                    if (platformObjectList != null && platformObjectList.Count > 0)                                              // NXRDB00032076
                    {
                        SetSelectedPlatform(platformObjectList[0].PoExperimentName, "Device", SelectionChangedOriginator.Other); // NXRDB00032076
                    }
                }
            }
        }

        private void HandleProjectClosed(ICSCContext context)
        {
            // Navigator Items must not be unadvised here, because there shouldn't exists any navigatoritem anymore.
            RemoveAllComboBoxItems();
        }
        #endregion

        #region IIxvazoCommand Members

        /// <summary>
        /// Handles the commands that correspond to the SelectPlatformProvider
        /// </summary>
        /// <param name="itemId">the item that raised the event.</param>
        public void OnCommand(int itemId)
        {
        }

        /// <summary>
        /// Handles the status of the commands that correspond to this provider.
        /// </summary>
        /// <param name="itemId">the id of the item we are interested in</param>
        /// <param name="itemEnable">the item's enabled/disabled state</param>
        /// <param name="itemCheck">the item's checked state</param>
        /// <param name="itemRadio">the item's radio state</param>
        /// <param name="itemText">the item's text state</param>
        public void OnUpdateCommandUi(int itemId, out bool itemEnable, out int itemCheck, out bool itemRadio, out string itemText)
        {
            // Every out parameter is assigned on both paths; only this provider's own command is
            // reported as enabled.
            if (itemId == (int)CommandId.SELECTED_PLATFORM_PROVIDER)
            {
                itemEnable = true;
                itemCheck = 0;
                itemRadio = false;
                itemText = string.Empty;
                return;
            }
            else
            {
                itemEnable = false;
                itemCheck = 0;
                itemRadio = false;
                itemText = string.Empty;
            }
        }
        #endregion

        #region ISelectedPlatformProvider Members

        /// <summary>
        /// Gets the name of the currently selected platform.
        /// </summary>
        /// <returns>a string containing the currently selected platform</returns>
        public string GetSelectedPlatform()
        {
            return selectedPlatform;
        }

        /// <summary>
        /// Sets the selected platform.
        /// </summary>
        /// <param name="platformName">the name of the platform to set.</param>
        /// <param name="platformType">the type of the platform to set.</param>
        /// <param name="originator">the originator of the selection event.</param>
        /// <remarks>
        /// The platformName is the platform revision string of the VarDescPlatform, MpMember or MpGroup that should be set.
        /// In order to prevent synchronization issues, we *expect* MpMembers and MpGroups not to be set directly, and convert
        /// them to a MpGroup revision string (which is equivalent to the VarDescPlatform's revision string). However, we
        /// also check for a VarDesc revision string just to make sure.
        /// </remarks>
        public void SetSelectedPlatform(string platformName, string platformType, SelectionChangedOriginator originator)
        {
            // An empty name clears the selection. Any other name that does not resolve to a platform
            // object in the experiment does nothing at all. The stored selection stays, and neither
            // SelectedPlatformChanged nor PlatformSelected is raised.
            IPlatformObject platformObject = PlatformHelper.GetPlatformObjectFromExperiment(platformName);
            if (platformObject != null || platformName == string.Empty)
            {
                IPlatformNodes platformNode = platformObject as IPlatformNodes;
                IPlatformNode node = null;
                if (platformNode != null)
                {
                    IPlatformTree platformTree = platformNode.PlatformTree;
                    if(platformTree != null)
                    {
                        IForest<object> forest = platformTree.Forest as IForest<object>;
                        if (forest != null)
                        {
                            foreach (var topNode in forest.TopNodes)
                            {
                                // The first node, in top-node order, whose Type equals
                                // platformType is taken. If none matches, or the tree is not an
                                // IForest<object>, node stays null.
                                if(EnumerationHelper.FindRecursive(topNode as IPlatformNode, (aNode) => aNode.Type == platformType, out node))
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                OnSetSelectedPlatform(platformName, platformType, node, this.lastSelectedPlatformNode, originator);
            }
        }

        private void OnSetSelectedPlatform(string platformName, string platformType, IPlatformNode newSelectedNode, 
                                           IPlatformNode lastSelectedNode, SelectionChangedOriginator originator)
        {
            if (platformName == null)
            {
                throw new ArgumentNullException("platformName");
            }

            if (platformType == null)
            {
                // Only null is replaced by "Device"; an empty type is passed on as it is.
                platformType = "Device";
            }

            // Store the last selected platform.
            string lastSelectedPlatform = selectedPlatform;
            SelectedPlatformChangedEventArgs e = null;

            // PlatformSelected carries the name as passed in, while SelectedPlatformChanged below
            // carries it after an MpMember has been turned into its MpGroup name. Example: member
            // "M1" of group "G" gives PlatformSelected "M1" and SelectedPlatformChanged "G".
            PlatformSelectedEventArgs platformSelectedEA = new PlatformSelectedEventArgs(platformName, originator);
            platformSelectedEA.SelectedPlatformType = platformType;

            // Check for MpMember and convert it to MpGroup revision in order to prevent synchronization issues
            if (PlatformHelper.IsPlatformMpMember(platformName))
            {
                // If no MpGroup parent is found, the member name is kept as it is.
                IPlatformObject platformObject = GetMpParent(platformName);
                if (platformObject != null)
                {
                    platformName = platformObject.PoExperimentName;
                }
            }
            
            e = new SelectedPlatformChangedEventArgs(platformName, originator);
            e.FormerSelectedPlatform = lastSelectedPlatform;
            e.SelectedPlatformType = platformType;

            // Invoke event only if something currently selected is *not* already selected
            if (!(platformName.Equals(lastSelectedPlatform, StringComparison.CurrentCultureIgnoreCase)))
            {
                // Names are compared case-insensitively in the current culture, so "dev1"
                // replacing "Dev1" changes nothing and raises no event.
                selectedPlatform = platformName;

                // Notify all sinks
                if (SelectedPlatformChanged != null)
                {
                    // Handlers run one by one in subscription order. An exception from one skips
                    // the rest and reaches the caller, and by then selectedPlatform has already
                    // been updated.
                    foreach (SelectedPlatformChangedHandler handler in SelectedPlatformChanged.GetInvocationList())
                    {
                        handler(this, e);
                    }
                }
            }

            // PlatformSelected is raised on every resolved call, even when the selection did not
            // change, so selecting the same platform again still notifies.
            if (PlatformSelected != null)
            {
                foreach (PlatformSelectedHandler handler in PlatformSelected.GetInvocationList())
                {
                    handler(this, platformSelectedEA);
                }
            }
        }

        private IPlatformObject GetMpParent(string platformName)
        {
            if (PlatformHelper.GetPlatformObjectFromExperiment(platformName) is IPlatformProperties platformProperties && ProjectExperimentHelper != null)
            {
                platformProperties.GetProperty(PlatformProperty.DeviceMembership, out object deviceMembership);
                bool isMaster = deviceMembership.Equals(DeviceMembershipValue.DEVICE_MASTER);

                var navigatorItem = ProjectExperimentHelper.GetCorrespondingMpMemberItem((IPlatformObject)platformProperties, isMaster);
                if (navigatorItem != null)
                {
                    return ProjectExperimentHelper.GetMpGroupParent(navigatorItem);
                }
            }

            return null;
        }
        #endregion

        #region ISelectPlatformNode Members

        /// <summary>
        /// Set only by SetSelectedPlatformNode and cleared when component connections are removed.
        /// SetSelectedPlatform passes it on as the previous node.
        /// </summary>
        private IPlatformNode lastSelectedPlatformNode = null;

        public event EventHandler<PlatformNodeSelectedEventArgs> PlatformNodeSelected;

        public void GetSelectedPlatformNode(out IPlatformObject po, out IPlatformNode platformNode)
        {
            // The object is resolved from the stored name on every call. Platform objects expire
            // with each data extraction, so none is kept.
            po = PlatformHelper.GetPlatformObjectFromExperiment(selectedPlatform);
            platformNode = lastSelectedPlatformNode;
        }

        public void SetSelectedPlatformNode(IPlatformNode newSelectedNode, IPlatformNode lastSelectedNode, SelectionChangedOriginator originator)
        {
            string platformName = string.Empty;
            string platformType = string.Empty;
            if (newSelectedNode != null)
            {
                platformName = newSelectedNode.PlatformName;
                platformType = newSelectedNode.Type;
            }
            if (PlatformNodeSelected != null)
            {
                PlatformNodeSelectedEventArgs e = new PlatformNodeSelectedEventArgs(newSelectedNode, lastSelectedNode, originator);
                DynamicDelegateInvoker.InvokeEvent<PlatformNodeSelectedEventArgs>(PlatformNodeSelected, this, e);
                // The node is remembered only when there is at least one subscriber, and only
                // after InvokeEvent returns. Handlers that call GetSelectedPlatformNode therefore
                // still see the previous node.
                lastSelectedPlatformNode = newSelectedNode;
            }
        }
        #endregion

        #region ICSCClientIdentity Members

        public string Name
        {
            get { return "SelectPlatformProvider"; }
        }

        private void LockProjectNavigator(ICSCContext context)
        {
            Log.Info("LockProjectNavigator");
            // This flag is set by every Pre step of the registered sequences and cleared by the
            // matching Post step. While it is set, SelectedPlatformChanged leaves the navigator
            // selection alone.
            lockNavigatorItemSelection = true;
        }
        #endregion

        #region Private methods
        private void registerAtSequenceController()
        {
            ISequenceController sequenceController = TypeFactoryHelper.ServiceProvider.GetService(typeof(ISequenceController).GUID) as ISequenceController;
            // Without a sequence controller service nothing is hooked up. The navigator lock is
            // then never set, and later experiment loads are not advised here.
            if (sequenceController != null)
            {
                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsLoadExperiment>(
                    SequenceTypes.LoadExperiment,
                    (ICSCSequenceEventsLoadExperiment sequence) =>
                    {
                        // The lock is held from the Pre step to the Post step of each sequence, so
                        // SelectedPlatformChanged does not move the navigator selection in
                        // between. Experiment platforms are advised during
                        // LoadExperimentNotifyPlatforms, while the lock is held.
                        sequence.PreLoadExperiment += LockProjectNavigator;
                        sequence.LoadExperimentNotifyPlatforms += AdviceNavigatorItemEvents;
                        sequence.PostLoadExperiment += UnlockProjectNavigator;
                    }
                    );

                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsCloseExperiment>(
                   SequenceTypes.CloseExperiment,
                   (ICSCSequenceEventsCloseExperiment sequence) =>
                   {
                       sequence.PreCloseExperiment += LockProjectNavigator;
                       sequence.CloseExperimentNotifyPlatforms += UnadviceNavigatorItemEvents;
                       sequence.PostCloseExperiment += UnlockProjectNavigator;
                   }
                   );

                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsLoadProject>(
                    SequenceTypes.LoadProject,
                    (ICSCSequenceEventsLoadProject sequence) =>
                    {
                        sequence.PreLoadProject += LockProjectNavigator;
                        sequence.PostLoadProject += UnlockProjectNavigator;
                    }
                    );

                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsCloseProject>(
                    SequenceTypes.CloseProject,
                    (ICSCSequenceEventsCloseProject sequence) =>
                    {
                        sequence.PreCloseProject += LockProjectNavigator;
                        // Both handlers sit on PreCloseProject. With handlers run in subscription
                        // order, the lock is set and cleared again within that one step, and
                        // ApplicationProperties is released before the project closes.
                        sequence.PreCloseProject += ReleaseApplicationPropertiesAndUnlockProjectNavigator;
                        sequence.PostCloseProject += HandleProjectClosed;
                        sequence.PostCloseProject += UnlockProjectNavigator;
                    }
                    );
            }
        }

        private void ReleaseApplicationPropertiesAndUnlockProjectNavigator(ICSCContext context)
        {
            // Release the application properties
            ApplicationProperties.Terminate();

            // And unlock timing.
            UnlockProjectNavigator(context);
        }

        private void UnlockProjectNavigator(ICSCContext context)
        {
            Log.Info("UnlockProjectNavigator");
            lockNavigatorItemSelection = false;
        }

        /// <summary>
        /// Each removal mirrors a subscription in registerAtSequenceController. A handler added
        /// there but not removed here stays attached after disconnect.
        /// </summary>
        private void unregisterFromSequenceController()
        {
            ISequenceController sequenceController = TypeFactoryHelper.ServiceProvider.GetService(typeof(ISequenceController).GUID) as ISequenceController;
            if (sequenceController != null)
            {
                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsLoadExperiment>(
                    SequenceTypes.LoadExperiment,
                    (ICSCSequenceEventsLoadExperiment sequence) =>
                    {
                        sequence.PreLoadExperiment -= LockProjectNavigator;
                        sequence.LoadExperimentNotifyPlatforms -= AdviceNavigatorItemEvents;
                        sequence.PostLoadExperiment -= UnlockProjectNavigator;
                    }
                    );

                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsCloseExperiment>(
                   SequenceTypes.CloseExperiment,
                   (ICSCSequenceEventsCloseExperiment sequence) =>
                   {
                       sequence.PreCloseExperiment -= LockProjectNavigator;
                       sequence.CloseExperimentNotifyPlatforms -= UnadviceNavigatorItemEvents;
                       sequence.PostCloseExperiment -= UnlockProjectNavigator;
                   }
                   );

                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsLoadProject>(
                    SequenceTypes.LoadProject,
                    (ICSCSequenceEventsLoadProject sequence) =>
                    {
                        sequence.PreLoadProject -= LockProjectNavigator;
                        sequence.PostLoadProject -= UnlockProjectNavigator;
                    }
                    );

                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsCloseProject>(
                    SequenceTypes.CloseProject,
                    (ICSCSequenceEventsCloseProject sequence) =>
                    {
                        sequence.PreCloseProject -= LockProjectNavigator;
                        sequence.PreCloseProject -= ReleaseApplicationPropertiesAndUnlockProjectNavigator;
                        sequence.PostCloseProject -= HandleProjectClosed;
                        sequence.PostCloseProject -= UnlockProjectNavigator;
                    }
                    );
            }
        }
        #endregion

        #endregion
    }
}
