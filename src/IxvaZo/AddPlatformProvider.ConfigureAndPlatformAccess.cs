/*
 * Runs the interactive configuration of a platform and lets callers look up and list experiment
 * platforms. Configuring disconnects the platform and snapshots its configuration in a serializer,
 * then shows the platform's wizard pages. On OK, it applies the assignment through the seeker for
 * the platform type and reconnects; on cancel, it restores the snapshot and the earlier assignment
 * and reconnects only if the platform was connected before. When an applied assignment yields a
 * platform group, its member nodes in the project and experiment are added or removed to match.
 * Multiprocessor group handlers give each added member a unique hidden experiment name, release
 * that name on removal, and move register info accordingly.
 */
using DevExpress.XtraTreeList.Nodes;

using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using torneTec.Common.Foundation.BasicDataStructures.Containers;
using torneTec.Common.Foundation.GUIDataStructures.Misc;
using torneTec.Common.FeatureManager;
using torneTec.Common.MessageHandler;
using torneTec.Common.Serialization;
using torneTec.Common.ServiceProviderInterfaces;
using torneTec.Common.Types.Wizard;
using torneTec.ControlDesk.Devices.Connect;
using torneTec.ExceptionLogger;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Assignment;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
using torneTec.PlatformManagement.BasicControls;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Utils;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Utils.Model;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.Foundation.Utils;
using torneTec.PlatformManagement.Dialogs;
using torneTec.PlatformObjects.Common;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    /// <summary>
    /// This class realizes the add platform provider of the platform management.
    /// </summary>
    public partial class AddPlatformProvider : FeatureProviderBase, IAddPlatformProvider, IAddPlatformProviderInternal, IXDeskCommand, IExperimentPlatformAccess, IAddPlatformPropertyObjectInternal, IExperimentPlatformCOMAccess,
        torneTec.Common.PlatformServices.IPlatformNameProvider, torneTec.Common.PlatformServices.IPlatformNameProviderEvents, ISimulationTimeGroupProvider, IRenamePlatformProvider, IAutomationObjectProviderWithContext,
        IDiscontinuedPlatformProvider, ControlDeskSequenceController.Interfaces.ICSCClientIdentity
    {
        #region IConfigurablePlatformProvider members
        /// <summary>
        /// Runs the whole configure sequence inside one message context, so every message submitted
        /// during it is collected as a child of the configure message. If no wizard pages are
        /// provided, the wizard and the connect steps are skipped, but obsolete-object cleanup and
        /// display-name and icon updates still run.
        /// </summary>
        public void ConfigurePlatform(IPlatformObject platform)
        {
            // When configuring is not allowed, only an error message is submitted and the platform
            // is left untouched.
            if (!PlatformHelper.IsConfigurePlatformAllowed())
            {
                MessageWrapper.Submit(new Messages.ErrorNotAllowed());
                return;
            }

            // The context's children are compared before and after each connect, so only the
            // messages produced by that connect are handed to HandleConfigureResult.
            using (var configureContext = MessageWrapper.CreateContext(new Messages.IDS_INFO_CONFIGURE()))
            {
                var ok = true;

                // A connected platform cannot be configured while the online state is active; ok
                // is cleared and nothing else runs, though the context still closes.
                if (IsOnlineStateActive() && PlatformHelper.IsPlatformConnected(platform))
                {
                    MessageWrapper.Submit(new Messages.IDS_CONFIGURE_IMPOSSIBLE());
                    ok = false;
                }

                if (ok)
                {
                    var deviceAvailable = true;

                    try
                    {
                        // An assigned placeholder platform is replaced by the currently selected
                        // platform. If nothing is selected, the placeholder itself is configured.
                        if (platform is IPlatformInformation info &&
                            info.HasPlatformInformation(PlatformInformation.IsAssignedPlaceholderPlatform))
                        {
                            var getInfo = new object();
                            getInfo = info.GetPlatformInformation(PlatformInformation.IsAssignedPlaceholderPlatform);
                            if (getInfo != null && (bool)getInfo)
                                platform = PlatformHelper.GetSelectedPlatform() ?? platform;
                        }
                        // Recorded before the disconnect below, because the cancel path reconnects
                        // only if it was true, and the forgotten-platform check compares against
                        // it.
                        var wasConnected = PlatformHelper.IsPlatformConnected(platform);
                        IPlatformObject assignedPlatform = null;
                        // The current assignment is kept so that a cancelled wizard can put it
                        // back before the snapshot is deserialized.
                        if (platform is IPlatformAssignment2 platformAssignment)
                        {
                            assignedPlatform = platformAssignment.AssignedPlatform;
                        }
                        // The disconnect happens before the snapshot and before the wizard opens,
                        // so the wizard always edits an offline platform.
                        PlatformHelper.DisconnectPlatform(platform, FeatureManager);

                        // The using declaration disposes the serializer when the try block ends,
                        // after both the OK and the cancel path have used the snapshot.
                        using var serializer = new SimplePlatformConfigurationSerializer();
                        serializer.Serialize(platform);
                        var wizardPages = platform.ProvideWizardPages(WizardPurpose.Execute, MenuCmdConfigure);
                        if (wizardPages != null)
                        {
                            var dialogResult = ShowConfigureWizard(wizardPages);
                            if (dialogResult.Equals(DialogResult.OK))
                            {
                                {
                                    // Only an enabled platform has its assignment applied. For a
                                    // disabled one deviceAvailable stays true, so the connect
                                    // below is still attempted.
                                    if (PlatformHelper.IsPlatformEnabled(platform))
                                    {
                                        IWin32Window owner = null;
                                        // The wait form's owner stays null when the service
                                        // provider or the component services cannot be resolved.
                                        var serviceProvider = ObjectFactory.CreateFromQualifiedName<ISpServiceProvider>(
                                            ObjectFactoryTypeNames.ServiceProvider, true);
                                        var serviceGuid = typeof(IComponentServices).GUID;
                                        if (Guid.Empty != serviceGuid)
                                        {
                                            if (serviceProvider?.GetService(serviceGuid) is IComponentServices serv &&
                                                serv != null)
                                            {
                                                owner = new NativeWindowWrapper(serv.ApplicationWindow);
                                            }
                                        }

                                        using (var dsMessageBox =
                                            new WaitFormHelper(owner, Point.Empty,
                                                string.Format(Resources.IDS_APPLY_ASSIGNMENT,
                                                    platform.PoDisplayName)))
                                        {
                                            // The wait cursor is set here but reset only in the
                                            // outer finally, so it stays visible through the
                                            // connect and the later updates.
                                            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                                            dsMessageBox.ShowWaitForm(200);
                                            // If no seeker exists for this platform type, nothing
                                            // is applied and deviceAvailable stays true.
                                            var pfSeeker = PlatformHelper.GetSeeker((int)platform.ProvidedPlatformType);
                                            if (pfSeeker != null)
                                            {
                                                try
                                                {
                                                    // The assignment is read from the device section of
                                                    // the snapshot written before the wizard opened.
                                                    if (serializer.OpenDeviceSection(StreamMode.Read))
                                                    {
                                                        var applied = pfSeeker.ApplyPlatformAssignment(
                                                            serializer.Stream, platform);
                                                        // A null result from ApplyPlatformAssignment marks
                                                        // the device as unavailable, which skips the connect
                                                        // below; a non-group result is connected without any
                                                        // node synchronisation.
                                                        deviceAvailable = applied != null;
                                                        if (deviceAvailable && applied is IPlatformGroup)
                                                        {
                                                            AddOrRemoveExperimentNodesAccordingToAssignment(
                                                                applied);
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    // Exceptions from applying the assignment are logged
                                                    // and not rethrown. deviceAvailable keeps its
                                                    // previous value, so a throw before the result is
                                                    // assigned still leads to a connect attempt.
                                                    UnexpectedExceptionLogFactory.CreateLogger(MethodInfo
                                                        .GetCurrentMethod()
                                                        .DeclaringType?.Name).Error(ex);
                                                }
                                                finally
                                                {
                                                    // The device section is closed whether the
                                                    // assignment succeeded, returned null or threw.
                                                    serializer.Close();
                                                }
                                            }
                                        }
                                    }

                                    // Only the messages added by ConnectPlatform are taken, by
                                    // removing every child that was already present.
                                    var before = configureContext.ContextMessage.Children;
                                    if (deviceAvailable)
                                    {
                                        PlatformHelper.ConnectPlatform(platform, FeatureManager,
                                            ConnectContext.Connect);
                                    }
                                    var childMessages = configureContext.ContextMessage.Children.Except(before);
                                    HandleConfigureResult(platform, childMessages);
                                }
                            }
                            else
                            {
                                // Cancel path: the saved assignment is restored first, then the
                                // serialized snapshot overwrites any changes made in the wizard.
                                if (platform is IPlatformAssignment2 assignment)
                                {
                                    assignment.SetAssignedPlatform(assignedPlatform);
                                }

                                serializer.Deserialize(platform);
                                var before = configureContext.ContextMessage.Children;
                                // Unlike the OK path, a platform that was offline before
                                // configuring stays offline after a cancel.
                                if (wasConnected)
                                {
                                    PlatformHelper.ConnectPlatform(platform, FeatureManager,
                                        ConnectContext.Connect);
                                }
                                var childMessages = configureContext.ContextMessage.Children.Except(before);
                                HandleConfigureResult(platform, childMessages);
                            }
                        }

                        // Both wizard paths, and the no-pages case, continue here with cleanup and
                        // updates.
                        PlatformHelper.RemoveObsoletePlatformObjectsFromPom();

                        // A platform that became connected only through this configure run and
                        // counts as forgotten is added to the forgotten platform objects.
                        if (wasConnected == false &&
                            PlatformHelper.IsPlatformConnected(platform) &&
                            PlatformHelper.IsForgottenPlatform(platform))
                        {
                            PlatformHelper.AddForgottenPlatformObject(platform);
                        }

                        PlatformHelper.UpdateExperimentDisplayName(platform, FeatureManager);
                        PlatformHelper.UpdateExperimentIcons(platform, FeatureManager);
                    }
                    finally
                    {
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                    }
                }
            }
        }

        /// <summary>
        /// Synchronises the project and experiment nodes of a group's members with its assignment
        /// info, matching them by processor name. Members are handled only where the group itself
        /// is in the experiment or project. Example: assignment children A and B and group children
        /// A and C. A gets nodes if missing, B has no matching child and is skipped, and C loses
        /// its nodes and experiment name.
        /// </summary>
        private void AddOrRemoveExperimentNodesAccordingToAssignment(IPlatformObject assignedPlatform)
        {
            if (assignedPlatform is IPlatformAssignment multipo)
            {
                var handleExperimentPlatforms = projectExperimentHelper.IsPlatformInExperiment(assignedPlatform);
                var handleProjectPlatforms = projectExperimentHelper.IsPlatformInProject(assignedPlatform);
                // Add missing nodes to project and experiment platform list
                foreach (var info in multipo.AssignmentInfo.Children)
                {
                    // Both the group cast and the cast of every child to IPlatformAssignment are
                    // required here; a child without it makes the lookup throw.
                    var mpChild = ((IPlatformGroup)assignedPlatform).GetChildren().FirstOrDefault(x => Equals(((IPlatformAssignment)x).AssignmentInfo.ProcessorName, info.ProcessorName));
                    if (mpChild != null)
                    {
                        if ((handleExperimentPlatforms && !projectExperimentHelper.IsMPMemberInExperiment(mpChild)) ||
                            (handleProjectPlatforms && !projectExperimentHelper.IsMPMemberInProject(mpChild)))
                        {
                            // Add the newly registered MP member nodes to the experiment sequence
                            var experimentName = nameServer.GetDefaultExperimentName(mpChild.ProvidedPlatformType);
                            // A new member gets a fresh hidden experiment name before its nodes
                            // are created, as in mpGroup_ChildAdded.
                            mpChild.PoExperimentName = nameServer.CreatePlatformName(experimentName, "hidden", true);
                            CreateProjectExperimentNodeForMpMember(assignedPlatform, mpChild);
                        }
                    }
                }

                // Remove child nodes which are not part of the assignment from experiment platform list
                var childs = ((IPlatformGroup)assignedPlatform).GetChildren();

                foreach (var child in childs)
                {
                    // A child counts as obsolete when no assignment info child has its processor
                    // name; it is changed only if it is in the experiment or project.
                    if (multipo.AssignmentInfo.Children.FirstOrDefault(x => Equals(x.ProcessorName, ((IPlatformAssignment)child).AssignmentInfo.ProcessorName)) == null)
                    {
                        if ((handleExperimentPlatforms && projectExperimentHelper.IsMPMemberInExperiment(child)) ||
                            (handleProjectPlatforms && projectExperimentHelper.IsMPMemberInProject(child)))
                        {
                            // Remove the MP member nodes from the experiment sequence
                            RemoveHiddenExperimentPlatform(child.PoExperimentName);
                            RemoveProjectExperimentNodeForMpMember(assignedPlatform, child);
                            // The experiment name is cleared after the hidden experiment platform
                            // and the nodes that use it have been removed.
                            child.PoExperimentName = string.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to PlatformHelper, passing this provider's feature manager.
        /// </summary>
        public bool IsAssignablePlatform(IPlatformObject platform)
        {
            return PlatformHelper.IsAssignablePlatform(platform, FeatureManager);
        }

        /// <summary>
        /// Shows the platform states dialog only when the run is not automated, the platform is
        /// enabled and it ended up disconnected. A device-disconnected message becomes the parent
        /// of the messages produced by the connect attempt, so the dialog shows them as its
        /// details.
        /// </summary>
        private void HandleConfigureResult(IPlatformObject platform, IEnumerable<IMessage> childMessages)
        {
            if (!AutomationFlag.IsAutomated && PlatformHelper.IsPlatformEnabled(platform))
            {
                if (PlatformHelper.IsPlatformConnected(platform) == false)
                {
                    var messageHandler = MessageHandlerFactory.CreateMessageHandler(PlatformManagementConstants.s_PlatformManagement, this.SubModuleNumber,
                         PlatformManagementConstants.GetComponentName());
                    var ddMsg = new Messages.IDS_DEVICE_DISCONNECTED(platform.PoDisplayName);
                    var message = messageHandler.SubmitChildMessage(ddMsg.MessageCode, ddMsg.Severity, DialogFormat.OK, ddMsg.Parameters, null,
                        PlatformManagementConstants.s_PlatformManagement, this.SubModuleNumber, platform.PoDisplayName, null);
                    // The dialog takes one row per platform: message text, platform object and an
                    // unchecked flag.
                    var platforms2 = new List<object[]>();
                    var detailMsg = message.GetMessageText();
                    platforms2.Add(new object[] { detailMsg, platform, false });
                    var messages = new List<IMessage>();
                    // Re-parenting moves the connect messages under the disconnected message, so
                    // they appear nested below it in the dialog.
                    foreach (var child in childMessages)
                    {
                        child.Parent = message;
                    }

                    messages.Add(message);

                    var detail = new PlatformStatesDlg();
                    detail.FeatureManager = FeatureManager;
                    detail.CheckedPlatforms(platforms2);
                    detail.AddDetails(messages);
                    var serviceGuid = typeof(IDSFeatureManager).GUID;
                    if (Guid.Empty != serviceGuid)
                    {
                        var featureManager = ServiceProviderAccess.GetType<IDSFeatureManager>();
                        if (featureManager != null)
                        {
                            // The dialog's tree list style comes from a feature value. A
                            // non-string value is passed as null.
                            var val = featureManager.GetFeatureValue("PlatformManagement.TreeListViewStyle");
                            detail.SetTreeListStyle(val as string);
                        }
                    }

                    // Performance timers are paused while the modal dialog is open and resumed
                    // after it closes.
                    DSPerformanceTimer.PauseAllTimers();
                    var serv = ServiceProviderAccess.GetType<IComponentServices>();
                    if (serv != null && serv.ApplicationWindow != IntPtr.Zero)
                    {
                        var owner = new NativeWindowWrapper(serv.ApplicationWindow);
                        detail.ShowDialog(owner);
                    }
                    else
                    {
                        detail.ShowDialog();
                    }

                    DSPerformanceTimer.ResumeAllTimers();
                    detail.Dispose();
                }
            }
        }
		
		/// <summary>
		/// Wraps the given pages in a fixed-size 720 by 460 wizard centred on the screen and shows
		/// it modally. Null pages are skipped. The platform dialogs' dirty lock is held only for
		/// the wizard's lifetime.
		/// </summary>
		private DialogResult ShowConfigureWizard(object[] pages)
		{
			var wizard = new WizardDialog();
			if (wizard == null)
				return DialogResult.Cancel;

			wizard.StartPosition = FormStartPosition.CenterScreen;
			wizard.Size = new Size(720, 460);
			wizard.ShowInTaskbar = false;
			wizard.ShowIcon = false;

			foreach (var page in pages)
			{
				if (page != null)
				{
					// Pages that are already controls are added as they are; any other object
					// becomes the data of a default wizard page.
					if (page is Control control)
						wizard.AddWizardPane(control);
					else 
					{
						// The default page takes its title from the page object's ToString.
						var platformManagementControl = ObjectFactory.CreateFromQualifiedName<IPlatformManagementControl>(
							ObjectFactoryTypeNames.DefaultWizardPage, false, null);
						((IDefaultWizardPageModel)platformManagementControl.Model).SetPageData(page);
						((IDefaultWizardPageModel)platformManagementControl.Model).PageTitle = page.ToString();
						wizard.AddWizardPane((Control)platformManagementControl);
					}
				}
			}

			var dialogs = FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderPlatformDialogs) as IPlatformDialogs;
			// LockPlatformDirty is kept true only while the wizard is open, also if ShowWizard
			// throws.
			if (dialogs != null)
				dialogs.LockPlatformDirty = true;

			// Performance timers are paused for the modal wizard. The finally block resumes them,
			// also when ShowWizard throws.
			DSPerformanceTimer.PauseAllTimers();
			var serviceGuid = typeof(IComponentServices).GUID;
			var serviceProvider = TypeFactoryHelper.ServiceProvider;
			var serv = serviceProvider.GetService(serviceGuid) as IComponentServices;
			DialogResult result;
			try
			{
				// With component services available, the wizard is owned by the application
				// window; otherwise it is shown without an owner.
				if (serv != null)
				{
					var owner = new NativeWindowWrapper(serv.ApplicationWindow);
					result = wizard.ShowWizard(owner);
				}
				else
				{
					result = wizard.ShowWizard();
				}
			}
			finally
			{
				DSPerformanceTimer.ResumeAllTimers();

				if (dialogs != null)
					dialogs.LockPlatformDirty = false;
				// The wizard is disposed in the finally block, after the dirty lock has been
				// released.
				wizard.Dispose();
			}

			return result;
		}
		#endregion

		#region IAutomationObjectProviderWithContext members
		/// <summary>
		/// AllPlatforms returns every experiment platform. Any other scope keeps only platforms
		/// whose experiment name is in the experiment, and only when the scope has the
		/// WithinExperiment flag. Without a project experiment helper, the result is an empty list.
		/// </summary>
		public IEnumerable<IPlatformObject> GetPlatforms(ExperimentPlatformAccessScope scope)
        {
            var platforms = new List<IPlatformObject>();

            if (ExperimentPlatformAccessScope.AllPlatforms.Equals(scope))
            {
                platforms.AddRange(ExperimentPlatforms.Values);
            }
            else if (projectExperimentHelper != null)
            {
                // The experiment's platform names are copied into a list so that each platform can
                // be checked with Contains.
                var experiment = new List<string>(projectExperimentHelper.GetPlatformNamesFromExperiment(null));
                foreach (var platform in ExperimentPlatforms.Values)
                {
                    if (scope.HasFlag(ExperimentPlatformAccessScope.WithinExperiment) && experiment.Contains(platform.PoExperimentName))
                    {
                        platforms.Add(platform);
                    }
                }
            }
            return platforms;
        }

        /// <summary>
        /// Looks the name up as a key first. Failing that, it derives a platform ID and looks that
        /// up, then searches multiprocessor members, and finally searches platform groups for
        /// hidden experiment names. A null name returns null; a match on the first key lookup
        /// returns immediately.
        /// </summary>
        public IPlatformObject GetPlatform(string name)
        {
            IPlatformObject platform = null;

            if (name != null)
            {
                var flag = true;

                // try to get the platform by processor alias from the ExperimentPlatforms list
                if (!ExperimentPlatforms.TryGetValue(name, out platform))
                {
                    if (platform == null)
                    {
                        // try to get the platform by platform ID from the ExperimentPlatform
                        var platformID = GetPlatformID(name);
                        if (!string.IsNullOrEmpty(platformID))
                        {
                            if (!ExperimentPlatforms.TryGetValue(platformID, out platform) && platform == null)
                            {
                                // search in multiprocessor platform
                                lock (syncRoot)
                                {
                                    // Members match by display name ignoring case, or by exact
                                    // experiment name; a match clears flag, which skips the
                                    // hidden-name search.
                                    foreach (var mp in ExperimentPlatforms)
                                    {
                                        if (mp.Value is IMultiprocessorPlatform multiprocessorPlatform)
                                        {
                                            foreach (var member in multiprocessorPlatform.Platforms)
                                            {
                                                if (member.PoDisplayName.ToLower() == name.ToLower())
                                                {
                                                    platform = member;
                                                    flag = false;
                                                    break;
                                                }
                                                else if (member.PoExperimentName == name)
                                                {
                                                    platform = member;
                                                    flag = false;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // platform still not found
                            if (platform == null)
                            {
                                // no platform found
                                return null;
                            }
                        }
                    }

                    // flag is still true when the platform was found by ID, so for a hidden name
                    // the group search below can replace that result.
                    if (flag)
                    {
                        // platform still not found, so it might be we are in offline mode and the user worked with the debugger or cli before.
                        // in that case the platform list is missing all members of multiprocessor platforms
                        // when the internally generated hiddenExpName platform is requested and not found before, then we must handle it here
                        CheckDisplayNameIsRequired = true;
                        // CheckDisplayNameIsRequired is set before the hidden-name test, so it is
                        // set even when the name is not a hidden one.
                        if (IsHiddenExperimentPlatform(name))
                        {
                            // search in multiprocessor platform
                            lock (syncRoot)
                            {
                                foreach (var mp in ExperimentPlatforms.Values)
                                {
                                    if (mp is IPlatformGroup pg)
                                    {
                                        var value = pg.GetChild(name);
                                        if (value != null)
                                        {
                                            platform = value;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return platform;
        }

        /// <summary>
        /// Event handler will be fired immediately before the IPlatformObject objects are removed
        /// </summary>
        public event EventHandler<ExperimentPlatformAccessEventArgs> PlatformRemoving;
        /// <summary>
        /// Event handler will be fired immediately after the IPlatformObject objects are removed
        /// </summary>
        public event EventHandler<ExperimentPlatformAccessEventArgs> PlatformRemoved;
        /// <summary>
        /// Event handler will be fired immediately after the new IPlatformObject object is added.
        /// </summary>
        public event EventHandler<ExperimentPlatformAccessEventArgs> PlatformAdded;
        /// <summary>
        /// Both accessors are empty, so subscribing has no effect and no handler is ever stored or
        /// raised.
        /// </summary>
        public event EventHandler<ExperimentPlatformAccessEventArgs> PlatformReplaced { add { } remove { } }
        /// <summary>
        /// Event handler will be fired immediately after the new IPlatformObject objects are created
        /// </summary>
        public event EventHandler<ExperimentPlatformAccessBaseEventArgs> PlatformsCreated;

        /// <summary>
        /// Event handler will be fired immediately before the IPlatformObject objects are destroyed
        /// </summary>
        public event EventHandler<ExperimentPlatformAccessBaseEventArgs> PlatformsDestroying;
        /// <summary>
        /// Event handler will be fired immediately after the IPlatformObject objects are destroyed
        /// </summary>
        public event EventHandler<ExperimentPlatformAccessBaseEventArgs> PlatformsDestroyed;

        /// <summary>
        /// Handles a child added to a multiprocessor group. The child gets a unique hidden
        /// experiment name from the name server. A registered child has its register info removed
        /// from the register info server. Project and experiment nodes for it are then created
        /// under the sender.
        /// </summary>
        private void mpGroup_ChildAdded(IPlatformObject sender, IPlatformObject addedChild)
        {
            if (addedChild != null)
            {
                // Current process images (dprj or pro files) store the MP-members in the device section directly!
                // This cause a have to create an exclusive hide and usable internal name which is not reused.
                var experimentName = nameServer.GetDefaultExperimentName(addedChild.ProvidedPlatformType);
                addedChild.PoExperimentName = nameServer.CreatePlatformName(experimentName, "hidden", true);
                // if the added child is registered, remove it from register info server
                if (PlatformHelper.IsPlatformRegistered(addedChild.PoName))
                {
                    if (addedChild is IPlatformRegister pr)
                    {
                        // When the object manager does not implement IPlatformObjectManager2, the
                        // register info is left unchanged.
                        var mgr = FeatureManager.GetPlatformObjectAccess() as IPlatformObjectManager2;
                        mgr?.PlatformRegisterInfoServer.RemoveRegisterInfo(new[] { pr.RegisterInfo }, false);
                    }
                }
                CreateProjectExperimentNodeForMpMember(sender, addedChild);
            }
        }

        /// <summary>
        /// Handles a child removed from a multiprocessor group. Its experiment name is released,
        /// its register info is given back when the sending group is registered, and its project
        /// and experiment nodes are removed.
        /// </summary>
        private void mpGroup_ChildRemoved(IPlatformObject sender, IPlatformObject removedChild)
        {
            if (removedChild != null)
            {
                var experimentName = removedChild.PoExperimentName;
                // The name is released back to the name server before the nodes are removed; the
                // child's own experiment name is not cleared here.
                nameServer.RemovePlatformNames(new[] { experimentName });
                // if the removed group is MQ, add the child back to register info server
                if (PlatformHelper.IsPlatformRegistered(sender.PoName))
                {
                    // The registration test is made on the sender group, whereas
                    // mpGroup_ChildAdded tests the added child itself.
                    if (removedChild is IPlatformRegister pr)
                    {
                        var mgr = FeatureManager.GetPlatformObjectAccess() as IPlatformObjectManager2;
                        mgr?.PlatformRegisterInfoServer.AddRegisterInfo(new[] { pr.RegisterInfo }, false);
                    }
                }
                // Node removal uses the sender group as the parent, matching how
                // mpGroup_ChildAdded created the nodes.
                RemoveProjectExperimentNodeForMpMember(sender, removedChild);
            }
        }

        #endregion IAutomationObjectProviderWithContext members

    }
}
