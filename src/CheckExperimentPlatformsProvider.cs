using torneTec.Common.Automation;
using torneTec.Common.FeatureManager;
using torneTec.Common.Foundation.GUIDataStructures.Misc;
using torneTec.Common.MessageHandler;
using torneTec.ControlDesk.Devices.Connect;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Assignment;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.InterfaceDefinitions.PlatformManagement.MPPlatformInterfaces;
using torneTec.PlatformManagement.Dialogs;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.Foundation.Utils;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using torneTec.Common.Foundation.GUIDataStructures;
using Properties = torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties;

namespace torneTec.PlatformManagement.FeatureProvider
{
    /// <summary>
    /// Provider class for the ICheckExperimentPlatforms.
    /// </summary>
    public class CheckExperimentPlatformsProvider : FeatureProviderBase, IXDeskCommand, ICheckExperimentPlatforms
    {
        /// <summary>
        /// The platform object access.
        /// </summary>
        private IPlatformObjectAccess poAccess;

        /// <summary>
        /// The activity of this provider on the progress bar.
        /// </summary>
        private int progressActivity = -1;

        /// <summary>
        /// Message handler member.
        /// </summary>
        private IMessageHandler msgHandler;

        /// <summary>
        /// Stays null until startup completes, because it is only fetched in
        /// poStates_OnStartupCompleted.
        /// </summary>
        private IProjectExperimentHelper projectExperimentHelper;

        /// <summary>
        /// Performs the on create action.
        /// </summary>
        /// <returns></returns>
        public override bool Create(object featureManager, object configuration)
        {
            // If base creation fails, nothing is wired up and the provider reports failure.
            if (!base.Create(featureManager, configuration))
            {
                return false;
            }

            msgHandler = MessageHandlerFactory.CreateMessageHandler(PlatformManagementConstants.s_PlatformManagement, this.SubModuleNumber, PlatformManagementConstants.GetComponentName());

            // IPlatformObjectAccess
            poAccess = this.FeatureManager.GetPlatformObjectAccess() as IPlatformObjectAccess;
            // Without platform object access this provider cannot work, so creation fails.
            if (null == poAccess)
            {
                return false;
            }

            // The lifecycle events are required. Without them the progress activity, the helper
            // lookup and the shutdown cleanup would never run, so creation fails.
            IComponentStateEvents cse = this.FeatureManager as IComponentStateEvents;
            if (null != cse)
            {
                cse.OnStartupCompleted += new EventHandler<ComponentStateEventArgs>(poStates_OnStartupCompleted);
                cse.OnStartShutDown += new EventHandler<ComponentStateEventArgs>(poStates_OnStartShutDown);
                cse.OnConnectToOtherComponents += poStates_OnConnectToOtherComponents;
                cse.OnInsertGUIElements += poStates_OnInsertGUIElements;
                cse.OnRemoveGUIElements += poStates_OnRemoveGUIElements;
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the identification number of this submodule as int.  
        /// This is the number used by the messaging system to identify the severity level of error messages or GUIDs in a predefined global way.
        /// </summary>
        /// <returns>Returns the identification number of this submodule as int</returns>
        protected override int SubModuleNumber => int.Parse(Properties.Resources.IDS_SUBMODULENUMBER);

        /// <summary>
        ///  The handler to connect the components to each other.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event data.</param>
        private void poStates_OnConnectToOtherComponents(object sender, ComponentStateEventArgs e)
        {
            // Registers the feature provider on the progress bar.
            if (this.FeatureManager.GetFeature("ProgressbarProvider") is IAdvancedProgressProvider progressProvider)
            {
                // Attaches this provider's activity to the global progress. The returned id is
                // used for every later ChangeDescription and Progress call. It stays -1 if no
                // progress provider exists.
                progressActivity = progressProvider.AttachToGlobalActivity(350, Properties.Resources.IDS_CHECK_DEVICES, 100);
            }
        }

        /// <summary>
        /// Registers the check command with the command manager when the GUI elements are inserted.
        /// </summary>
        private void poStates_OnInsertGUIElements(object sender, ComponentStateEventArgs e)
        {
            (this.FeatureManager.Coordinator.CommandManager as ICommandManager)?.Register((CommandId)41017, this);
        }

        /// <summary>
        /// Unregisters the check command when the GUI elements are removed.
        /// </summary>
        private void poStates_OnRemoveGUIElements(object sender, ComponentStateEventArgs e)
        {
            (this.FeatureManager.Coordinator.CommandManager as ICommandManager)?.Unregister((CommandId)41017, this);
        }

        /// <summary>
        /// The handler for a performed system state change to StartupComplete.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The related event arguments.</param>
        private void poStates_OnStartupCompleted(object sender, ComponentStateEventArgs e)
        {
            // Looked up only once startup has completed, when other feature providers can be
            // expected to be registered.
            projectExperimentHelper = this.FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport) as IProjectExperimentHelper;
        }

        /// <summary>
        /// The handler for a performed system state change to Shutdown.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The related event arguments.</param>
        public void poStates_OnStartShutDown(object sender, ComponentStateEventArgs e)
        {
            // Unregister from the system state change handlers.
            IComponentStateEvents cse = this.FeatureManager as IComponentStateEvents;
            if (null != cse)
            {
                // Only the shutdown handler is detached here. The other handlers stay subscribed.
                cse.OnStartShutDown -= new EventHandler<ComponentStateEventArgs>(poStates_OnStartShutDown);
            }

            // Clear references.
            this.poAccess = null;
        }

        /// <summary>
        /// Reacts on commands of XCOntrolDesks main menus.
        /// </summary>
        /// <param name="itemId">The ID of the pressed menu item</param>
        public void OnCommand(int itemId)
        {
            if (41017 == itemId)
            {
                CheckExperimentPlatforms();
            }
        }

        /// <summary>
        /// Updates the state of XControlDesks main menus.
        /// </summary>
        /// <param name="itemId">The ID of the relevant menu command or tool bar item.</param>
        /// <param name="itemEnable">true the menu item shall be enabled, false otherwise.</param>
        /// <param name="itemCheck">0 if the menu item check mark shall be hidden, 1 if shown, 2 if not initialized.</param>
        /// <param name="itemRadio">true if the menu item check mark shall be a radio button,check box if false.</param>
        /// <param name="itemText">The menu item text. The provided string will be copied. Null if no change needed.</param>
        public void OnUpdateCommandUi(int itemId, out bool itemEnable, out int itemCheck, out bool itemRadio, out string itemText)
        {
            // initialize default values
            itemCheck = 0; // not checked (ITEM_UNCHECKED)
            itemEnable = false; // disabled 
            itemRadio = false; // no radio item 
            itemText = null; // no change

            // Before creation finishes or after shutdown there is no platform access, so the
            // defaults set above are returned.
            if (null == poAccess)
            {
                return;
            }

            switch (itemId)
            {
                case 41017:
                    // The item is enabled only when the lookup returns a dictionary and every
                    // access point in it is active. An empty dictionary leaves allApsActive true,
                    // so the item is enabled.
                    if (poAccess.GetPlatformObjectsByType((long)PfmPlatformType.pfmPlatformTypeAccessPoint, -1) is Dictionary<string, IPlatformObject> aps)
                    {
                        bool allApsActive = true;
                        foreach (IPlatformObject platform in aps.Values)
                        {
                            // Assumes each access point object also implements IPlatformSeeker.
                            // The cast throws otherwise.
                            if (!((IPlatformSeeker)platform).PoActive)
                            {
                                allApsActive = false;
                                break;
                            }
                        }

                        if (allApsActive)
                        {
                            itemEnable = true;
                        }
                        else
                        {
                            itemEnable = false;
                        }
                    }
                    else
                    {
                        itemEnable = false;
                    }

                    break;
            }
        }

        private bool IsAssignablePlatform(IPlatformObject platform)
        {
            return PlatformHelper.IsAssignablePlatform(platform, this.FeatureManager);
        }

        /// <summary>
        /// Check the unassigned experiment platforms of a given platform type.
        /// </summary>
        /// <param name="platformType">The platform type of the platforms to check.</param>
        public void CheckExperimentPlatforms(PfmPlatformType platformType)
        {
            if (this.FeatureManager.GetFeature("AddPlatform") is IExperimentPlatformAccess addPlatformAccess)
            {
                // Only platforms of the requested type that are not yet connected are considered.
                List<IPlatformObject> platforms = addPlatformAccess.GetPlatforms(ExperimentPlatformAccessScope.apasAllPlatforms).Where(x => !PlatformHelper.IsPlatformConnected(x) && x.ProvidedPlatformType == platformType).ToList();
                // With no matching platforms nothing happens, not even a transaction.
                if (platforms.Count() > 0)
                {
                    // get last selected IPlatformSeeker
                    IPlatformSeeker seeker = PlatformHelper.GetSeeker((int)platformType);
                    // Assignment needs a seeker for this type. Without one, platforms are only
                    // connected, in the else branch.
                    if (null != seeker)
                    {
                        // suppress unnecessary GUI-updates
                        using (TransactionHelper transaction = new TransactionHelper(this.FeatureManager as ITransactionState, TransactionType.ttGroupTransaction))
                        {
                            // If the group transaction cannot be started, no platform is removed,
                            // assigned or connected.
                            if (transaction.StartTransaction())
                            {
                                // remove platforms from those kinds of platforms that can only be availlable once.
                                var platformAccess = this.FeatureManager.GetPlatformObjectAccess() as IPlatformObjectAccess;

                                foreach (var platform in platforms)
                                {
                                    platformAccess.RemovePlatformObject(platform);
                                }

                                // Assignment runs in the sorted order. Disabled platforms are
                                // skipped entirely, so they are removed above but neither assigned
                                // nor connected.
                                foreach (IPlatformObject platform in PlatformHelper.SortPlatforms(platforms))
                                {
                                    if (PlatformHelper.IsPlatformEnabled(platform))
                                    {
                                        // false selects direct assignment through
                                        // SeekAssignablePlatform instead of the experiment
                                        // registration route.
                                        PerformAssignment(platform, seeker, this.FeatureManager, false);
                                        PlatformHelper.ConnectPlatform(platform, this.FeatureManager, ConnectContext.CheckExperimentPlatform);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // In this branch platforms are connected without assignment, outside any
                        // transaction and without an enabled check.
                        foreach (IPlatformObject platform in platforms)
                        {
                            PlatformHelper.ConnectPlatform(platform, this.FeatureManager, ConnectContext.CheckExperimentPlatform);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check the availlability of the passed unassigned experiment platforms.
        /// </summary>
        /// <param name="platforms">Espect that the <see cref="IPlatformObject"/>'s that are passed are not yet assigned to a platform in your hardware configuration.
        /// Otherwise they're just ignored. See <see cref="PlatformHelper.SortPlatforms"/> if you plan to feed this, too.</param>
        public void CheckExperimentPlatforms(IEnumerable<IPlatformObject> platforms)
        {
            // The whole path, including the transaction and the dialog, is skipped for an empty
            // sequence. This also keeps the divisions below from dividing by zero.
            if (platforms.Count() > 0)
            {
                using (TransactionHelper transaction = new TransactionHelper(this.FeatureManager as ITransactionState, TransactionType.ttGroupTransaction))
                {
                    if (transaction.StartTransaction())
                    {
                        var platformAccess = this.FeatureManager.GetPlatformObjectAccess() as IPlatformObjectAccess;

                        // remove platforms from those kinds of platforms that can only be availlable once.
                        foreach (var platform in platforms)
                        {
                            // Removal happens before any assignment or connection inside the same
                            // group transaction.
                            platformAccess.RemovePlatformObject(platform);
                        }

                        this.FeatureManager.GetFeature("ProgressbarProvider");

                        // get the Progressbar service interface of the progressbar feature provider
                        IAdvancedProgressProvider progressbar = this.FeatureManager.GetFeature("ProgressbarProvider") as IAdvancedProgressProvider;

                        // create collection for feedback in the PlatformStatesDlg
                        List<IMessage> messages = new List<IMessage>();
                        // Each row is { state text, platform, isConnected } in exactly this order,
                        // as handed to PlatformStatesDlg.CheckedPlatforms.
                        List<object[]> content = new List<object[]>();

                        // This is a lazy query, so GetSeeker runs again on every enumeration,
                        // including the Count below and the sorted loop.
                        var platformsWithSeekers = platforms.Where(x => PlatformHelper.GetSeeker((int)x.ProvidedPlatformType) != null);

                        int progressPercentage = 0;

                        var platformsCount = platforms.Count();
                        var platformsWithSeekersCount = platformsWithSeekers.Count();

                        // 2 steps for each platform. Assign it and auto-connect it.
                        // If there's no seeker, then no assignment is done.
                        progressPercentage = 100 % (platformsCount * 2 + platformsWithSeekersCount);
                        // The total step count is two per platform plus one per platform with a
                        // seeker. The remainder is pre-added so the bar ends at 100. Example: 3
                        // platforms, 2 with seekers gives 8 steps, a step of 100 / 8 = 12 and a
                        // start of 100 % 8 = 4, so 4 + 8 * 12 = 100.
                        int progressStepSize = 100 / (platformsCount * 2 + platformsWithSeekersCount);

                        // first assign all platforms
                        if (platformsWithSeekersCount > 0)
                        {
                            // All assignments are done before any connection, in sorted order.
                            foreach (IPlatformObject platform in PlatformHelper.SortPlatforms(platformsWithSeekers))
                            {
                                if (progressbar != null)
                                {
                                    progressbar.ChangeDescription(progressActivity, string.Format(Properties.Resources.IDS_APPLY_ASSIGNMENT, platform.PoDisplayName));
                                }

                                IPlatformSeeker seeker = PlatformHelper.GetSeeker((int)platform.ProvidedPlatformType);
                                // The seeker is fetched again per platform. Disabled platforms are
                                // skipped but still advance the progress.
                                if (null != seeker && PlatformHelper.IsPlatformEnabled(platform))
                                {
                                    // true routes the assignment through the experiment
                                    // registration so it can be modified there.
                                    PerformAssignment(platform, seeker, this.FeatureManager, true);
                                }

                                progressPercentage += progressStepSize;
                                if (progressbar != null)
                                {
                                    progressbar.Progress(progressActivity, progressPercentage);
                                }
                            }
                        }

                        // iterate through the list of platform objects and connect each one
                        foreach (IPlatformObject platform in platforms)
                        {
                            // do nothing if platform is disabled (i.e. should not be visible)
                            if (!PlatformHelper.IsPlatformEnabled(platform))
                            {
                                // Disabled platforms get no progress step, no message and no
                                // dialog row.
                                continue;
                            }

                            // automated check experiment platforms
                            if (!AutomationFlag.IsAutomated)
                            {
                                // Two steps are taken per platform here, one before and one after
                                // the connect attempt.
                                progressPercentage += progressStepSize;
                                if (progressbar != null)
                                {
                                    progressbar.ChangeDescription(progressActivity, string.Format(Properties.Resources.IDS_CHECK_PLATFORM, platform.PoDisplayName));
                                    progressbar.Progress(progressActivity, progressPercentage);
                                }

                                /* Check the platform */
                                // prepare context which collects the messages created while checking the platform
                                torneTec.Common.MessageHandler.MessageWrapper.IContext ipc = MessageWrapper.CreateLazyContext(new IDS_CHECK_DEVICE(platform.PoDisplayName));
                                // try to connect the platform
                                PlatformHelper.ConnectPlatform(platform, this.FeatureManager, ConnectContext.CheckExperimentPlatform);

                                // check if platform is really connected , send message about state and store it in a collection
                                IMessage pm = null;
                                bool isConnected = false;
                                // The connection state is read after the attempt, so the dialog
                                // shows the actual result rather than whether the attempt threw.
                                if (PlatformHelper.IsPlatformConnected(platform))
                                {
                                    // Copy the platforms entry from the list of forgotten platforms
                                    // to the list of not-assigned-but-found platform.
                                    if (PlatformHelper.IsForgottenPlatform(platform))
                                    {
                                        // Runs only for connected platforms that were marked as
                                        // forgotten.
                                        PlatformHelper.AddForgottenPlatformObject(platform);
                                    }

                                    IDS_DEVICE_CONNECTED msgc = new IDS_DEVICE_CONNECTED(platform.PoDisplayName);
                                    // Submitted as a child message with no dialog, so it only
                                    // appears in the details of PlatformStatesDlg.
                                    pm = msgHandler.SubmitChildMessage(msgc.MessageCode, msgc.Severity, DialogFormat.None, msgc.Parameters, null, PlatformManagementConstants.s_PlatformManagement, this.SubModuleNumber, platform.PoDisplayName);

                                    isConnected = true;
                                }
                                else
                                {
                                    IDS_DEVICE_DISCONNECTED msgd = new IDS_DEVICE_DISCONNECTED(platform.PoDisplayName);
                                    pm = msgHandler.SubmitChildMessage(msgd.MessageCode, msgd.Severity, DialogFormat.None, msgd.Parameters, null, PlatformManagementConstants.s_PlatformManagement, this.SubModuleNumber, platform.PoDisplayName);

                                    isConnected = false;
                                }

                                // The state text is taken from the submitted message so that the
                                // row and the details show the same wording.
                                string statetext = pm.GetMessageText();
                                content.Add(new object[3] { statetext, platform, isConnected });
                                // Messages raised while connecting are moved under the platform's
                                // state message, so the details group them per platform.
                                foreach (IMessage tmp in ipc.ContextMessage.Children) // glue all messages in this context to the platform message
                                {
                                    tmp.Parent = pm;
                                }

                                messages.Add(pm);

                                // Disposed only after re-parenting, so the collected children are
                                // still reachable above.
                                ipc.Dispose();

                                progressPercentage += progressStepSize;
                                if (progressbar != null)
                                {
                                    progressbar.Progress(progressActivity, progressPercentage);
                                }
                            }
                            else // automation flag is on, connect the platform without feedback
                            {
                                // In automated runs a failed connect is swallowed. The platform
                                // simply stays unconnected and no progress or messages are
                                // produced.
                                try
                                {
                                    PlatformHelper.ConnectPlatform(platform, this.FeatureManager, ConnectContext.CheckExperimentPlatform);
                                }

                                catch (Exception)
                                {
                                    // if there also is an error ignore it - so platform is not connected          
                                }
                            }
                        }

                        // content is only filled in non-automated runs, so automated runs skip
                        // both the dialog and the GUI update.
                        if (content.Count > 0)
                        {
                            if (!AutomationFlag.IsAutomated)
                            {
                                // The feature manager is set before the content is passed to the
                                // dialog.
                                PlatformStatesDlg dlg = new PlatformStatesDlg();
                                // Sets the interconnection feature manager propery.
                                dlg.FeatureManager = this.FeatureManager;

                                dlg.CheckedPlatforms(content);
                                dlg.AddDetails(messages);

                                // Both this check and the null check must pass before the tree
                                // list style is applied. Otherwise the dialog keeps its default
                                // style.
                                Guid tmpGuid = typeof(IDSFeatureManager).GUID;
                                if (Guid.Empty != tmpGuid)
                                {
                                    var featureManager = ServiceProviderAccess.GetType<IDSFeatureManager>();
                                    if (featureManager is not null)
                                    {
                                        object style = featureManager.GetFeatureValue("PlatformManagement.TreeListViewStyle");
                                        dlg.SetTreeListStyle(style as string);
                                    }
                                }

                                // pause performance timers stuff
                                DSPerformanceTimer.PauseAllTimers();

                                // For showing the modal dialog we need an IWin32Window reference of the XControlDesk application.
                                // The PlatformStatesDialog is displayed as modal dialog so that the user can't proceed in using XCOntrolDesk until
                                // he has finished his decision or cancel the dialog.
                                var services = ServiceProviderAccess.GetType<IComponentServices>();
                                // With a valid application window handle the dialog is owned by
                                // it. Otherwise it falls back to the default owner.
                                if (services != null && services.ApplicationWindow != IntPtr.Zero)
                                {
                                    NativeWindowWrapper winWrapper = new NativeWindowWrapper(services.ApplicationWindow);
                                    dlg.ShowDialog(winWrapper);
                                }
                                else
                                {
                                    dlg.ShowDialog();
                                }

                                // resume performance timers stuff
                                DSPerformanceTimer.ResumeAllTimers();
                                dlg.Dispose();
                            }
                            // Runs even in automated runs whenever rows exist, to refresh the GUI
                            // after the transaction's changes.
                            this.FeatureManager.UpdateGUI(FeatureManagerUpdate.NotSpecified, EventArgs.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check all unassigned experiment platforms.
        /// </summary>
        public void CheckExperimentPlatforms()
        {
            if (this.FeatureManager.GetFeature("AddPlatform") is IExperimentPlatformAccess addPlatformAccess)
            {
                // The list is built eagerly, so the connection filter is evaluated once here and
                // not again while platforms are connected.
                List<IPlatformObject> platforms = new List<IPlatformObject>(addPlatformAccess.GetPlatforms(ExperimentPlatformAccessScope.apasAllPlatforms).Where(x => !PlatformHelper.IsPlatformConnected(x)));
                CheckExperimentPlatforms(platforms);
            }
        }

        /// <summary>
        /// Performs the assignment of the given platform.
        /// </summary>
        /// <param name="platform">The <see cref="IPlatformObject"/> to assign.</param>
        /// <param name="seeker">The <see cref="IPlatformSeeker"/> used to find assignable platforms.</param>
        /// <param name="featureManager">The current <see cref="IFeatureManager"/> instance.</param>
        /// <param name="registerPlatform"><b>True</b> to route the platform assignment to the experiment registration for possible modifications; <b>false</b> to directly use the interconnected version.</param>
        private static void PerformAssignment(IPlatformObject platform, IPlatformSeeker seeker, IFeatureManager featureManager, bool registerPlatform)
        {
            // For groups, members without a matching member item are dropped before the
            // configuration is serialized, so they are not part of the assignment.
            if (platform is IPlatformGroup)
            {
                // iterate over the children and check if their related member items are available
                List<IPlatformObject> membersWithoutMemberItem = new List<IPlatformObject>();
                // If the helper lacks IProjectExperimentHelper2, no members are removed.
                if (featureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport) is IProjectExperimentHelper2 projexpHelper)
                {
                    foreach (IPlatformObject groupedPlatform in (platform as IPlatformGroup).GetChildren())
                    {
                        if (projexpHelper.GetCorrespondingMpMemberItem(groupedPlatform, false) == null)
                        {
                            membersWithoutMemberItem.Add(groupedPlatform);
                        }
                    }

                    // remove group member platforms without member item
                    if (platform is IMPConfiguration p)
                    {
                        foreach (IPlatformObject mp in membersWithoutMemberItem)
                        {
                            // Removal uses the collected list, so the children sequence is never
                            // changed while it is being enumerated.
                            p.Platforms.Remove(mp);
                        }
                    }
                }
            }

            // The platform is serialized first and then the device section is opened for the
            // seeker. If the section cannot be opened, no assignment happens.
            using (SimplePlatformConfigurationSerializer devCfgSerializer = new SimplePlatformConfigurationSerializer())
            {
                // write out configuration
                devCfgSerializer.Serialize(platform);

                // get data section
                if (devCfgSerializer.OpenDeviceSection(torneTec.Common.Serialization.StreamMode.Writing))
                {
                    // perform assignment
                    if (registerPlatform)
                    {
                        // Experiment registration requested.
                        seeker.ApplyPlatformAssignment(devCfgSerializer.Stream, platform);
                    }
                    else
                    {
                        // Direct assignment.
                        IPlatformObject assignment = seeker.SeekAssignablePlatform(devCfgSerializer.Stream);
                        // If no assignable platform is found, or the platform does not implement
                        // IPlatformAssignment2, the assignment stays unchanged.
                        if (assignment != null)
                        {
                            IPlatformAssignment2 a = platform as IPlatformAssignment2;
                            if (a != null)
                            {
                                a.SetAssignedPlatform(assignment);
                            }
                        }
                    }
                }
            }
        }
    }
}
