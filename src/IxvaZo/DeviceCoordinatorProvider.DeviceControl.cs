/*
 * Drives devices (experiment platforms) through calibration, connect and disconnect, measurement
 * phases, creation, deletion and lookup for the coordinator's COM interfaces. Methods that take an
 * untyped list unwrap it as IStrings of experiment names and hand the names to per-name code. That
 * code resolves each platform through platformAccess and casts it to a capability interface such
 * as IPlatformCalibration, IPlatformMeasurement or IBasePlatform, skipping names that do not
 * resolve or lack the capability. The "Experiment" variants build their name list with
 * GetDeviceListByAttribute and feed it to the matching list method.
 * AddDeviceInListOfMeasuredDevices fills the measuredDevices field, which FetchData reads;
 * failures are reported through msgHandler when it is set.
 */
using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using torneTec.Common.DataTypes;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.Common.MessageHandler;
using torneTec.Common.PlatformServices;
using torneTec.ControlDesk.Devices;
using torneTec.ControlDesk.Devices.Connect;
using torneTec.Common.InterfaceDefinitions.CoordinatorInterfacesLib2;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.Foundation.Utils;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.Common.ComBase;
using torneTec.Common.Serialization;
using System.Linq;
using Microsoft.Win32;
using torneTec.ControlDeskSequenceController.Enums;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement.Interfaces;
using torneTec.VOCoordinatorLib;
namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    public partial class DeviceCoordinatorProvider : FeatureProviderBase,
                                             COORDINAOTRINTERFACESLib2._DeviceCoordinator,
                                             COORDINAOTRINTERFACESLib2._DeviceCoordinator2,
                                             COORDINAOTRINTERFACESLib2._DeviceCoordinator3,
                                             COORDINAOTRINTERFACESLib2._DeviceCoordinator4,
                                             COORDINAOTRINTERFACESLib2._DeviceCoordinator5,
                                             COORDINAOTRINTERFACESLib2._DeviceCoordinator6,
                                             torneTec.COORDINAOTRINTERFACESLib2._DeviceCoordinator7,
                                             IDeviceStateController,
                                             IDeviceCoordinatorDataSink,
                                             IActivatePageProvider,
                                             IMPDeserializationHelper,
                                             ICoordinatorAccess,
                                             IAdvancedPlatformVerification,
                                             IDeviceCoordinatorStartTimeAccess,
                                             ICSCClientIdentity
    {
        /// <summary>
        /// Builds the name list for the DA_ONLINE_ENABLED attribute and passes it to
        /// ActivateCalibrationConcept as an object. GetDeviceListByAttribute can return null, so
        /// that value may reach the callee unchanged.
        /// </summary>
        public void ActivateCalibrationConceptExperiment()
        {
            object deviceList = GetDeviceListByAttribute(Device.DevAttrib.DA_ONLINE_ENABLED);
            ActivateCalibrationConcept(deviceList);
        }

        /// <summary>
        /// A name that does not resolve, or whose platform lacks IPlatformCalibration, is ignored
        /// without a message. No enabled check is made here, unlike the list form of deactivation.
        /// </summary>
        public void ActivateCalibrationConceptSingleDevice(string platformExperimentName)
        {
            IPlatformObject platform = platformAccess.GetPlatform(platformExperimentName);
            if (platform != null)
            {
                IPlatformCalibration platformCalibApp = platform as IPlatformCalibration;
                if (platformCalibApp != null)
                {
                    // Measurement-only mode is switched off first, so it is already off by the
                    // time StartCalibration runs on the platform.
                    PlatformHelper.SetMeasurementOnlyModeEnabled(platform, false);
                    platformCalibApp.StartCalibration();
                }
            }
        }

        /// <summary>
        /// Unlike DeactivateCalibrationConcept, this does not check whether the platform is
        /// enabled. It also resets measurement-only mode.
        /// </summary>
        public void DeactivateCalibrationConceptSingleDevice(string platformExperimentName)
        {
            IPlatformObject platform = platformAccess.GetPlatform(platformExperimentName);
            if (platform != null)
            {
                (platform as IPlatformCalibration)?.StopCalibration();
                // Runs for every resolved platform, including one that has no IPlatformCalibration
                // and so had nothing to stop.
                PlatformHelper.SetMeasurementOnlyModeEnabled(platform, false);
            }
        }

        /// <summary>
        /// An argument that is not IStrings does nothing. Disabled platforms are skipped.
        /// Measurement-only mode is left as it is, which differs from the single-device form.
        /// </summary>
        public void DeactivateCalibrationConcept(object platformExperimentNames)
        {
            IStrings platformExperimentNamesIStrings = platformExperimentNames as IStrings;
            if ( platformExperimentNamesIStrings != null)
            {
                foreach (string platformExperimentName in platformExperimentNamesIStrings)
                {
                    IPlatformObject platform = platformAccess.GetPlatform(platformExperimentName);
                    if (platform != null && PlatformHelper.IsPlatformEnabled(platform))
                    {
                        IPlatformCalibration platformCalibApp = platform as IPlatformCalibration;
                        if (platformCalibApp != null)
                        {
                            platformCalibApp.StopCalibration();
                        }
                    }
                }
            }
        }

        public void DeactivateCalibrationConceptExperiment()
        {
            // Uses the not-supervised attribute, whereas ActivateCalibrationConceptExperiment uses
            // DA_ONLINE_ENABLED. The two experiment calls can therefore touch different sets of
            // platforms.
            object deviceList = GetDeviceListByAttribute(Device.DevAttrib.DA_ONLINE_ENABLED_NOT_SUPERVISED);

            DeactivateCalibrationConcept(deviceList);
        }

        /// <summary>
        /// COM entry point. A non-IStrings argument, including null, is ignored silently. Otherwise
        /// the names are copied to an array and connected one at a time.
        /// </summary>
        public void DetectAndConnectDevices(object punkDeviceName, ConnectContext connectContext)
        {
            IStrings model = punkDeviceName as IStrings;
            if (model != null)
            {
                DetectAndConnectDevices(model.ToArray(), connectContext);
            }
        }
        /// <summary>
        /// Devices are handled strictly in array order with the same context. A failure on one
        /// device throws out of the loop, so the remaining names are not processed.
        /// </summary>
        private void DetectAndConnectDevices(string[] affectedDevicesNames, ConnectContext connectContext)
        {
            foreach (string name in affectedDevicesNames)
            {
                DetectAndConnectSingleDevice(name, connectContext);
            }
        }

        public void DetectAndConnectDevicesExperiment()
        {
            // A null or non-IStrings result ends the method before any connect attempt is made.
            object deviceList = GetDeviceListByAttribute(Device.DevAttrib.DA_ONLINE_ENABLED_NOT_SUPERVISED);
            IStrings nameList = deviceList as IStrings;
            if (nameList == null)
            {
                return;
            }
            //differ ng and non-ng platforms
            IStrings ngNames = new StringsClass();
            IStrings nonNgNames = new StringsClass();
            foreach (string name in nameList)
            {
                if (PlatformHelper.IsPlatformExtensionNG(platformAccess.GetPlatform(name)))
                {
                    ngNames.Add(name);
                    continue;
                }
                else
                {

                    nonNgNames.Add(name);
                }
            }
            // Each IStrings is passed back through the object overload, which unwraps it again.
            // Both groups use the default connect context, not a manual one.
            DetectAndConnectDevices(ngNames, ConnectContext.ConnectContextDefault);
            DetectAndConnectDevices(nonNgNames, ConnectContext.ConnectContextDefault);
        }

        /// <summary>
        /// Connects a single enabled platform. If that leaves it unconnected, the method asks the
        /// platform-type seeker whether a device is available and tries once more. If the seeker
        /// finds nothing during a top-level application sequence, it stops the sequence from
        /// continuing. Names that do not resolve, platforms that are not IBasePlatform, and
        /// disabled platforms are ignored.
        /// </summary>
        public void DetectAndConnectSingleDevice(string platformExperimentName, ConnectContext connectContext)
        {
            IPlatformObject platform = platformAccess.GetPlatform(platformExperimentName);
            if (platform != null)
            {
                IBasePlatform basePlatform = platform as IBasePlatform;
                if (basePlatform != null && PlatformHelper.IsPlatformEnabled(platform))
                {
                    // The seeker may be null for a platform type that has none. The code below
                    // then skips the seeker step entirely.
                    IPlatformSeeker platformSeeker = PlatformHelper.GetSeeker((int)platform.ProvidedPlatformType);
                    // The connection state is captured before the first attempt, so the final
                    // branch can tell a platform that was just connected from one that was already
                    // connected.
                    bool isPlatformConnected = PlatformHelper.IsPlatformConnected(platform);

                    // Fake and FakeBusConnected platforms skip the first connect attempt. If they
                    // are not connected, they go straight to the seeker path.
                    if (platform.ProvidedPlatformType != PfmPlatformType.Fake && platform.ProvidedPlatformType != PfmPlatformType.FakeBusConnected)
                    {
                        PlatformHelper.ConnectPlatform(platform, FeatureManager, connectContext);
                    }

                    if (!PlatformHelper.IsPlatformConnected(platform))
                    {
                        if (platformSeeker != null)
                        {
                            //Call platform seeker to check if there is a device available
                            object avlInfo = platformSeeker.ApplyPlatformAssignment(null, platform);
                            // A non-null assignment result from the seeker counts as "device
                            // available" and triggers a second connect attempt with the same
                            // context.
                            if (avlInfo != null)
                            {
                                PlatformHelper.ConnectPlatform(platform, FeatureManager, connectContext);
                            }
                            else
                            {
                                //Beware of modifying the configuration if we are in a sequence. The coordinator does not support this case.
                                ISequenceController scm = TypeFactoryHelper.ServiceProvider.GetService(typeof(ISequenceController).GUID) as ISequenceController;
                                // All four conditions must hold: the service exists, there is a
                                // current context, that context has no parent, and it is an
                                // Application sequence. Nested or other sequence types keep
                                // running.
                                if ((scm != null) && (scm.CurrentContext != null) && (scm.CurrentContext.Parent == null) && (SequenceTypes.Application == scm.CurrentContext.SequenceType))
                                {
                                    //This will cause that the measurement will NOT be started due to an error in the calibration/measurement preparation
                                    scm.CurrentContext.ContinueSequence = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        //Platform seeker configuration may not exist. Hence, platform seeker will not be able to determine if the moved device is existing.
                        //Thats why we have to check if the platform itself cannot find the device to remove it from pfm configuration. 
                        if (!isPlatformConnected && (platformSeeker == null) && PlatformHelper.IsForgottenPlatform(platform))
                        {
                            PlatformHelper.AddForgottenPlatformObject(platform);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null argument produces an invalid-argument message when a handler exists. A non-null
        /// argument that is not IStrings is ignored without a message.
        /// </summary>
        public void DisconnectDevices(object punkDeviceNames)
        {
            if (punkDeviceNames == null)
            {
                if (this.msgHandler != null)
                {
                    IDS_INVALID_ARG msg = new IDS_INVALID_ARG("DisconnectDevices", "punkDeviceNames");
                    this.msgHandler.SubmitChildMessage(msg.MessageCode, msg.Severity, msg.DialogFormat, msg.Parameters, null, null);
                }
                return;
            }
            IStrings deviceNameList = punkDeviceNames as IStrings;
            if (deviceNameList != null)
            {
                foreach( string deviceName in deviceNameList)
                {
                    DisconnectSingleDevice(deviceName);
                }
            }
        }

        public void DisconnectSingleDevice(string platformExperimentName)
        {
            // Platforms that do not resolve, or that are not IBasePlatform, are skipped without
            // any message.
            IBasePlatform platform = platformAccess.GetPlatform(platformExperimentName) as IBasePlatform;
            if(platform != null)
            {
                platform.Disconnect();
            }
        }

        /// <summary>
        /// Unknown device names map to stack 0. A caller cannot tell an unknown device from one
        /// that is actually stored with stack 0.
        /// </summary>
        public int GetStackForDevice(string sbstrDeviceName)
        {
            if (deviceToStack.ContainsKey(sbstrDeviceName))
            {
                return deviceToStack[sbstrDeviceName];
            }
            return 0;
        }

        /// <summary>
        /// Non-IStrings input is ignored. Otherwise the names go to the array overload along with
        /// the start time and raster name, unchanged.
        /// </summary>
        public void PostStartMeasurement(object punkDeviceNames, object svaStartTime, string sbstrRaster)
        {
            IStrings nameList = punkDeviceNames as IStrings;
            if (nameList != null)
            {
                PostStartMeasurement(nameList.ToArray(), svaStartTime, sbstrRaster);
            }
        }

        /// <summary>
        /// Each name is cast to IPlatformMeasurement first and then gated by
        /// CanStartMeasurementOnPlatform. Names that fail either check are skipped, and the rest
        /// still receive the call.
        /// </summary>
        public void PostStartMeasurement(string[] deviceNames, object svaStartTime, string sbstrRaster)
        {
            foreach (string name in deviceNames)
            {
                IPlatformMeasurement platform = platformAccess.GetPlatform(name) as IPlatformMeasurement;
                if (platform != null)
                {
                    if (PlatformHelper.CanStartMeasurementOnPlatform(platform as IPlatformObject))
                    {
                        platform.PostStartMeasurement(svaStartTime, sbstrRaster);
                    }
                }
            }
        }

        public void PostStartMeasurementExperiment(object svaStartTime, string sbstrRaster)
        {
            // Uses the same DA_ONLINE_ENABLED list as PreStartMeasurementExperiment, so both
            // phases reach the same platforms as long as the attribute results have not changed in
            // between.
            object deviceList = GetDeviceListByAttribute(Device.DevAttrib.DA_ONLINE_ENABLED);
            PostStartMeasurement(deviceList, svaStartTime, sbstrRaster);
        }

        public void PreStartMeasurement(object punkDeviceNames, string sbstrRaster)
        {
            IStrings nameList = punkDeviceNames as IStrings;
            if (nameList != null)
            {
                string[] namesArray = nameList.ToArray();
                PreStartMeasurement(namesArray, sbstrRaster);
            }
        }


        /// <summary>
        /// This checks resolution and CanStartMeasurementOnPlatform before testing for
        /// IPlatformMeasurement. That is the reverse of the order used in PostStartMeasurement, but
        /// it gives the same result per name.
        /// </summary>
        public void PreStartMeasurement(string[] deviceNames, string sbstrRaster)
        {
            foreach (string name in deviceNames)
            {
                IPlatformObject platform = platformAccess.GetPlatform(name);
                if (platform != null)
                {
                    if (PlatformHelper.CanStartMeasurementOnPlatform(platform))
                    {
                        IPlatformMeasurement measPlatform = platform as IPlatformMeasurement;
                        if (measPlatform != null)
                        {
                            measPlatform.PreStartMeasurement(sbstrRaster);
                        }
                    }
                }
            }
        }

        public void PreStartMeasurementExperiment(string sbstrRaster)
        {
            object deviceList = GetDeviceListByAttribute(Device.DevAttrib.DA_ONLINE_ENABLED);
            PreStartMeasurement(deviceList, sbstrRaster);
        }

        /// <summary>
        /// Non-IStrings input is ignored. Each name is prepared in list order through
        /// PrepareSingleDevice.
        /// </summary>
        public void PrepareDevices(object punkDeviceNames)
        {
            IStrings deviceNameList = punkDeviceNames as IStrings;
            if (deviceNameList != null)
            {
                foreach (string deviceName in deviceNameList)
                {
                    PrepareSingleDevice(deviceName);
                }
            }
        }

        public void PrepareSingleDevice(string sbstrDeviceName)
        {
            // Only platforms implementing IPrepareCalibrationMeasurement are prepared. Other
            // platforms and unknown names are skipped.
            IPrepareCalibrationMeasurement platform = platformAccess.GetPlatform(sbstrDeviceName) as IPrepareCalibrationMeasurement;
            if (platform != null)
            {
                platform.PreparePlatform();
            }
        }
        public void StartMeasurement(object punkDeviceNames, string bstrRasterName)
        {
            IStrings affectedPlatforms = punkDeviceNames as IStrings;
            if (affectedPlatforms != null)
            {
                StartMeasurement(affectedPlatforms.ToArray(), bstrRasterName);
            }
        }
        /// <summary>
        /// Starts the measurement on the given devices
        /// </summary>
        /// <param name="deviceNames">collection of device names to start measurement on</param>
        /// <param name="bstrRasterName">the raster name</param>
        public void StartMeasurement(string[] deviceNames, string bstrRasterName)
        {
            foreach (string name in deviceNames)
            {
                // The gate is checked by name before the platform is looked up. A name that passes
                // but does not resolve to IPlatformMeasurement is still skipped.
                if (PlatformHelper.CanStartMeasurementOnPlatform(name))
                {
                    IPlatformMeasurement platform = platformAccess.GetPlatform(name) as IPlatformMeasurement;
                    if (platform != null)
                    {
                        platform.StartMeasurement(bstrRasterName);
                    }
                }
            }
        }

        public void StartMeasurementExperiment(string sbstrRasterName)
        {
            // The first list is built only to fill the implicit sync group, and its return value
            // is discarded. Measurement then starts on a second, separately queried list of
            // online-enabled devices.
            object deviceList = GetDeviceListByAttribute(Device.DevAttrib.DA_ONLINE_NOT_SUPERVISED);
            //fill platform implicit sync group with platforms (if exist)
            getValidPlatformsForSyncgroup(deviceList);

            deviceList = GetDeviceListByAttribute(Device.DevAttrib.DA_ONLINE_ENABLED);
            StartMeasurement(deviceList, sbstrRasterName);
        }
        public void StopMeasurement(object punkDeviceNames, string bstrRasterName)
        {
            IStrings deviceNameList = punkDeviceNames as IStrings;
            if ( deviceNameList != null)
            {
                StopMeasurement(deviceNameList.ToArray(), bstrRasterName);
            }
        }
        /// <summary>
        /// All stop calls run inside a message context built from IDS_STOP_MEASUREMENT. The using
        /// block disposes that context after the loop, even when a stop call throws.
        /// </summary>
        private void StopMeasurement(string[] affectedPlatforms, string rasterName)
        {
            using (MessageWrapper.CreateLazyContext(new IDS_STOP_MEASUREMENT()))
            {
                foreach (string name in affectedPlatforms)
                {
                    IPlatformMeasurement platform = platformAccess.GetPlatform(name) as IPlatformMeasurement;
                    if (platform != null)
                    {
                        // Stopping is gated by CanStopMeasurementOnPlatform, a different check
                        // from the start gate. A platform can therefore be stoppable without being
                        // startable.
                        if (PlatformHelper.CanStopMeasurementOnPlatform(platform as IPlatformObject))
                        {
                            platform.StopMeasurement(rasterName);
                        }
                    }
                }
            }
        }
        public void StopMeasurementExperiment(string sbstrRasterName)
        {
            // Stop uses the not-supervised attribute, whereas StartMeasurementExperiment starts
            // the DA_ONLINE_ENABLED list.
            object deviceList = GetDeviceListByAttribute(Device.DevAttrib.DA_ONLINE_ENABLED_NOT_SUPERVISED);
            StopMeasurement(deviceList, sbstrRasterName);
        }
        /// <summary>
        /// Accepts either a platform object or a _Device. In both cases only enabled devices are
        /// added to measuredDevices, the list that FetchData walks. The platform's experiment name
        /// or the device name is what gets stored.
        /// </summary>
        public void AddDeviceInListOfMeasuredDevices(object pdisdeDevice)
        {
            IPlatformObject pobjPlatData = pdisdeDevice as IPlatformObject;
            if (pobjPlatData != null)
            {
                if (PlatformHelper.IsPlatformEnabled(pobjPlatData))
                {
                    this.measuredDevices.Add(pobjPlatData.PoExperimentName);
                }
            }
            else
            {
                // This fallback runs only when the argument is not an IPlatformObject. An argument
                // that is neither type adds nothing.
                _Device pDisDeData;
                pDisDeData = pdisdeDevice as _Device;
                if (pDisDeData != null)
                {
                    if (PlatformHelper.IsDeviceEnabled(pDisDeData))
                    {
                        this.measuredDevices.Add(pDisDeData.DeviceName);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a visible experiment platform and returns its PoInternalInterfaces object, not
        /// the platform itself. It returns null on failure, after CreateDevices has already
        /// reported the error.
        /// </summary>
        public object CreateDevice(int lObjectType)
        {
            IPlatformObject experimentPlatform = CreateDevices(lObjectType, false);
            return (experimentPlatform == null) ? null : experimentPlatform.PoInternalInterfaces;
        }
        /// <summary>
        /// quietly selects hidden creation with a null name; otherwise the platform is created
        /// normally. A null result is reported as IDS_CREATE_DEVICE_FAILED when a message handler
        /// exists, and null is returned.
        /// </summary>
        private IPlatformObject CreateDevices(int lObjectType, bool quietly)
        {
            IPlatformObject createdPlatformObject = null;
            // The caller's object type code is converted to a platform type first. Both creation
            // paths take that converted type, not the raw code.
            int intPlatformType = (int)PlatformObjectTypeConverter.GetPlatformType(lObjectType);
            if (quietly)
            {
                createdPlatformObject = ((IAddPlatformProviderInternal)platformAccess).CreateHiddenExperimentPlatform((PfmPlatformType)intPlatformType, null);
            }
            else
            {
                createdPlatformObject = ((IAddPlatformProviderInternal)platformAccess).CreateExperimentPlatform((PfmPlatformType)intPlatformType);
            }
            if (createdPlatformObject == null)
            {
                if (this.msgHandler != null)
                {
                    IDS_CREATE_DEVICE_FAILED msg = new IDS_CREATE_DEVICE_FAILED();
                    this.msgHandler.SubmitChildMessage(msg.MessageCode, msg.Severity, msg.DialogFormat, msg.Parameters, null, null);
                }
            }
            return createdPlatformObject;
        }

        /// <summary>
        /// Same as CreateDevicesFromStream, except that new platforms are created hidden under the
        /// names stored in the stream.
        /// </summary>
        public object CreateDevicesFromStreamQuietly(object pStream)
        {
            return CreateDevicesFromStreamFunc( pStream, true );
        }

        public object CreateDevicesFromStream(object pStream)
        {
            return CreateDevicesFromStreamFunc( pStream, false );
        }

        /// <summary>
        /// Reads a "DeviceFactory" section from the stream. For each named subsection, it reuses or
        /// creates a platform from the stored DeviceName and DeviceType and collects it in the
        /// returned list. A null stream returns null. A stream that is not IDSSerializeExt, or has
        /// no such section, returns an empty list.
        /// </summary>
        private object CreateDevicesFromStreamFunc(object pStream, bool quietly )
        {
            IUnknowns platformObjectList = new UnknownsClass();
            if ((platformObjectList == null) || (pStream == null))
                return null;
            {
                IDSSerializeExt serAccess = pStream as IDSSerializeExt;
                if (serAccess != null)
                {
                    object objValue;
                    string strKey;
                    string strSearchSectionName = "DeviceFactory";
                    // Whether the section opened is judged by comparing SectionName with the
                    // requested name, ignoring case, rather than by a return value.
                    serAccess.OpenSection( ref strSearchSectionName );
                    /* Does the section exist? */
                    if( string.Compare( serAccess.SectionName, strSearchSectionName, true ) == 0 && 0 < strSearchSectionName.Length)
                    {
                        /* iterate platform devices */
                        bool eofReached = false;
                        // Loops over subsections until OpenSection fails to open one. For example,
                        // a DeviceFactory with two device subsections yields two list entries, and
                        // the third open ends the loop.
                        do
                        {
                            // A null name is passed by reference. The loop continues only if
                            // OpenSection writes back a non-empty name that matches SectionName.
                            strSearchSectionName = null;
                            serAccess.OpenSection( ref strSearchSectionName );
                            if( string.Compare( serAccess.SectionName, strSearchSectionName, true ) == 0
                                && strSearchSectionName != null && 0 < strSearchSectionName.Length )
                            {
                                /* Get platform name and type */
                                objValue = string.Empty;
                                strKey = "DeviceName";
                                serAccess.ReadData( ref strKey, out objValue );
                                object objPlatformTypeValue = string.Empty;
                                strKey = "DeviceType";
                                serAccess.ReadData( ref strKey, out objPlatformTypeValue );
                                // The subsection is closed whether or not both values are
                                // present.
                                if( objValue != null && objPlatformTypeValue != null )
                                {
                                    // Only a string DeviceName is used. A subsection with any
                                    // other value type contributes nothing but is still closed.
                                    if( typeof( string ) == objValue.GetType() )
                                    {
                                        /* if the platform is already existing use it's name parameter for creation
                                            * otherwise the method CreateExperimentPlatform automatically appends 
                                            * a character representation of the platform type to the device name */
                                        IPlatformObject platformObj = platformAccess.GetPlatform( (string)objValue );
                                        // An existing platform with this name is reused as it is,
                                        // and DeviceType is then ignored.
                                        if (platformObj == null)
                                        {
                                            // DeviceType must be stored as a boxed long. The
                                            // (long) unboxing throws InvalidCastException for any
                                            // other boxed type.
                                            long longObjPlatformType = PlatformObjectTypeConverter.GetPlatformType( (long)objPlatformTypeValue );
                                            if( quietly )
                                            {
                                                // Quiet mode creates the hidden platform directly
                                                // under the stored name, so no rename step is
                                                // needed.
                                                platformObj = ((IAddPlatformProviderInternal)platformAccess).CreateHiddenExperimentPlatform( (PfmPlatformType)longObjPlatformType, (string)objValue );
                                            }
                                            else
                                            {
                                                // Normal creation picks its own name first. The
                                                // rename below then applies the stream's DeviceName
                                                // to the new platform.
                                                platformObj = ((IAddPlatformProviderInternal)platformAccess).CreateExperimentPlatform( (PfmPlatformType)longObjPlatformType );
                                                if( platformObj != null)
                                                {
                                                    /* rename for default parameters */
                                                    ((IAddPlatformProviderInternal)platformAccess).InternalRenamePlatform( platformObj, (string)objValue );
                                                }
                                            }
                                        }
                                        // Creation failures are dropped silently here. No
                                        // IDS_CREATE_DEVICE_FAILED message is sent, unlike
                                        // CreateDevices.
                                        if( platformObj != null )
                                        {
                                            platformObjectList.Add( platformObj );
                                        }
                                    }
                                }
                                serAccess.CloseSection();
                            }
                            else
                            {
                                // A failed subsection open has nothing to close. Only the outer
                                // DeviceFactory section is closed after the loop.
                                eofReached = true;
                            }
                        }
                        while( !eofReached );
                        // Closes the DeviceFactory section that was opened before the loop.
                        serAccess.CloseSection();
                    }
                }
            }
            
            return platformObjectList;
        }

        /// <summary>
        /// Remove the specified device from platform configuration
        /// </summary>
        /// <param name="bstrDeviceName">The experiment name of the platform</param>
        public void DestroyDevice(string bstrDeviceName)
        {
            // Destruction is requested only if the name resolves to a platform. Unknown names are
            // a silent no-op.
            IPlatformObject platform = platformAccess.GetPlatform(bstrDeviceName);
            if (platform != null)
            {
                platform = null;
                ((IAddPlatformProviderInternal)platformAccess).DestroyExperimentPlatform(bstrDeviceName);
            }
        }

       
        /// <summary>
        /// Only the first parameter is used, and it must be non-null because GetType is called on
        /// it. A non-string value does nothing. Parameters two to four are never read or written.
        /// </summary>
        public void DetectDevice(ref object pvaParameter1, ref object pvaParameter2, ref object pvaParameter3, ref object pvaParameter4)
        {
            if (typeof(string) == pvaParameter1.GetType())
            {
                string sbstrDeviceName = pvaParameter1 as string;
                // Detection uses the manual connect context. The device is then prepared by name
                // right after the connect attempt, whatever its outcome.
                DetectAndConnectSingleDevice(sbstrDeviceName, ConnectContext.ConnectContextManual);
                PrepareSingleDevice(sbstrDeviceName);
            }
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public object DeviceGroups
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Treats the two lists as parallel: entry i of punkCommands is the command for device i.
        /// Non-matching list types are reported as invalid arguments when a handler exists, and
        /// then the method returns.
        /// </summary>
        public void ExecuteCommands(object punkDeviceNames, object punkCommands)
        {
            IStrings deviceNames = punkDeviceNames as IStrings;
            if (deviceNames == null)
            {
                if (msgHandler != null)
                {
                    IDS_INVALID_ARG msg = new IDS_INVALID_ARG("ExecuteCommands", "punkDeviceNames");
                    msgHandler.SubmitChildMessage(msg.MessageCode, msg.Severity, msg.DialogFormat, msg.Parameters, null, null);
                }
                return;
            }
            ILongs commands = punkCommands as ILongs;
            if (commands == null)
            {
                if (msgHandler != null)
                {
                    IDS_INVALID_ARG msg = new IDS_INVALID_ARG("ExecuteCommands", "punkCommands");
                    msgHandler.SubmitChildMessage(msg.MessageCode, msg.Severity, msg.DialogFormat, msg.Parameters, null, null);
                }
                return;
            }


            // The loop is bounded by the device count, so the command list needs at least that
            // many entries. For example, names [A, B] with commands [2, 1] make A download and B
            // upload.
            for (int index = 0; index < deviceNames.Count; index++)
            {
                string deviceName = deviceNames.Item(index);
                int command = commands.Item(index);
                IPlatformObject platformObject = platformAccess.GetPlatform(deviceName);
                if (platformObject == null)
                {
                    continue;
                }
                // Command 1 uploads and command 2 downloads, each only on IPlatformCalibration
                // platforms. Any other value is ignored.
                switch (command)
                {
                    case 1: //upload
                        IPlatformCalibration calibApp = platformObject as IPlatformCalibration;
                        if (calibApp != null)
                        {
                            calibApp.Upload();
                        }
                        break;
                    case 2: //download
                        IPlatformCalibration calibAppDown = platformObject as IPlatformCalibration;
                        if (calibAppDown != null)
                        {
                            calibAppDown.Download();
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Querys the specified devices for measured data. You have to call
        /// this method explicitly if you use an external 
        /// interrupt transmitting data.
        /// </summary>
        public void FetchData()
        {
            // Walks measuredDevices in order and fetches data only from names that pass
            // CanStartMeasurementOnPlatform and resolve to IPlatformMeasurement.
            for (int index = 0; index < measuredDevices.Count; index++)
            {
                string platformExperimentName = measuredDevices[index];
                if (PlatformHelper.CanStartMeasurementOnPlatform(platformExperimentName))
                {
                    IPlatformMeasurement measurementApp = platformAccess.GetPlatform(platformExperimentName) as IPlatformMeasurement;
                    if (measurementApp != null)
                    {
                        measurementApp.FetchData();
                        measurementApp = null;
                    }
                }
            }
        }
        /// <summary>
        /// A unit counts as online only when its communication state is a boxed int equal to
        /// Online; a null state counts as not online.
        /// </summary>
        private static bool PlatformIsOnline(IPlatformObject platform)
        {
            bool online = false;
            if (platform != null)
            {
                IDeviceState deviceState = platform.PoInternalInterfaces as IDeviceState;
                if (deviceState != null)
                {
                    object curState;
                    deviceState.GetState((int)DeviceStateNameIndices.DeviceStateNameComm, out curState);
                    // The state must be a boxed int equal to DeviceStateCommOnline. Platforms
                    // without IDeviceState also fall through as not online.
                    online = (null != curState) && (curState.GetType() == typeof(int))
                        && ((int)DeviceStateCommIndexNames.DeviceStateCommOnline == (int)curState);
                }
            }
            return online;
        }
        /// <summary>
        /// Returns a list of all devices having the specified attribute.
        /// </summary>
        /// <param name="lAttribute"></param>        
        public object GetDeviceListByAttribute(int lAttribute)
        {
            // Picks a source set of platforms based on the attribute, then filters it by device
            // state and returns the matching experiment names as IStrings. Platforms without
            // IDeviceState never match.
            IDictionary<string, IPlatformObject> platformContainer = new Dictionary<string, IPlatformObject>();
            IStrings matchingPlatforms = new StringsClass();
            if (matchingPlatforms == null)
            {
                return null;
            }
            // Codes 0 to 5, and any unlisted code, use every platform object from pomAccess. Codes
            // 6 to 12 use only the unsupervised platforms from platformAccess.
            switch (lAttribute)
            {
                case 0://all         
                case 1://online    
                case 2://standby       
                case 3://error         
                case 4://has HEX file
                case 5://has MAP file
                    platformContainer = pomAccess.GetPlatformObjects() as IDictionary<string, IPlatformObject>;
                    break;
                case 6:  //online and not supervised, UC: workspace expander path 
                case 7://online and has status standby    
                case 8:  //online and has status error    
                case 9://not online and has HEX file    
                case 10://not online and has MAP file ||not online and has MAP file  , UC:workspace expander path
                case 11://online and enabled and not supervised
                case 12://online and enabled
                    // The platforms are copied into a List before iteration, and then keyed by
                    // experiment name. Dictionary.Add throws ArgumentException if two platforms
                    // share a name.
                    foreach (IPlatformObject platformObj in new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.UnSupervised)))
                   {
                        platformContainer.Add(platformObj.PoExperimentName, platformObj);
                   }
                    break;
                default:
                    platformContainer = pomAccess.GetPlatformObjects() as IDictionary<string, IPlatformObject>;
                    break;
            }

            foreach (string platformExperimentName in platformContainer.Keys)
            {
                IPlatformObject platform = platformContainer[platformExperimentName];
                if (platform != null)
                {
                    IDeviceState deviceState = platform.PoInternalInterfaces as IDeviceState;
                    if (deviceState != null)
                    {
                        object curState;
                        // For example, with code 12 and three unsupervised platforms, two of them
                        // with activity state Enabled, the result holds those two names.
                        switch (lAttribute)
                        { 
                            // Codes 0 and 11 add every platform that exposes IDeviceState, with no
                            // further state check.
                            case 0: //all
                            case 11: //online and enabled and not supervised
                                matchingPlatforms.Add(platformExperimentName);
                                break;
                            case 12: //online and enabled
                                deviceState.GetState((int)DeviceStateNameIndices.DeviceStateNameActivity, out curState);
                                if ((null != curState)
                                    &&(typeof(int) == curState.GetType())
                                    && ((int)DeviceStateActivityIndexNames.DeviceStateActivityEnabled == (int)curState))
                                {
                                    matchingPlatforms.Add(platformExperimentName);
                                }
                                break;

                            case 3: //error
                            case 8://online and has status error
                                // Both the error state and the lost-connection state count as a
                                // match for codes 3 and 8.
                                deviceState.GetState((int)DeviceStateNameIndices.DeviceStateNameComm, out curState);
                                if ((null != curState)
                                    && (curState.GetType() == typeof(int))
                                    && ((Int32)DeviceStateCommIndexNames.DeviceStateCommError == (int)curState || (Int32)DeviceStateCommIndexNames.DeviceStateCommLostConnection == (int)curState))
                                {
                                    matchingPlatforms.Add(platformExperimentName);
                                }
                                break;

                            case 1://online
                            case 6://online and not supervised
                                if (PlatformIsOnline(platform))
                                {
                                    matchingPlatforms.Add(platformExperimentName);
                                }
                                break;
                                
                            case 4://has HEX file
                            case 9://not online and has HEX file
                                // The hex and map cases read their state by a literal index and
                                // compare it with a literal value. The same test applies whether
                                // code 4/9 or 5/10 was passed.
                                deviceState.GetState(1 /*hex state*/, out curState);    
                                if ((null != curState)
                                    && (curState.GetType() == typeof(int)) 
                                    && (4 == (int)curState))
                                {
                                    matchingPlatforms.Add(platformExperimentName);
                                }
                                break;
                            
                            case 5://has MAP file
                            case 10://not online and has MAP file
                                deviceState.GetState(2 /*map state*/, out curState);
                                if ((null != curState)
                                    && (curState.GetType() == typeof(int)) 
                                    && (65536 == (int)curState))
                                {
                                    matchingPlatforms.Add(platformExperimentName);
                                }
                                break;

                            case 2:
                            case 7://online and has status standby
                                deviceState.GetState((int)DeviceStateNameIndices.DeviceStateNameComm, out curState);
                                if ((null != curState)
                                    && (curState.GetType() == typeof(int))
                                    && ((Int32)DeviceStateCommIndexNames.DeviceStateCommOnlineStandby == (int)curState)) 
                                {
                                    matchingPlatforms.Add(platformExperimentName);
                                }
                                break;
                            // An unlisted code returns null at the first platform that exposes
                            // IDeviceState. If no platform has one, the empty list is returned
                            // instead.
                            default:
                                return null;
                        }
                    }
                }
            }
            return matchingPlatforms;
        }


        /// <summary>
        /// Returns a list of device names that will be supported by the
        /// experiment environment. 
        /// </summary>
        public object GetDeviceNameArray()
        {
            // Returns the display names as a List of strings boxed as object. If no
            // IPlatformNameProvider service is available, the list is empty.
            List<string> deviceList = new List<string>();
            IPlatformNameProvider provider = ServiceProviderAccess.GetType<IPlatformNameProvider>();
            if (provider != null)
            {
                foreach (object name in provider.PlatformDisplayNamesExceptParents)
                {
                    deviceList.Add(name.ToString());
                }
            }
            return deviceList;
        }

        /// <summary>
        /// Returns a device's ID. 
        /// </summary>
        public int GetIdbyName(string bstrDeviceName)
        {
            // Returns -1 when the name does not resolve or the platform's internal interfaces are
            // not a _Device.
            IPlatformObject platform = platformAccess.GetPlatform(bstrDeviceName);
            if (platform != null)
            {
                _Device device = platform.PoInternalInterfaces as _Device;
                if (device != null)
                {
                    int id = device.DeviceId;
                    device = null;
                    return id;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the device's name. 
        /// </summary>
        public string GetNameById(int lDeviceId)
        {
            // A linear search over a snapshot of all platforms. The first platform whose _Device
            // id matches wins, and an empty string means no match.
            foreach (IPlatformObject platform in new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.AllPlaftorms)))
            {
                _Device device = platform.PoInternalInterfaces as _Device;
                if (device != null)
                {
                    if (device.DeviceId == lDeviceId)
                    {
                        return platform.PoExperimentName;
                    }
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Returns all supported [Possible] devices with the corresponding
        /// descriptions and types.
        /// </summary>
        /// <remarks>
        /// In this case possible means that we know the devices (e.g. by looking at the
        /// ini-files), but we don't know if the currently are connected.
        /// </remarks>
        public object GetRegisteredDevices(out object pvarDeviceDescr,
                                            out object pvarDeviceTypes,
                                            out object pvarDeviceFlags)
        {
            // put device descriptions and types into pvarDeviceDescr,pvarDeviceTypes
            IDictionary<PfmPlatformType, string[]> supportedPlatforms = FeatureManager.SupportedPlatforms as IDictionary<PfmPlatformType, string[]>;
            // Fills two arrays in the dictionary's key order, using the second entry of each
            // string array as the description. When a type has no device type (-1), its slot keeps
            // 0 and null, but the index still advances.
            int[] deviceTypeArray = new int[supportedPlatforms.Count];
            string[] deviceDescrArray = new string[supportedPlatforms.Count];
            int index = 0;
            foreach (PfmPlatformType type in supportedPlatforms.Keys)
            {
                long deviceType = PlatformObjectTypeConverter.GetDeviceType((int)type);
                if (-1 != deviceType)
                {
                    deviceTypeArray[index] = (int)deviceType;
                    deviceDescrArray[index] = supportedPlatforms[type][1];
                }
                index++;
            }

            // The flags are always null and the return value is null; callers get their data only
            // through the two arrays.
            pvarDeviceDescr = deviceDescrArray;
            pvarDeviceTypes = deviceTypeArray;
            pvarDeviceFlags = null;
            return null;
        }

    }
}
