#nullable enable
using torneTec.CmnDS_BaseInterfaces;
using torneTec.CmnDS_Types;
using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.Common.ComBase;
using torneTec.Common.ComBase.PerformanceMeasurement;
using torneTec.Common.DataTypes;
using torneTec.Common.EntryPoint;
using torneTec.Common.Foundation.BasicDataStructures;
using torneTec.Common.Foundation.NativeFunctionsImporter;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.Common.InterfaceDefinitions.PcHandlingInterfaceLib;
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandler.MessageWrapper;
using torneTec.Common.StateObject;
using torneTec.Common.VariableFramework.VariableDescription;
using torneTec.ControlDesk.Devices;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.Global.Lib.PageRelayAPI;
using torneTec.GlobalStateManagerNXInternalLib;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
using torneTec.LegacyRasterService;
using torneTec.Modeling.InterfaceDefinitions;
using torneTec.VOCoordinatorLib;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.Foundation.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using TLSExtendedContext = torneTec.PlatformManagement.Foundation.Utils.TLSExtendedContext;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    public partial class DeviceCoordinatorProvider : FeatureProviderBase, _DeviceCoordinator6, _DeviceCoordinator5,
        _DeviceCoordinator3, _DeviceCoordinator4, _DeviceCoordinator7, IDeviceStateController, _DeviceCoordinator2,
        _DeviceCoordinator, IDeviceCoordinatorDataSink, IActivatePageProvider, IMPDeserializationHelper, ICoordinatorAccess,
        IAdvancedPlatformVerification, IDeviceCoordinatorStartTimeAccess, ICSCClientIdentity
    {
        #region _DeviceCoordinator

        public void InsertDeviceInfo(string DeviceName, object VarDesc)
        {
            IPrepareCalibrationMeasurement? platform = platformAccess.GetPlatform(DeviceName) as IPrepareCalibrationMeasurement;
            if (platform != null)
            {
                platform.InsertVariableDescription(VarDesc);
            }
        }

        public int IsDeviceNameInUse(ref string pbstrDeviceName)
        {
            return ((IAddPlatformProviderInternal)platformAccess).PlatformNameServer.IsPlatformNameInUse(pbstrDeviceName) ? 1 : 0;
        }

        public object QueryDeviceInterface(string bstrDeviceName)
        {
            IEnumerable<IPlatformObject> platforms = platformAccess.GetPlatforms(ExperimentPlatformAccessScope.AllPlatformObjects);
            // An exact name match among top-level platforms wins; only when none matches are the
            // children of multiprocessor groups searched.
            IPlatformObject? po = platforms.FirstOrDefault(x => x.PoExperimentName == bstrDeviceName);
            if (po != null)
            {
                return po.PoInternalInterfaces;
            }

            // Not found, search in group objects:
            object? deviceInterface = null;
            // The loop does not stop on a match, so if several groups contain the name, the last
            // match is returned; null is returned when nothing matches.
            foreach (IPlatformObject platform in platforms)
            {
                IMultiprocessorPlatform? group = platform as IMultiprocessorPlatform;
                if (group != null)
                {
                    IPlatformObject? platformInGroup = group.Platforms.FindAll(x => x.PoExperimentName == bstrDeviceName).FirstOrDefault();
                    if (platformInGroup != null)
                    {
                        deviceInterface = platformInGroup.PoInternalInterfaces;
                    }
                }
            }
            return deviceInterface;
        }

        public void RenameDevice(string bstrOldName, string bstrNewName)
        {
            IPlatformObject? oldPlatformObject = platformAccess.GetPlatform(bstrOldName);
            if (oldPlatformObject != null)
            {
                // check if the platform is part of the experiment which needs to be restored later
                bool platformIsInExperiment = projectExperimentHelper.IsPlatformInExperiment(oldPlatformObject);

                if (((IAddPlatformProviderInternal)platformAccess).InternalRenamePlatform(oldPlatformObject, bstrNewName))
                {
                    // restore platform to experiment
                    if (platformIsInExperiment)
                    {
                        // Add the renamed platform to the experiment
                        projectExperimentHelper.AddPlatformToExperiment(projectExperimentHelper.GetActiveExperiment(), oldPlatformObject);
                    }

                    // measuredDevices is keyed by name, so the old entry is swapped for the new
                    // one to keep the renamed device in the measured set.
                    if (measuredDevices.Contains(bstrOldName))
                    {
                        // rename device name which is stored in measuredDevices
                        measuredDevices.Remove(bstrOldName);
                        measuredDevices.Add(bstrNewName);
                    }

                }
            }
        }


        public void StartupCompleted(int lShow)
        {
            // nothing to do PM doesn't create any panel
        }

        public void Verify()
        {
        }

        public void CheckError()
        {
        }

        private bool ShowMessageDialog
        {
            get
            {
                bool showMessageDialog = false;
                if (pmSettingsProvider != null)
                {
                    // The setting defaults to 1, so message dialogs are shown unless the stored
                    // setting is 0; they are never shown when no settings provider exists.
                    showMessageDialog = Convert.ToBoolean(pmSettingsProvider.ReadSetting(PlatformManagementSettings.SectionGeneralSettings,
                        PlatformManagementSettings.SettingDisplayMessageDialogs, 1, typeof(int)));
                }
                return showMessageDialog;
            }
        }

        private IContext CreateCheckErrorContext()
        {
            // The failure message used for the check context depends on whether message dialogs
            // are enabled.
            if (ShowMessageDialog)
            {
                return MessageWrapper.CreateLazyContext(new IDS_METHOD_FAILED2());
            }
            return MessageWrapper.CreateLazyContext(new IDS_METHOD_FAILED());
        }

        public void ClearExperimentDeviceList()
        {
        }

        public void AddDeviceToExperimentDeviceList(string DeviceName)
        {
        }

        public void SetLocal(string Local)
        {
            localizationString = Local;
        }

        public object GetDeviceFactory()
        {
            return null;
        }

        public object QueryDeviceGroupInterface(string bstrDeviceGroupName)
        {
            return QueryDeviceInterface(bstrDeviceGroupName);
        }

        public void InitializeResourceSwitch(string notUsed, int platformType)
        {
            // nothing to do: we support all platform interfaces
        }

        public void AddDeviceNameToProjectNamespace(string DeviceName)
        {
            // Nothing to do
        }

        public void RemoveDeviceNameFromProjectNamespace(string DeviceName)
        {
            // Nothing to do
        }

        public void FreeProjectNameSpace()
        {
            // Nothing to do
        }

        public object GetDeviceListByType(int lDeviceType)
        {
            IUnknowns retInterfaces = new UnknownsClass();

            var type = PlatformObjectTypeConverter.GetPlatformType(lDeviceType);
            // create a free list since unknowns are in the retvalue list and we walk through the list 
            var list = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.AllPlatformObjects));
            foreach (IPlatformObject po in list)
            {
                // Platforms without internal interfaces are skipped, so the result holds only
                // items that can be returned to the caller.
                if ((int)po.ProvidedPlatformType == (int)type && po.PoInternalInterfaces != null)
                {
                    retInterfaces.Add(po.PoInternalInterfaces);
                }
            }
            return retInterfaces;
        }

        public int IsDeviceInExperiment(string bstrDeviceName)
        {
            var platforms = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.ExperimentPlatforms));
            var platform = platformAccess.GetPlatform(bstrDeviceName);
            if (platform != null)
            {
                // Membership is tested by object identity against the experiment platforms; an
                // unknown name returns 0.
                return (platforms.Contains(platform)) ? 1 : 0;
            }
            return 0;
        }

        public void RemoveDeviceFromExperimentDeviceList(string DeviceName)
        {
        }

        public void GetDeviceObjectListByAttribute(int lAttribute, out object ppunkDeviceNames)
        {
            ppunkDeviceNames = GetDeviceListByAttribute(lAttribute);
        }

        public void MoveDeviceInExistingDeviceGroup(string bstrDeviceName, string bstrDeviceGroupName)
        {
        }

        public void MoveDeviceInNewDeviceGroup(string bstrDeviceName)
        {
        }

        public object QueryDeviceObjectInterface(string bstrDeviceObjectName)
        {
            return QueryDeviceInterface(bstrDeviceObjectName);
        }

        public void DestroyDeviceObject(string bstrDeviceObjName)
        {
            DestroyDevice(bstrDeviceObjName);
        }
        #endregion

        #region _DeviceCoordinator2
        public void Observe()
        {
            // Works device wise, so no need to use context
            foreach (IPlatformObject po in new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.ExperimentPlatforms)))
            {
                if (po.PoInternalInterfaces is IVariableObserver observer)
                {
                    observer.FetchDataFromObserver();
                }
            }
        }

        public void Synchronize()
        {
            var syncTargets = GetDeviceListByAttribute((int)StdDeviceAttributes.E_STD_ATTRIBUTE_SYNCHRONIZABLE) as IStrings;
            foreach (IPlatformObject po in PlatformHelper.GetPlatforms(syncTargets, platformAccess.GetPlatform))
            {
                if (po is IPlatformMeasurement synchronizable)
                {
                    // With message boxes enabled, each synchronize call runs inside a context that
                    // names the device, using "Unknown" when it has no display name, so a failure
                    // message identifies the device.
                    if (showMessageBoxes)
                    {
                        string displayName = !string.IsNullOrEmpty(po.PoDisplayName) ? po.PoDisplayName : "Unknown";
                        using var syncFailedContext = MessageWrapper.CreateLazyContext(new IDS_SYNC_FAILED(displayName));
                        synchronizable.Synchronize();
                    }
                    else
                    {
                        synchronizable.Synchronize();
                    }
                }
            }
        }

        public void DisplayDeviceMessage(object messageParam, int bclearMsg, out int plUserReturn)
        {
            // This method is reserved for internal use only and has to be left blank
            plUserReturn = 0;
        }
        #endregion

        #region _DeviceCoordinator3
        // callback method to the DC - all identified devices are measured
        public void StateChanged(int lState, object vaParam1, object vaParam2, object vaParam3)
        {
        }

        public void Update(int lParameter)
        {
            // nothing to do: orders attached update Platforms via IPlatformUpdateClient
        }

        public void UpdateProperties()
        {
            // nothing to do: orders attached update Platforms via IPlatformPropertyUpdateClient
        }
        #endregion

        private bool BuildDeviceListOfMeasuredDevices()
        {
            COORDINAOTRINTERFACESLib2.IVariableObjectCoordinator? voCoordinatorIF = voCoordinator as COORDINAOTRINTERFACESLib2.IVariableObjectCoordinator;
            if (voCoordinatorIF != null)
            {
                voCoordinatorIF.BuildDeviceListOfMeasuredDevices();
                if (platformAccess != null)
                {
                    foreach (IPlatformObject po in new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.ExperimentPlatforms)))
                    {
                        string deviceName = po.PoExperimentName;
                        // A group name is added once when at least one of its children is already
                        // measured; the break keeps it from being added again for further
                        // children.
                        if (po is IPlatformGroup group)
                        {
                            // add the group name too, if one group device is listed
                            foreach (IPlatformObject po2 in new List<IPlatformObject>(group.GetChildren()))
                            {
                                if (measuredDevices.Contains(po2.PoExperimentName))
                                {
                                    // one device from the group is in the list
                                    measuredDevices.Add(((IPlatformObject)group).PoExperimentName);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Without the variable object coordinator interface nothing is built and false is
                // returned.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Start the measurement. This function will reset the reference time for the measurement 
        /// and then calls the state controller.
        /// </summary>
        /// <param name="lGlobalStateID">ID for global state controller</param>
        /// <param name="lNewVal">new state of type StateObject</param>
        /// <param name="lOldVal">old state of type StateObject</param>
        /// <param name="vaParam2">start time in microsec</param>
        /// <param name="vaParam3">measurement time in microsec</param>
        /// <param name="vaParam4">synchronized global state</param>
        private void StartMeasurementProcedure(long lGlobalStateID, long lNewVal, long lOldVal,
                                                ref object vaParam2, ref object vaParam3, ref object vaParam4)
        {
            // Order matters: ResetTime refreshes counterStart, the raster reference point below is
            // set from that new counter value, and vaParam2 must carry the same value, so none of
            // these steps can move ahead of ResetTime.
            ResetTime();
            SetReferencePointInRaster();
            // The caller receives the fresh counter start through this ref parameter, so the state
            // change posted next reports the same start point the raster was given.
            vaParam2 = counterStart;
            this.InternalPostStateChangeForMeasurement((int)lGlobalStateID, (int)lNewVal, (int)lOldVal, vaParam2, vaParam3, vaParam4);
            ((_CoordinatorIFClass2)coordinatorSingleton).StartTimer();
        }

        /// <summary>
        /// Stop the measurement. 
        /// </summary>
        /// <param name="lGlobalStateID">ID for global state controller</param>
        /// <param name="lNewVal">new state of type StateObject</param>
        /// <param name="lOldVal">old state of type StateObject</param>
        /// <param name="vaParam2">start time in microsec</param>
        /// <param name="vaParam3">measurement time in microsec</param>
        /// <param name="vaParam4">synchronized global state</param>
        private void StopMeasurementProcedure(int lGlobalStateID, int lNewVal, int lOldVal,
                                                object vaParam2, object vaParam3, object vaParam4)
        {
            // The stop state change is posted before the coordinator is asked to stop, the reverse
            // of the start sequence where the timer starts only after the state change.
            InternalPostStateChangeForMeasurement(lGlobalStateID, lNewVal, lOldVal, vaParam2, vaParam3, vaParam4);
            ((_CoordinatorIFClass2)coordinatorSingleton).RequestStopMeasurement();
        }

        /// <summary>
        /// Internal implementation for reference workpage, called from frmMain and from the subordinated coordinators
        /// </summary>
        /// <param name="lGlobalState">Active global State</param>
        /// <param name="vaParam2">the name of the device which have to respond first or it's empty then all available device with the modelpath is stored will be notified</param>
        /// <param name="vaParam3">the path to the bottom at the top of the reference tree</param>
        /// <param name="vaParam4">the LStateObjects which will be used like the result variable for the reference worktworkpage</param>
        private void InternalRefWorkPage(int lGlobalState, object vaParam2, object vaParam3, object vaParam4)
        {
            // Only a string device name is handled; any other parameter type is reported as no
            // devices available.
            if (typeof(string) == vaParam2.GetType())
            {
                // resource switching not supported
                IPlatformObject platform = platformAccess.GetPlatform((string)vaParam2);
                if (platform != null)
                {
                    // Platforms without a device state, such as DAQ groups, are skipped without
                    // any message.
                    if (platform.PoInternalInterfaces is IDeviceState deviceState)
                    {
                        int lReturn = deviceState.PerformGlobalNotification(lGlobalState, vaParam2, vaParam3, vaParam4);
                        // A nonzero result from the notification counts as failure and is reported
                        // as a child message.
                        if (lReturn != 0)
                        {
                            IDS_NOTIFY_FAILED msg = new IDS_NOTIFY_FAILED(platform.PoName, "NotifyGlobalState");
                            msgHandler.SubmitChildMessage(msg.MessageCode, msg.Severity, DialogFormat.MessageBox, msg.Parameters, null, null);
                        }
                    }
                    // ignore DIs don't have a state fro example DAQ groups
                }
                else
                {
                    IDS_NO_DEVICES_AVAILABLE msg = new IDS_NO_DEVICES_AVAILABLE();
                    msgHandler.SubmitChildMessage(msg.MessageCode, msg.Severity, DialogFormat.MessageBox, msg.Parameters, null, null);
                }
            }
            else
            {
                IDS_NO_DEVICES_AVAILABLE msg = new IDS_NO_DEVICES_AVAILABLE();
                msgHandler.SubmitChildMessage(msg.MessageCode, msg.Severity, DialogFormat.MessageBox, msg.Parameters, null, null);
            }
        }

        /// <summary>
        /// This method will filter the given list of devices by their state. 
        /// Return a list with devices in state configured, or in state initialized with JLog2GlobalState set.
        /// </summary>
        /// <param name="spstrsDeviceNamesIn"></param>
        /// <returns></returns>
        private IStrings ConsiderQuickStartDevices(List<IPlatformObject> spstrsDeviceNamesIn)
        {
            IStrings strsOut = new StringsClass();

            // prevent CreateInstance() calls
            object state = null;
            object Jlog2GlobalState = null;
            // strsOut has just been created, so in practice only a null input list skips the loop
            // and yields an empty result.
            if (spstrsDeviceNamesIn != null && strsOut != null)
            {
                foreach (IPlatformObject platform in spstrsDeviceNamesIn)
                {
                    state = null;
                    Jlog2GlobalState = null;
                    if (platform.PoInternalInterfaces is IDeviceState deviceState)
                    {
                        deviceState.GetState((int)DevicesState.E_STATE_TYPES_AND_PARAM_IN, out state);
                    }

                    if (platform is IPlatformProperties properties)
                    {
                        properties.GetProperty(PlatformProperty.PPJLog2GlobalStateEntered, out Jlog2GlobalState);
                    }
                    // Both state and Jlog2GlobalState are cleared for each platform and stay null
                    // when it lacks IDeviceState or IPlatformProperties; a null value matches no
                    // state, so such a platform is not taken.
                    if (state != null && (int)StateObject.E_NODAL_STATE_CONFIGURED == (int)state &&
                        Jlog2GlobalState != null && (int)PlatformStateFlags.PSFDisableGlobalStateCtrlLPP == (int)Jlog2GlobalState)
                    {
                        // only if the Configured State is ready JLog2GlobalState was set,
                        // if it is only at initialized state the JLog2GlobalState should nt be considered
                        strsOut.Add(platform.PoName);
                    }
                    else if (state != null && (int)StateObject.E_NODAL_STATE_INITIALIZED == (int)state)
                    {
                        // we have to to add the initialized state too, since some devices (DAQ devices) changed
                        // directly from ready to initialized, see PAR_35589
                        strsOut.Add(platform.PoName);
                    }
                }
            }
            return strsOut;
        }

        /// <summary>
        /// Resets the reference time with the time when the call was made. 
        /// This time serves as a reference for the reset of the continuous model time.
        /// </summary>
        private void ResetTime()
        {
            // The counterStart variable is the reference point for the stamping. 
            NativeFunctionsImporter.QueryPerformanceCounter(out counterStart);

            // Get the current UTC date and time
            SYSTEMTIME sysTimeCurrentUTC = new SYSTEMTIME();
            SYSTEMTIME startOfGMT = new SYSTEMTIME();	// start of GMT 
            NativeFunctionsImporter.GetSystemTime(ref sysTimeCurrentUTC);

            // Get UNIX format standard time (number begins with the start of GMT)
            startOfGMT.wYear = 1970;
            startOfGMT.wMonth = 1;
            startOfGMT.wDay = 1;
            startOfGMT.wHour = 0;
            startOfGMT.wMinute = 0;
            startOfGMT.wSecond = 0;
            startOfGMT.wMilliseconds = 0;
            // Converting the fixed epoch through the same SystemTimeToFileTime call as the current
            // time keeps both values on one scale, so their difference is seconds since 1970 in
            // UTC.
            NativeFunctionsImporter.SystemTimeToFileTime(ref startOfGMT, out System.Runtime.InteropServices.ComTypes.FILETIME startOfGMT_ft);

            // Convert measured system time to type for calculations
            NativeFunctionsImporter.SystemTimeToFileTime(ref sysTimeCurrentUTC, out System.Runtime.InteropServices.ComTypes.FILETIME ft);

            // Calculate number of Nanoseconds since the start of GMT
            ULARGE_INTEGER value_startOfGMT = new ULARGE_INTEGER((uint)startOfGMT_ft.dwLowDateTime, (uint)startOfGMT_ft.dwHighDateTime);
            ULARGE_INTEGER value_ft = new ULARGE_INTEGER((uint)ft.dwLowDateTime, (uint)ft.dwHighDateTime);
            // FILETIME counts 100-nanosecond ticks, so the tick difference between now and the
            // 1970-01-01 epoch is multiplied by 100 to get nanoseconds; the subtraction is done on
            // unsigned values before the result is read back as a long.
            long tDiff = new ULARGE_INTEGER(value_ft.QuadPart - value_startOfGMT.QuadPart).QuadPart * 100; // *100 for nanosec
            // Whole seconds and the sub-second remainder are split before converting to double so
            // the integer part keeps full precision; for example tDiff = 1,500,000,000 ns gives 1
            // + 0.5 = 1.5 seconds.
            double tSec = (tDiff / 1000000000L) + ((tDiff % 1000000000L) / 1000000000.0);
            COORDINAOTRINTERFACESLib2._VariableObjectCoordinator2? voCoord = coordinatorSingleton.GetVOCoordinator() as COORDINAOTRINTERFACESLib2._VariableObjectCoordinator2;
            // The absolute reference point is passed on only when the coordinator also implements
            // the second interface; otherwise only the counter value is updated.
            if (voCoord != null)
            {
                (voCoord as COORDINAOTRINTERFACESLib2.IVariableObjectCoordinator2)?.SetAbsoluteReferencePointInRaster(tSec);
            }
        }

        /// <summary>
        /// Sets the reference point in the raster for one specific device platform
        /// </summary>
        /// <param name="platformId">the platformID</param>
        private void SetReferencePointInRaster(string platformId)
        {
            if (coordinatorSingleton.GetVOCoordinator() is COORDINAOTRINTERFACESLib2.ILocalStateChange localStateChange)
            {
                // Uses the counterStart and freq from the last reset, so ResetTime must already
                // have run for the reference point to be current.
                localStateChange.SetLocalReferencePointInRaster(counterStart, freq, platformId);
            }
        }

        private void SetReferencePointInRaster()
        {
            if (coordinatorSingleton.GetVOCoordinator() is COORDINAOTRINTERFACESLib2.IVariableObjectCoordinator voCoordinator)
            {
                voCoordinator.SetReferencePointInRaster(counterStart, freq);
            }
        }

        private void SetReferencePointInRaster(IEnumerable<string> affectedPlatforms)
        {
            foreach (var platform in affectedPlatforms)
            {
                SetReferencePointInRaster(platform);
            }
        }

        public void RefreshParameters()
        {
            voCoordinator.RefreshVOValues();
        }

        /// <summary>
        /// This method will be used to activate the memory page X for a device.
        /// 
        /// </summary>
        /// <param name="platformName">the name of the platform/device</param>
        /// <param name="pageType">the number of the page to activate</param>
        public void ActivatePageOnPlatform(string platformName, int pageType)
        {
            ActivatePageProvider provider = FeatureManager.GetFeature("ActivatePageProvider") as ActivatePageProvider;
            // The page is set through the ActivatePageProvider feature; if that feature is missing
            // or has another type, provider is null and this call throws.
            provider.SetMemoryPage(platformName, pageType, false);
        }

        /// <summary>
        /// Returns the device coordinator itself.
        /// </summary>
        /// <returns></returns>
        public object GetDeviceCoordinator()
        {
            return this;
        }

        /// <summary>
        /// Get the modify handler interface (_ModifyHandler) from the device coordinator.
        /// </summary>
        /// <returns></returns>
        public object GetModifyHandler()
        {
            return coordinatorSingleton.GetModifyHandlerInterface() as _ModifyHandler;
        }

        /// <summary>
        /// Get the VO coordinator interface (_VariableObjectCoordinator).
        /// </summary>
        /// <returns></returns>
        public object GetVoCoordinator()
        {
            return coordinatorSingleton.GetVOCoordinator() as _VariableObjectCoordinator;
        }

        private void CheckContext(IContext context)
        {
            // An unreported severity of Success means no message needs handling, so the context is
            // left untouched.
            if (((ExtendedContext)context).WorstUnreportedSeverity == Severity.Success)
            {
                // All is OK
                return;
            }

            // With dialogs enabled, the severity is raised to Error so the context shows a message
            // box; otherwise the messages are detached and the severity cleared, so nothing pops
            // up while the desk still keeps its error flag.
            if (ShowMessageDialog)
            {
                // Show MessageBox with error
                ((ExtendedContext)context).WorstUnreportedSeverity = Severity.Error;
            }
            else
            {
                // No MessageBox, but keep flag which causes error dialog in desk
                foreach (var rootMessage in context.ContextMessage.Children)
                {
                    // Setting Parent to null detaches each root message from the context.
                    rootMessage.Parent = null;      // Detach
                }
                ((ExtendedContext)context).ResetWorstUnreportedSeverity();
            }
        }

        /// <summary>
        /// Walks the message tree depth first and returns true on the first message, at any depth,
        /// that is not shown as a message box; a message without children returns false.
        /// </summary>
        private bool SearchDialogMessage(IMessage message)
        {
            foreach (IMessage child in message.Children)
            {
                if (DialogFormat.MessageBox != child.DialogInfo && DialogFormat.MessageBox_ReplacedByContextMessage != child.DialogInfo)
                {
                    // Message not shown as message box found
                    return true;
                }

                if (SearchDialogMessage(child))
                {
                    return true;
                }
            }
            return false;
        }

        public void CheckError(System.Collections.Generic.IDictionary<string, object> checkErrorInfo)
        {
            // Create ContextMessage dynamically
            using var checkErrorContext = CreateCheckErrorContext();

            // Verify all Platforms
            ((INestedContextCreator)coordinatorSingleton).SetContext(checkErrorContext, true);
            IVerification veri = new torneTec.Common.ComBase.VerificationClass();
            veri.Result = 0;
            veri.BreakableCheck(((torneTec.CmnDS_BaseInterfaces._Desk)coordinatorSingleton.GetDesk()).GetApplication(),
                coordinatorSingleton.GetDesk(), 0);

            // Check, if children were attached to ContextMessage [ICO 87316]
            if (checkErrorContext.ContextMessage.FirstChild == null)
            {
                // An empty context after the check means nothing was reported, so a message saying
                // no errors were found is submitted instead.
                msgHandler.SubmitChildMessage(new IDS_NO_ERRORS_FOUND(), context);
            }
            else
            {
                // Show the dialog only, if errors occurred
                if (veri.Result != (int)Severity.Success)
                {
                    bool dialogSuccess = false;

                    try
                    {
                        using var checkError = MessageWrapper.CreateLazyContext(new IDS_CHECK_ERROR());
                        // Any exception thrown while searching leaves dialogSuccess false, so the
                        // collected messages are then not submitted.
                        dialogSuccess = SearchDialogMessage(checkErrorContext.ContextMessage);
                    }
                    catch
                    {
                        // Ignore this on purpose... DialogSuccess flag is false
                    }

                    // Messages are submitted only when some reported message was not already shown
                    // as a message box, which avoids showing the same error twice.
                    if (dialogSuccess)
                    {
                        msgHandler.SubmitChildMessage(checkErrorContext.ContextMessage);
                    }
                }
            }
        }

        public void Verify(System.Collections.Generic.IDictionary<string, object> verifyInfo)
        {
            TLSMessageWrapper? tlsMessageWrapper = null;
            IContext contextMessage = null;
            object tmp;
            if (verifyInfo.TryGetValue("ContextMessage", out tmp))
            {
                contextMessage = tmp as TLSExtendedContext;
            }
            if (verifyInfo.TryGetValue("TLSMessageWrapper", out tmp))
            {
                tlsMessageWrapper = tmp as TLSMessageWrapper;
            }
            // Verification runs only when the dictionary holds both a context message and a TLS
            // message wrapper of the expected types; otherwise the method does nothing.
            if(contextMessage != null && tlsMessageWrapper != null) {
                List<IPlatformObject> platforms = new List<IPlatformObject>();
                if (platformAccess != null)
                {
                    platforms.AddRange(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.AllPlatformObjects));
                }
                // Platforms known to the object manager but not returned by platformAccess are
                // appended, skipping any already in the list, so each platform is verified once.
                var platformObjects = pomAccess.GetPlatformObjects() as IDictionary<string, IPlatformObject>;
                if (platformObjects != null)
                {
                    foreach(var platform in platformObjects.Values)
                    {
                        if (!platforms.Contains(platform))
                        {
                            platforms.Add(platform);
                        }
                    }
                }

                foreach (IPlatformObject po in platforms)
                {
                    if (po is IPlatformVerification verification)
                    {
                        // Each platform is verified inside its own context, named after the
                        // platform, so its messages are grouped under that name.
                        using (var platformContext = tlsMessageWrapper.CreateContext(new InfoCheckErrorContextMessage(po.PoName), true, (shown, ctx) => false))
                        {
                            // Workaround: Keep the context alive
							verification.Verify();
						}
					}
                }
            }



        }

        long IDeviceCoordinatorStartTimeAccess.CalibrationStartTime
        {
            get
            {
                // An unset start time is reported as 0, not as an error.
                if (calibrationStartTime != null)
                {
                    return (long)calibrationStartTime;
                }
                return 0;
            }
        }

        long IDeviceCoordinatorStartTimeAccess.MeasurementStartTime
        {
            get
            {
                // As with the calibration start time, an unset measurement start time is reported
                // as 0.
                if (measurementStartTime != null)
                {
                    return (long)measurementStartTime;
                }
                return 0;
            }
        }
    }
}
