using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.Common.DataTypes;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandler.MessageWrapper;
using torneTec.ControlDesk.Devices;
using torneTec.ControlDesk.Devices.Connect;
using torneTec.ControlDesk.Devices.Notifiers;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.ExceptionLogger;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Devices;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.Foundation.UserNotifications;
using torneTec.PlatformManagement.Foundation.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using Platform = torneTec.InterfaceDefinitions.PlatformManagement.Platform;
using PlatformAttributeFilter = torneTec.InterfaceDefinitions.PlatformManagement.PlatformAttributeFilter;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    /// <summary>
    /// According to the COM fabric concept this class is the provider for unmanaged component brought into the managed process.
    /// This provider is common for all directly connected platforms
    /// </summary>
    public partial class DeviceCoordinatorProvider : FeatureProviderBase, COORDINAOTRINTERFACESLib2._DeviceCoordinator,
        COORDINAOTRINTERFACESLib2._DeviceCoordinator2,
        COORDINAOTRINTERFACESLib2._DeviceCoordinator3,
        COORDINAOTRINTERFACESLib2._DeviceCoordinator4,
        COORDINAOTRINTERFACESLib2._DeviceCoordinator5,
        COORDINAOTRINTERFACESLib2._DeviceCoordinator6,
        COORDINAOTRINTERFACESLib2._DeviceCoordinator7,
        IDeviceStateController,
        COORDINAOTRINTERFACESLib2.IDeviceCoordinatorDataSink,
        InterfaceDefinitions.PlatformManagement.IActivatePageProvider,
        InterfaceDefinitions.PlatformManagement.IMPDeserializationHelper,
        InterfaceDefinitions.PlatformManagement.ICoordinatorAccess,
        InterfaceDefinitions.PlatformManagement.Internal.IAdvancedPlatformVerification,
        InterfaceDefinitions.CDNGPlatformManagement.IDeviceCoordinatorStartTimeAccess,
        ICSCClientIdentity

    {
        // this method will be attached as an eventhandler to a TransactionState concept.
        // reason: TransactionState does not know about changed transaction states and that transactions can be rolled back 
        // while running.
        // Example: two devices to be switched online. Both are in the list of pending transactions.
        // But what if one os rolled back while the other is switched online successfully?
        // The transaction must be able to know that something went wrong without explicitly asking the concept (what in majority of cases won't
        // be done).
        private void TransactionStateChanged(object sender, TransactionStateEventArgs e)
        {

            string poName;
            IPlatformObject poForTransiiton = null;
            TransactionHelper transactionHelper;

            if (e.Transaction == InterfaceDefinitions.PlatformManagement.TransactionType.Calibration)
            {
                // Only local calibration transactions change the pending set. Remote ones and
                // other transaction types are ignored.
                if ((e.NewValue == TransactionState.Committed || e.NewValue == TransactionState.Canceled)
                    && e.IsLocalTransaction == true)
                {
                    foreach (string name in e.AffectedPlatforms)
                    {
                        // Names are resolved against the flat platform list by PoName. Names with
                        // no matching platform are ignored.
                        poForTransiiton = platformAccess.GetPlatforms(ExperimentPlatformAccessScope.FlatPlatforms).FirstOrDefault(x => string.Equals(name, x.PoName));

                        // Only platforms that are actually tracked are removed. Committed or
                        // canceled transactions this coordinator never recorded leave the
                        // dictionary unchanged.
                        if (poForTransiiton != null && pendingOnlineTransactions.TryGetValue(poForTransiiton, out transactionHelper))
                        {
                            pendingOnlineTransactions.Remove(poForTransiiton);
                        }
                    }
                }
                else if (e.IsLocalTransaction != false && e.NewValue == TransactionState.Requested)
                {
                    // Only the first affected name is used as the key. StartTransaction builds the
                    // list with the requesting platform's own PoName first and group members after
                    // it, so the transaction is tracked under the group or device that requested
                    // it.
                    poName = e.AffectedPlatforms.FirstOrDefault();
                    if (!string.IsNullOrEmpty(poName))
                    {
                        poForTransiiton = platformAccess.GetPlatforms(ExperimentPlatformAccessScope.FlatPlatforms).FirstOrDefault(x => string.Equals(poName, x.PoName));
                        if (poForTransiiton != null)
                        {
                            TransactionHelper transactionHelper2 = new TransactionHelper((FeatureManager as ITransactionState), e.ID);
                            // The indexer overwrites any helper already stored for this platform,
                            // so a platform holds at most one pending transaction at a time.
                            pendingOnlineTransactions[poForTransiiton] = transactionHelper2;
                        }
                    }
                }
            }
        }

        #region Private methods

        /// <summary>
        /// Gets the variable set by a given name over service framework
        /// </summary>
        /// <param name="variableSetName"></param>
        /// <returns>variableset</returns>
        private COORDINAOTRINTERFACESLib2._VariableSet GetVariableSet(string variableSetName)
        {
            var spVariableCoordinator = this.serviceProvider.GetService(typeof(_VariableObjectCoordinator).GUID);

            if (spVariableCoordinator != null)
            {
                var spVariableCoordinator2 = spVariableCoordinator as _VariableObjectCoordinator2;

                if (spVariableCoordinator2 != null)
                {
                    var varSetsForProvider = spVariableCoordinator2.VariableSets as _VariableSets;

                    if (varSetsForProvider != null)
                    {
                        var legacyVariableSet = varSetsForProvider[0] as _VariableSet;
                        if (legacyVariableSet != null)
                        {
                            var varSetDeviceName = legacyVariableSet.DeviceName;
                        }

                        var varSetForProvider = varSetsForProvider[variableSetName] as _VariableSet2;

                        if (varSetForProvider != null)
                        {
                            var varSetDeviceName = varSetForProvider.DeviceName;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the ILocalStateChange interface of the variable object coordinator
        /// </summary>
        private ILocalStateChange getLocalStateChange()
        {
            // The variable object coordinator service is resolved and cast. The result is null
            // when the service does not implement ILocalStateChange.
            return ServiceProviderAccess.GetType<_VariableObjectCoordinator>() as ILocalStateChange;
        }

        private void gsm_StateChanging(object sender, GlobalStateEventArgs e)
        {
            if ((e != null))
            {
                // Params must be an object array with at least three entries, otherwise the cast
                // or the indexing throws.
                object pvaParam2 = ((object[])(e.Params))[0];
                object pvaParam3 = ((object[])(e.Params))[1];
                object pvaParam4 = ((object[])(e.Params))[2];
                GlobalState globalState = e.State;
                // Measurement, MeasurementPrepare, OnlineCalibrationPrepare and AccessDeviceUI
                // transitions are not forwarded by this handler. Every other state is broadcast to
                // the devices.
                if (globalState != GlobalState.Measurement)
                {
                    if (globalState != GlobalState.MeasurementPrepare && globalState != GlobalState.OnlineCalibrationPrepare)
                    {
                        if (globalState != GlobalState.AccessDeviceUI)
                        {

                            InternalPreStateChange(((int)(e.State)), e.StateInfo, e.OldStateInfo, pvaParam2, pvaParam3, pvaParam4);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether devices are enumerated ordered by display names.
        /// </summary>
        /// <returns></returns>
        private bool GetOrderByDisplayNameEnabled()
        {
            bool bEnabled = false;
            var productSettings = this.FeatureManager as IProductSettingsProviderInternal;
            // Without product settings access the ordering stays disabled.
            if (productSettings != null)
            {
                var setting = productSettings.ReadSetting(PlatformManagementSettings.SectionGeneralSettings,
                    PlatformManagementSettings.SettingEnableAlphabeticalSortingDownloadOrder,
                    (int)PlatformManagementSettings.PmDownloadOrder.enumReverse, typeof(int));

                // The setting defaults to enumReverse when absent. Only enumAsc enables ordering
                // by display name, and any other stored value gives false.
                bEnabled = ((int)PlatformManagementSettings.PmDownloadOrder.enumAsc == (int)setting);
            }
            return bEnabled;
        }

        /// <summary>
        /// This method does the work of starting the plug health status polling on all the given devices
        /// </summary>
        /// <param name="deviceNames"></param>
        private void PlugUnpluggedDevices(string[] deviceNames)
        {
            foreach (string devName in deviceNames)
            {
                IBasePlatform bPlatform = null;

                // get device from platform access
                IPlatformObject device = platformAccess.GetPlatform(devName);
                // Platform extension NG devices are skipped entirely.
                if (device != null && !PlatformHelper.IsPlatformExtensionNG(device))
                {
                    bPlatform = device as IBasePlatform;

                    // Verification is triggered only for devices whose plug health polling is
                    // disabled. Devices already polling are left untouched.
                    if ((bPlatform != null) && (PfmPlugState.PlugHealthStatePollingDisabled == (PfmPlugState)bPlatform.GetPlatformState(PlatformStates.PlugHealth)))
                    {
                        IPlatformVerification pVerification = device as IPlatformVerification;

                        if (pVerification != null)
                        {
                            // verify platform, which leads to a start of the plug polling
                            pVerification.Verify();

                            // this might be necessary ...*<>*
                            if (PfmPlugState.PlugHealthStatePollingDisabled == (PfmPlugState)bPlatform.GetPlatformState(PlatformStates.PlugHealth))
                            {
                                pVerification.Verify();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// his method does the work of starting the plug health status polling on the given device
        /// </summary>
        /// <param name="namesDevices"></param>
        private void PlugUnpluggedDevices(object namesDevices)
        {
            IStrings stringsNamesDevices = (namesDevices as IStrings);

            // See WrappedType object transferActivator::activate(Type& type, ValueArray& args)
            // It must be possible that either a System.String[] or a IStrings object is received.
            // Because of this reason the array should be created via reference to IStringsExtensions.ToArray
            if (stringsNamesDevices != null)
            {
                PlugUnpluggedDevices(stringsNamesDevices.ToArray());
            }
        }

        /// <summary>
        /// This callback method performs the actions required for the PrepareOnlineState transition concept state.
        /// </summary>
        /// <param name="names">The names of the devices, which shall be switched from offline to online state.</param>
        /// <param name="e">Event argument to return transition result</param>
        private void PerformOnlineTransitionDevices(object names, ref GlobalStateEventArgs e)
        {
            IStrings deviceNames;

            // At first perform the plug status polling.
            PlugUnpluggedDevices(names);

            // In automated mode each device is connected on its own and its exceptions are logged,
            // so one failing device does not stop the others. In interactive mode all devices are
            // connected in one call and exceptions are not caught here.
            if (torneTec.Common.Automation.AutomationFlag.IsAutomated)
            {
                // If system is running in background mode (Background mode) 
                // and some device is already online then it must be switched offline and online again automatically to make device available in automation space.
                if (names is IStrings stringNames)
                {
                    foreach (string item in stringNames)
                    {
                        try
                        {
                            DetectAndConnectSingleDevice(item, ConnectContext.OnlineCalibration);
                        }
                        catch (Exception ex)
                        {
                            // Protect against exceptions in Background mode to be visible and get reported.
                            UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
                        }
                    }
                }
            }
            else
            {
                // Bringt devices to "Online calibration" state  
                DetectAndConnectDevices(names, ConnectContext.OnlineCalibration);
            }

            deviceNames = new StringsClass();

            // Keep only devices that carry the RequiresInitializeForOnlineCalibration attribute.
            // Everything below, including preparation and activation, works on this reduced list.
            IStrings deviceListFromAttribute = GetDeviceListByAttribute((int)PlatformAttribute.RequiresInitializeForOnlineCalibration) as IStrings;
            foreach (string item in names as IStrings)
            {
                int iIndex = deviceListFromAttribute.Find(item);
                // Find returns a negative index when the name is absent, so only an in-range index
                // counts as membership.
                if (iIndex >= 0 && iIndex < deviceListFromAttribute.Count)
                {
                    // Add device only if it has belongs to "Requires initialization for online calibration" list
                    deviceNames.Add(item);
                }
            }
            
            // Conflicts are checked only for platforms that also need synchronization.
            // PrepareDevices still receives every attribute-filtered device.
            var platforms = PlatformHelper.GetPlatforms(deviceNames, platformAccess.GetPlatform).Where(x => PlatformHelper.PlatformNeedsSynchronization(x)) as IEnumerable<IPlatformObject>;

            List<string> platformNames = new List<string>();
            platforms.ToList().ForEach(x => platformNames.Add(x.PoName));

            var conflictingActiveObjects = new TransactionHelper((FeatureManager as ITransactionState), InterfaceDefinitions.PlatformManagement.TransactionType.Calibration).
                GetConflictingTransactions(platformNames);

            // With any conflicting transaction the transition fails and no device is prepared or
            // activated. The devices have already been polled and connected above by this point.
            if (conflictingActiveObjects.Any())
            {
                var TransactionDescriptions = string.Empty;

                foreach (var tr in conflictingActiveObjects)
                {
                    // One formatted line per conflicting transaction is appended, giving its
                    // description and the client holding it. All lines go out in a single error
                    // message.
                    TransactionDescriptions += string.Format(Properties.Resources.IDS_ACTIVITIES,
                        TransactionHelper.GetTransactionDescription(tr.Type), tr.Client);
                }

                MessageWrapper.Submit(new ErrorActivitiesPending(TransactionDescriptions));

                e.Result = TransitionResult.Failed;
            }
            else
            {
                PrepareDevices(deviceNames);
                ActivateCalibrationConcept(deviceNames);
            }
        }

        private void StartTransactions(IEnumerable<IPlatformObject> platforms)
        {
            foreach (var item in platforms)
            {
                StartTransaction(item);
            }
        }

        private void StartTransaction(IPlatformObject item)
        {
            if (FeatureManager is ITransactionState transactionState)
            {
                Guid actionGuid;
                // The request covers the platform itself plus, for a multiprocessor group, every
                // named member. This lets conflicts with any member be detected.
                var platforms = GetAffectedPlatforms(item);
                if (transactionState.RequestTransaction(InterfaceDefinitions.PlatformManagement.TransactionType.Calibration,
                    platforms, out actionGuid))
                {
                    // The state is set to Requested only when the request is granted. That raises
                    // TransactionStateChanged, which stores the helper in
                    // pendingOnlineTransactions.
                    transactionState.SetTransactionState(actionGuid, TransactionState.Requested, platforms, null);
                }
            }
        }

        private IEnumerable<string> GetPlatformGuidOrChildrenGuids(IPlatformObject platform)
        {
            var platforms = new List<string>();
            // For a multiprocessor group only its members' experiment names are returned, not the
            // group's own.
            var groupPlatform = platform as PlatformInterfaces.IMultiprocessorPlatform;
            if (null != groupPlatform)
            {
                foreach (var item in groupPlatform.Platforms)
                {
                    platforms.Add(item.PoExperimentName);
                }
            }
            else
            {
                platforms.Add(platform.PoExperimentName);
            }

            return platforms;
        }

        private IEnumerable<string> GetAffectedPlatforms(IPlatformObject platform)
        {
            var platforms = new List<string> { platform.PoName };
            var groupPlatform = platform as PlatformInterfaces.IMultiprocessorPlatform;
            if (null != groupPlatform)
            {
                // FindAll with an always-true predicate returns every member. Members with an
                // empty PoName are not added.
                var others = groupPlatform.Platforms.FindAll(p => true);

                if (null != others)
                    others.ToList().ForEach(po =>
                    {
                        if (!string.IsNullOrEmpty(po.PoName))
                            platforms.Add(po.PoName);
                    });
            }

            return platforms;
        }

        /// <summary>
        /// Cancels all pending online transactions
        /// </summary>
        private void CancelPendingTransactions()
        {
            // Iterate over a copy: cancelling can raise TransactionStateChanged, which removes
            // entries from pendingOnlineTransactions. Enumerating the live dictionary while that
            // happens would throw.
            var dict = new Dictionary<IPlatformObject, TransactionHelper>(pendingOnlineTransactions);

            foreach (var item in dict.Keys)
            {
                dict[item].CancelTransaction(GetAffectedPlatforms(item));
            }

            // TransactionState events will remove objects from collection
            pendingOnlineTransactions.Clear();
        }

        /// <summary>
        /// Finishes all pending online transactions
        /// </summary>
        private void FinishPendingTransactions()
        {
            // Same reason as in CancelPendingTransactions: finishing can fire
            // TransactionStateChanged, which removes entries, so the keys are read from a copy.
            var dict = new Dictionary<IPlatformObject, TransactionHelper>(pendingOnlineTransactions);

            foreach (var item in dict.Keys)
            {
                dict[item].FinishTransaction(GetAffectedPlatforms(item));
            }

            // TransactionState events will remove objects from collection
            pendingOnlineTransactions.Clear();
        }

        private void FinishPendingTransactions(IEnumerable<string> affectedPlatforms)
        {
            // Copy first, because entries are removed both here and possibly by
            // TransactionStateChanged while finishing. Keys are matched by PoExperimentName, while
            // the state handler matches by PoName.
            var dict = new Dictionary<IPlatformObject, TransactionHelper>(pendingOnlineTransactions);
            foreach (var item in dict.Keys.Where(k => affectedPlatforms.Contains(k.PoExperimentName)))
            {
                dict[item].FinishTransaction(GetAffectedPlatforms(item));
                // Remove explicitly: only the matching subset is finished, so the dictionary
                // cannot be cleared as in the parameterless overload.
                pendingOnlineTransactions.Remove(item);
            }
        }

        private void gsm_StateChanged(object sender, GlobalStateEventArgs e)
        {
            object pvaParam2 = ((object[])(e.Params))[0];
            object pvaParam3 = ((object[])(e.Params))[1];
            object pvaParam4 = ((object[])(e.Params))[2];
            if ((e != null))
            {
                // Same state filter as gsm_StateChanging, but for the post-change notification.
                GlobalState globalState = e.State;
                if (globalState != GlobalState.Measurement)
                {
                    if (globalState != GlobalState.MeasurementPrepare && globalState != GlobalState.OnlineCalibrationPrepare)
                    {
                        if (globalState != GlobalState.AccessDeviceUI)
                        {

                            InternalPostStateChange(((int)(e.State)), e.StateInfo, e.OldStateInfo, pvaParam2, pvaParam3, pvaParam4);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// This methods checks for the platform type. In case of syncgroup platform platform names
        /// is the only return value of platform names that does contain 
        /// application(s) with variable/calibration description
        /// </summary>
        /// <param name="names">Platforms to check</param>
        /// <returns>List of platforms to open</returns>
        private List<string> getValidPlatformsForSyncgroup(object names)
        {
            List<string> valueList = new List<string>();
            foreach (string item in names as IStrings)
            {
                // The list keeps the platforms for which HasApplicationWithoutVariableDescription is
                // false.
                if (!SyncGroup.HasApplicationWithoutVariableDescription(platformAccess.GetPlatform(item)))
                    valueList.Add(item);
            }

            return valueList;
        }

        /// <summary>
        /// Either finishes or cancels a transaction started by prepare online transition for syncgroups and devices that were in offline.
        /// If syncgroup or device are in online state Forward or Backward are not called hence transactions also not canceled/finished
        /// </summary>
        /// <param name="cancel">True: transaction are canceled</param>
        private void FinishOrCancelTransactionsIfNotOnline(bool cancel)
        {
            // Only platforms that need synchronization and carry the
            // RequiresInitializeForOnlineCalibration attribute are considered.
            var PlatfomrListToCancel = PlatformHelper.GetPlatforms(GetDeviceListByAttribute((int)PlatformAttribute.RequiresInitializeForOnlineCalibration) as IStrings, platformAccess.GetPlatform).Where(x => PlatformHelper.PlatformNeedsSynchronization(x));
            foreach (var v in PlatfomrListToCancel)
            {
                var bPlatform = v as IBasePlatform;
                if (bPlatform != null)
                {
                    var designState = bPlatform.GetPlatformState(PlatformStates.CalibrationActiveState);
                    {
                        // Platforms already in the Active calibration state keep their transaction
                        // pending. Only inactive, tracked platforms are finished or cancelled
                        // here. The entry is not removed here, so removal depends on the resulting
                        // state events.
                        if (((PlatformCalibrationState)designState != PlatformCalibrationState.Active) && pendingOnlineTransactions.TryGetValue(v, out var transationHelper))
                        {
                            if (cancel)
                            {
                                transationHelper.CancelTransaction(new string[] { v.PoName });
                            }
                            else
                            {
                                transationHelper.FinishTransaction(new string[] { v.PoName });
                            }
                        }
                    }
                }
            }
        }
        private void gsm_GlobalNotification(object sender, GlobalStateEventArgs e)
        {

            object pvaParam1 = ((object[])(e.Params))[0];
            object pvaParam2 = ((object[])(e.Params))[1];
            object pvaParam3 = ((object[])(e.Params))[2];

            if ((e != null))
            {
                // The work page changed notification gets its own routing. Every other
                // notification ID is broadcast to all devices.
                if (e.StateInfo == ((int)(NFCNotification.NFCNFiWorkpageChanged)))
                {

                    InternalRefWorkPage(e.StateInfo, pvaParam1, pvaParam2, pvaParam3);

                }
                else
                {

                    InternalSendNotify(e.StateInfo, pvaParam1, pvaParam2, pvaParam3);

                }
            }
        }

        /// <summary>
        /// Notify all the devices that a global state transition event is about to occur
        /// </summary>
        /// <param name="lGlobalStateID">Specifies the type of global state </param>
        /// <param name="lNewVal">Specifies the new state of the global state </param>
        /// <param name="lOldVal">Specifies the current or old state of the global state (one before the current state) </param>
        /// <param name="vaParam2">Optional parameter (reserved for future use) </param>
        /// <param name="vaParam3">Optional parameter (reserved for future use) </param>
        /// <param name="vaParam4">Optional parameter (reserved for future use) </param>
        private void InternalPreStateChangeForMeasurement(long lGlobalStateID, long lNewVal, long lOldVal, object vaParam2, object vaParam3, object vaParam4)
        {
            int length;
            List<IPlatformObject> lstPlatform = null;
            IDeviceState mIDeviceState = null;

            lstPlatform = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.FlatPlatforms));
            length = lstPlatform.Count;

            // With no platforms the only reaction is a message, and only when entering the
            // Measurement state. Every other transition is silently dropped.
            if (length < 1)
            {
                if (((long)(GlobalState.Measurement) == lGlobalStateID) && ((long)(GlobalState.Measurement) == lNewVal))  // Do we need to ensure multiple messages? Declined for now 
                {
                    // There is no sense of measurement without devices

                    Messages.IDS_START_MEASUREMENT_NO_SENSE message = new Messages.IDS_START_MEASUREMENT_NO_SENSE();
                    IMessage parentMessage = msgHandler.SubmitChildMessage(message.MessageCode,
                        message.Severity,
                        message.DialogFormat,
                        message.Parameters);

                    msgHandler.DisplayMessages(parentMessage, null, PlatformManagementConstants.GetComponentName());
                }
            }
            else
            {
                foreach (IPlatformObject item in lstPlatform)
                {
                    mIDeviceState = item.PoInternalInterfaces as IDeviceState;
                    if (mIDeviceState != null)
                    {
                        if (PlatformHelper.CanStartMeasurementOnPlatform(item))
                        {
                            // The long arguments are narrowed to int for the device interface, so
                            // IDs outside the int range would be truncated.
                            mIDeviceState.PreNotifyGlobalState((int)lGlobalStateID, (int)lNewVal, (int)lOldVal, vaParam2, vaParam3, vaParam4);
                            mIDeviceState = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Notify all the devices that a global state transition event is about to occur
        /// </summary>
        /// <param name="lGlobalStateID">Specifies the type of global state </param>
        /// <param name="lNewVal">Specifies the new state of the global state </param>
        /// <param name="lOldVal">Specifies the current or old state of the global state (one before the current state) </param>
        /// <param name="vaParam2">Optional parameter (reserved for future use) </param>
        /// <param name="vaParam3">Optional parameter (reserved for future use) </param>
        /// <param name="vaParam4">Optional parameter (reserved for future use) </param>
        private void InternalPreStateChange(int lGlobalStateID, int lNewVal, int lOldVal, object vaParam2, object vaParam3, object vaParam4)
        {
            List<IPlatformObject> lstPlatform = null;
            IDeviceState mIDeviceState = null;

            lstPlatform = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.FlatPlatforms));
            foreach (IPlatformObject item in lstPlatform)
            {
                // Pre-change notifications skip disabled platforms. The plain and post-change
                // notifications below do not check this.
                if (PlatformHelper.IsPlatformEnabled(item))
                {
                    // Measurement transitions reach only platforms that can start a measurement.
                    // Every other state goes to all platforms that pass the checks above.
                    if (((int)(GlobalState.Measurement) != lGlobalStateID) || PlatformHelper.CanStartMeasurementOnPlatform(item))
                    {

                        mIDeviceState = item.PoInternalInterfaces as IDeviceState;
                        if (mIDeviceState != null)
                        {
                            mIDeviceState.PreNotifyGlobalState(lGlobalStateID, lNewVal, lOldVal, vaParam2, vaParam3, vaParam4);
                            mIDeviceState = null;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Notify all the devices that a global state transition event occurred
        /// </summary>
        /// <param name="lGlobalStateID">Specifies the type of global state </param>
        /// <param name="lNewVal">Specifies the new state of the global state </param>
        /// <param name="lOldVal">Specifies the current or old state of the global state (one before the current state) </param>
        /// <param name="vaParam2">Optional parameter (reserved for future use) </param>
        /// <param name="vaParam3">Optional parameter (reserved for future use) </param>
        /// <param name="vaParam4">Optional parameter (reserved for future use) </param>
        private void InternalStateChange(int lGlobalStateID, int lNewVal, int lOldVal, object vaParam2, object vaParam3, object vaParam4)
        {
            List<IPlatformObject> lstPlatform = null;
            IDeviceState mIDeviceState = null;

            lstPlatform = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.FlatPlatforms));
            foreach (IPlatformObject item in lstPlatform)
            {
                // Same rule as for pre-change: measurement only to capable platforms, every other
                // state to all of them.
                if (((int)(GlobalState.Measurement) != lGlobalStateID) || PlatformHelper.CanStartMeasurementOnPlatform(item))
                {
                    mIDeviceState = item.PoInternalInterfaces as IDeviceState;
                    if (mIDeviceState != null)
                    {
                        mIDeviceState.NotifyGlobalState(lGlobalStateID, lNewVal, lOldVal, vaParam2, vaParam3, vaParam4);
                        mIDeviceState = null;

                    }
                }
            }
        }

        /// <summary>
        /// Notify all the devices that a global state transition event occurred
        /// </summary>
        /// <param name="lGlobalStateID">Specifies the type of global state </param>
        /// <param name="lNewVal">Specifies the new state of the global state </param>
        /// <param name="lOldVal">Specifies the current or old state of the global state (one before the current state) </param>
        /// <param name="vaParam2">Optional parameter (reserved for future use) </param>
        /// <param name="vaParam3">Optional parameter (reserved for future use) </param>
        /// <param name="vaParam4">Optional parameter (reserved for future use) </param>
        private void InternalPostStateChangeForMeasurement(int lGlobalStateID, int lNewVal, int lOldVal, object vaParam2, object vaParam3, object vaParam4)
        {
            List<IPlatformObject> lstPlatform = null;
            IDeviceState mIDeviceState = null;

            lstPlatform = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.FlatPlatforms));
            foreach (IPlatformObject item in lstPlatform)
            {

                mIDeviceState = item.PoInternalInterfaces as IDeviceState;
                if (mIDeviceState != null)
                {
                    // This variant always requires the platform to be able to start a measurement,
                    // whatever the state ID.
                    if (PlatformHelper.CanStartMeasurementOnPlatform(item))
                    {
                        mIDeviceState.PostNotifyGlobalState(lGlobalStateID, lNewVal, lOldVal, vaParam2, vaParam3, vaParam4);

                        mIDeviceState = null;

                    }
                }
            }
        }
        /// <summary>
        /// Notify all the devices that a global state transition event occurred
        /// </summary>
        /// <param name="lGlobalStateID">Specifies the type of global state </param>
        /// <param name="lNewVal">Specifies the new state of the global state </param>
        /// <param name="lOldVal">Specifies the current or old state of the global state (one before the current state) </param>
        /// <param name="vaParam2">Optional parameter (reserved for future use) </param>
        /// <param name="vaParam3">Optional parameter (reserved for future use) </param>
        /// <param name="vaParam4">Optional parameter (reserved for future use) </param>
        private void InternalPostStateChange(int lGlobalStateID, int lNewVal, int lOldVal, object vaParam2, object vaParam3, object vaParam4)
        {
            List<IPlatformObject> lstPlatform = null;
            IDeviceState mIDeviceState = null;

            lstPlatform = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.FlatPlatforms));
            foreach (IPlatformObject item in lstPlatform)
            {
                if (((int)(GlobalState.Measurement) != lGlobalStateID) || PlatformHelper.CanStartMeasurementOnPlatform(item))
                {
                    mIDeviceState = (item.PoInternalInterfaces as IDeviceState);
                    if (mIDeviceState != null)
                    {
                        mIDeviceState.PostNotifyGlobalState(lGlobalStateID, lNewVal, lOldVal, vaParam2, vaParam3, vaParam4);
                        mIDeviceState = null;

                    }
                }
            }
        }

        /// <summary>
        /// Send a notification to all devices
        /// </summary>
        /// <param name="lNotifyID">Specifies the type of notification</param>
        /// <param name="vaParam1">Specifies optional parameter depending on the notification to send</param>
        /// <param name="vaParam2">Optional parameter </param>
        /// <param name="vaParam3">Optional parameter </param>
        private void InternalSendNotify(int lNotifyID, object vaParam1, object vaParam2, object vaParam3)
        {
            List<IPlatformObject> lstPlatform = null;
            IDeviceState mIDeviceState = null;

            // The platform list is copied first, so it is fixed for the whole broadcast.
            lstPlatform = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.FlatPlatforms));
            foreach (IPlatformObject item in lstPlatform)
            {
                // Platforms whose internal interfaces do not expose IDeviceState receive no
                // notification.
                mIDeviceState = (item.PoInternalInterfaces as IDeviceState);
                if (mIDeviceState != null)
                {
                    mIDeviceState.PerformGlobalNotification(lNotifyID, vaParam1, vaParam2, vaParam3);
                    mIDeviceState = null;
                }

            }
        }

        public void ActivateCalibrationConcept(object punkDeviceNames)
        {
            // punkDeviceNames must be an IStrings. Any other value makes the as-cast yield null,
            // and the foreach then throws.
            foreach (string item in punkDeviceNames as IStrings)
            {
                ActivateCalibrationConceptSingleDevice(item);
            }
        }

        #endregion
    }
}
