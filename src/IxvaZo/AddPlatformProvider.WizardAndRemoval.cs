/*
 * Builds the pages of the Add Platform wizard and handles removal of platforms from the active
 * experiment. The wizard callback picks a page set from the request's purpose and hands the
 * selection model delegates back into this provider. Pages with control events get handlers: apply
 * assigns, names and creates navigator nodes for the chosen platform, and clean-up unsubscribes
 * and finalizes it. Navigator removal sends sync group items to the sync group manager and
 * platform items through confirmation, two global notifications, name release and events. A
 * hardware "platform removed" notification from the global state provider triggers the same
 * obsolete-platform cleanup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using torneTec.Common.Automation.Implementation;
using torneTec.Common.Foundation.BasicDataStructures.Containers;
using torneTec.Common.Foundation.GUIDataStructures.Misc;
using torneTec.Common.InterfaceDefinitions;
using torneTec.Common.MessageHandler;
using torneTec.Common.PlatformServices;
using torneTec.ExceptionLogger;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.InterfaceDefinitions.PlatformManagement.MPPlatformInterfaces;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformObjects.Common;
using torneTec.ControlDeskSequenceController.Interfaces;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo;

public partial class AddPlatformProvider : FeatureProviderBase,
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
    /// <summary>
    ///     Add wizard callback method.
    ///     Adds pages to the Add Platform dialog.
    /// </summary>
    internal void peEventsProvider_OnProvideWizardPages(ref ProvideWizardPagesEventArgs e)
    {
        // Purposes 0 and 1 build the same page set: the platform page, then the hex file page,
        // with no check for an active project. Purpose 2 adds the hex page only when a project is
        // active, and purpose 3 adds a platform page without a controller. Any other purpose adds
        // no pages.
        if ((e.Purpose == 0) || (e.Purpose == 1))
        {
            object controller = ObjectFactory.CreateFromQualifiedName<object>("torneTec.PlatformManagement.ControlLibrary.Controllers.AddPlatformController3, torneTec.PlatformManagement.ControlLibrary", false);
            if (((IControllerBase)controller).Model is IAddPlatformModel2Internal addPlatformModel2)
            {
                // The model receives delegates rather than values, so the page asks this provider
                // for the preselected, supported and unassigned platforms each time it needs them.
                addPlatformModel2.PreSelectedPlatformGetter = GetPreselectedPlatform;
                addPlatformModel2.SupportedPlatformsGetter = GetSupportedPlatforms;
                addPlatformModel2.UnassignedPlatformsGetter = GetUnassignedPlatforms;
                addPlatformModel2.Purpose = e.Purpose;
            }

            // Only purposes 0 and 1 clear this flag; purpose 2 leaves whatever value it already
            // had.
            CheckDisplayNameIsRequired = false;

            ((IControllerBase)controller).FeatureManager = FeatureManager;
            ((IControllerBase)controller).Initialize();

            IAddPlatformPropertyObjectInternal addPlatformPanelPropertyObject =
                ObjectFactory.CreateFromQualifiedName<IAddPlatformPropertyObjectInternal>(
                    "torneTec.PlatformManagement.BasicControls.Wizard.AddPlatformObject, torneTec.PlatformManagement.BasicControls", silent: false);

            // The page is added only if the factory produced it. SubscribeControlEvents hooks its
            // apply and clean-up events to this provider, which is how the user's choice is later
            // added to the experiment.
            if (addPlatformPanelPropertyObject != null)
            {
                ((IAddPlatformPropertyObject)addPlatformPanelPropertyObject).ShowPropertyPage = true;
                addPlatformPanelPropertyObject.Controller = controller;
                SubscribeControlEvents(addPlatformPanelPropertyObject);
                PageInfo pageInfo = new PageInfo(addPlatformPanelPropertyObject, 600);
                e.AddWizardPage(pageInfo);
            }
            // The hex file page reads its preselected file through GetPreSelectedHexFile and
            // validates the user's choice with IsHexFileValid. Both are delegates called later by
            // the page's model.
            ISelectHexFilePropertyObject selectHexFilePropertyObject =
                ObjectFactory.CreateFromQualifiedName<ISelectHexFilePropertyObject>(
                    ObjectFactoryTypeNames.SelectHexFilePropertyObject, silent: false);
            if (selectHexFilePropertyObject != null)
            {
                ((selectHexFilePropertyObject.Model) as ISelectHexFileModel).PreSelectedHexFileGetter = GetPreSelectedHexFile;
                ((selectHexFilePropertyObject.Model) as ISelectHexFileModel).HexFileValidationFunctor = IsHexFileValid;
                PageInfo pageInfo = new PageInfo(selectHexFilePropertyObject, 200);
                e.AddWizardPage(pageInfo);
            }
        }
        else if (e.Purpose == 2)
        {
            object controller = ObjectFactory.CreateFromQualifiedName<object>("torneTec.PlatformManagement.ControlLibrary.Controllers.AddPlatformController3, torneTec.PlatformManagement.ControlLibrary", false);
            if (((IControllerBase)controller).Model is IAddPlatformModel2Internal addPlatformModel2)
            {
                addPlatformModel2.PreSelectedPlatformGetter = GetPreselectedPlatform;
                addPlatformModel2.SupportedPlatformsGetter = GetSupportedPlatforms;
                addPlatformModel2.UnassignedPlatformsGetter = GetUnassignedPlatforms;
                addPlatformModel2.Purpose = e.Purpose;
            }

            ((IControllerBase)controller).FeatureManager = FeatureManager;
            ((IControllerBase)controller).Initialize();

            IAddPlatformPropertyObjectInternal addPlatformPanelPropertyObject =
                ObjectFactory.CreateFromQualifiedName<IAddPlatformPropertyObjectInternal>(
                    "torneTec.PlatformManagement.BasicControls.Wizard.AddPlatformObject, torneTec.PlatformManagement.BasicControls", silent: false);

            if (addPlatformPanelPropertyObject != null)
            {
                ((IAddPlatformPropertyObject)addPlatformPanelPropertyObject).ShowPropertyPage = true;
                addPlatformPanelPropertyObject.Controller = controller;
                SubscribeControlEvents(addPlatformPanelPropertyObject);
                PageInfo pageInfo = new PageInfo(addPlatformPanelPropertyObject, 600);
                e.AddWizardPage(pageInfo);
            }

            // Unlike purposes 0 and 1, purpose 2 shows the hex file page only while a project is
            // active.
            if (projectExperimentHelper.GetActiveProject() != null)
            {
                ISelectHexFilePropertyObject selectHexFilePropertyObject =
                    ObjectFactory.CreateFromQualifiedName<ISelectHexFilePropertyObject>(
                        ObjectFactoryTypeNames.SelectHexFilePropertyObject, silent: false);
                if (selectHexFilePropertyObject != null)
                {
                    ((selectHexFilePropertyObject.Model) as ISelectHexFileModel).PreSelectedHexFileGetter = GetPreSelectedHexFile;
                    ((selectHexFilePropertyObject.Model) as ISelectHexFileModel).HexFileValidationFunctor = IsHexFileValid;
                    PageInfo pageInfo = new PageInfo(selectHexFilePropertyObject, 200);
                    e.AddWizardPage(pageInfo);
                }
            }
        }
        else
        {
            if (e.Purpose == 3)
            {
                if (projectExperimentHelper.GetActiveProject() != null)
                {
                    // Purpose 3 shows the platform page with its property page hidden and no
                    // controller. No control events are subscribed here, so its apply and clean-up
                    // never reach this provider's handlers.
                    IAddPlatformPropertyObjectInternal addPlatformPanelPropertyObject =
                        ObjectFactory.CreateFromQualifiedName<IAddPlatformPropertyObjectInternal>(
                            "torneTec.PlatformManagement.BasicControls.Wizard.AddPlatformObject, torneTec.PlatformManagement.BasicControls", silent: false);

                    if (addPlatformPanelPropertyObject != null)
                    {
                        ((IAddPlatformPropertyObject)addPlatformPanelPropertyObject).ShowPropertyPage = false;
                        addPlatformPanelPropertyObject.Controller = null;

                        // Restore package name.
                        if (string.IsNullOrEmpty(PlatformName) == false)
                        {
                            // The stored PlatformName is handed to the page once and then cleared,
                            // so a later purpose-3 request gets no name unless something sets it
                            // again.
                            string platformName = PlatformName.Clone() as string;
                            addPlatformPanelPropertyObject.PlatformName = platformName;
                            PlatformName = null;
                        }

                        PageInfo pageInfo = new PageInfo(addPlatformPanelPropertyObject, 600);
                        e.AddWizardPage(pageInfo);

                        // Add page for HEX file selection in case of mp platforms and platforms that use HEX files.
                        string platformId = ((IAddPlatformPropertyObject)addPlatformPanelPropertyObject).PlatformId;
                        // The hex page is added only if the page's platform id is a key in
                        // ExperimentPlatforms and the supported-pages value for its type has the 2
                        // bit set. For example, 3 & 2 is 2 and passes, while 1 & 2 is 0 and adds
                        // nothing.
                        if ((ExperimentPlatforms.TryGetValue(platformId, out IPlatformObject platform)) && 
                            (((int)PlatformHelper.GetSupportedPages(platform.ProvidedPlatformType) & 2) == 2))
                        {
                            ISelectHexFilePropertyObject selectHexFilePropertyObject =
                                ObjectFactory.CreateFromQualifiedName<ISelectHexFilePropertyObject>(
                                    ObjectFactoryTypeNames.SelectHexFilePropertyObject, silent: false);
                            if (selectHexFilePropertyObject != null)
                            {
                                ((selectHexFilePropertyObject.Model) as ISelectHexFileModel).PreSelectedHexFileGetter = GetPreSelectedHexFile;
                                ((selectHexFilePropertyObject.Model) as ISelectHexFileModel).HexFileValidationFunctor = IsHexFileValid;
                                PageInfo pageInfo2 = new PageInfo(selectHexFilePropertyObject, 200);
                                e.AddWizardPage(pageInfo2);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    ///     Remove selected HW Item on user-request from navigator
    /// </summary>
    private void peEventsProvider_OnRemoveItem(ref RemoveItemEventArgs e)
    {
        // Keeps the platform removal path from also running once a sync group item has been
        // handled.
        bool isSyncGroupAction = false;

        // Check, whether the item to be deleted represents the whole sync group.
        if (projectExperimentHelper.IsSyncGroupItem(e.NavigatorItem))
        {
            // Deleting the whole group passes the sync group manager's result straight back to the
            // navigator.
            e.Result = SyncGroupManager.DeleteSyncGroup(e);
            isSyncGroupAction = true;
        }
        // Check, whether the sync group child node item (representing an assigned platform) has been selected.
        else if (projectExperimentHelper.IsSyncGroupChildItem(e.NavigatorItem))
        {
            // The platform leaves its group and the navigator drops only the sync group child
            // node; the platform it points to is left in the experiment.
            string platformName = projectExperimentHelper.GetNavigatorItemName(e.NavigatorItem);
            // The containing group's name is found from the platform's navigator name and is then
            // used to detach that platform from the group.
            SyncGroupManager.GetSyncGroupByContainingPlatform(platformName, out string syncGroupName);
            SyncGroupManager.RemovePlatformObjectFromSyncGroup(platformName, syncGroupName);
            e.Result = 1; // We don't want to have platforms removed instead of sync group child nodes.
            isSyncGroupAction = true;
        }

        if (!isSyncGroupAction)
        {
            // Any item that is neither a sync group nor a sync group child goes through the
            // platform removal path, which returns 1 or 0.
            e.Result = RemovePlatformFromExperimentInternal(e.NavigatorItem);
        }
    }

    /// <summary>
    /// Returns 1 when the navigator may drop the item and 0 otherwise. For a platform item, 1 is
    /// returned only after every step succeeds. It returns 0 if the user declines, the experiment
    /// is online, there is no global state provider, or a step throws. An MP member item returns 1
    /// without changing any platform or name state. A null item or any other kind of item returns
    /// 0.
    /// </summary>
    private int RemovePlatformFromExperimentInternal(object navigatorItem)
    {
        int result = 0;
        if (navigatorItem != null)
        {
            // check Selected item
            if (
                projectExperimentHelper.IsPlatformItem(
                    navigatorItem))
            {
                // Item is the platform item -> Remove the platform item.
                IPlatformObject platformObject = projectExperimentHelper.GetCorrespondingPlatformObject(navigatorItem);
                if (platformObject != null)
                {
                    string displayName = platformObject.PoDisplayName;
                    string experimentName = platformObject.PoExperimentName;

                    if (CanRemovePlatform(displayName))
                    {
                        IGlobalStateProvider gspr = FeatureManager.GetFeature(PlatformManagementConstants.
                            s_FeatureProviderGlobaleStateManager) as IGlobalStateProvider;
                        if (gspr != null)
                        {
                            // The same three-element array is sent twice. It goes first with
                            // Control as the command, before anything changes. Slot 0 is later
                            // overwritten with Hardware and the array is sent again, while slots 1
                            // and 2 keep PlatformRemoved and the experiment name. Only the
                            // Hardware form matches the condition in
                            // globalStateEvents_GlobalNotification.
                            object[] sendData = new object[3];
                            sendData[0] = NotifyCommand.Control;
                            sendData[1] = GlobalStateProviderStates.PlatformRemoved;
                            sendData[2] = experimentName;
                            bool preInformingGlbSta = false;
                            try
                            {
                                gspr.SendGlobalNotification(GlobalNotification.GlobalAction, sendData);
                            }
                            catch (Exception ex)
                            {
                                UnexpectedExceptionLogFactory.CreateLogger(
                                    MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
                                // If the first notification throws, the exception is logged and
                                // removal stops with result 0, before any name, event or platform
                                // state has been touched.
                                preInformingGlbSta = true;
                            }

                            if (!preInformingGlbSta)
                            {
                                try
                                {
                                    RaiseExternalPlatformRemovingEvents(platformObject);

                                    // Both name lists start with the parent's own names. For an MP
                                    // platform, each child adds its display and experiment names
                                    // to displayNames and its experiment name to experimentNames.
                                    // For example, parent P with children A/a1 and B/b1 yields
                                    // display names P, A, a1, B, b1.
                                    bool isMPItem = PlatformHelper.IsPlatformMpPlatform(platformObject);
                                    List<string> displayNames = new List<string>();
                                    List<string> experimentNames = new List<string>();

                                    // Look, if experiment item has children:
                                    displayNames.Add(displayName);
                                    experimentNames.Add(experimentName);

                                    if (isMPItem)
                                    {
                                        // For an MP platform the member names are released with
                                        // the parent, so they become free for reuse together; a
                                        // member's experiment name was reserved as a name too.
                                        foreach (IPlatformObject platform in 
                                                 ((IPlatformGroup)platformObject).GetChildren())
                                        {
                                            displayNames.Add(platform.PoDisplayName);
                                            displayNames.Add(platform.PoExperimentName);
                                            experimentNames.Add(platform.PoExperimentName);
                                        }
                                    }

                                    // Names and ids are released before the removed events and
                                    // before RemoveObsoletePlatform, so handlers already see them
                                    // as free.
                                    nameServer.RemovePlatformNames(displayNames);
                                    nameServer.RemovePlatformIds(experimentNames);
                                    // Raised while the platform still holds the id its subscribers compare with.
                                    RaiseInternalPlatformRemovedEvents(platformObject, navigatorItem);
                                    // RemoveObsoletePlatform may keep the platform object alive
                                    // when only other experiments still use its name.
                                    RemoveObsoletePlatform(platformObject.PoExperimentName);
                                    projectExperimentHelper.SetNavigatorItemUserDataUnknown(navigatorItem);

                                    sendData[0] = NotifyCommand.Hardware;
                                    // This is the second send, with Hardware in slot 0.
                                    gspr.SendGlobalNotification(GlobalNotification.GlobalAction,sendData);

                                    RaiseExternalPlatformRemovedEvents(displayName, platformObject);

                                    // The handler saves the project once, on the navigator's next
                                    // PlatformItemRemoved, and then unsubscribes itself.
                                    projectExperimentHelper.PlatformItemRemoved += projectExperimentHelper_PlatformItemRemoved;
                                    // An exception anywhere in this block is logged and leaves the
                                    // result at 0. Steps that had already run, such as name
                                    // release or sent events, are not undone.
                                    result = 1;
                                }
                                catch (Exception e)
                                {
                                    UnexpectedExceptionLogFactory.CreateLogger(
                                        MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(e);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // An MP member item reports success without any removal work in this method.
                if (projectExperimentHelper.IsMpMemberItem(navigatorItem))
                {
                    result = 1;
                }
            }
        }
        return result;
    }

    private void projectExperimentHelper_PlatformItemRemoved(object sender, NavigatorItemEventArgs e)
    {
        // Unsubscribing first makes the save run only once for each subscription made during
        // platform removal.
        projectExperimentHelper.PlatformItemRemoved -= projectExperimentHelper_PlatformItemRemoved;

        projectExperimentHelper.SaveProject();
    }

    private void globalStateEvents_GlobalNotification(object sender, GlobalStateEventArgs e)
    {
        // Only GlobalAction notifications whose params array has exactly three entries, with
        // Hardware and PlatformRemoved in the first two slots, are handled. Any other notification
        // leaves e.Result unchanged.
        if ((e.StateInfo == (int)GlobalNotification.GlobalAction) &&
            (((object[])e.Params).Length == 3))
        {
            // Determine whether the notification determines that a platform is removed
            // in control desk NG. 
            if ((((object[])e.Params)[0] != null) &&
                (((object[])e.Params)[0].Equals(NotifyCommand.Hardware)) &&
                (((object[])e.Params)[1] != null) &&
                (((object[])e.Params)[1].Equals(GlobalStateProviderStates.PlatformRemoved)))
            {
                // Control Desk NG has removed a native or an MP platform.
                // Hence the experiment platform with that name must be removed.
                string experimentName = ((object[])e.Params)[2] as string;
                // The experiment name in slot 2 selects the platform. Its device membership, and
                // that of any MP child with a non-empty experiment name, is reset to None before
                // RemoveObsoletePlatform runs.
                IPlatformObject platform = GetPlatform(experimentName);
                if (platform != null)
                {
                    projectExperimentHelper.IsPlatformInExperiment(platform);
                    object membershipValue = DeviceInterfacesEnums.DeviceMembershipValue.None;

                    IPlatformProperties platformProp = platform as IPlatformProperties;
                    // Set "device membership" value in platform object.
                    // Device membership of the platform is reset here to yield a valid state,
                    // although the platform will be removed below.
                    platformProp.SetProperty(PlatformProperty.DeviceMembership, membershipValue);
                    // Children with an empty experiment name are skipped by the Where filter and
                    // keep their membership value.
                    if (platformProp is IPlatformGroup)
                    {
                        // Reset of device membership information also in case of MP.
                        foreach (IPlatformObject platformChild in
                                 ((IPlatformGroup)platformProp).GetChildren().Where(z =>
                                     !string.IsNullOrEmpty(z.PoExperimentName)))
                        {
                            IPlatformProperties platformChildProp = platformChild as IPlatformProperties;
                            if (platformChildProp != null)
                            {
                                platformChildProp.SetProperty(PlatformProperty.DeviceMembership, membershipValue);
                            }
                        }
                    }
                    // Remove the platform including all its information 
                    // from the experiment platform list 
                    // and from the platform naming state information.
                    RemoveObsoletePlatform(platform.PoExperimentName);
                    e.Result = TransitionResult.Successful;
                }
                else
                {
                    // A name that no longer resolves to a platform still counts as a successful
                    // transition, so a notification for an already absent platform does not fail.
                    e.Result = TransitionResult.Successful;
                }
            }
        }
    }


    /// <summary>
    ///     Removes experiment platform given by name if necessary. The flag
    ///     <paramref name="keepPlatform" /> indicates, if the platform must not be removed
    ///     (because perhaps it is used in another experiment).
    /// </summary>
    /// <returns><c>True</c> if the platform has been removed, otherwise <c>false</c></returns>
    private bool RemoveObsoletePlatform(string platformName)
    {
        // keepPlatform becomes true only when the name is used by at least one experiment and the
        // active experiment is not among them. For example, a name used only in ExpB while ExpA is
        // active is kept. A name used in ExpA, or in no experiment at all, is passed on with
        // false.
        var keepPlatform = false;

        string activeExperimentName = projectExperimentHelper.GetActiveExperimentsName();

        IList<string> usingExperimentNames;
        if (projectExperimentHelper.IsPlatformNameInAnyExperiment(platformName, out usingExperimentNames))
        {
            if (!usingExperimentNames.Contains(activeExperimentName))
            {
                // Platform is only used in other experiments, so keep it
                keepPlatform = true;
            }
        }

        // DestroyExperimentPlatform receives the decision and its result is returned unchanged.
        return DestroyExperimentPlatform(platformName, keepPlatform);
    }

    private void ShowAddPlatformWizard()
    {
        // When adding is not allowed, the user sees an error and no wizard is created.
        if (IsAddPlatformAllowed() == false)
        {
            MessageWrapper.Submit(new ErrorNotAllowed());
        
            return;
        }

        try
        {
            // If the helper lacks the IProjectExperimentHelper8 interface, nothing happens and no
            // message is shown.
            IProjectExperimentHelper8 helperExpanded = projectExperimentHelper as IProjectExperimentHelper8;
            if (helperExpanded != null)
            {
                // All performance timers are paused while the wizard is shown and resumed in
                // finally, so a throwing wizard still resumes them. The exception is then logged
                // by the outer catch and not rethrown.
                DSPerformanceTimer.PauseAllTimers();
                try
                {
                    helperExpanded.CreateAndDisplayAddPlatformWizard();
                }
                finally
                {
                    DSPerformanceTimer.ResumeAllTimers();
                }
            }
        }
        catch (Exception e)
        {
            UnexpectedExceptionLogFactory.CreateLogger(
                MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(e);
        }
    }

    public bool IsOnlineStateActive()
    {
        // The online state comes from the service registered under the GUID of
        // ISequenceController, read as ICSCStates. If the service is missing or does not implement
        // that interface, the method returns false.
        ICSCStates states = TypeFactoryHelper.ServiceProvider.GetService(typeof(ISequenceController).GUID) as ICSCStates;
        return states != null && states.IsOnline;
    }

    private bool CanRemovePlatform(string platformName)
    {
        // With dialogs suppressed, both the online check and the confirmation are skipped, so
        // removal is allowed even while online.
        if (suppressDialogs)
        {
            return true;
        }

        bool result = true;
        // Check, whether control desk experiment is online
        // Hint: Checking for other control desk activities (e.g. ControlDeskState) 
        // does currently not make sense, since XCP access is possible only when experiment is online.
        if (IsOnlineStateActive())
        {
            MessageWrapper.Submit(new ErrorRemoveBecauseOnline());
            result = false;
        }
        else
        {
            // Only an explicit No blocks removal; any other returned code leaves the result true.
            DialogResultCode userResult =
                (DialogResultCode) MessageWrapper.Submit(new WarningRemovePlatform(platformName));
            if (DialogResultCode.No == userResult)
            {
                result = false;
            }
        }

        return result;
    }

    private void AddPlatformProvider_ControlCleanUp(object sender)
    {
        // Clean-up acts only when the sender's model is an IAddPlatformModel. It unsubscribes all
        // four handlers added by SubscribeControlEvents, so a page is handled for a single wizard
        // run. It then finalizes the selected platform, if there is one.
        IAddPlatformModel addPlatformModel = ((IPlatformManagementControl) sender).Model as IAddPlatformModel;

        if (addPlatformModel != null)
        {
            // IPlatformManagementControlModelBase.ControlInitialize 
            ((IPlatformManagementControlEvents) sender).ControlInitialize -= AddPlatformProvider_ControlInitialize;

            // IPlatformManagementControlModelBase.Apply 
            ((IPlatformManagementControlEvents) sender).ControlApply -= AddPlatformProvider_ControlApply;

            // IPlatformManagementControlModelBase.AddPlatformCancel 
            ((IPlatformManagementControlEvents) sender).ControlCancel -= AddPlatformProvider_ControlCancel;

            // IPlatformManagementControlModelBase.CleanUp 
            ((IPlatformManagementControlEvents) sender).ControlCleanUp -= AddPlatformProvider_ControlCleanUp;

            IPlatformObject platformObject = addPlatformModel.SelectedPlatform;
            if (platformObject != null)
            {
                FinalizeAddPlatformToExperiment(platformObject);
            }
        }
    }

    /// <summary>
    ///     Lets the page's control events add the platform the user chose.
    /// </summary>
    private void SubscribeControlEvents(object page)
    {
        // Pages that do not raise IPlatformManagementControlEvents get no handlers, so their apply
        // and clean-up do not reach this provider.
        if (page is IPlatformManagementControlEvents controlEvents)
        {
            controlEvents.ControlInitialize += AddPlatformProvider_ControlInitialize;
            controlEvents.ControlApply += AddPlatformProvider_ControlApply;
            controlEvents.ControlCancel += AddPlatformProvider_ControlCancel;
            controlEvents.ControlCleanUp += AddPlatformProvider_ControlCleanUp;
        }
    }

    private void AddPlatformProvider_ControlInitialize(object sender)
    {
    }

    private void AddPlatformProvider_ControlApply(object sender)
    {
        // The sender is checked separately for an add-platform model and a hex file model, so one
        // control can trigger both branches.
        IAddPlatformModel addPlatformModel = (sender as IPlatformManagementControl)?.Model as IAddPlatformModel;
        if (addPlatformModel != null)
        {
            IPlatformObject platformObject = addPlatformModel.SelectedPlatform;

            // The seeker for the platform's type applies the hardware assignment only for a
            // platform not yet registered under its name.
            bool isregistered = PlatformHelper.IsPlatformRegistered(platformObject.PoName);
            // Apply hardware settings
            IPlatformSeeker seeker = PlatformHelper.GetSeeker((int) platformObject.ProvidedPlatformType);

            if ((seeker != null) && (!isregistered))
            {
                seeker.ApplyPlatformAssignment(null,platformObject);
            }

            if (!ContainsPlatform(platformObject))
            {
                // A platform not yet in the experiment is added using its experiment name as the
                // display name.
                string displayName = platformObject.PoExperimentName;
                AddPlatform(platformObject, displayName);
            }

            // The experiment name is recorded in the name server with the "experiment" kind before
            // the navigator node is created.
            nameServer.SetPlatformNameInfo(platformObject.PoExperimentName, "experiment");

            CreateProjectExperimentNodeForPlatformObject(platformObject);

            if (PfmPlatformType.VEOSUserInterface == platformObject.ProvidedPlatformType)
            {
                // This one platform type also gets a sync group set up through the sync group
                // manager.
                this.SyncGroupManager.OnCreateVEOSPlatform(platformObject);
            }

            // Create experiment nodes for MP members as well.
            IMPConfiguration mpConfiguration = platformObject as IMPConfiguration;
            if (mpConfiguration != null)
            {
                foreach (IPlatformObject platformMember in mpConfiguration.Platforms)
                {
                    // A member keeps its experiment name only if the name is non-empty and already
                    // hidden. Otherwise it gets a new hidden name built from its type's default
                    // experiment name, and only then is its navigator node created.
                    if (string.IsNullOrEmpty(platformMember.PoExperimentName) ||
                        (!IsHiddenExperimentPlatform(platformMember.PoExperimentName)))
                    {
                        string mpMemberExpName =
                            nameServer.GetDefaultExperimentName(platformMember.ProvidedPlatformType);
                        mpMemberExpName = nameServer.CreatePlatformName(mpMemberExpName, "hidden", true);
                        platformMember.PoExperimentName = mpMemberExpName;
                    }

                    CreateProjectExperimentNodeForMpMember(platformObject, platformMember);
                }
            }

            // The applied platform becomes the preselected one for the next wizard run.
            SetPreselectedPlatform(addPlatformModel);
        }

        ISelectHexFileModel selectHexFileModel = (sender as IPlatformManagementControl)?.Model as ISelectHexFileModel;
        if (selectHexFileModel != null)
        {
            // selectHexFileModel.SelectedHexFile IS ALREADY HANDLED in ControlDeskClassFactory.SelectHexFileProvider.Ixvazo
            _ = selectHexFileModel.SelectedHexFile;
        }
    }

    private void AddPlatformProvider_ControlCancel(object sender)
    {
    }

    private void pmEvents_OnNewPlatformObject(object sender, PlatformObjectEventArgs e)
    {
    }

    private void pmEvents_OnRemovingPlatform(object sender, RemovingPlatformEventArgs e)
    {
        // For the two removing reasons, removal is cancelled while the object is still among the
        // experiment's platforms. Other reasons leave Cancel as it was.
        if ((e.Reason == PlatformObjectEventArgs.EventReason.RemovingPlatform) ||
            (e.Reason == PlatformObjectEventArgs.EventReason.RemovingPlatformObject))
        {
            e.Cancel = ExperimentPlatforms.Values.Contains(e.PlatformObject);
        }
    }

    /// <summary>
    /// Handles the <see cref="IPlatformManagerEvents.OnRemovePlatformObject">RemovePlatformObject</see> event. 
    /// </summary>
    private void pmEvents_OnRemovePlatformObject(object sender, PlatformObjectEventArgs e)
    {
    }

    /// <summary>
    /// Handles the <see cref="IPlatformManagerEvents.OnRegisterPlatform">RegisterPlatform</see> event.
    /// </summary>
    /// <param name="sender">the sender of the event</param>
    /// <param name="e">the additional event parameters</param>
    private void pmEvents_OnRegisterPlatform(object sender, PlatformObjectEventArgs e)
    {
        var checker = FeatureManager.GetFeature("CheckExperimentPlatformsProvider") as ICheckExperimentPlatforms;
    }

    /// <summary>
    /// Remove a platform from the experiment
    /// </summary>
    public bool RemovePlatformFromExperiment(IPlatformObject platform)
    {
        // Removes the navigator node first. If the display name is a key in ExperimentPlatforms,
        // success means no navigator item remains for the platform, and the project is saved only
        // then. A name that is not a key returns true without saving.
        bool result = true;

        string platformName = platform.PoDisplayName.Clone() as string;

        RemoveProjectExperimentNodeForPlatform(platform, false);

        if (ExperimentPlatforms.Keys.Contains(platformName))
        {
            result = projectExperimentHelper.GetCorrespondingPlatformItem(platform, false) == null;
            if (result)
            {
                projectExperimentHelper.SaveProject();
            }
        }

        return result;
    }

    /// <summary>
    /// Adds a platform to the experiment.
    /// </summary>
    /// <param name="platform">the platform instance dto be added</param>
    /// <returns><c>true</c> in case of success, otherwise <c>false</c></returns>
    public bool AddPlatformToExperiment(IPlatformObject platform)
    {
        // Delegates to the two-argument overload, passing an empty string as the second argument.
        return AddPlatformToExperiment(platform, string.Empty);
    }
}
