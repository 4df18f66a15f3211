#define TRACE

using torneTec.Common;
using torneTec.Common.InterfaceDefinitions.CoordinatorInterfaces;
using torneTec.Common.InterfaceDefinitions.DeviceInterfaces;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.ControlDesk.ProgressBar;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.ExceptionLogger;
using torneTec.GlobalStateManagerNXInternal;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.Dialogs;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.SequenceControlling;
using torneTec.ProjectExperimentInternalLib5;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformManagement.Automation.Internal;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
using Properties = torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties;

namespace torneTec.PlatformManagement.FeatureProvider
{
    /// <summary>
    /// Class to inject commands that are simple pfm commands into experiment navigator commandset
    /// </summary>
    public class NavigatorItemCommandsProvider : FeatureProviderBase
    {
        /// <summary>
        /// Only read when building the platform management root menu, to decide whether the generic
        /// item command is added. Nothing shown here sets it, so it stays false.
        /// </summary>
        private bool enableExperimentNodeTesting;

        /// <summary>
        /// Inserts the ExtensionNG "EXP_NODE" commands into the menu.
        /// </summary>
        /// <param name="platformName">Name of the platform or sync group whose experiment node the commands are inserted for.</param>
        /// <param name="e">Event arguments that contain information about all provided commands.</param>
        private void InsertExtensionNGCommands(string platformName, ref ProvideCommandsEventArgs e)
        {
            // Stays null when the "AddPlatform" feature is missing, the platform is not an
            // experiment tree, or no node carries the platform name; in each of those cases no
            // commands are added.
            IExperimentNode experimentNode = null;

            IExperimentPlatformAccess platformAccess =
                base.FeatureManager.GetFeature("AddPlatform") as IExperimentPlatformAccess;
            
            if (platformAccess != null)
            {
                var platform = platformAccess.GetPlatform(platformName);

                if (platform is IExperimentTree)
                {
                    // The first node whose name equals the platform or sync group name is taken.
                    // Any later nodes with the same name are ignored.
                    experimentNode = (platform as IExperimentTree).FindNodes(node => node.Name == platformName).FirstOrDefault();
                }
            }

            if (experimentNode != null)
            {
                // Items are appended after everything already in e, so the experiment node entries
                // come last in the menu.
                InsertExperimentNodeContextMenuItems(experimentNode, ref e);
            }
        }

        /// <summary>
        /// Inserts all experiment node context menu items and its submenu hierarchies recursively into the command arguments.
        /// </summary>
        /// <param name="node">The experiment node whose context menu items should be inserted into the root command args.</param>
        /// <param name="e">Command args of the feature provider event ProvideCommands where the experiment node context menu items will be inserted into.</param>
        private void InsertExperimentNodeContextMenuItems(IExperimentNode node, ref ProvideCommandsEventArgs e)
        {
            // Commands, Ids and Keys are parallel lists, and every branch below must add exactly
            // one entry to each list. A menu entry is matched to its id and key by position.
            foreach(var item in node.ContextMenu.MenuItems)
            {
                // Hidden items are dropped together with their whole submenu, so no child of a
                // hidden parent can appear.
                if(!item.Visible)
                {
                    continue;
                }

                // Relevant to work in IxvaZo.
                // Add separator row and continue with next item as separators do not have sub items like regular menu items.
                if(item.CommandID <= 0)
                {
                    // A separator is an empty text with id 0 and key 0. A command id of zero or
                    // below is always treated as a separator, never as a command.
                    e.Commands.Add(string.Empty);
                    e.Ids.Add(0);
                    e.Keys.Add(0);
                    continue;
                }

                // Regular menu items provided by experiment node context menu are having submenu hierarchies meaning
                // sub items each of which could have sub items again.
                // Thus, check if a menu item has sub item and enter a function to add them recursively if yes.
                if (item.SubItems.Any())
                {
                    // A parent with sub items is not added as a command itself. Only its leaves
                    // are added, and the parent's text becomes the prefix of their paths.
                    AddSubmenuItemsRecursive(item.DisplayText, item, ref e);
                    continue;
                }

                // A disabled item is sent as the negated command id, for example 12 becomes -12.
                // The sign carries the enabled state, which is why real ids must be positive.
                var commandId = (item.Enabled ? item.CommandID : item.CommandID * -1);
                e.Commands.Add(item.DisplayText);
                e.Ids.Add(commandId);
                e.Keys.Add(0);
            }
        }

        /// <summary>
        /// Recursive method to add all visible items of experiment node contextmenu into the "provide commands" event args.
        /// </summary>
        /// <param name="rootDisplayText">A string containing the name of all items of the menuitem hierarchy.</param>
        /// <param name="currentItem">Current menu item object that is checked for sub items and will be added finally by its assembled display text.</param>
        /// <param name="e">Reference to the command arguments of "ProvideCommands" featureprovider event.</param>
        private void AddSubmenuItemsRecursive(string rootDisplayText, IExperimentNodeContextMenuItem currentItem, ref ProvideCommandsEventArgs e)
        {
            // The rules match the top level: hidden entries are skipped, ids of zero or below
            // become separators, and every branch adds one entry to each of the three lists.
            foreach(var subitem in currentItem.SubItems)
            {
                if(!subitem.Visible)
                {
                    continue;
                }

                if(subitem.CommandID <= 0)
                {
                    // A separator inside a submenu is added as a plain empty entry, without the
                    // path prefix of its parent.
                    e.Commands.Add(string.Empty);
                    e.Ids.Add(0);
                    e.Keys.Add(0);
                    continue;
                }

                // The text is the full path joined by '|'. For example, parent "Tools" and child
                // "Reset" give "Tools|Reset", and one level deeper gives "Tools|Reset|All".
                string nameWithRoot = $"{rootDisplayText}|{subitem.DisplayText}";

                if (subitem.SubItems.Any())
                {
                    AddSubmenuItemsRecursive(nameWithRoot, subitem, ref e);
                    continue;
                }

                // A disabled leaf is sent with a negative id, the same way as at the top level.
                var commandId = (subitem.Enabled ? subitem.CommandID : subitem.CommandID * -1);
                e.Commands.Add(nameWithRoot);
                e.Ids.Add(commandId);
                e.Keys.Add(0);
            }
        }

        /// <summary>
        /// Inserts the device-specific commands into experiment navigator commands.
        /// </summary>
        /// <param name="e">Reference to command args that will be extended.</param>
        private void InsertDeviceSpecificCommands(ref ProvideCommandsEventArgs e)
        {
            // The result of this cast is used without a null check, so this method assumes the
            // navigator item is an IDSNavigatorItem.
            var navigatorItem = e.NavigatorItem as IDSNavigatorItem;
            // Device menu items can only be read when the item's user data is an INavigatorNodes2.
            // Without it, no device commands are added.
            INavigatorNodes2 nodes2 = navigatorItem.UserDataUnknown as INavigatorNodes2;

            if (nodes2 != null)
            {
                // An index of -1 means there is no menu item. If there is no first item, the loop
                // body is skipped and the loop ends after a single pass.
                int itemIndex = 0;
                nodes2.GetFirstMenuItem("Device", out itemIndex);
                do
                {
                    if (-1 != itemIndex)
                    {
                        // By default the command id is the menu item index itself. It is changed
                        // below for popups, disabled items and device-specified ids.
                        int nextId = itemIndex;

                        object itemTypeObj;
                        // Attribute 3 holds the item type.
                        nodes2.GetMenuItemAttribute("Device", itemIndex,
                                                    3, out itemTypeObj);

                        // A popup item is given id 0, which makes it a separator-style entry in
                        // the parallel lists.
                        bool isPopUpMenuItem = ((int)NavigatorCommandsImporter.TypeAttributeValues.popup == (int)itemTypeObj ? true : false);

                        if ((int)NavigatorCommandsImporter.TypeAttributeValues.flag == (int)itemTypeObj)
                        {
                            // This assert can only fire here, because this branch is entered
                            // exactly when the type is flag. When assertion dialogs are off, the
                            // item is still added.
                            Trace.Assert((int)NavigatorCommandsImporter.TypeAttributeValues.flag != (int)itemTypeObj, "POP Up menus are not supported by the navigator tree");
                        }
                        else if (isPopUpMenuItem)
                        {
                            // special case for POP UP menues.
                            // always use SW specifed command ID
                            nextId = 0;
                        }

                        // Attribute 1 holds the enabled state. The same out variable is reused for
                        // each attribute read.
                        nodes2.GetMenuItemAttribute("Device", itemIndex,
                                                    1, out itemTypeObj);

                        if ((int)NavigatorCommandsImporter.EnabledAttributeValues.disabled == (int)itemTypeObj)
                        {
                            // A disabled item gets a negative id. This also leaves nextId at or
                            // below zero, so the device-specified id step below is skipped.
                            nextId = -nextId;
                        }

                        // Attribute 0 holds the display text. If the text is not a string,
                        // itemText is null.
                        nodes2.GetMenuItemAttribute("Device", itemIndex,
                                                    0, out itemTypeObj);

                        string itemText = itemTypeObj as string;

                        // Only enabled, non-popup items with a positive id get the combined device
                        // id.
                        if (false == isPopUpMenuItem && 0 < nextId)
                        {
                            // Add indiviual item id to command
                            nodes2.GetMenuItemAttribute("Device", itemIndex,
                                            5, out itemTypeObj);

                            try
                            {
                                // Convert.ToInt32 can also throw FormatException or
                                // OverflowException, and those are not caught here.
                                int deviceItemSpecified = Convert.ToInt32(itemTypeObj);
                                int deviceCommand = itemIndex << 16;
                                // The menu index goes in the upper 16 bits and the device value in
                                // the lower bits. For example, index 2 and value 5 give 0x20005
                                // (131077). The two only stay apart while the device value fits in
                                // 16 bits.
                                nextId = (deviceItemSpecified | deviceCommand);
                            }
                            catch (InvalidCastException)
                            {
                                // Assuming we will not have to handle cases where we have to handle sub menu traversal because we are not supporting it
                            }
                        }

                        // Add id retrived from command Attribute
                        e.Commands.Add(itemText);
                        // Exactly one entry is added to each parallel list for every menu item.
                        e.Ids.Add(nextId);
                        e.Keys.Add(0);

                        int nextSubMenuIndex = 0;
                        nodes2.GetFirstSubMenuItem("Device", itemIndex, out nextSubMenuIndex);
                        if (-1 != nextSubMenuIndex)
                        {
                            // This assert fires for any item that has a submenu. The submenu
                            // entries themselves are never added.
                            Trace.Assert(-1 == nextSubMenuIndex, "sub menus are not yet supported by the experiment navigator");
                        }

                        // The next index is written back through ref. When it returns -1, the loop
                        // ends.
                        nodes2.GetNextMenuItem("Device", ref itemIndex);
                    }
                } while (-1 != itemIndex);
            }
        }

        #region FeatureProviderBase overrides...

        /// <summary>
        /// Initializes the instance
        /// </summary>
        /// <param name="featureManager">manager object used to request PlatformManagement features</param>
        /// <param name="configuration">configuration element with data from the reflectionlist.dtd</param>
        /// <returns>true if successful, otherwise false</returns>
        public override bool Create(object featureManager, object configuration)
        {
            // If the base creation fails, no events are subscribed.
            if (!base.Create(featureManager, configuration))
            {
                return false;
            }

            // The command handlers can only be attached once other components connect, so creation
            // fails when the feature manager cannot raise that event.
            IComponentStateEvents stateevents = base.FeatureManager as IComponentStateEvents;
            if (stateevents != null)
            {
                // attach to onconnecttoothercomponents event
                stateevents.OnConnectToOtherComponents += new EventHandler<ComponentStateEventArgs>(poStates_OnConnectToOtherComponents);
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the submodule number
        /// </summary>
        protected override int SubModuleNumber
        {
            get { return Int32.Parse(Properties.Resources.IDS_SUBMODULENUMBER); }
        }

        #endregion

        #region Event handling

        /// <summary>
        /// This runs when components connect. It attaches the command handlers to the project
        /// experiment support feature.
        /// </summary>
        internal void poStates_OnConnectToOtherComponents(object sender, ComponentStateEventArgs e)
        {
            try
            {
                // The direct cast throws if the feature is of another type, and a null feature
                // throws on the next line. Both cases go only to the log, and then no menu
                // commands are ever provided.
                IProjectExperimentSupportEvents peEvents =
                    (IProjectExperimentSupportEvents)this.FeatureManager.GetFeature(
                        PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport);

                peEvents.OnProvideCommands +=
                    new OnProvideCommandsEventHandler(peEventsProvider_OnProvideCommands);

                peEvents.OnCommand +=
                    new OnCommandEventHandler(peEventsProvider_OnCommand);
            }
            catch (Exception exception)
            {
                ILog log = UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name);

                log.Error(exception);
            }
        }

        private void peEventsProvider_OnProvideCommands(ref ProvideCommandsEventArgs e)
        {
            // Items that do not implement IDSNavigatorItem4 get no commands from this provider.
            IDSNavigatorItem4 pItem = e.NavigatorItem as IDSNavigatorItem4;
            if (null != pItem)
            {
                // Vendor and plugin nodes are platform nodes. They get the platform commands,
                // device commands and experiment node commands.
                if ((int)tagDSNAVIGATORITEMTYPE.dsNIT_VENDOR_NODE == pItem.Type
                    || (int)tagDSNAVIGATORITEMTYPE.dsNIT_PLUGIN_NODE == pItem.Type)
                {
                    // A failure here is only logged. The menu is still built below.
                    try
                    {
                        // add port
                        IAddPlatformProviderInternal addPlatform =
                            base.FeatureManager.GetFeature("AddPlatform") as IAddPlatformProviderInternal;

                        if (addPlatform != null)
                        {
                            // Gives the specified platform out of the root of
                            // the pfms platformlist a unique name.
                            addPlatform.AddPlatformPoInternal.PlatformName = pItem.Name;
                        }
                        else
                        {
                            // internal version is not available, provide platform name to "standard" provider
                            ISelectedPlatformProvider selectedPlatform = base.FeatureManager.GetFeature("SelectedPlatformProvider") as ISelectedPlatformProvider;
                            if (selectedPlatform != null)
                            {
                                // The selection is reported as coming from the experiment
                                // navigator tree.
                                selectedPlatform.SetSelectedPlatform(pItem.Name, "Device", SelectionChangedOriginator.OwnerExperimentNavigatorTreeView);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        ILog log = UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name);

                        log.Error(exception);
                    }

                    // The result is dereferenced without a null check when discontinued state is
                    // checked and later when the platform type is read.
                    IPlatformObject platformObject = PlatformHelper.GetPlatformObject(pItem.Name);

                    // When this provider is missing, the platform counts as not discontinued.
                    IDiscontinuedPlatformProvider discontinuedProvider = base.FeatureManager
                        .GetFeature("AddPlatform") as IDiscontinuedPlatformProvider;

                    // check whether platform is discontinued, don't allow to add a new one in this case:
                    bool isDiscontinued = discontinuedProvider != null
                        && discontinuedProvider.IsPlatformDiscontinued(platformObject.ProvidedPlatformType);

                    // add a new one
                    e.Commands.Add(Properties.Resources.ID_CMD_ADDPLATFORM);
                    // The numeric ids are command ids handled elsewhere. The same value must be
                    // used wherever the same command is offered.
                    e.Ids.Add((int)PlatformMenuCommands.IDT_PLATFORM_CONNECT_TO_EXPERIMENT);
                    e.Keys.Add(0);

                    // Discontinued platforms lose configure and rename, but "add" above is still
                    // offered.
                    if (!isDiscontinued)
                    {
                        // configure (rename)
                        e.Commands.Add(Properties.Resources.ID_CMD_CONFIGUREPLATFORM);
                        e.Ids.Add((int)PlatformMenuCommands.IDT_PLATFORM_CONFIGURE);
                        e.Keys.Add(0);

                        // configure (rename), provides use of the "rename" command
                        e.Commands.Add(Properties.Resources.ID_CMD_RENAMEDPLATFORM);
                        e.Ids.Add((int)PlatformMenuCommands.IDT_PLATFORM_RENAME);
                        // Key 91 is the key value attached to the rename command. The sync group
                        // rename below uses the same key.
                        e.Keys.Add(91);
                    }

                    IBasePlatform basePlatformObject = platformObject as IBasePlatform;

                    if (null != basePlatformObject)
                    {
                        // connection state of the platform
                        PfmConnectionState connectionState =
                            (PfmConnectionState)basePlatformObject.GetPlatformState(PlatformStates.PlatformConnection);

                        // there are platforms that could only be available connected the corresponding device object
                        bool bIsEnabled = PlatformHelper.IsPlatformEnabled(platformObject);
                        // The sign of iEditable chooses between an enabled id and a disabled id
                        // for the enable/disable command. For example, -1 * 41076 gives -41076.
                        int iEditable = PlatformHelper.IsPlatformEnableEditable(platformObject) ? 1 : -1;

                        if (!isDiscontinued)
                        {
                            // if the platform is connected it allows to disconnect this platform. Otherwise
                            // a connect functionality is provided
                            if (PfmConnectionState.Disconnected != connectionState)
                            {
                                // Ids and Commands are filled in different orders in this block.
                                // Only the list lengths have to stay equal.
                                e.Ids.Add((int)PlatformMenuCommands.IDT_PLATFORM_DISCONNECT);
                                e.Commands.Add(Properties.Resources.ID_CMD_DISCONNECTPLATFORM);
                            }
                            else
                            {
                                if (bIsEnabled)
                                {
                                    e.Ids.Add((int)PlatformMenuCommands.IDT_PLATFORM_CONNECT);
                                }
                                else
                                {
                                    // Connect is shown but disabled while the platform is
                                    // disabled.
                                    e.Ids.Add(-(int)PlatformMenuCommands.IDT_PLATFORM_CONNECT);
                                }

                                e.Commands.Add(Properties.Resources.ID_CMD_CONNECTPLATFORM);
                            }

                            // A single key covers whichever connect or disconnect entry was added
                            // above.
                            e.Keys.Add(0);
                        }

                        // add the enable / disable command depending on editable flag and current enable / disable
                        // state
                        if (bIsEnabled)
                        {
                            // The enable or disable entry is added even for discontinued
                            // platforms.
                            e.Ids.Add(iEditable * (int)PlatformMenuCommands.IDT_PLATFORM_DISABLE);
                            e.Commands.Add(Properties.Resources.ID_CMD_DISABLEPLATFORM);
                        }
                        else
                        {
                            e.Ids.Add(iEditable * (int)PlatformMenuCommands.IDT_PLATFORM_ENABLE);
                            e.Commands.Add(Properties.Resources.ID_CMD_ENABLEPLATFORM);
                        }
                        e.Keys.Add(0);

                        // virtual single processor platforms get no state transition commands
                        if (platformObject is IMultiprocessorPlatform || platformObject.ProvidedPlatformType != PfmPlatformType.Virtual)
                        {
                            // State transition commands are only added for vendor nodes, never for
                            // plugin nodes.
                            if ((int)tagDSNAVIGATORITEMTYPE.dsNIT_VENDOR_NODE == pItem.Type && !isDiscontinued)
                            {
                                InsertCommandsForPlatformSpecificStateTransition(ref e, platformObject);
                            }
                        }
                    }

                    // add device specific commands
                    InsertDeviceSpecificCommands(ref e);

                    // in case this is an experiment node, insert ExtensionNG commands into menu
                    InsertExtensionNGCommands(pItem.Name, ref e);
                }
                else if ((int)DSNAVIGATORITEMTYPE.dsNIT_EXPERIMENT == pItem.Type)
                {
                    // commands on application item
                    e.Commands.Add(Properties.Resources.ID_CMD_ADDPLATFORM);
                    e.Ids.Add((int)PlatformMenuCommands.IDT_PLATFORM_CONNECT_TO_EXPERIMENT);
                    e.Keys.Add(0);

                    e.Commands.Add(Properties.Resources.ID_CMD_ADD_PLATFORMS_FROM_FILE);
                    e.Ids.Add((int)PlatformMenuCommands.IDT_PLATFORM_MULTIPLE_CONNECTION);
                    e.Keys.Add(0);
                }
                else if ((int)DSNAVIGATORITEMTYPE.dsNIT_FRAME == pItem.Type)
                {
                    // commands on the platform management root item
                    IDSNavigatorItem4 platformManagementRoot =
                        ProjectExperimentHelper.GetPlatformManagementRootItem() as IDSNavigatorItem4;

                    if (pItem.Equals(platformManagementRoot))
                    {
                        // Add Platform(s) to Experiment
                        e.Commands.Add(Properties.Resources.ID_CMD_ADDPLATFORM);
                        e.Ids.Add((int)PlatformMenuCommands.IDT_PLATFORM_CONNECT_TO_EXPERIMENT);
                        e.Keys.Add(0);

                        // Add Sync Group
                        e.Commands.Add(Properties.Resources.ID_CMD_ADD_SYNC_GROUP);
                        e.Ids.Add((int)PlatformMenuCommands.IDT_PLATFORM_ADD_SYNCGROUP);
                        e.Keys.Add(0);

                        e.Commands.Add(Properties.Resources.ID_CMD_ADD_PLATFORMS_FROM_FILE);
                        e.Ids.Add((int)PlatformMenuCommands.IDT_PLATFORM_MULTIPLE_CONNECTION);
                        e.Keys.Add(0);

                        // This flag is never set in the code shown, so the generic item command
                        // stays hidden.
                        if (enableExperimentNodeTesting)
                        {
                            e.Commands.Add(Properties.Resources.ID_CMD_ADD_GENERIC_ITEM);
                            e.Ids.Add(999999);
                            e.Keys.Add(0);
                        }
                    }
                }
                else if ((int)DSNAVIGATORITEMTYPE.dsNIT_SYNC_GROUP == pItem.Type)
                {
                    // commands on Sync group item
                    e.Commands.Add(Properties.Resources.ID_CMD_CONFIGURE_SYNC_GROUP);
                    // Both texts are added before their ids and keys. The order within each list
                    // must stay the same so that position i still matches across all three lists.
                    e.Commands.Add(Properties.Resources.ID_CMD_RENAME_SYNC_GROUP);
                    e.Ids.Add((int)PlatformMenuCommands.IDT_PLATFORM_CONFIGURE_SYNCGROUP);
                    e.Ids.Add((int)PlatformMenuCommands.IDT_PLATFORM_RENAME_SYNCGROUP);
                    e.Keys.Add(0);
                    e.Keys.Add(91);
                }
                else if (ProjectExperimentHelper.IsApplicationNode(pItem as IDSNavigatorItem))
                {
                    // Application nodes only show their experiment node menu, with no platform
                    // commands.
                    IExperimentNode experimentNode = ProjectExperimentHelper.GetExperimentNodeFromNavigatorItem(pItem as IDSNavigatorItem);

                    if (experimentNode != null)
                    {
                        InsertExperimentNodeContextMenuItems(experimentNode, ref e);
                    }
                }
            }
        }
        /// <summary>
        /// Determines if it's allowed to use Syncgroups:
        /// If the settings "Generic.EnableSimulationTimeGroups" are set to "Enabled" than it's allowed to use Syncgroups.
        /// Default value is "disabled".
        /// </summary>
        /// <returns>true if feature is enabled else false</returns>
        private bool syncGroupsEnabled()
        {
           
            // The default is disabled. Only a stored value of exactly 1 enables sync groups.
            bool bSyncGroupsEnabled = false;
            IProductSettingsProviderInternal settingsEngine = this.FeatureManager as IProductSettingsProviderInternal;
            if (settingsEngine != null)
            {
                var val = settingsEngine.ReadSetting(PlatformManagementSettings.SectionGeneralSettings,
                    PlatformManagementSettings.SettingEnableSimulationTimeGroups,
                    2, typeof(Int32));
                if (1 == ((int)val))
                { bSyncGroupsEnabled = true; }
            }
            return bSyncGroupsEnabled;
        }

        /// <summary>
        /// Adds the calibration and measurement start/stop commands. Nothing is added unless the
        /// sequence controller exposes ICSCStates, the platform is an IBasePlatform, the platform
        /// is enabled, and the controller is online.
        /// </summary>
        private void InsertCommandsForPlatformSpecificStateTransition(ref ProvideCommandsEventArgs e, IPlatformObject platformObject)
        {
            ISequenceController sequenceController = ServiceProviderHelper.ServiceProvider.GetService<ISequenceController>();
            IBasePlatform iBasePlatform = platformObject as IBasePlatform;
            ICSCStates cscStates = sequenceController as ICSCStates;
            if (cscStates != null && iBasePlatform != null)
            {
                bool bIsEnabled = PlatformHelper.IsPlatformEnabled(platformObject);
                // 1 means online. 2 means measuring is possible. In both cases 0 means false.
                int bIsOnline = 1;
                int bIsMeasure = 2;

                bIsOnline = cscStates.IsOnline ? 1 : 0;
                // This is 2 when the controller is not measuring (so measuring is possible) and 0
                // otherwise. Start and stop measurement are only offered when it is 2.
                bIsMeasure = cscStates.IsMeasuring ? 0 : 2;

                if (bIsEnabled
                    && 1 == bIsOnline)
                {
                    PlatformCalibrationState calibrationState = (PlatformCalibrationState)iBasePlatform.GetPlatformState(PlatformStates.PlatformCalibration);
                    MeasurementState measurementState = (MeasurementState)iBasePlatform.GetPlatformState(PlatformStates.PlatformMeasurement);

                    IDeviceState deviceState = platformObject.PoInternalInterfaces as IDeviceState;
                    Boolean enablePortBasedMeasurement = false;

                    if (null != deviceState)
                    {
                        object deviceStateRead = null;
                        deviceState.GetState((int)DeviceInterfaceConstants.DeviceState.DEVICE_FEATURE, out deviceStateRead);
                        if (null != deviceStateRead)
                        {
                            // A device feature value of exactly 1280 turns on port-based
                            // measurement. Any other value leaves it off.
                            enablePortBasedMeasurement = (1280 == ((Int32)deviceStateRead));
                        }
                    }

                    bool allowOnlineCal = PlatformHelper.OnlineCalibrationPossible(platformObject);
                    // Calibration with measurement needs both online calibration and a variable
                    // description.
                    bool enableCalMeasure = allowOnlineCal && PlatformHelper.HasVariableDescription(platformObject);

                    // default is active
                    int actionactiveCalibrationMeasurment = (int)Commands.MNU_START_ONLINECALIBRATION;
                    int actionactiveMeasurment = (int)Commands.BTN_START_MEASUREMENT;

                    // Port-based measurement or no online calibration shows start calibration as
                    // disabled (-41032).
                    if (enablePortBasedMeasurement || (!allowOnlineCal))
                    {
                        actionactiveCalibrationMeasurment = -(int)Commands.MNU_START_ONLINECALIBRATION;
                    }
                    if (!enableCalMeasure)
                    {
                        actionactiveMeasurment = -(int)Commands.BTN_START_MEASUREMENT;
                    }

                    if (PlatformCalibrationState.BEFORE_CALIBRATION == calibrationState)
                    { // (offline-) calibrating is available
                        e.Commands.Add(Properties.Resources.ID_CMD_START_CALIBRATION);
                        e.Ids.Add(actionactiveCalibrationMeasurment);
                        e.Keys.Add(0);

                        if (2 == bIsMeasure)
                        { // not (offline-) calibrating
                            // This 2 == bIsMeasure branch holds both the start and the stop
                            // measurement commands.
                            if (MeasurementState.NO_MEASUREMENT == measurementState)
                            { // no device specific setting, offline-calibrating and -measuring are available
                                // Port-based devices get plain start measurement instead of
                                // calibration with measurement.
                                if (!enablePortBasedMeasurement)
                                { // no device specific setting, offline-calibrating and -measuring are available
                                    // Offline calibration can be done only if the platform provides a variable description.
                                    if (enableCalMeasure)
                                    {
                                        e.Commands.Add(Properties.Resources.ID_CMD_START_CAL_N_MEASUREMENT);
                                        e.Ids.Add((int)Commands.MNU_START_MEASUREMENT);
                                        e.Keys.Add(0);
                                    }
                                }
                                else
                                { // device specific setting of platform for PortBasedMeasurment
                                    e.Commands.Add(Properties.Resources.ID_CMD_START_MEASUREMENT);
                                    e.Ids.Add(actionactiveMeasurment);
                                    e.Keys.Add(0);
                                }
                            }
                            else // not (offline-) measuring
                            { // (offline-) measuring is available
                                e.Commands.Add(Properties.Resources.ID_CMD_STOP_MEASUREMENT);
                                e.Ids.Add((int)Commands.BTN_STOP_MEASUREMENT);
                                e.Keys.Add(0);
                            }
                        }
                    }
                    else // (offline-) calibrating
                    { // not (offline-) calibrating
                        // During continuous measurement, only the stop commands are offered. The
                        // early return skips start measurement.
                        if (MeasurementState.CONTINUOUS_MEASUREMENT == measurementState)
                        { // (offline-) calibrating and -measuring are available
                            e.Commands.Add(Properties.Resources.ID_CMD_STOP_MEASUREMENT);
                            e.Ids.Add((int)Commands.BTN_STOP_MEASUREMENT);
                            e.Keys.Add(0);

                            e.Commands.Add(Properties.Resources.ID_CMD_STOP_CAL_N_MEASUREMENT);
                            e.Ids.Add((int)Commands.MNU_STOP_MEASUREMENT);
                            e.Keys.Add(0);
                            return;
                        }
                        else
                        {
                            e.Commands.Add(Properties.Resources.ID_CMD_STOP_CALIBRATION);
                            e.Ids.Add((int)Commands.MNU_STOP_ONLINECALIBRATION);
                            e.Keys.Add(0);
                        }

                        // While calibrating and not in continuous measurement, start measurement
                        // uses the id computed above, which can be negative.
                        if (2 == bIsMeasure)
                        { // not (offline-) measuring
                            e.Commands.Add(Properties.Resources.ID_CMD_START_MEASUREMENT);
                            e.Ids.Add(actionactiveMeasurment);
                            e.Keys.Add(0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hands a device-defined entry (its menu index in the upper 16 bits, see
        /// InsertDeviceSpecificCommands) to the platform dialogs, and an experiment node entry (see
        /// InsertExperimentNodeContextMenuItems) to the node whose menu offered it. Other commands are handled elsewhere.
        /// </summary>
        private void peEventsProvider_OnCommand(ref CommandEventArgs e)
        {
            if (e.CommandID >> 16 > 0 && e.PlatformObject != null
                && FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderPlatformDialogs) is IPlatformDialogs dialogs)
            {
                dialogs.HandleDeviceContextMenuEntry(e.PlatformObject, "Device", e.CommandID >> 16);
                e.CommandHandled = true;
            }
            else if (e.NavigatorItem != null && e.CommandID > 0)
            {
                // The node is found as the menu found it: the application node itself, or the node
                // of an experiment tree platform named like the platform item.
                string itemName = e.NavigatorItem.Name;
                IExperimentNode experimentNode = ProjectExperimentHelper.IsApplicationNode(e.NavigatorItem)
                    ? ProjectExperimentHelper.GetExperimentNodeFromNavigatorItem(e.NavigatorItem)
                    : (e.PlatformObject as IExperimentTree)?.FindNodes(node => node.Name == itemName).FirstOrDefault();
                IExperimentNodeContextMenuItem menuItem = experimentNode == null ? null : FindExperimentNodeMenuItem(experimentNode.ContextMenu.MenuItems, e.CommandID);
                if (menuItem != null)
                {
                    menuItem.Execute();
                    e.CommandHandled = true;
                }
            }
        }

        /// <summary>
        /// Finds the leaf entry of the command id among the items and their sub items, or null.
        /// </summary>
        private static IExperimentNodeContextMenuItem FindExperimentNodeMenuItem(System.Collections.Generic.IEnumerable<IExperimentNodeContextMenuItem> items, int commandId)
        {
            foreach (var item in items)
            {
                var found = item.SubItems.Any() ? FindExperimentNodeMenuItem(item.SubItems, commandId) : (item.CommandID == commandId ? item : null);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        #endregion
    }
}
