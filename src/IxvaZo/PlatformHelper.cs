using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using torneTec.Common.ComBase;
using torneTec.Common.DataTypes;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandler.MessageWrapper;
using torneTec.Common.ServiceProviderInterfaces;
using torneTec.ControlDesk.Devices.Application;
using torneTec.ControlDesk.Devices.Calibration;
using torneTec.ControlDesk.Devices.Connect;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Assignment;
using torneTec.InterfaceDefinitions.PlatformManagement.Dialogs;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.InterfaceDefinitions.PlatformManagement.UI;
using torneTec.LegacyVarDescInterfaces;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages;
using torneTec.PlatformManagement.Foundation.Utils;
using torneTec.PlatformObjects.ControlDeskPlatform;
using torneTec.ProjectExperimentInternalLib5;
using IPlatformBase = torneTec.InterfaceDefinitions.PlatformManagement.Internal.IBasePlatform;
using IPlatformGroup = torneTec.InterfaceDefinitions.PlatformManagement.Internal.IPlatformGroup;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    /// <summary>
    /// This class is a helper class for the platform.
    /// </summary>
    public static class PlatformHelper
    {
        private const long SeekerObjectType = 1L;

        private const int MonitoringOnlineRecordingReady = 256;
        private const int MonitoringOnlineRecorderFixReady = 512;
        private const int MonitoringDisabledOnlineRecorderFixReady = 1280;

        /// <summary>
        /// Checks if a platform satisfies a certain predicate.
        /// </summary>
        /// <param name="platform">the platform to check</param>
        /// <param name="func">the predicate</param>
        /// <returns>true if platform satisfies the predicate or otherwise false</returns>
        public static bool IsPlatformIn(IPlatformObject platform, Predicate<IPlatformObject> func)
        {
            return func(platform);
        }

        /// <summary>
        /// Gets the platform object associated with the specified
        /// platform name from the IExperimentPlatformAccess.
        /// </summary>
        /// <param name="platformExperimentName">The platform name.</param>
        /// <returns>IPlatformObject</returns>
        public static IPlatformObject GetPlatformObject(string platformExperimentName)
        {
            IPlatformObject po = null;

            if (ServiceProviderHelper.ServiceProvider.GetService(typeof(IExperimentPlatformAccess).GUID) is IExperimentPlatformAccess service)
            {
                po = service.GetPlatform(platformExperimentName);
            }

            return po;
        }

        /// <summary>
        /// Determines wether a platform can be enabled manually
        /// </summary>
        /// <param name="po">The platform object.</param>
        /// <returns>true if platform enable property is editable, otherwise false</returns>
        public static bool IsPlatformEnableEditable(IPlatformObject po)
        {
            var result = false;

            if (IsConfigurationAllowed())
            {
                if (po is IEnablePlatformProperty enablePlatformProperty)
                {
                    result = enablePlatformProperty.EnablePlatformEditable;
                }
            }

            return result;
        }

        /// <summary>
        /// Checks if platform configuration is allowed and an error occurred during
        /// its initialisation. In that case the message that is available with the
        /// application domain data is not an empty string.
        /// </summary>
        /// <returns>false if configuration is not allowed</returns>
        private static bool IsConfigurationAllowed()
        {
            // Reads the pair of values stored by IsConfigurePlatformAllowed. Anything missing or
            // malformed counts as allowed; only a stored false in the first slot forbids
            // configuration.
            if (AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") is object[] objects
                && objects.Length == 2
                && objects[0] is bool configurationAllowed
                && objects[1] is string informationMessage
                && !configurationAllowed)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks if the given platform needs synchronization.
        /// </summary>
        /// <param name="platform">The platform to be checked</param>
        /// <returns>true if either platform or all of its children need to be synchronized; false otherwise.</returns>
        public static bool PlatformNeedsSynchronization(IPlatformObject platform)
        {
            if (platform == null)
            {
                return false;
            }

            // Experiment trees and the three simulation and XIL types always need synchronization;
            // null never does.
            return platform is IExperimentTree
                   || platform.ProvidedPlatformType == PfmPlatformType.SimGeneric
                   || platform.ProvidedPlatformType == PfmPlatformType.XilDirect
                   || platform.ProvidedPlatformType == PfmPlatformType.XilApi;
        }

        /// <summary>
        /// returns a IPlatformObject sequence for a given string array of platform names
        /// </summary>
        /// <param name="names">name list of IPlatformObjects</param>
        /// <param name="platformGetter">a lambda which return an IPlatformObject for a given name</param>
        /// <returns>the platforms that were found</returns>
        public static IEnumerable<IPlatformObject> GetPlatforms(IStrings names, Func<string, IPlatformObject> platformGetter)
        {
            return GetPlatforms(names.ToArray(), platformGetter);
        }

        /// <summary>
        /// returns a IPlatformObject sequence for a given array of platform names
        /// </summary>
        /// <param name="names">name list of IPlatformObjects</param>
        /// <param name="platformGetter">a lambda which return an IPlatformObject for a given name</param>
        /// <returns>the platforms that were found</returns>
        public static IEnumerable<IPlatformObject> GetPlatforms(IEnumerable<string> names, Func<string, IPlatformObject> platformGetter)
        {
            var result = new List<IPlatformObject>();

            foreach (var name in names)
            {
                var pObj = platformGetter(name);
                if (pObj != null)
                {
                    result.Add(pObj);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the global selected platform
        /// </summary>
        /// <returns>The global selected platform</returns>
        public static IPlatformObject GetSelectedPlatform()
        {
            IPlatformObject selectedPlatform = null;
            if (TypeFactoryHelper.ServiceProvider.GetService(typeof(ISelectedPlatformProvider).GUID) is ISelectedPlatformProvider selectedPlatformProvider)
            {
                var selectedPlatformName = selectedPlatformProvider.GetSelectedPlatform();
                if (TypeFactoryHelper.ServiceProvider.GetService(typeof(IExperimentPlatformAccess).GUID) is IExperimentPlatformAccess platformAccess)
                {
                    selectedPlatform = platformAccess.GetPlatform(selectedPlatformName);
                }
            }
            return selectedPlatform;
        }

        /// <summary>
        /// Gets the PlatformObject of a platform from the PlatformObjectsManager by its name.
        /// </summary>
        /// <param name="platformName">Name of the platform</param>
        /// <returns>PlatformObject of the platform</returns>
        public static IPlatformObject GetPlatformObjectFromPom(string platformName)
        {
            return TypeFactoryHelper.ServiceProvider.GetService(typeof(IPlatformObjectAccess).GUID) is IPlatformObjectManager pom 
                ? (pom as IPlatformObjectAccess).GetPlatformObject(platformName) 
                : null;
        }

        /// <summary>
        /// Gets the PlatformObject of a platform from the ExperimentPlatformAccess by
        /// its name.
        /// </summary>
        /// <param name="platformName">Name of the platform</param>
        /// <returns>PlatformObject of the platform</returns>
        public static IPlatformObject GetPlatformObjectFromExperiment(string platformName)
        {
            return TypeFactoryHelper.ServiceProvider.GetService(typeof(IExperimentPlatformAccess).GUID) is IExperimentPlatformAccess accessor ? accessor.GetPlatform(platformName) : null;
        }

        /// <summary>
        /// Returns the specified platform seeker.
        /// </summary>
        /// <param name="platformType">The platform type.</param>
        /// <returns>IPlatformSeeker</returns>
        public static IPlatformSeeker GetSeeker(long platformType)
        {
            IPlatformSeeker platformSeeker = null;
            
            if(TypeFactoryHelper.ServiceProvider.GetService(typeof(IPlatformObjectAccess).GUID) is IPlatformObjectAccess pom)
            {
                // Only the first seeker returned is used; with several matches, which one is used
                // depends on the collection's order.
                var seekerList = pom.GetPlatformObjectsByType(SeekerObjectType, platformType);
                if (seekerList.Count > 0)
                {
                    foreach (var seekerObject in seekerList.Values)
                    {
                        platformSeeker = seekerObject as IPlatformSeeker;
                        break;
                    }
                }
            }
            return platformSeeker;
        }

        /// <summary>
        /// Determines wether a platform is connected or not.
        /// </summary>
        /// <param name="platform">The platform</param>
        /// <returns>True if the platform is connected; otherwise false</returns>
        public static bool IsPlatformConnected(IPlatformObject platform)
        {
            if (platform is IPlatformBase platformBase)
            {
                var state = platformBase.GetPlatformState(PlatformStates.Connection);
                return PfmConnectionState.Connected.Equals((PfmConnectionState)state);
            }
            if (platform is IExperimentTree)
            {
                // An experiment tree counts as connected exactly when a platform is assigned to
                // it; it must implement IPlatformAssignment2, or the cast throws.
                var innerPlatform = ((IPlatformAssignment2)platform).AssignedPlatform;
                return innerPlatform != null;
            }
            return false;
        }

        /// <summary>
        /// Determines whether the platform is in online mode or not
        /// </summary>
        /// <param name="platform">familiar with interface definition</param>
        /// <returns>true if the platform is online otherwise false</returns>
        public static bool IsPlatformOnline(IPlatformObject platform)
        {
            // Throws when the platform is not IPlatformBase.
            var platformCalibrationState = ((platform as IPlatformBase).GetPlatformState(PlatformStates.Mode));
            return torneTec.PlatformManagement.Automation.PlatformCalibrationState.OnlineCalibration == (torneTec.PlatformManagement.Automation.PlatformCalibrationState)platformCalibrationState;
        }

        /// <summary>
        /// Disconnects a platform.
        /// </summary>
        /// <param name="platform">The platform to disconnect.</param>
        /// <param name="featureManager">Feature manager.</param>
        public static void DisconnectPlatform(IPlatformObject platform, IFeatureManager featureManager)
        {
            if (platform is IPlatformBase platformBase)
            {
                var state = platformBase.GetPlatformState(PlatformStates.Connection);
                // Module platforms are disconnected whatever their reported connection state.
                if (PfmConnectionState.Connected.Equals((PfmConnectionState)state) || PfmPlatformType.GenericModulePlatform.Equals(platform.ProvidedPlatformType))
                {
                    try
                    {
                        platformBase.Disconnect();
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                    }
                }
                if (featureManager != null)
                {
                    UpdateExperimentDisplayName(platform, featureManager);
                    UpdateExperimentIcons(platform, featureManager);
                }
            }

            // Assignment platforms always lose their assigned platform, even when they are not
            // IPlatformBase.
            if (platform is IPlatformAssignment2)
            {
                ((IPlatformAssignment2)platform).SetAssignedPlatform(null);
            }
        }

        /// <summary>
        /// Connects a platform with updating GUI.
        /// </summary>
        /// <param name="platform">The platform to connect.</param>
        /// <param name="featureManager">Feature manager.</param>
        /// <param name="connectContext">indicates operation connect started by</param>
        public static void ConnectPlatform(IPlatformObject platform, IFeatureManager featureManager, ConnectContext connectContext)
        {
            ConnectPlatform(platform, featureManager, true, connectContext);
        }

        /// <summary>
        /// Connects a platform.
        /// </summary>
        /// <param name="platform">The platform to connect.</param>
        /// <param name="featureManager">Feature manager.</param>
        /// <param name="updateGUI">Flag signaling whether IDisplayNameEx and IStatusEventSink methods shall be invoked.</param>
        /// <param name="connectContext">indicates operation connect started by</param>
        public static void ConnectPlatform(IPlatformObject platform, IFeatureManager featureManager, bool updateGUI, ConnectContext connectContext)
        {
            // A disabled platform is never connected and its tree node is not refreshed.
            if (!IsPlatformEnabled(platform))
            {
                return;
            }

            if (platform is IPlatformBase platformBase)
            {
                var state = platformBase.GetPlatformState(PlatformStates.Connection);
                // Module platforms are connected whatever their reported state; other platforms
                // are connected only when they are disconnected.
                if (PfmConnectionState.Disconnected.Equals((PfmConnectionState)state) || PfmPlatformType.GenericModulePlatform.Equals(platform.ProvidedPlatformType))
                {
                    try
                    {
                        // While an experiment is being activated, a platform that reports connect
                        // as not possible is skipped without an error.
                        if (platform is IConnectCapabilities connectableCapabilities)
                        {
                            if (!IsDuringActivateExperimentConnectNotPossible(connectContext, connectableCapabilities))
                            {
                                platformBase.Connect();
                            }
                        }
                        else
                        {
                            platformBase.Connect();
                        }
                        
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                    }
                    catch (AccessViolationException ex)
                    {
                        torneTec.ExceptionLogger.UnexpectedExceptionLogFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
                    }
                }
                if (featureManager != null)
                {
                    if (updateGUI)
                    {
                        UpdateExperimentDisplayName(platform, featureManager);
                        UpdateExperimentIcons(platform, featureManager);
                    }
                }
            }
        }

        private static bool IsDuringActivateExperimentConnectNotPossible(ConnectContext connectContext, IConnectCapabilities connectCapabilities)
        {
            // Skips only in the ActivateExperiment context; other contexts always attempt the
            // connect.
            return connectCapabilities != null && connectContext == ConnectContext.ActivateExperiment && !connectCapabilities.IsConnectPossible;
        }

        /// <summary>
        /// Checks if a platform by a given name is currently registered.
        /// </summary>
        /// <param name="platformName">The name of the platform.</param>
        /// <returns>True if the platform is already registered; otherwise false.</returns>
        public static bool IsPlatformRegistered(string platformName)
        {
            var isRegistered = false;
            if (!string.IsNullOrEmpty(platformName) && TypeFactoryHelper.ServiceProvider.GetService(typeof(IPlatformObjectAccess).GUID) is IPlatformObjectManager2 pom)
            {
                foreach (IPlatformObject po in pom.GetRegisteredPlatforms(x => true))
                {
                    if (platformName.Equals(po.PoName))
                    {
                        isRegistered = true;
                        break;
                    }
                }
            }
            return isRegistered;
        }

        /// <summary>
        /// Destroys a platform by a given platform name
        /// </summary>
        /// <param name="platformName">The name of the platform</param>
        /// <returns>True on success; otherwise false</returns>
        public static bool DestroyPlatform(string platformName)
        {
            bool isDestroyed = false;
            if(TypeFactoryHelper.ServiceProvider.GetService(typeof(IPlatformObjectAccess).GUID) is IPlatformObjectManager pom)
            {
                isDestroyed = pom.DestroyPlatform(platformName);
            }
            return isDestroyed;
        }

        /// <summary>
        /// Removes all obsolete platform objects from the PlatformObjectsManager.
        /// </summary>
        public static void RemoveObsoletePlatformObjectsFromPom()
        {
            if(TypeFactoryHelper.ServiceProvider.GetService(typeof(IPlatformObjectAccess).GUID) is IPlatformObjectAccessInternal pom)
            {
                pom.RemoveObsoletePlatformObjects();
            }
        }

        /// <summary>
        /// Removes all disconnected platform objects from the PlatformObjectsManager.
        /// </summary>
        public static void RemoveDisconnectedPlatformsFromPom()
        {
            if(TypeFactoryHelper.ServiceProvider.GetService(typeof(IPlatformObjectAccess).GUID) is IPlatformObjectAccessInternal pom)
            {
                pom.RemoveDisconnectedPlatforms();
            }
        }

        /// <summary>
        /// Removes a platform from the PlatformObjectsManager if it is obsolete.
        /// </summary>
        /// <param name="platformName">Name of the platform</param>
        /// <returns>true if removed; otherwise false.</returns>
        public static bool RemoveFromPomIfObsolete(string platformName)
        {
            bool removed = false;
            if(TypeFactoryHelper.ServiceProvider.GetService(typeof(IPlatformObjectAccess).GUID) is IPlatformObjectAccessInternal pom)
            {
                removed = pom.RemoveIfObsolete(platformName);
            }
            return removed;
        }

        /// <summary>
        /// Returns true if the platform is not contained by the pom
        /// and it is not an assigned platform. This indicates that
        /// this platform is an forgotten platform.
        /// </summary>
        /// <param name="platform">Possibly forgotten platform</param>
        /// <returns>Whether this platform is a forgotten one</returns>
        public static bool IsForgottenPlatform(IPlatformObject platform)
        {
            // Without the object access service every platform counts as forgotten.
            var forgottenPlatform = true;
            if(TypeFactoryHelper.ServiceProvider.GetService(typeof(IPlatformObjectAccess).GUID) is IPlatformObjectAccess pom)
            {
                // Assignment platforms are never forgotten, even when they are missing from the
                // object manager.
                forgottenPlatform = pom.GetPlatformObject(platform.PoName) == null && platform is not IPlatformAssignment2;
            }
            return forgottenPlatform;
        }

        /// <summary>
        /// Gets the current icon index for a platform
        /// </summary>
        /// <param name="platform">PlatformObject</param>
        /// <param name="iconOffset">Icon offset of the feature provider</param>
        /// <returns>Current icon index</returns>
        public static int GetIcon(IPlatformObject platform, int iconOffset)
        {

            // -1 is returned when the platform does not expose INavigatorNodes.
            var icon = -1;
            if (platform.PoInternalInterfaces is INavigatorNodes nodes)
            {
                nodes.GetNodeTreeIcon("Device", out int iconIndex);
                // The node icon index is shifted by the provider's offset. For example, index 3
                // with offset 20 gives 20 + 3 = 23.
                icon = iconIndex + iconOffset;
            }
            return icon;
        }

        /// <summary>
        /// Gets the current state overlay icon index for a platform
        /// </summary>
        /// <param name="platform">PlatformObject</param>
        /// <param name="iconOffset">Icon offset of the feature provider</param>
        /// <returns>Icon State Overlay Index</returns>
        public static int GetStateIcon(IPlatformObject platform, int iconOffset)
        {
            var state = -1;
            if (platform.PoInternalInterfaces is INavigatorNodes nodes)
            {
                nodes.GetNodeStateOverlay("Device", out int stateOverlay);
                // Overlay values 5 and 6 map to offset plus 1 and offset plus 2. For example, with
                // an offset of 10, overlay 6 gives 12; every other overlay gives the offset
                // itself.
                if (stateOverlay == 5 || stateOverlay == 6)
                {
                    state = stateOverlay - 4 + iconOffset;
                }
                else
                {
                    state = iconOffset;
                }
            }
            return state;
        }

        /// <summary>
        /// Updates the DisplayName of the navigator element of the specified platform
        /// in the experiment tree.
        /// </summary>
        /// <param name="platform">The platform with name, typeText and boardTypeText as properties</param>
        /// <param name="featureManager">The active feature manager</param>
        public static void UpdateExperimentDisplayName(IPlatformObject platform, IFeatureManager featureManager)
        {
            if (featureManager == null || platform == null || platform is IExperimentTree)
            {
                return;
            }
            if (featureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport) is IProjectExperimentHelper2 helper)
            {
                if (IsPlatformMpMember(platform.PoExperimentName))
                {
                    var navItem = helper.GetCorrespondingMpMemberItem(platform, false);
                    if (navItem != null)
                    {
                        helper.SetNavigatorItemDisplayName(navItem, platform.PoDisplayName);
                    }

                }
                else
                {
                    var navItem = helper.GetCorrespondingPlatformItem(platform, false);
                    if (navItem != null)
                    {
                        var displayName = DisplayNameBuilder.GetExperimentDisplayName(platform, featureManager);
                        helper.SetNavigatorItemDisplayName(navItem, displayName);
                    }

                    if (platform is IPlatformGroup platformGroup)
                    {
                        var mps = platformGroup.GetChildren();
                        foreach (IPlatformObject mp in mps)
                        {
                            UpdateExperimentDisplayName(mp, featureManager);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the Icon of the navigator element of the specified platform
        /// in the experiment tree
        /// </summary>
        /// <param name="platform">The platform with name, typeText and boardTypeText as properties</param>
        /// <param name="featureManager">The active feature manager</param>
        public static void UpdateExperimentIcons(IPlatformObject platform, IFeatureManager featureManager)
        {
            if (featureManager == null || platform == null || platform is IExperimentTree)
            {
                return;
            }
            if (featureManager.GetFeature("PlatformIcons") is IPlatformIconProvider iconProvider)
            {
                var icon = GetIcon(platform, iconProvider.IconOffset);
                var state = GetStateIcon(platform, iconProvider.StateIconOffset);
                if (featureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport) is IProjectExperimentHelper2 helper)
                {
                    if (IsPlatformMpMember(platform.PoExperimentName))
                    {
                        var navItem = helper.GetCorrespondingMpMemberItem(platform, false);
                        if (navItem != null)
                        {
                            helper.SetNavigatorItemIcon(navItem, icon);
                            helper.SetNavigatorItemStateIcon(navItem, state);
                        }
                    }
                    else
                    {
                        var navItem = helper.GetCorrespondingPlatformItem(platform, false);
                        if (navItem != null)
                        {
                            helper.SetNavigatorItemIcon(navItem, icon);
                            helper.SetNavigatorItemStateIcon(navItem, state);
                        }

                        if (platform is IPlatformGroup platformGroup)
                        {
                            var mps = platformGroup.GetChildren();
                            foreach (IPlatformObject mp in mps)
                            {
                                UpdateExperimentIcons(mp, featureManager);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a forgotten platform object back to the PlatformObjectsManager.
        /// </summary>
        /// <param name="platform">The platform</param>
        /// <returns>true on success; otherwise false.</returns>
        public static bool AddForgottenPlatformObject(IPlatformObject platform)
        {
            var res = false;
            if(TypeFactoryHelper.ServiceProvider.GetService(typeof(IPlatformObjectAccess).GUID) is IPlatformObjectAccessInternal pom)
            {
                // Adds the platform only when no object with that name is registered, so a
                // duplicate name returns false.
                var resFromPom = ((IPlatformObjectAccess)pom).GetPlatformObject(platform.PoName);
                if (resFromPom == null)
                {
                    res = pom.AddForgottenPlatformObject(platform);
                }
            }
            return res;
        }

        /// <summary>
        /// Check if a platform has a seeker.
        /// </summary>
        /// <param name="platform">Platform to evaluate</param>
        /// <param name="pom">A <see cref="torneTec.InterfaceDefinitions.PlatformManagement.Internal.IPlatformObjectManager2"/> object, this will be used to look up the seeker.</param>
        /// <param name="seeker">Seeker object or null if the platform has no seeker.</param>
        /// <returns>true if the platform has a seeker; otherwise false</returns>
        public static bool PlatformHasSeeker(IPlatformObject platform, torneTec.InterfaceDefinitions.PlatformManagement.Internal.IPlatformObjectManager2 pom, out IPlatformSeeker seeker)
        {
            bool hasSeeker = false;
            seeker = null;
            IPlatformSeeker platformSeeker = pom.GetSeeker(platform);
            if (platformSeeker != null)
            {
                seeker = platformSeeker;
                hasSeeker = true;
            }
            return hasSeeker;
        }

        /// <summary>
        /// Sets the platform membership for the platform.
        /// </summary>
        /// <param name="platformName">Name of the platform</param>
        /// <param name="experimentClosing">State of the experiment</param>
        /// <param name="projectClosing">True if the project is closing</param>
        public static void SetPlatformMembershipProperty(string platformName, bool experimentClosing, bool projectClosing)
        {
            if (GetPlatformObjectFromPom(platformName) is IPlatformProperties pom)
            {
                // When the project is closing, every platform and each of its children becomes a
                // project member, whatever the experiment flag says.
                if (projectClosing)
                {
                    pom.SetProperty(PlatformProperty.Membership, DeviceMembershipValue.dmvMemberProject);
                    if (pom is IPlatformGroup group)
                    {
                        foreach (var child in group.GetChildren())
                        {
                            if (child is IPlatformProperties properties)
                            {
                                properties.SetProperty(PlatformProperty.Membership, DeviceMembershipValue.dmvMemberProject);
                            }
                        }
                    }
                }
                else if (experimentClosing)
                {
                    // Members of both, with the platform already loaded, stay unchanged;
                    // experiment members fall back to project members; members of both move to the
                    // loaded state. The same value is copied to each child of a module platform.
                    pom.GetProperty(PlatformProperty.Membership, out var membershipValue);
                    // This compares the enum member itself, while the other branches compare its
                    // integer value; a boxed int never equals a boxed enum.
                    if (membershipValue.Equals(DeviceMembershipValue.dmvMemberBothAndPlatformLoaded))
                    {
                        //nothing to do
                    }
                    else if (membershipValue.Equals((int)DeviceMembershipValue.dmvMemberExperiment))
                    {
                        pom.SetProperty(PlatformProperty.Membership, DeviceMembershipValue.dmvMemberProject);
                        if (pom is IPlatformGroup group)
                        {
                            foreach (var child in group.GetChildren())
                            {
                                if (child is IPlatformProperties properties)
                                {
                                    properties.SetProperty(PlatformProperty.Membership, DeviceMembershipValue.dmvMemberProject);
                                }
                            }
                        }
                    }
                    else if (membershipValue.Equals((int)DeviceMembershipValue.dmvMemberBoth))
                    {
                        pom.SetProperty(PlatformProperty.Membership, DeviceMembershipValue.dmvMemberBothAndPlatformLoaded);
                        if (pom is IPlatformGroup group)
                        {
                            foreach (var child in group.GetChildren())
                            {
                                if (child is IPlatformProperties properties)
                                {
                                    properties.SetProperty(PlatformProperty.Membership,
                                        DeviceMembershipValue.dmvMemberBothAndPlatformLoaded);
                                }
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Checks if a platform type is registered in the PlatformObjectManager.
        /// </summary>
        /// <param name="platformType">Platform type to check.</param>
        /// <returns>True if the platform type is supported; otherwise false.</returns>
        public static bool IsPlatformSupported(int platformType)
        {
            bool supported = false;
            if(TypeFactoryHelper.ServiceProvider.GetService(typeof(IPlatformObjectAccess).GUID) is IPlatformObjectAccess pom)
            {
                foreach (int keyType in pom.SupportedPlatforms.Keys)
                {
                    if (keyType.Equals(platformType))
                    {
                        supported = true;
                        break;
                    }
                }
            }
            return supported;
        }

        /// <summary>
        /// Returns the platform type of the first entry in the supported platform list
        /// under the assumption that the order is correct when the object manager
        /// has initialized the supported platforms list.
        /// </summary>
        /// <returns>The platform type</returns>
        /// <exception cref="System.Exception">
        /// Is thrown when no platform type could be found.
        /// </exception>
        public static PfmPlatformType GetFirstSupportedPlatformType()
        {
            if (TypeFactoryHelper.ServiceProvider.GetService(typeof(IPlatformObjectAccess).GUID) is IPlatformObjectAccess pom)
            {
                // Returns the first key in the order the collection yields them, and throws when
                // there is none or the service is missing.
                foreach (object key in pom.SupportedPlatforms.Keys)
                {
                    return (PfmPlatformType)key;
                }
            }
            throw new Exception("no valid platform type found");
        }

        /// <summary>
        /// Makes a platform registered if a corresponding platform seeker was found.
        /// </summary>
        /// <param name="platform">The platform to make registered</param>
        /// <returns>True on success; otherwise false</returns>
        public static bool MakeRegisteredIfHasSeeker(IPlatformObject platform)
        {
            return TypeFactoryHelper.ServiceProvider.GetService(typeof(IPlatformObjectAccess).GUID) is torneTec.InterfaceDefinitions.PlatformManagement.Internal.IPlatformObjectManager2 pom2
                   && PlatformHasSeeker(platform, pom2, out IPlatformSeeker seeker)
                   && MakeRegistered(platform, pom2, seeker);
        }

        /// <summary>
        /// Makes a platform registered by using the given seeker to create the platform
        /// register info object.
        /// </summary>
        /// <param name="platform">The platform to make registered</param>
        /// <param name="pom">Connection to platform object manager</param>
        /// <param name="seeker">Seeker for the platform</param>
        /// <returns>True on success; otherwise false</returns>
        public static bool MakeRegistered(IPlatformObject platform, torneTec.InterfaceDefinitions.PlatformManagement.Internal.IPlatformObjectManager2 pom, IPlatformSeeker seeker)
        {
            if (pom != null && seeker != null && platform != null)
            {
                IPlatformRegisterInfo registerInfo = seeker.CreateRegisterInfo(platform);
                // A register info that already exists is not added again and gives false.
                if (registerInfo != null && !pom.PlatformRegisterInfoServer.ContainsRegisterInfo(registerInfo))
                {
                    pom.PlatformRegisterInfoServer.AddRegisterInfo(registerInfo);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Get the platform register info associated with a platform.
        /// </summary>
        /// <param name="platform"><see cref="IPlatformObject"/> that is registered in the platform object manager.</param>
        /// <returns>the register info, if platform is registered; null otherwise</returns>
        public static IPlatformRegisterInfo GetRegisterInfo(IPlatformObject platform)
        {
            IPlatformRegisterInfo result = null;
            if (TypeFactoryHelper.ServiceProvider.GetService(typeof(IPlatformObjectAccess).GUID) is torneTec.InterfaceDefinitions.PlatformManagement.Internal.IPlatformObjectManager2 pom)
            {
                foreach (IPlatformRegisterInfo info in pom.PlatformRegisterInfoServer.RegisteredPlatforms)
                {
                    if (platform.PoName.Equals(info.Name))
                    {
                        result = info;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Checks if the platform is assigned to any platform.
        /// </summary>
        /// <param name="platform">The platform object to check</param>
        /// <param name="featureManager">The instance of the <see cref="IFeatureManager"/> that is available for this ooperation.</param>
        /// <returns>True if the platform is assigned; otherwise false</returns>
        public static bool IsAssignedPlatform(IPlatformObject platform, IFeatureManager featureManager)
        {
            var isAssigned = false;
            if (featureManager.GetFeature("AddPlatform") is IExperimentPlatformAccess epa)
            {
                // The main tree list is copied before the loop, so the loop works on a fixed
                // snapshot.
                foreach (IPlatformObject po in new List<IPlatformObject>(epa.GetPlatforms(ExperimentPlatformAccessScope.Main)))
                {
                    if (po is IPlatformAssignment2 pa && object.Equals(platform, pa.AssignedPlatform))
                    {
                        isAssigned = true;
                        break;
                    }
                }
            }
            return isAssigned;
        }

        /// <summary>
        /// Gets a value indicating whether the given platform is an assignable platform.<br/>
        /// This is solely the case when the PlatformObjectManager contains a platform of
        /// the provided platform's name, which is not assigned by any platform,
        /// is no module platform member, is not an assigned platform or a forgotten
        /// platform.
        /// </summary>
        /// <param name="platform">Platform to be assigned</param>
        /// <param name="featureManager">Feature manager</param>
        /// <returns>True if the platform is assignable; otherwise false</returns>
        /// <exception cref="System.NullReferenceException">
        /// If the feature manager or the platform are null.
        /// </exception>
        public static bool IsAssignablePlatform(IPlatformObject platform, IFeatureManager featureManager)
        {
            // Null arguments throw at once, before any service lookup.
            if (featureManager == null || platform == null)
            {
                throw new NullReferenceException();
            }

            var assignable = false;

            if (featureManager.GetPlatformObjectAccess() is IPlatformObjectAccess pom &&
                featureManager.GetFeature("AddPlatform") is IExperimentPlatformAccess epa)
            {
                var iExperimentMainTreePlatforms = new List<IPlatformObject>(epa.GetPlatforms(ExperimentPlatformAccessScope.Main));
                // The platform must be registered by name, must not already sit in the main tree,
                // and must not be assigned elsewhere.
                if (pom.GetPlatformObject(platform.PoName) != null &&
                    !iExperimentMainTreePlatforms.Contains(platform) &&
                    !PlatformHelper.IsAssignedPlatform(platform, featureManager))
                {
                    assignable = true;
                    // Explicitly disabled implicit calibration makes the platform unassignable.
                    if (platform is IPlatformInformation implicitCalibrationInfo &&
                        implicitCalibrationInfo.HasPlatformInformation(PlatformInformation.ImplicitCalibration) &&
                        !(bool)implicitCalibrationInfo.GetPlatformInformation(PlatformInformation.ImplicitCalibration))
                    {
                        assignable = false;
                    }

                    foreach (var po in iExperimentMainTreePlatforms)
                    {
                        // A module platform member is assignable only when it is in neither the
                        // experiment nor the project; without the helper it is not assignable.
                        if (po is IPlatformGroup group && new List<IPlatformObject>(group.GetChildren()).Contains(platform))
                        {
                            if (featureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport) is IProjectExperimentHelper2 helper)
                            {
                                assignable = !(helper.IsMPMemberInExperiment(platform) || helper.IsMPMemberInProject(platform));
                                break;
                            }
                            assignable = false;
                            break;
                        }
                    }
                }
            }

            // A connection mode that reports false always blocks assignment, even when the
            // platform passed the checks above.
            if (platform is IPlatformInformation connectionModeInfo &&
                connectionModeInfo.HasPlatformInformation(PlatformInformation.ConnectionMode))
            {
                assignable &= (((bool)connectionModeInfo.GetPlatformInformation(PlatformInformation.ConnectionMode)));
            }

            return assignable;
        }

        /// <summary>
        /// Checks whether a platform is really a module platform member.
        /// </summary>
        /// <param name="platformName">Name of the platform</param>
        /// <returns>True if platform is member; otherwise false</returns>
        public static bool IsPlatformMpMember(string platformName)
        {
            if (GetPlatformObjectFromExperiment(platformName) is IPlatformProperties experiment)
            {
                experiment.GetProperty(PlatformProperty.ModulePlatformMember, out var isMember);
                // A missing or non-boolean property value means the platform is not a member.
                if (isMember != null && isMember is bool)
                {
                    return (bool)isMember;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks whether a platform is a module platform.
        /// </summary>
        /// <param name="platform">The platform to check</param>
        /// <returns>True if the platform is a module platform with children; otherwise false</returns>
        public static bool IsPlatformMpPlatform (IPlatformObject platform)
        {
            // A module platform without children is not counted as one.
            return platform != null &&
                platform is IPlatformGroup group &&
                group.GetChildren().Count() > 0;
        }

        /// <summary>
        /// Checks whether a registered platform is really a module platform member.
        /// </summary>
        /// <param name="platformName">Name of the platform</param>
        /// <returns>True if platform is member; otherwise false</returns>
        public static bool IsRegisteredPlatformMpMember(string platformName)
        {
            if (GetPlatformObjectFromPom(platformName) is IPlatformProperties platform)
            {
                platform.GetProperty(PlatformProperty.ModulePlatformMember, out var isMember);
                if (isMember != null && isMember is bool)
                {
                    return (bool)isMember;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the parent platform of a m p member
        /// </summary>
        /// <param name="mpChild">The module platform member</param>
        /// <returns>The parent platform or null if none was found</returns>
        public static IPlatformObject GetMPParent(IPlatformObject mpChild)
        {
            IPlatformObject mp = null;
            if (TypeFactoryHelper.ServiceProvider.GetService(typeof(IExperimentPlatformAccess).GUID) is IExperimentPlatformAccess accessor)
            {
                foreach (IPlatformObject p in accessor.GetPlatforms(ExperimentPlatformAccessScope.Main))
                {
                    if (p is IPlatformGroup)
                    {
                        foreach (IPlatformObject child in ((IPlatformGroup)p).GetChildren())
                        {
                            if (child.Equals(mpChild))
                            {
                                mp = p;
                                break;
                            }
                        }
                    }
                    if (mp != null)
                    {
                        break;
                    }
                }
            }
            return mp;
        }

        /// <summary>
        /// Gets the HEX file associated with the selected variable
        /// description file, if one already exists.<br/>
        /// When multiple hex files exist the first is taken based on the order of the extensions in the extensions array.
        /// </summary>
        /// <param name="selectedVariableDescriptionName">the path to the variable description file</param>
        /// <param name="hexFileExtensions">hex file extensions to search for</param>
        /// <returns>the path to the matching hex file; empty string if no hex file was found</returns>
        internal static string GetPreSelectedHexFile(string selectedVariableDescriptionName, string[] hexFileExtensions)
        {
            string preSelectedHexFile = string.Empty;
            string vdPath = selectedVariableDescriptionName;

            if (vdPath != null)
            {
                foreach (string extension in hexFileExtensions)
                {
                    // Each extension replaces the extension of the description path, so the hex
                    // file must share its folder and base name. The first existing match in array
                    // order wins.
                    string hexFile = System.IO.Path.ChangeExtension(vdPath, extension);
                    if (System.IO.File.Exists(hexFile))
                    {
                        preSelectedHexFile = hexFile;
                        break;
                    }
                }
            }

            return preSelectedHexFile;
        }

        /// <summary>
        /// Validates the given path to a hex file, and whether the checksum is available as well.
        /// </summary>
        /// <param name="hexFile">the HEX file</param>
        /// <param name="platformObject">the platform object</param>
        /// <param name="baseMessage">the message object to write into if no valid hex file is available</param>
        /// <returns>true if the hex file is valid; otherwise false</returns>
        internal static bool IsHexFileValid(string hexFile, IPlatformObject platformObject, BaseMessage baseMessage)
        {
            if (baseMessage == null)
            {
                throw new NullReferenceException("BaseMessage must not be null.");
            }

            // Each failed checksum check adds one ErrorCheckHexFile child, carrying the file path,
            // to the given message.
            return IsHexFileValidPrivate(hexFile, platformObject, (path, checkFunction) =>
            {
                var isValid = checkFunction();
                if (!isValid)
                {
                    baseMessage.AddChild(new ErrorCheckHexFile(path));
                }
                return isValid;
            });
        }

        /// <summary>
        /// Validates the given path to a hex file, and whether the checksum is available as well.
        /// </summary>
        /// <param name="hexFile">the path to the hex file</param>
        /// <param name="po">the platform object</param>
        /// <param name="messageWrapper">messages to be wrapped</param>
        /// <returns>true if the hex file is valid; otherwise false</returns>
        internal static bool IsHexFileValid(string hexFile, IPlatformObject po, IMessageWrapper messageWrapper)
        {
            return IsHexFileValidPrivate(hexFile, po, (path, checkFunction) =>
            {
                // The error context is created lazily, so it is reported only when the check
                // inside it records messages.
                using (messageWrapper.CreateLazyContext(new ErrorCheckHexFile(path)))
                {
                    return checkFunction();
                }
            });
        }

        /// <summary>
        /// Validates the given path to a hex file, and whether the checksum is available as well.
        /// </summary>
        /// <param name="hexFile">the path to the hex file</param>
        /// <param name="platformObject">the platform object</param>
        /// <param name="messageWrappingFunction">the function that handles the messages</param>
        /// <returns>true if the hex file is valid; otherwise false</returns>
        private static bool IsHexFileValidPrivate(string hexFile, IPlatformObject platformObject,
            Func<string, Func<bool>, bool> messageWrappingFunction)
        {
            var isHexFileValid = System.IO.File.Exists(hexFile);
            if (isHexFileValid)
            { // check if absolute path
                var hexFileOnly = System.IO.Path.GetFileName(hexFile);
                // Combining the directory and the file name again gives a different length when
                // the given path was not in plain directory-plus-name form, and such a path is
                // rejected.
                var shouldBeOriginalPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(hexFile),
                    hexFileOnly);
                if (shouldBeOriginalPath.Length != hexFile.Length)
                {
                    isHexFileValid = false;
                }

                if (isHexFileValid)
                { // check if checksum is available..
                    // Platforms without IPlatformCalibration are judged only on whether the file
                    // exists and on the path check.
                    if (platformObject is IPlatformCalibration featuredPlatform)
                    {
                        // now check the checksum
                        isHexFileValid = messageWrappingFunction(hexFile, () =>
                        {   // we need a special wrapping for messages
                            bool valid = true;
                            // A temporary working memory image is created to test-load the file.
                            // Passing -1 asks for a new index, and an index of -1 means no image
                            // was created.
                            valid &= featuredPlatform.AddMemoryImage((int)PlatformMemoryClassification.PfmMemWorking, -1, out var idx);
                            if (idx != -1)
                            {
                                valid &= featuredPlatform.LoadMemoryImage(idx, hexFile, HexFileFormats.IntelHex);
                                // The temporary image is removed again after loading, so the check
                                // leaves no image behind on the platform. A failed removal also
                                // makes the file invalid.
                                valid &= featuredPlatform.RemoveMemoryImage(idx);
                            }

                            return valid;
                        });
                    }
                }
            }

            return isHexFileValid;
        }

        /// <summary>
        /// Retrieves supported pages/regions that correspond to the checked regions in the
        /// experiment.
        /// </summary>
        /// <param name="platformType">the platform type (classifier)</param>
        /// <returns>supported pages by the given platform type</returns>
        public static SupportedPages GetSupportedPages(PfmPlatformType platformType)
        {
            if (TypeFactoryHelper.ServiceProvider.GetService(typeof(IPlatformObjectAccess).GUID) is IPlatformObjectAccess accessor)
            {
                // The supported-platform entry must be a string array with at least four items;
                // its fourth item is read as the full name of the factory class.
                var typeEntry = accessor.SupportedPlatforms[platformType] as string[];
                if (typeEntry != null && typeEntry.Length >= 4)
                {
                    var factoryClassFullName = typeEntry[3];
                    // An unknown type name returns null instead of throwing, and the result is
                    // then Undefined.
                    var factoryClassType = System.Type.GetType(factoryClassFullName, false);

                    if (null != factoryClassType)
                    {
                        var attributeData = factoryClassType.GetCustomAttributes(typeof(WizardPagesAttribute), true);
                        if (attributeData != null)
                        {
                            foreach (object attribute in attributeData)
                            {
                                if (attribute is WizardPagesAttribute attrib)
                                {
                                    // The first WizardPagesAttribute found, inherited ones
                                    // included, decides the result.
                                    return attrib.SupportedPages;
                                }
                            }
                        }
                    }
                }
            }
            return SupportedPages.Undefined;
        }

		/// <summary>
		/// Sorts platforms to evaluate against themselves (e.g. ranking assigned platforms).
		/// </summary>
		/// <param name="seekerPlatforms">enumeration of platforms</param>
		/// <returns>list of sorted platforms</returns>
		public static List<IPlatformObject> SortPlatforms(IEnumerable<IPlatformObject> seekerPlatforms)
		{
			var results = new List<IPlatformObject>();

			// all MP platforms first, consider the assignment mode.
			// the more assigned platform mp platforms comes the first.
			var mpPlatforms = from x in seekerPlatforms
							  where x.ProvidedPlatformType == PfmPlatformType.GenericModulePlatform
							  orderby x.PoExperimentName
							  select x;

			results.AddRange(SortMpPlatforms(mpPlatforms));

			// other platforms such as ECU etc.
			// platforms with assignment mode "Both" first.
			var otherPlatforms = from x in seekerPlatforms
								 where x.ProvidedPlatformType != PfmPlatformType.GenericModulePlatform
								 select x;
			// Modes are taken as integers from 2 down to 0, so platforms whose assignment mode
			// casts to a value outside 0 to 2 are left out of the result.
			for (var mode = 2; mode >= 0; mode--)
			{
				// Each non-module platform must implement IPlatformAssignment; otherwise the cast
				// throws.
				var sortedByMode = from x in otherPlatforms
								   where mode == (int)((IPlatformAssignment)x).AssignmentInfo.Mode
								   orderby x.PoExperimentName
								   select x;
				results.AddRange(sortedByMode);
			}

			return results;
		}

		/// <summary>
		/// Sorts mp platforms; the more assigned platform mp platforms comes the first.
		/// </summary>
		/// <param name="mpPlatforms">enumeration of mp platforms</param>
		/// <returns>a sorted list</returns>
		public static List<IPlatformObject> SortMpPlatforms(IEnumerable<IPlatformObject> mpPlatforms)
		{
			var dict1 = new Dictionary<IPlatformObject, int>();
			foreach (var platform in mpPlatforms)
			{
				var value = 0;

				// Each entry must implement IPlatformAssignment; otherwise the null result throws
				// here.
				var children = (platform as IPlatformAssignment).AssignmentInfo.Children;
				if (children != null)
				{
					// The score is the number of children in Assigned mode. For example, children
					// with modes Assigned, Assigned and another mode score 2.
					var assigned = from x in children
								   where x.Mode == PfmAssignmentMode.Assigned
								   select x;
					if (assigned != null)
					{
						value = assigned.Count();
					}
				}

				// Dictionary.Add throws when the same platform appears twice in the input.
				dict1.Add(platform, value);
			}

			var results = new List<IPlatformObject>();
			// Highest score first; a platform whose children list is null scores 0 and sorts last.
			foreach (var kvp in from x in dict1 orderby x.Value descending select x)
			{
				results.Add(kvp.Key);
			}

			return results;
		}

		/// <summary>
		/// Checks if the platform is a hardware tree platform.
		/// </summary>
		/// <param name="platform">platform</param>
		/// <returns>true if the platform is a hardware tree; otherwise false</returns>
		public static bool IsPlatformNG(IPlatformObject platform)
        {
            return platform is torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces.IHardwareTree;
        }

        /// <summary>
        /// Checks if the object is an experiment tree extension.
        /// </summary>
        /// <param name="platform">platform object to check</param>
        /// <returns>true if the platform is an experiment tree; otherwise false</returns>
        public static bool IsPlatformExtensionNG(this IPlatformObject platform)
        {
            return platform != null && platform is IExperimentTree;            
        }

        /// <summary>
        /// Returns true if the application contained in the platform object is licensed. Otherwise returns false.
        /// </summary>
        /// <param name="platform">platform that potentially contains an application that itself is licensed or unlicensed</param>
        /// <returns>license state</returns>
        public static bool IsLicenseValidForPlatformOnlineTransition(IPlatformObject platform)
        {
            bool validState = true;
            validState = ((ILicenseCheck)platform).IsLicenseValidForOnlineTransition;
            return validState;
        }

        /// <summary>
        /// Determines wether a platform is enabled or not.
        /// </summary>
        /// <param name="po">The platform object.</param>
        /// <returns>bool</returns>	
        public static bool IsPlatformEnabled(this IPlatformObject po)
        {
            // Platforms without the enable property count as enabled.
            bool result = true;
            if (po is IEnablePlatformProperty enablePlatformProperty)
            {
                result = enablePlatformProperty.EnablePlatform;
            }
            return result;
        }

        /// <summary>
        /// Determines whether the enable state of the platform can be changed manually or not.
        /// </summary>
        /// <param name="po">The platform object.</param>
        /// <returns>bool</returns>	
        public static bool IsPlatformEnableStateEditable(IPlatformObject po)
        {
            // Unlike IsPlatformEnableEditable, this ignores whether configuration is allowed and
            // defaults to true.
            var result = true;
            if (po is IEnablePlatformProperty enablePlatformProperty)
            {
                result = enablePlatformProperty.EnablePlatformEditable;
            }
            return result;
        }

        /// <summary>
        /// Determines wether an device should be enabled or not. The enablement depends on the platform enable state.
        /// </summary>
        /// <param name="dev">The device</param>
        /// <returns>true - if the device is enabled otherwise false</returns>	
        public static bool IsDeviceEnabled(_Device dev)
        {
            if (dev == null)
            {
                return true;
            }

            var propertyContainer = dev as IDeviceProperties2;
            var data = (object)true;
            // A device without IDeviceProperties2 keeps the default true. A non-boolean property
            // value throws on the cast.
            propertyContainer?.GetProperty("EnablePlatform", out data);
            if (!(bool)data)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Enables or disables the connected platform.
        /// </summary>
        /// <param name="platform">The platform</param>
        /// <param name="enablePlatform">true - if the platform should be enabled; false - disable platform</param>
        /// <param name="featureManager">IFeatureManager</param>
        public static void EnableOrDisablePlatform(IPlatformObject platform, bool enablePlatform, IFeatureManager featureManager)
        {
            if (platform == null)
            {
                platform = GetSelectedPlatform();
            }

            //Hardware Trees are a special platform type. They are consisted of several platforms which need to be enabled/disabled simultaneously.
            //Also their state regarding synchronization needs to be managed simultaneously. A control, to disable them is not available and their state should
            //be determined base on the states of its childs.

            //Therefore, we call this method always on the respective childs of a HardwareTree instead of on the HardwareTree itself.
            if (platform != null 
                && platform is IPlatformInformation pInfo
                && pInfo.HasPlatformInformation(PlatformInformation.SupportsHardwareTrees))
            {
                var supportsHardwareTrees = pInfo.GetPlatformInformation(PlatformInformation.SupportsHardwareTrees);
                if (supportsHardwareTrees != null && (bool)supportsHardwareTrees)
                {
                    platform = GetSelectedPlatform();
                }
            }

            var platformBase = platform as IPlatformBase;

            if (featureManager != null && platformBase != null)
            {
                // Disabling first disconnects a connected platform; the enable flag is set below
                // only once the platform reports disconnected.
                if (enablePlatform == false)
                {
                    if (PfmConnectionState.Connected == (PfmConnectionState)platformBase.GetPlatformState(PlatformStates.Connection))
                    {
                        PlatformHelper.DisconnectPlatform(platform, featureManager);
                    }
                }
            }

            // Enabling or disabling a platform that is still connected is ignored.
            if (platformBase != null && PfmConnectionState.Disconnected == (PfmConnectionState)platformBase.GetPlatformState(PlatformStates.Connection))
            {
                if (platform is IEnablePlatformProperty enablePlatformProperty)
                {
                    enablePlatformProperty.EnablePlatform = enablePlatform;
                }
            }
        }

        /// <summary>
        /// Verifies if the given platform has an application without variable description.
        /// </summary>
        /// <param name="platformObject">Platform with applications</param>
        /// <returns>whether there is an application without variable description</returns>
        public static bool HasApplicationWithoutVariableDescription(IPlatformObject platformObject)
        {
            return SyncGroup.HasApplicationWithoutVariableDescription(platformObject);
        }

        /// <summary>
        /// Verifies if starting the measurement is possible for the given platform.
        /// </summary>
        /// <param name="platformObject">The platform</param>
        /// <returns>true if the measurement start is possible, otherwise false</returns>
        public static bool StartMeasurementPossibleOnPlatform(IPlatformObject platformObject)
        {
            var startMeasurementEnabled = true;
            // Delegates to SyncGroup.HasApplicationWithoutVariableDescription and returns its result
            // unchanged.
            if (HasApplicationWithoutVariableDescription(platformObject))
            {
                startMeasurementEnabled = false;
            }
            else if (TypeFactoryHelper.ServiceProvider.GetService(typeof(IMeasurementSignalAccess).GUID) is IMeasurementSignalAccess accessor)
            {
                var listOfAllSignals = accessor.GetAllSignals();
                // Signals are compared by the display name of their origin platform, so two
                // platforms sharing a display name count as one.
                var allSignalDisplayNames = listOfAllSignals.Select(x => x.Origin.Platform.DisplayName).Distinct().ToArray();
                startMeasurementEnabled = allSignalDisplayNames.Any(x => x.Equals(platformObject.PoDisplayName));

                // Also test if a child of an MP has the signal
                if (!startMeasurementEnabled && platformObject is IPlatformGroup platformGroup)
                {
                    startMeasurementEnabled = platformGroup.GetChildren().Select(x => x.PoDisplayName).Any(x => allSignalDisplayNames.Contains(x));
                }
            }
            return startMeasurementEnabled;
        }

        /// <summary>
        /// Method to determine whether a platform supports a start measurement.
        /// </summary>
        /// <param name="platformName">The platform name</param>
        /// <returns>True if start measurement is possible; otherwise false</returns>
        public static bool CanStartMeasurementOnPlatform(string platformName)
        {
            torneTec.InterfaceDefinitions.PlatformManagement.IPlatformObject platform = PlatformHelper.GetPlatformObjectFromExperiment(platformName);
            return CanStartMeasurementOnPlatform(platform);
        }

        /// <summary>
        /// Method to determine whether a platform supports a start measurement.
        /// </summary>
        /// <param name="platform">The platform</param>
        /// <returns>True if start measurement is possible; otherwise false</returns>
        public static bool CanStartMeasurementOnPlatform(torneTec.InterfaceDefinitions.PlatformManagement.IPlatformObject platform)
        {
            // Starts at false, so a null platform, a missing IDeviceState or a null state reports
            // that starting is not possible.
            bool returnValue = false;

            if (platform != null)
            {
                if (PlatformHelper.HasApplicationWithoutVariableDescription(platform))
                {
                    return false;
                }

                object state = null;
                if (platform.PoInternalInterfaces is torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib.IDeviceState deviceState)
                {
                    deviceState.GetState((int)PfmAreaMonitoring.Monitoring, out state);

                    if (state != null)
                    {
                        // Only the two exact monitoring states 256 and 512 allow a start outright;
                        // any other value, including combined flags, leaves the result false
                        // unless it is exactly 1280.
                        if ((int)state == MonitoringOnlineRecordingReady
                            || (int)state == MonitoringOnlineRecorderFixReady)
                        {
                            returnValue = true;
                        }
                        // if calibration is disabled (TT rule)
                        else if ((int)state == MonitoringDisabledOnlineRecorderFixReady)
                        {
                            returnValue = CanStartMeasurementIfCalibrationDisabled(platform);
                        }
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Method to determine whether a platform supports a stop measurement.
        /// </summary>
        /// <param name="platform">The platform</param>
        /// <returns>True if stop measurement is possible; otherwise false</returns>
        public static bool CanStopMeasurementOnPlatform(torneTec.InterfaceDefinitions.PlatformManagement.IPlatformObject platform)
        {
            // Starts at true, so a null platform or one without an IDeviceState, or one whose
            // state is null, reports that stopping is possible.
            var returnValue = true;

            if (platform != null)
            {
                if (HasApplicationWithoutVariableDescription(platform))
                {
                    return false;
                }

                if (platform.PoInternalInterfaces is IDeviceState deviceState)
                {
                    deviceState.GetState((int)PfmAreaRecorder.Recording, out var state);

                    if (state != null)
                    {
                        // Recording with or without the overflow flag counts as stoppable; any
                        // other reported state, including recording combined with other flags,
                        // gives false.
                        if ((int)state == (int)PfmRecorderState.PfmRecRecording ||
                               (int)state == ((int)PfmRecorderState.PfmRecRecording | (int)PfmRecorderState.PfmRecOverflow))
                        {
                            returnValue = true;
                        }
                        else
                        {
                            returnValue = false;
                        }
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Checks whether a measurement can be started on any platform of the experiment by checking their supported PFM states
        /// </summary>
        /// <returns>true if a measurement can be started; otherwise false</returns>
        public static bool CanStartMeasurement()
        {
            bool flag = false;
            if (TypeFactoryHelper.ServiceProvider.GetService(typeof(IExperimentPlatformAccess).GUID) is IExperimentPlatformAccess expAcc)
            {
                var platformsInDsExpr = new List<torneTec.InterfaceDefinitions.PlatformManagement.IPlatformObject>(expAcc.GetPlatforms(torneTec.InterfaceDefinitions.PlatformManagement.ExperimentPlatformAccessScope.Main));

                if (platformsInDsExpr != null)
                {
                    foreach (var platform in platformsInDsExpr)
                    {
                        if (platform.PoInternalInterfaces is IDeviceState state)
                        {
                            state.GetState((int)PfmAreaMonitoring.Monitoring, out var deviceState);
                            if (deviceState != null)
                            {
                                // Same rule as CanStartMeasurementOnPlatform, applied to every
                                // main-tree platform; the first platform that qualifies ends the
                                // loop with true.
                                if ((int)deviceState == MonitoringOnlineRecordingReady || (int)deviceState == MonitoringOnlineRecorderFixReady)
                                {
                                    flag = true;
                                    break;
                                }
                                else if (((int)deviceState == MonitoringDisabledOnlineRecorderFixReady) && CanStartMeasurementIfCalibrationDisabled(platform))
                                {
                                    flag = true;
                                    break;
                                }
                            }
                        }

                    }
                }
            }

            return flag;
        }

        /// <summary>
        /// Retrieves the current status of the preference UseTimeStampRounding.
        /// </summary>
        /// <returns>
        /// true if use, false if not.
        /// </returns>
        public static bool IsUseTimeStampRoundingAllowed()
        {
            var preferenceValue = 0;

            if (TypeFactoryHelper.ServiceProvider.GetService(typeof(torneTec.Common.Configuration.IReadSettings).GUID) is torneTec.Common.Configuration.IReadSettings reader)
            {
                // Only the exact value 1 enables rounding; a missing setting reads as 0.
                preferenceValue =  reader.ReadInt32("Platforms\\Common", "UseTimeStampRounding", 0);
            }

            System.Diagnostics.Trace.WriteLine("IsUseTimeStampRoundingAllowed: " + ((preferenceValue == 1) ? "Yes" : "No"));

            return preferenceValue == 1;
        }

        /// <summary>
        /// Get an experiment tree child node by its corresponding navigator item
        /// </summary>
        /// <param name="navigatorItem">The respective navigator item of the child node</param>
        /// <returns>The experiment node</returns>
        internal static IExperimentNode GetExperimentNodeFromNavigatorItem(IDSNavigatorItem4 navigatorItem)
        {
            var platform = PlatformHelper.GetPlatformObjectFromExperiment(navigatorItem.Parent.Name);
            IExperimentNode node = null;
            if (platform is IExperimentTree tree)
            {
                // Nodes are matched by unique ID within the tree named by the item's parent; the
                // result is null when there is no match or the parent is not an experiment tree.
                node = tree.FindNodes(x => x.UniqueID.Equals(navigatorItem.UniqueID)).FirstOrDefault();
            }
            return node;
        }

        /// <summary>
        /// Method to determine of configuration is allowed by the ControlDesk configuration.
        /// </summary>
        /// <returns>True if configuration is allowed; otherwise false</returns>
        internal static bool IsConfigurePlatformAllowed()
        {
            bool configurationAllowed = true;
            var serviceProvider = TypeFactoryHelper.ServiceProvider;
            if (serviceProvider != null)
            {
                if (serviceProvider.GetService(typeof(torneTec.Common.FeatureManager.IDSFeatureManager).GUID) is torneTec.Common.FeatureManager.IDSFeatureManager dsFeatureManager)
                {
                    // Throws when the feature value is not a boolean.
                    configurationAllowed = (bool)dsFeatureManager.GetFeatureValue("PlatformManagement.ConfigurePlatforms");
                }
            }
            // Stores the flag together with its message for IsConfigurationAllowed to read later,
            // so this method must run first for a denial to take effect.
            AppDomain.CurrentDomain.SetData(
            "torneTec.PlatformManagement.Automation.ConfigurationAllowed",
            new object[] { configurationAllowed, PlatformManagement.FeatureProvider.IxvaZo.Properties.Resources.IDS_NOT_ALLOWED});
            return configurationAllowed;
        }

        /// <summary>
        /// Checks if Online Calibration is possible.
        /// </summary>
        /// <param name="platformObject">Platform to check</param>
        /// <returns>true when possible otherwise false</returns>
        public static bool OnlineCalibrationPossible(IPlatformObject platformObject)
        {
            var returnValue = true;
            // Throws when the platform is not IPlatformInformation.
            if (((platformObject as IPlatformInformation).HasPlatformInformation(PlatformInformation.ImplicitCalibration))
                && !(bool)((platformObject as IPlatformInformation).GetPlatformInformation(PlatformInformation.ImplicitCalibration)))
            {
                returnValue = false;
            }

            if(returnValue )
            {
				// Online calibration needs either a variable description or an active application.
				if (!PlatformHelper.HasVariableDescription(platformObject ) && !PlatformHelper.HasApplication (platformObject))
				{
					returnValue = false;
				}
			}
            return returnValue;
        }

        /// <summary>
		/// Checks whether the current platform has variable description.
		/// </summary>
		/// <param name="platformObject">the platform to check</param>
		/// <returns>true if variable description is available, false otherwise</returns>
		public static bool HasVariableDescription(IPlatformObject platformObject)
		{
			bool value = true;
            // A platform that offers no variable description entry counts as having one; only an
            // entry whose value is null counts as none.
            if ((platformObject as IPlatformInformation).HasPlatformInformation (PlatformInformation.VariableDescription))
			{
				object variableDescription = (platformObject as IPlatformInformation).GetPlatformInformation (PlatformInformation.VariableDescription);
				if (variableDescription == null)
				{
					value = false;
				}
			}
			return value;
		}

        /// <summary>
        /// Is an application downloaded on this platform.
        /// </summary>
        /// <param name="platformObject">given platform object</param>
        /// <returns>true/false</returns>
        public static bool HasApplication(IPlatformObject platformObject)
        {
            bool hasApplication = false;
            var helper = new ProjectExperimentSupportProvider();
            var appName = helper.GetActiveApplicationForPlatform(platformObject.PoExperimentName);
            if (appName != null)
            {
                hasApplication = true;
            }
            return hasApplication;
        }

        #region Measurement only mode

        /// <summary>
        /// Queries whether a platform is actually running in the "measurement only"
        /// mode.
        /// </summary>
        /// <param name="platform">The platform to check.</param>
        /// <returns>true if the "measurement only" mode is enabled; otherwise false</returns>
        public static bool IsMeasurementOnlyModeEnabled(IPlatformObject platform)
        {
            return (platform as ISupportMeasurementOnly)?.MeasurementOnlyModeEnabled ?? false;
        }

        /// <summary>
        /// Sets the "measurement only" mode for a given platform.
        /// </summary>
        /// <param name="platform">The platform affected.</param>
        /// <param name="enabled">true to enable the mode, false to disable</param>
        public static void SetMeasurementOnlyModeEnabled(IPlatformObject platform, bool enabled)
        {
            if (platform is ISupportMeasurementOnly platformSupportingMeasurementOnly)
            {
                platformSupportingMeasurementOnly.MeasurementOnlyModeEnabled = enabled;
            }
        }

        /// <summary>
        /// In contrast to CanStartMeasurementOnPlatform, this method returns true,
        /// if you can start the measurements without starting the calibration first...
        /// </summary>
        /// <param name="platform">The platform to check.</param>
        /// <returns>true if the measurement can be started without calibration; otherwise false</returns>
        public static bool CanStartMeasurementIfCalibrationDisabled(IPlatformObject platform)
        {
            if (IsMeasurementOnlyModeEnabled(platform))
            {
                return true;
            }

            // Quick start is honoured only when the property exists; any non-zero value enables
            // it.
            if (platform.PoInternalInterfaces is IDeviceProperties2 deviceProp
                && deviceProp.IsProperty("QuickStartEnabled") != 0)
            {
                deviceProp.GetProperty("QuickStartEnabled", out var quickStartEnabled);
                return (int)quickStartEnabled != 0;
            }

            return false;
        }
    }
    #endregion
}
