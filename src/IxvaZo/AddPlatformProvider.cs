/*
 * Keeps the set of platforms in an experiment, keyed by experiment name, and keeps the event
 * wiring, name registrations, sync groups and navigator checkboxes in step as platforms are added,
 * configured and removed. Adding a platform stores it in ExperimentPlatforms under syncRoot,
 * stamps its experiment name and subscribes to its events. Removal runs the same steps in reverse
 * and then either disposes the platform or only clears its experiment name. Event handlers for
 * platform enablement forward changes to navigator items, using the STA invoker when called off
 * its thread. Further helpers list supported, available and unassigned platform types, and read or
 * store the preselected platform type through the "AddPlatformPreselection" feature.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using torneTec.CmnDSMDMInterfacesLib;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using torneTec.Common.Foundation.BasicDataStructures;
using torneTec.Common.Foundation.BasicDataStructures.Containers;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using torneTec.Common.Foundation.Misc;
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandlerInterfaces;
using torneTec.Common.PlatformServices;
using torneTec.ControlDesk;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDeskNGAutomationDefinitions;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.ExceptionLogger;
using torneTec.GlobalStateManagement;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Assignment;
using torneTec.InterfaceDefinitions.PlatformManagement.Automation;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.InterfaceDefinitions.PlatformManagement.MPPlatformInterfaces;
using torneTec.LegacyVarDescClasses;
using torneTec.PlatformBase;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Commands;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Providers;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Tools;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.Foundation.Utils;
using torneTec.PlatformObjects.Common;
using torneTec.ProjectExperimentInternalLib5;
using XGRIDLib;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IExperimentPlatformCOMAccessEvents), typeof(IPlatformNameProviderCOMEvents))]
    [ComDefaultInterface(typeof(IExperimentPlatformCOMAccess))]
    public partial class AddPlatformProvider : FeatureProviderBase, IAddPlatformProvider, IXDeskCommand, IExperimentPlatformAccess, IAddPlatformPropertyObjectInternal, IExperimentPlatformCOMAccess, IPlatformNameProvider, IPlatformNameProviderEvents, ISimulationTimeGroupProvider, IRenamePlatformProvider, IAutomationObjectProviderWithContext, IDiscontinuedPlatformProvider, IAddPlatformProviderInternal, ICSCClientIdentity
    {
        #region Private members

        private IWindowCreation addPlatformControl;
        private bool suppressDialogs;
        private IProjectExperimentHelper5 projectExperimentHelper;
        private IPlatformIdServer nameServer;

        internal const string appDataConfigurationAllowed = "torneTec.PlatformManagement.Automation.ConfigurationAllowed";
        private ConfigurationReader confReader;
        private IDSMeasurementBookmarkManager bookmarkManager;

        /// <summary>
        /// Command identifier passed to ProvideWizardPages when the configure wizard pages are
        /// requested.
        /// </summary>
        private const int MenuCmdConfigure = 332;
        /// <summary>
        /// Backing field for SyncGroupManager; stays null until the property is first read.
        /// </summary>
        private SyncGroupManager syncGroupManager;

        #endregion

        #region IAddPlatformProvider Members

        /// <summary>
        /// Gets the collection of experiment platforms.
        /// </summary>
        /// <value>The experiment platforms.</value>
        /// <remarks>The key values are the PoExperimentName values of the experiment platforms.</remarks>
        internal OrderedDictionary<string, IPlatformObject> ExperimentPlatforms { get; set; }

        /// <summary>
        /// Created lazily on first access and reused afterwards, so every caller shares one manager
        /// that was built with this provider's feature manager and message wrapper.
        /// </summary>
        public SyncGroupManager SyncGroupManager
        {
            get
            {
                if (syncGroupManager == null)
                {
                    syncGroupManager = new SyncGroupManager(this.FeatureManager, this.MessageWrapper, this);
                }

                return syncGroupManager;
            }
        }

        /// <summary>
        /// Only platforms implementing IPlatformAssignment2 take part in assignment; for any other
        /// type this call does nothing.
        /// </summary>
        private void AssignPlatform(IPlatformObject p1, IPlatformObject p2)
        {
            if (p1 is IPlatformAssignment2 ipa)
            {
                ipa.SetAssignedPlatform(p2);
            }
        }

        /// <summary>
        /// Clears an assignment by passing null; a platform without IPlatformAssignment2 is left
        /// untouched.
        /// </summary>
        private void UnassignPlatform(IPlatformObject platform)
        {
            if (platform is IPlatformAssignment2 ipa)
            {
                ipa.SetAssignedPlatform(null);
            }
        }

        /// <summary>
        /// Returns Experiment only when the platform is both stored in ExperimentPlatforms and
        /// returned by GetPlatforms for the Experiment scope; every other case yields None.
        /// </summary>
        private PlatformMembership GetPlatformMembership(IPlatformObject platform)
        {
            if (ExperimentPlatforms.Values.Contains(platform))
            {
                // Starts from None so that further flags could be OR-ed in; at present only the
                // Experiment bit can be set.
                var membership = PlatformMembership.None;
                List<IPlatformObject> experimentPlatforms =
                    new List<IPlatformObject>(GetPlatforms(ExperimentPlatformAccessScope.Experiment));
                if (experimentPlatforms.Contains(platform))
                {
                    membership |= PlatformMembership.Experiment;
                }

                return membership;
            }

            return PlatformMembership.None;
        }

        /// <summary>
        /// Returns false, leaving the platform unchanged, when the id is already a key; otherwise
        /// it stores the platform, stamps the id into it and subscribes to its events.
        /// </summary>
        private bool InternalAddPlatform(IPlatformObject platform, String platformId)
        {
            // The duplicate check runs before the lock is taken, so it guards against repeated ids
            // but does not serialize two concurrent adds of the same id.
            if (ExperimentPlatforms.Keys.Contains(platformId))
            {
                return false;
            }

            lock (this.syncRoot)
            {
                this.ExperimentPlatforms.Add(platformId, platform);
            }

            // The dictionary key and the platform's PoExperimentName must match, because
            // ContainsPlatform and DestroyExperimentPlatform look platforms up by that name.
            platform.PoExperimentName = platformId;

            // Only plain experiment tree applications (not IExperimentTree instances) also get
            // their display name set to the id.
            if (platform != null && platform.ProvidedPlatformType == PfmPlatformType.ExperimentTreeApplication &&
                !(platform is IExperimentTree))
            {
                platform.PoDisplayName = platformId;
            }

            // Every subscription made here has a matching removal in DisconnectFromPlatformEvents,
            // which InternalRemovePlatform calls.
            ConnectToPlatformEvents(platform);
            return true;
        }

        /// <summary>
        /// Subscribes according to which event interfaces the platform implements, so one platform
        /// can receive several groups of handlers. If a handler is added here without its removal
        /// in DisconnectFromPlatformEvents, removed platforms keep this provider referenced and go
        /// on raising events into it.
        /// </summary>
        private void ConnectToPlatformEvents(IPlatformObject platform)
        {
            if (platform is IPlatformObjectEvents ipoe)
            {
                ipoe.OnPlatformDirty += this.po_OnPlatformDirty;
            }

            if (platform is IConnectionEvents ice)
            {
                ice.PlatformConnected += this.po_PlatformConnected;
                ice.PlatformDisconnected += po_PlatformDisconnected;
                ice.PlatformPlugged += po_PlatformPlugged;
                ice.PlatformUnplugged += po_PlatformUnplugged;
            }

            if (platform is IPlatformGroupEvents)
            {
                ((IPlatformGroupEvents)platform).ChildAdded += mpGroup_ChildAdded;
                ((IPlatformGroupEvents)platform).ChildRemoved += mpGroup_ChildRemoved;
            }

            // For multiprocessor configurations the handlers are attached to the Platforms
            // collection, not to the platform object itself.
            if (platform is IMPConfiguration)
            {
                ((IMPConfiguration)platform).Platforms.ChildrenRequested += mpGroup_ChildrenRequested;
                ((IMPConfiguration)platform).Platforms.SetPlatformVisibility += mpGroup_SetPlatformVisibility;
            }

            if (platform is IEnablePlatformProperty epp)
            {
                epp.EnablePlatformChanged += enablePlatformProperty_EnablePlatformChanged;
                epp.EnablePlatformEditableChanged += enablePlatformProperty_EnablePlatformEditableChanged;
            }
        }

        /// <summary>
        /// Mirror of ConnectToPlatformEvents; each -= must match a += there so that handlers are
        /// neither left attached nor attached twice after a platform is re-added.
        /// </summary>
        private void DisconnectFromPlatformEvents(IPlatformObject platform)
        {
            if (platform is IPlatformObjectEvents ipoe)
            {
                ipoe.OnPlatformDirty -= this.po_OnPlatformDirty;
            }

            if (platform is IConnectionEvents ice)
            {
                ice.PlatformConnected -= this.po_PlatformConnected;
                ice.PlatformDisconnected -= po_PlatformDisconnected;
                ice.PlatformPlugged -= po_PlatformPlugged;
                ice.PlatformUnplugged -= po_PlatformUnplugged;
            }

            if (platform is IPlatformGroupEvents)
            {
                ((IPlatformGroupEvents)platform).ChildAdded -= mpGroup_ChildAdded;
                ((IPlatformGroupEvents)platform).ChildRemoved -= mpGroup_ChildRemoved;
            }

            if (platform is IMPConfiguration)
            {
                ((IMPConfiguration)platform).Platforms.ChildrenRequested -= mpGroup_ChildrenRequested;
                ((IMPConfiguration)platform).Platforms.SetPlatformVisibility -= mpGroup_SetPlatformVisibility;
            }

            if (platform is IEnablePlatformProperty epp)
            {
                epp.EnablePlatformChanged -= enablePlatformProperty_EnablePlatformChanged;
                epp.EnablePlatformEditableChanged -= enablePlatformProperty_EnablePlatformEditableChanged;
            }
        }

        /// <summary>
        /// Updates the editable state of the platform's navigator checkbox. When the event arrives
        /// on a thread other than the invoker's, the update is marshalled through the STA invoker
        /// and this handler returns without touching the UI itself.
        /// </summary>
        private void enablePlatformProperty_EnablePlatformEditableChanged(object sender,
            EnablePlatformEventArgs e)
        {
            if (e is not null && e.PlatformObject is not null)
            {
                if (this.invoker.InvokeRequired)
                {
                    // The delegate is bound by method name, so SetNavigatorItemEnableEditableState
                    // must keep a signature that matches STACallWrapperVoid<IPlatformObject>;
                    // nameof keeps a rename in step at compile time, but a signature change fails
                    // only at run time.
                    var wrapper =
                        (STAInvoker.STACallWrapperVoid<IPlatformObject>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapperVoid<IPlatformObject>), this,
                            nameof(SetNavigatorItemEnableEditableState));
                    this.invoker.Call(wrapper, e.PlatformObject);
                    return;
                }

                SetNavigatorItemEnableEditableState(e.PlatformObject);
            }
        }

        /// <summary>
        /// Looks up the navigator item without creating it (false argument); if the item is missing
        /// or is not an IDSNavigatorItem7, null is handed to the checkbox provider.
        /// </summary>
        private void SetNavigatorItemEnableEditableState(IPlatformObject platformObject)
        {
            if (platformObject is not null)
            {
                var platformItem =
                    this.projectExperimentHelper.GetCorrespondingPlatformItem(platformObject, false) as IDSNavigatorItem7;
                PlatformCheckboxProvider.UpdateVisualCheckboxEditableState(platformItem);
            }
        }

        /// <summary>
        /// Unlike the editable-state handler, this one calls the navigator without thread
        /// marshalling, and it does nothing when no IDSNavigatorItem7 item exists for the platform.
        /// </summary>
        private void enablePlatformProperty_EnablePlatformChanged(object sender,
            EnablePlatformEventArgs e)
        {
            if (e is not null && e.PlatformObject is not null)
            {
                if (this.projectExperimentHelper.GetCorrespondingPlatformItem(e.PlatformObject, false) is
                    IDSNavigatorItem7 p7)
                {
                    // The checkbox reflects PlatformHelper.IsPlatformEnabled at the moment the
                    // event is handled, not a value taken from the event args.
                    PlatformCheckboxProvider.SetNavigatorItemEnableState(
                        PlatformHelper.IsPlatformEnabled(e.PlatformObject), p7);
                }
            }
        }

        /// <summary>
        /// Returns false when the id is unknown. The platform leaves its sync groups before the
        /// dictionary entry is removed, and events are disconnected only when that removal
        /// succeeds, all under syncRoot.
        /// </summary>
        private bool InternalRemovePlatform(string platformID)
        {
            var result = false;
            lock (this.syncRoot)
            {
                IPlatformObject platformObject = null;
                if (this.ExperimentPlatforms.TryGetValue(platformID, out platformObject))
                {
                    this.SyncGroupManager.RemovePlatformFromSyncGroups(platformObject);
                    result = this.ExperimentPlatforms.Remove(platformID);
                    if (result)
                    {
                        DisconnectFromPlatformEvents(platformObject);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Removes a platform from the experiment and returns true, or returns false when the name
        /// is not a key or the internal removal fails. The name server releases display names and
        /// experiment ids for the platform and, for multiprocessor platforms, for all of its
        /// children. The platform is then disposed or only detached, depending on whether the
        /// platform object access still knows it.
        /// </summary>
        private bool DestroyExperimentPlatform(string platformName, bool keepName)
        {
            if (ExperimentPlatforms.ContainsKey(platformName))
            {
                var plO = ExperimentPlatforms[platformName];
                var isMpPf = PlatformHelper.IsPlatformMpPlatform(plO);
                var originalName = string.Empty;
                // The platform's PoName is captured before removal because the registration checks
                // and the platform object lookup below use it, while PoExperimentName may be
                // cleared later.
                originalName = string.IsNullOrEmpty(plO.PoName) ? string.Empty : plO.PoName;

                {
                    if (this.InternalRemovePlatform(platformName))
                    {
                        this.UnassignPlatform(plO);

                        // With keepName, names and ids are released one call per platform;
                        // otherwise they are gathered into lists and released in two batch calls.
                        if (keepName)
                        {
                            this.nameServer.RemovePlatformNames(new string[] { plO.PoDisplayName });
                            this.nameServer.RemovePlatformIds(new string[] { plO.PoExperimentName });

                            if (isMpPf)
                            {
                                foreach (var childPlatform in ((IPlatformGroup)plO).GetChildren(ChildrenSelection.All))
                                {
                                    this.nameServer.RemovePlatformNames(new string[] { childPlatform.PoDisplayName });
                                    this.nameServer.RemovePlatformIds(new string[] { childPlatform.PoExperimentName });
                                }
                            }
                        }
                        else
                        {
                            var displayNames = new List<string>();
                            var poExpNames = new List<string>();
                            displayNames.Add(plO.PoDisplayName);
                            poExpNames.Add(plO.PoExperimentName);

                            if (isMpPf)
                            {
                                foreach (var childPlatform in ((IPlatformGroup)plO).GetChildren(ChildrenSelection.All))
                                {
                                    displayNames.Add(childPlatform.PoDisplayName);
                                    poExpNames.Add(childPlatform.PoExperimentName);
                                }
                            }

                            this.nameServer.RemovePlatformNames(displayNames);
                            this.nameServer.RemovePlatformIds(poExpNames);
                        }

                        // When the original name is no longer registered, the platform is
                        // deactivated and disconnected, and then offered to the platform object
                        // manager for removal if it is obsolete.
                        if (!PlatformHelper.IsPlatformRegistered(originalName))
                        {
                            plO.PoActive = false;
                            PlatformHelper.DisconnectPlatform(plO, null);
                            PlatformHelper.RemoveFromPomIfObsolete(originalName);
                        }

                        // Defaults to disposing when no IPlatformObjectAccess is available;
                        // otherwise the platform is disposed only when lookup by its original name
                        // returns null.
                        bool disposePlatform = true;

                        IPlatformObjectAccess pem2 = this.FeatureManager.GetPlatformObjectAccess() as IPlatformObjectAccess;
                        if (pem2 != null)
                        {
                            disposePlatform = (pem2.GetPlatformObject(originalName) == null);
                        }

                        // Experiment trees are always disposed. Other platforms that are still
                        // known globally survive, but lose their experiment name, and so do their
                        // children, so they no longer look like experiment members.
                        if (disposePlatform || plO is IExperimentTree)
                        {
                            plO.Dispose();
                        }
                        else
                        {
                            plO.PoExperimentName = string.Empty;

                            if (isMpPf)
                            {
                                foreach (var childPlatform in ((IPlatformGroup)plO).GetChildren())
                                {
                                    childPlatform.PoExperimentName = String.Empty;
                                }
                            }
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Membership is tested by experiment name key, not by object identity, so a different
        /// object carrying the same PoExperimentName also counts as contained.
        /// </summary>
        private bool ContainsPlatform(IPlatformObject platform)
        {
            var id = platform.PoExperimentName;
            var idFound = ExperimentPlatforms.Keys.Contains(id);

            return idFound;
        }

        /// <summary>
        /// Reports ErrorNotAllowed and stops when configuration is not allowed. Otherwise it
        /// disconnects the platform, saves its configuration and shows the configure wizard; any
        /// result other than OK restores the saved configuration.
        /// </summary>
        public void ConfigurePlatformLight(IPlatformObject platform)
        {
            if (!PlatformHelper.IsConfigurePlatformAllowed())
            {
                MessageWrapper.Submit(new ErrorNotAllowed());
                return;
            }

            using (MessageWrapper.CreateLazyContext(new IDS_INFO_CONFIGURE()))
            {
                // The platform is disconnected before its state is serialized, so the snapshot and
                // the wizard both work on a disconnected platform.
                PlatformHelper.DisconnectPlatform(platform, null);
                using SimplePlatformConfigurationSerializer spcs = new SimplePlatformConfigurationSerializer();
                spcs.Serialize(platform);

                // When the platform returns no wizard pages, nothing is shown and the serialized
                // state is not restored.
                object[] wizardPages = platform.ProvideWizardPages(WizardPurpose.Configure, MenuCmdConfigure);
                if (wizardPages != null)
                {
                    // On OK the method returns straight away; the serializer is disposed on every path.
                    if (this.ShowConfigureWizard(wizardPages).Equals(DialogResult.OK))
                    {
                        return;
                    }

                    spcs.Deserialize(platform);
                    spcs.Dispose();
                }
            }
        }

        /// <summary>
        /// Collects each ProvidedPlatformType once, in the order first seen, from all platform
        /// objects; returns an empty list when the object access is not an IPlatformObjectManager2.
        /// </summary>
        private IEnumerable<PfmPlatformType> GetAvailablePlatformTypes()
        {
            var platformTypes = new List<PfmPlatformType>();
            var om = this.FeatureManager.GetPlatformObjectAccess() as IPlatformObjectManager2;
            if (om != null)
            {
                foreach (var platform in om.GetPlatformObjects(PlatformObjectType.Platform, (e) => true))
                {
                    if (!platformTypes.Contains(platform.ProvidedPlatformType))
                    {
                        platformTypes.Add(platform.ProvidedPlatformType);
                    }
                }
            }

            return platformTypes;
        }

        /// <summary>
        /// Concatenates the unassigned platforms of every available type, passing -1 as the
        /// purpose.
        /// </summary>
        private ICollection<IPlatformObject> GetUnassignedPlatforms()
        {
            var pf = new List<IPlatformObject> { };
            foreach (var type in GetAvailablePlatformTypes())
            {
                pf.AddRange(GetUnassignedPlatforms(-1, type));
            }

            return pf;
        }

        /// <summary>
        /// Returns an empty list unless the object manager is available and a seeker exists for the
        /// type; otherwise it returns the platforms of that type that pass IsAssignablePlatform.
        /// </summary>
        private ICollection<IPlatformObject> GetUnassignedPlatforms(int purpose, PfmPlatformType type)
        {
            var pf = new List<IPlatformObject> { };
            var om = this.FeatureManager.GetPlatformObjectAccess() as IPlatformObjectManager2;
            if (om != null && PlatformHelper.GetSeeker((int)type) != null)
            {
                var platforms = om.GetPlatformObjects(PlatformObjectType.Platform,
                    (o) => o.ProvidedPlatformType == type);
                platforms = platforms.Where(x => IsAssignablePlatform(x));
                pf.AddRange(platforms);
            }

            return pf;
        }

        /// <summary>
        /// Turns the SupportedPlatforms map into rows of {type as int, element 1, element 2 or
        /// empty string}; entries with fewer than two elements are skipped. With purpose 1, element
        /// 0 is checked as a license name and only licensed types are kept. For example, {"L", "A"}
        /// becomes {type, "A", ""}.
        /// </summary>
        private ICollection GetSupportedPlatforms(int purpose)
        {
            var platforms = new ArrayList();
            // The direct cast means SupportedPlatforms must be a Dictionary<PfmPlatformType,
            // string[]> or null; any other IDictionary type throws InvalidCastException here.
            Dictionary<PfmPlatformType, string[]> dict = (Dictionary<PfmPlatformType, string[]>)this.SupportedPlatforms;
            if (dict != null)
            {
                if (purpose == 1)
                {
                    foreach (var k in dict.Keys)
                    {
                        if (dict.TryGetValue(k, out var spArray))
                        {
                            var license = spArray[0];
                            if (FeatureManager.Coordinator.LicenseManager.HasValidLicense(license))
                            {
                                if (spArray.Length == 2)
                                {
                                    platforms.Add(new object[] { (int)k, spArray[1], String.Empty });
                                }
                                else if (spArray.Length > 2)
                                {
                                    platforms.Add(new object[] { (int)k, spArray[1], spArray[2] });
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (var k in dict.Keys)
                    {
                        if (dict.TryGetValue(k, out var spArray))
                        {
                            if (spArray.Length == 2)
                            {
                                platforms.Add(new object[] { (int)k, spArray[1], String.Empty });
                            }
                            else if (spArray.Length > 2)
                            {
                                platforms.Add(new object[] { (int)k, spArray[1], spArray[2] });
                            }
                        }
                    }
                }
            }

            return platforms;
        }

        /// <summary>
        /// Returns {platform, element 1 of its supported-platform entry} when that entry is a
        /// string array with at least three elements; in every other case, including a missing
        /// service, it returns null.
        /// </summary>
        private object GetAvailablePlatformItem(IPlatformObject platform)
        {
            object result = null;
            var paccess = (IPlatformObjectAccess)TypeFactoryHelper.ServiceProvider.GetService(typeof(IPlatformObjectAccess).GUID);
            if (paccess is not null)
            {
                var name = string.Empty;
                IDictionary supportedPlatforms = paccess.SupportedPlatforms;
                if (supportedPlatforms.Contains(platform.ProvidedPlatformType) &&
                    supportedPlatforms[platform.ProvidedPlatformType] is string[] &&
                    ((string[])supportedPlatforms[platform.ProvidedPlatformType]).Length >= 3)
                {
                    name = ((string[])supportedPlatforms[platform.ProvidedPlatformType])[1];
                    result = new object[] { platform, name };
                }
            }

            return result;
        }

        /// <summary>
        /// Delegates to PlatformHelper with the fixed extensions .hex, .mot and .s19 as candidates
        /// for the given variable description.
        /// </summary>
        internal string GetPreSelectedHexFile(string selectedVariableDescriptionName) =>
            PlatformHelper.GetPreSelectedHexFile(selectedVariableDescriptionName,
                new[] { ".hex", ".mot", ".s19" });

        /// <summary>
        /// Any failure, such as a missing feature or one that does not implement
        /// IAddPlatformPreselectionProvider, is logged and turned into 0 instead of being thrown.
        /// </summary>
        private int GetPreselectedPlatform()
        {
            try
            {
                var provider =
                    (IAddPlatformPreselectionProvider)this.FeatureManager.GetFeature("AddPlatformPreselection");
                return provider.PreSelectedPlatform;
            }
            catch (Exception ex)
            {
                var logger =
                    UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name);
                logger.Error(ex);
            }

            return 0;
        }

        /// <summary>
        /// Accepts either a platform or an IAddPlatformModel, in which case its SelectedPlatform is
        /// used; the type is stored as an int. A null result is ignored, and exceptions are logged,
        /// not rethrown.
        /// </summary>
        private void SetPreselectedPlatform(object source)
        {
            try
            {
                IPlatformObject pb = source as IPlatformObject;
                if (pb == null && source is IAddPlatformModel model)
                {
                    pb = model.SelectedPlatform;
                }

                if (pb is not null)
                {
                    var provider =
                        (IAddPlatformPreselectionProvider)this.FeatureManager.GetFeature("AddPlatformPreselection");
                    provider.PreSelectedPlatform = (int)pb.ProvidedPlatformType;
                }
            }
            catch (Exception ex)
            {
                var logger =
                    UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name);
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Validation needs the platform resolved by name, so the platform must already be
        /// reachable through GetPlatform when this is called.
        /// </summary>
        private bool IsHexFileValid(string hexFile, string platformName) =>
            PlatformHelper.IsHexFileValid(hexFile, GetPlatform(platformName), this.MessageWrapper);

        /// <summary>
        /// Does nothing for null or while raisePlatformAddedEvent is false. Otherwise it notifies
        /// three audiences in order: PlatformAdded subscribers with Experiment scope, the
        /// ExperimentPlatformAdded event, and the coordinator when it implements the internal
        /// coordinator interface.
        /// </summary>
        private void RaiseExternalPlatformAddedEvents(IPlatformObject platform)
        {
            if (platform is null)
            {
                return;
            }

            if (raisePlatformAddedEvent)
            {
                var eventArgs = new ExperimentPlatformAccessEventArgs();
                eventArgs.PlatformName = platform.PoExperimentName;

                Trace.WriteLine("new platform added to experiment");
                eventArgs.Scope = ExperimentPlatformAccessScope.Experiment;
                if (eventArgs is not null && PlatformAdded is not null)
                {
                    // DynamicDelegateInvoker is used, not a direct invoke, for the PlatformAdded
                    // event that the class exposes to COM event sinks.
                    DynamicDelegateInvoker.InvokeEvent(PlatformAdded, this,
                        eventArgs);
                }

                OnExperimentPlatformEvent(ExperimentPlatformAdded, platform.PoExperimentName);

                if (FeatureManager.Coordinator is IPlatformManagementCoordinatorInternal)
                {
                    ((IPlatformManagementCoordinatorInternal)FeatureManager.Coordinator)
                        .RaisePlatformAddedEvent(platform, null);
                }
            }
        }

        #endregion IAddPlatformProvider Members
    }
}
