using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using torneTec.Common;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using torneTec.Common.Foundation.BasicDataStructures.Collections;
using torneTec.Common.Foundation.BasicDataStructures.Containers;
using torneTec.Common.Foundation.Misc;
using torneTec.Common.PlatformServices;
using torneTec.GlobalStateManagerNX;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Assignment;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.InterfaceDefinitions.PlatformManagement.Legacy;
using torneTec.InterfaceDefinitions.PlatformManagement.InternalLegacy;
using torneTec.PlatformManagement.Dialogs;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.Foundation.Resources;
using torneTec.PlatformManagement.Foundation.Utils;
using torneTec.PlatformObjects.Common;
using torneTec.ProjectExperimentNX;
using AutomationInterface = torneTec.InterfaceDefinitions.PlatformManagement.Automation27.ExperimentPlatformCOMAccess;
using torneTec.ControlDesk.Devices.Connect;
using torneTec.ControlDeskSequenceController.Interfaces;


namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
	/// <summary>
	/// The AddPlatformProvider has methods for adding a new platform to the experiment or for
	/// creating a new local platform instance.
	/// </summary>
	/// <remarks> The AddPlatformProvider manages the experiment specific platform instances
	/// and the availability of local platform objects as well as the life cycle (creation/destruction)
	/// of platform instances.
	/// The AddPlatformProvider also invokes the platform providers add platform wizard to create a
	/// new platform and connects the new platform instance to an existing one.
	/// </remarks>
	public partial class AddPlatformProvider : FeatureProviderBase, 
    IAddPlatformProvider, IAddPlatformProviderInternal, IXDeskCommand, IExperimentPlatformAccess,
	  IAddPlatformPropertyObjectInternal, IExperimentPlatformCOMAccess, IPlatformNameProvider, IPlatformNameProviderEvents,
    ISimulationTimeGroupProvider, IRenamePlatformProvider, IAutomationObjectProviderWithContext,
    IDiscontinuedPlatformProvider, ICSCClientIdentity
	{
		#region IAddPlatformProvider Members

		/// <summary>
		/// Shows the add platform dialog and adds the platform to the experiment.
    /// If the platform parameter is <c>null</c>, the add platform dialog will
    /// be shown to select a provided platform type. Also a new created local instance
    /// will be added to the experiment. 
    /// If the platform parameter contains a platform instance, it will be added to the experiment.
    /// The platform parameter must be derived
    /// from IPlatformObject (i.e. a local platform instance).
		/// </summary>
		/// <param name="platform">
    /// - If <c>null</c>: The add platform dialog will
    /// be shown to select a provided platform type. Also a new created local instance
    /// will be added to the experiment.
    /// - If the platform parameter contains a platform instance, it will be added to the experiment.
    /// The platform parameter must be derived from <see cref="IPlatformObject"/> (i.e. a local platform instance).
    /// </param>
    /// <param name="experimentPlatformName">Platform name in experiment</param>
		/// <returns>
		/// true if ok, false if an error occurs
		/// </returns>
    /// <remarks>
    /// If a platform instance is given in the platform parameter the instance must be created by calling 
    /// PlatformStorage().CreateProvidedPlatform().
    /// </remarks>
    public bool AddPlatformToExperiment(IPlatformObject platform, string experimentPlatformName)
    {
      // Without an open experiment there is nothing to add to, so the call fails before any dialog
      // or instance is created.
      if (projectExperimentHelper.GetActiveExperiment() == null)
        return false;

      // Set on every call so the display-name check made on the previous add does not carry over
      // to this one.
      CheckDisplayNameIsRequired = true; //reset the new experiment name

      // A null platform means the caller wants the user to choose a type; the wizard does the
      // whole add, and this method then returns true whatever the user did in it.
      if (platform == null)
      {
        ShowAddPlatformWizard();
      }
      else
      {
        if (PlatformHelper.IsPlatformNG(platform)) // Is this a Dream Platform?
        {
          // Starts out true so that, when no rename is needed, the experiment instance still goes
          // on to be assigned.
          bool isSuccess = true;
          // An NG platform already in the experiment is not added again, and the method returns
          // false for it.
          if (!projectExperimentHelper.IsPlatformInExperiment(platform)) // DreamPlatform not yet in experiment?
          {
            // The NG platform itself is never put into the experiment; a new experiment instance
            // of the same provided type stands in for it.
            IPlatformObject newPlatformInstance =
              CreateExperimentPlatform(
                ((IPlatformObjectBase)platform).ProvidedPlatformType); // Create new instance for experiment
            // Renames only when a name was asked for and the new instance did not already receive
            // it. A failed rename, for example because the name is taken, leaves the instance
            // unassigned and out of the experiment.
            if (!String.IsNullOrEmpty(experimentPlatformName) && newPlatformInstance !=
                null && !((IPlatformObjectBase)newPlatformInstance).PoDisplayName
                  .Equals(experimentPlatformName))
            {
              isSuccess = InternalRenamePlatform(newPlatformInstance, experimentPlatformName);
            }

            if (isSuccess)
            {
              // Help the generic type registration mechanism in finding the right type assigned to the DreamPlatform
              if (newPlatformInstance is IPlatformAssignment2 newPlatformAssignment) // Is this an assignable platform?
              {
                // An instance is only assigned and given an explorer node when the new instance is
                // IPlatformAssignment2 and the source is IPlatformRegister. In every other case
                // the new instance stays out of the experiment, but true is still returned.
                if (platform is IPlatformRegister platformRegister) // Is this a RegisterPlatform type?
                {
                  // Register info is handed over before SetAssignedPlatform, so the assignment
                  // begins from the source's registration data.
                  newPlatformAssignment.AssignFromRegisterInfo(PfmAssignmentMode.AssignBegin, platformRegister.RegisterInfo);
                  newPlatformAssignment.SetAssignedPlatform(platform); // Assign the DreamPlatform to the experiment platform. This establishes a container enlisting generic types                  
                  // The explorer node is created only after the assignment, so it never shows an
                  // instance that has no assigned platform.
                  CreateProjectExperimentNodeForPlatformObject(newPlatformInstance); // Finally, add platform instance to experiment
                }
              }
            }
          }
          else
          {
            isSuccess = false;
          }
          return isSuccess;
        }
        else // no DreamPlatform
        {
          if (!projectExperimentHelper.IsPlatformInExperiment(platform))
          {
            // Registration is looked up by PoName. Instances from CreateNamedPlatform have an
            // empty PoName, which keeps them unregistered.
            bool isRegistered = PlatformHelper.IsPlatformRegistered(platform.PoName);

            // An unregistered platform added interactively goes through its seeker, which applies
            // the assignment and connects it. Under automation, or when the platform is
            // registered, the name-server path below is used instead.
            if (!isRegistered && !AutomationFlag.IsAutomated)
            {
              IPlatformSeeker seeker = PlatformHelper.GetSeeker((int)((IPlatformObjectBase)platform).ProvidedPlatformType);

              // With no seeker for this type, nothing is assigned or connected, but the node, icon
              // and name updates below still run.
              if (seeker != null)
              {
                seeker.ApplyPlatformAssignment(null, platform);
                FinalizeAddPlatformToExperiment(platform);
              }
            }
            else
            {
              // A detected device has no experiment name yet: it gets a new id and the name chosen
              // for it in the experiment, if any.
              if (String.IsNullOrEmpty(platform.PoExperimentName))
              {
                platform.PoExperimentName = nameServer.CreatePlatformId();
                if (!String.IsNullOrEmpty(experimentPlatformName))
                  platform.PoDisplayName = nameServer.CreatePlatformName(experimentPlatformName, "experiment", true);
              }
              string displayName = null;
              if (!ContainsPlatform(platform))
              {
                if (!String.IsNullOrEmpty(platform.PoDisplayName))
                {
                  // The taken-name branch keeps the current display name, and a free name is
                  // replaced by a generated default. Both calls are left exactly as they are.
                  if (nameServer.IsPlatformNameInUse(platform.PoDisplayName))
                  {
                    displayName = platform.PoDisplayName;
                  }
                  else
                  {
                    displayName = nameServer.GetDefaultExperimentName(platform.ProvidedPlatformType);
                    displayName = nameServer.CreatePlatformName(displayName, "experiment", false);
                  }
                }
                else
                {
                  // An empty display name always gets a generated default name tagged
                  // "experiment".
                  displayName = nameServer.GetDefaultExperimentName(platform.ProvidedPlatformType);
                  displayName = nameServer.CreatePlatformName(displayName, "experiment", false);
                }

                // A registered platform starts its assignment with null register info before it is
                // added to the experiment list.
                if (isRegistered)
                {
                  if (platform is IPlatformAssignment assignable)
                    assignable.AssignFromRegisterInfo(PfmAssignmentMode.AssignBegin, null);
                }

                // The platform is keyed by PoExperimentName, its id, not by the display name
                // worked out above.
                AddPlatform(platform, platform.PoExperimentName);
              }
              else
              {
                // A platform that is already listed keeps its display name, and only the name info
                // is refreshed.
                displayName = platform.PoDisplayName;
              }

              // Tags the name as "experiment". IsHiddenExperimentPlatform tells names apart by
              // this info string.
              nameServer.SetPlatformNameInfo(displayName, "experiment");
            }

            CreateProjectExperimentNodeForPlatformObject(platform);

            // Group children are not in ExperimentPlatforms. They only get hidden names and
            // explorer nodes under the group.
            if (platform is IPlatformGroup platformGroup)
            {
              AddMpChildrenToProjectOrExperiment(platform);
            }

            PlatformHelper.UpdateExperimentDisplayName(platform, base.FeatureManager);
            PlatformHelper.UpdateExperimentIcons(platform, base.FeatureManager);

            // VEOS user-interface platforms also have to be known to the sync group manager.
            if (PfmPlatformType.VEOSUserInterface == platform.ProvidedPlatformType)
            {
              this.SyncGroupManager.OnCreateVEOSPlatform(platform);
            }
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Adds MUs and virtual CPUs to experiment.
    /// </summary>
    /// <param name="platform">The Platform.</param>
    private void AddMpChildrenToProjectOrExperiment(IPlatformObject platform)
    {
      // Add also MU children to the experiment
      IPlatformGroup platformGroup = platform as IPlatformGroup;

      // Assumes the caller has already checked for IPlatformGroup; a non-group platform would make
      // platformGroup null here.
      foreach (IPlatformObject platformChild in platformGroup.GetChildren())
      {
        string displayName = null;

        // check whether the poName is already used as name in PlatformNameServer
        // to avoid multiple usages of the same platformId in experiment
        if (!String.IsNullOrEmpty(platformChild.PoExperimentName) && !nameServer.IsPlatformNameInUse(platformChild.PoExperimentName))
        {
          displayName = platformChild.PoExperimentName;
        }

        if (String.IsNullOrEmpty(displayName))
        {
          // The fallback name is tagged "hidden" and written back to PoExperimentName, so the next
          // add finds it already in use.
          displayName = nameServer.GetDefaultExperimentName(platformChild.ProvidedPlatformType);
          displayName = nameServer.CreatePlatformName(displayName,
            "hidden", true);
          platformChild.PoExperimentName = displayName;
        }
        CreateProjectExperimentNodeForMpMember(platform, platformChild);
      }
    }

    #endregion

    #region PlatformAddedToExperiment Event

    /// <summary>
    /// Called every time a platform has been added to the experiment.
    /// </summary>
    /// <seealso cref="T:torneTec.InterfaceDefinitions.PlatformManagement.AddPlatformEventHandler" />
    public event AddPlatformEventHandler PlatformAddedToExperiment;

    #endregion

    #region PlatformRemovedFromExperiment Event

    /// <summary>
    /// Called every time a platform will be removed from the experiment.
    /// </summary>
    /// <seealso cref="T:torneTec.InterfaceDefinitions.PlatformManagement.RemovePlatformEventHandler" />
    public event RemovePlatformEventHandler PlatformRemovedFromExperiment;

    #endregion

    #region IXDeskCommand Members

    /// <summary>
    /// Performs a command when you click the associated control on the platform management toolbar. This is an implementation of the framework interface IXDeskCommand.
    /// </summary>
    /// <param name="itemId">Identification number of the clicked control</param>
    public void OnCommand(int itemId)
    {
      // show the add platform wizard
      if (itemId == (int)CommandId.c_provideChangeEcuAssignedConfiguration)
        ShowAddPlatformWizard();
    }

    /// <summary>
    /// Updates the state of control depending on the context of command. 
    /// This is an implementation of the framework interface IXDeskCommand.
    /// </summary>
    /// <param name="itemId">Identification number of the clicked control</param>
    /// <param name="itemEnable">will be set to true if the command is enabled</param>
    /// <param name="itemCheck">identifies id the control is in the checked or unchecked state</param>
    /// <param name="itemRadio">identifies id the control is in the radio state</param>
    /// <param name="itemText">controls text</param>
    public void OnUpdateCommandUi(int itemId, out bool itemEnable, out int itemCheck, out bool itemRadio, out string itemText)
    {
      // show the 'Add platform' button only when an experiment is opened
      if (itemId == (int)CommandId.c_provideChangeEcuAssignedConfiguration)
      {
        // The add command is enabled only while an experiment is open. Check, radio and text are
        // the same for every id.
        itemEnable = (projectExperimentHelper.GetActiveExperiment() != null);
        itemCheck = 0;
        itemRadio = false;
        itemText = string.Empty;
      }
      else
      {
        // Ids this provider does not handle are reported as disabled, so every out parameter is
        // still assigned.
        itemEnable = false;
        itemCheck = 0;
        itemRadio = false;
        itemText = string.Empty;
      }
    }

    #endregion

    #region IAddPlatformProvider Members

    #region SupportedPlatforms

    /// <summary>
    /// Returns an IDictionary of all
    /// supported platform types (PfmPlatformType) as keys with a string
    /// array as value. The string array has the following structure:
    /// [0] = ProgId
    /// [1] = Description
    /// [2] = CategoryPath
    /// [3] = ClassName
    /// </summary>
    public IDictionary SupportedPlatforms
    {
      get
      {
        Dictionary<PfmPlatformType, string[]> dict = new Dictionary<PfmPlatformType, string[]>();
        // The keys of SupportedPlatforms are cast to int, so they are assumed to be
        // PfmPlatformType values stored as ints. An entry that is not a LocalPlatformInfo would
        // throw here.
        foreach (int key in confReader.SupportedPlatforms.Keys)
        {
          PfmPlatformType pfmType = (PfmPlatformType)key;
          LocalPlatformInfo info = confReader.SupportedPlatforms[key] as LocalPlatformInfo;
          dict.Add(pfmType, new string[] { info.CreationInfo.GetProgId(),
            info.CreationInfo.GetInfo("Description"),
            info.CreationInfo.GetCategoryPath(),
            info.CreationInfo.GetClassName() });
        }
        return dict;
      }
    }

    #endregion

    #region OnCheckPlatformLicense

    /// <summary>
    /// Called before a platform instance will be created.
    /// You can cancel the creation process by setting the Proceed property of the arguments to false.
    /// </summary>
    /// <seealso cref="T:torneTec.InterfaceDefinitions.PlatformManagement.PlatformObjectEventArgs" />
    public event EventHandler<PlatformObjectEventArgs> OnCheckPlatformLicense;
    #endregion

    #endregion

    #region IAddPlatformProviderInternal Members

    #region AddPlatformPoInternal

    /// <summary>
    /// Gets the IAddPlatformPropertyObjectInternal interface used by
    /// internal providers of the experiment platform provider.
    /// </summary>
    public IAddPlatformPropertyObjectInternal AddPlatformPoInternal
    {
      // The provider implements IAddPlatformPropertyObjectInternal itself, so the internal
      // property object is the same instance.
      get { return this; }
    }

    #endregion

    #region PlatformNameServer

    /// <summary>
    /// Exposes the name server this provider uses for all name and id bookkeeping.
    /// </summary>
    public IPlatformNameServer PlatformNameServer
    {
      get { return nameServer; }
    }

    #endregion

    #endregion

    #region IPlatformLocalAccess Interface implementation

    #region CreateNamedPlatform

    /// <summary>
    /// Creates a new instance of the
    /// specified platform without putting it into an experiment. The name of the platform can be defined and is 
    /// not set automatically by the platform management.
    /// If the platformType is not supported <c>null</c> will beturned.
    /// The identifier of the experiment platform will be unique for all platforms, even if the 
    /// shell has been closed meanwhile.
    /// The unique identifier can also be used for advanced libraries like MAPort or MotionDesk.
    /// </summary>
    /// <param name="type">platform type</param>
    /// <param name="id">The requested platform id.</param>
    /// <param name="displayName">The requested display name.</param>
    /// <param name="ignoreExistingNames">if <c>true</c> it is allowed to
    /// provide a display name already in use. This prevents the platform management from trying to find
    /// another (free) display name. The caller has to provide a display name handling that can handle
    /// existing names in any case.</param>
    /// <returns>
    /// An IPlatformObject object implementing the interface of the requested platform.
    /// </returns>
    public IPlatformObject CreateNamedPlatform(PfmPlatformType type, string id, string displayName, bool ignoreExistingNames)
    {
      // Stays null when the type has no platform info or the factory returns null, and that null
      // is returned to the caller.
      IPlatformObject createdPlatformInstance = null;
      // get the created platform information 
      LocalPlatformInfo info = confReader.GetPlatformInfo(type);

      if (info != null)
      {
        // create the platform instance from the creation info
        createdPlatformInstance = PlatformObjectFactory.CreatePlatformObject(
          PlatformObjectType.ProvidedByPlatform, info);

        if (createdPlatformInstance != null)
        {
          // create the platform instance using the ConfigurationData
          ((IPlatformObjectBase)createdPlatformInstance).Create(base.FeatureManager,
            info.Configuration);

          // set the PoName to empty string to ensure the unregistered behavior
          ((IPlatformObjectBase)createdPlatformInstance).PoName = string.Empty;

          // set the display name with a default name

          string tempName = nameServer.GetDefaultExperimentName(type);
          // A null or invalid requested name is replaced by a generated default tagged "new".
          // ignoreExistingNames is not read here, so a valid name is taken as given even when it
          // is already in use.
          if (displayName == null)
          {
            displayName = nameServer.CreatePlatformName(tempName, "new", true);
          }
          else if (!PlatformNameHelper.IsValidPlatformName(displayName))
          {
            displayName = nameServer.CreatePlatformName(tempName, "new", true);
          }
          ((IPlatformObjectBase)createdPlatformInstance).PoDisplayName = displayName;
          // Giving an explicit id lets a caller re-create an instance under a known id. A null id
          // gets a fresh one from the name server.
          string localId = id;
          if (localId == null)
            localId = nameServer.CreatePlatformId();                    
          createdPlatformInstance.PoExperimentName = localId;
          // Adding under an id that is already present throws, as Add does for a duplicate key,
          // and this happens before the licence check and event hookup.
          this.ExperimentPlatforms.Add(localId, createdPlatformInstance);

          //check license
          if (OnCheckPlatformLicense != null)
          {
            // The ProgId goes in the Tag so license handlers can tell which implementation is
            // being created.
            PlatformObjectEventArgs e =
              new PlatformObjectEventArgs(type, createdPlatformInstance)
              {
                Tag = info.CreationInfo.GetProgId()
              };

            // Handler exceptions are swallowed by the empty callback, so a failing license handler
            // never stops creation. The instance is returned whatever Proceed ends up as.
            DynamicDelegateInvoker.InvokeEvent<PlatformObjectEventArgs, Exception>(OnCheckPlatformLicense, this, e,
              exInfo => { });
          }

          // Events are connected only after the instance is registered under its id.
          ConnectToPlatformEvents(createdPlatformInstance);
        }
      }
      return createdPlatformInstance;
    }

    #endregion

    #region CreateExperimentPlatform

    /// <summary>
    /// Creates a new instance of the
    /// specified platform without putting it into an experiment. The identifier of the experiment platform will be unique for all platforms, 
    /// even if the shell has been closed meanwhile. The unique identifier can also be used for advanced libraries 
    /// like MAPort or MotionDesk.
    /// If the platformType is not supported <c>null</c> will beturned.
    /// </summary>
    /// <param name="type">platform type</param>
    /// <returns>An IPlatformObject object implementing the interface of the requested platform.</returns>
    public IPlatformObject CreateExperimentPlatform(PfmPlatformType type)
    {
      // The "new"-tagged default name is made here, so CreateNamedPlatform accepts it when it is
      // valid.
      string displayName = nameServer.GetDefaultExperimentName(type);
      displayName = nameServer.CreatePlatformName(displayName, "new", true);
      return CreateNamedPlatform(type, null, displayName, false);
    }
    #endregion

    #region DestroyExperimentPlatform

    /// <summary>
    /// Destroys an experiment platform instance. 
    /// When the sand box handling is active, the experiment platform
    /// instance will be not destoyed immediatly, but can be destroyed after automatically restoring the original experiment platform.
    /// As well the garbage collector can destroy a non deleted experiment platform when the reference count gets 0. 
    /// In some cases, (e.G.e.g. platform management shown) it is better to remove the provided platform from the experiment. In this case use <see cref="M:AddPlatformProvider.DestroyExperimentPlatform(System.String,System.Boolean)" />
    /// If the platform is referneced by an other platform, the extra method <c>RemovePlatformExternal</c> will be called. It means
    /// the remove method implementation must also deal with platform referencing!
    /// </summary>
    /// <param name="platformName">The platform name.</param>
    /// <returns></returns>
    public bool DestroyExperimentPlatform(string platformName)
    {
      // Destroys outright rather than hiding, which is the default for callers outside the cleanup
      // path.
      return DestroyExperimentPlatform(platformName, false);
    }

    #endregion

    #region RemoveObsoletePlatforms

    /// <summary>
    /// Removes all obsolete experiment platform instances. 
    /// Obsolete experiment platforms are those which are not part of current experiment
    /// and are not part of the project. In case of the fromExperiment and fromProject 
    /// parameters there is not taken into account if a platform is part of the current
    /// experiment or the project.
    /// </summary>
    /// <param name="fromExperiment">if set to <c>true</c> consider platforms not part of current experiment.</param>
    /// <param name="fromProject">if set to <c>true</c> consider platforms not part of current project.</param>
    public void RemoveObsoletePlatforms(bool fromExperiment, bool fromProject)
    {
      // Ids are collected first and destroyed afterwards, because destroying while enumerating
      // ExperimentPlatforms.Keys would change the collection during the loop.
      List<string> obsolete = new List<string>();
      foreach (string platformId in ExperimentPlatforms.Keys)
      {
        IPlatformObject platform = ExperimentPlatforms[platformId];
        if (platform != null)
        {
          bool isInExp = projectExperimentHelper.IsPlatformInExperiment(platform);
          bool isInPro = projectExperimentHelper.IsPlatformInProject(platform);

          // With fromExperiment, platforms in the experiment but not in the project are removed.
          // With fromProject, every platform in the project is removed.
          if ((fromExperiment & isInExp) && !isInPro ||
            (fromProject & isInPro))
          {
            obsolete.Add(platformId);
          }
          else if (!(fromExperiment) && !isInExp && !(fromProject) && !isInPro)
          {
            // check against selected platform in "add platform" dialog
            // if fromExperiment = false or fromProject = false, this clean up does not remove every platform object, 
            // so we have to check, if this object is an specified object (depending on fromProject or fromExperiment)
            IPlatformObject platformFromDialog = GetSelectedPlatformFromWizard();
            if (!(platform.Equals(platformFromDialog)))
            {
              obsolete.Add(platformId);
            }
          }
        }
      }

      // Cleaning up after the experiment hides platforms instead of removing them outright.
      bool hideInsteadOfRemove = fromExperiment;
      foreach (string platformId in obsolete)
      {
        DestroyExperimentPlatform(platformId, hideInsteadOfRemove);
      }
    }
    #endregion

    private IPlatformObject GetSelectedPlatformFromWizard()
    {

      // Null when the wizard control or its add-platform model is not present, which lets every
      // unused instance be removed.
      IPlatformObject result = null;
      if (addPlatformControl != null)
      {
        IAddPlatformModel model = ((IPlatformManagementControl)addPlatformControl).Model as IAddPlatformModel;
        if (model != null)
        {
          result = model.SelectedPlatform;
        }
      }

      return result;
    }

    /// <summary>
    /// Rename the platform display name taking special care of sand box feature
    /// </summary>
    /// <returns>returns false if the new name can't be set</returns> 
    public bool InternalRenamePlatform(IPlatformObject platform, string newDisplayName)
    {
      // A name already in use fails before anything changes, so the platform and the name server
      // stay untouched.
      if (nameServer.IsPlatformNameInUse(newDisplayName))
      {
        return false;
      }
      String platformId = platform.PoExperimentName;
      string oldDisplayName = ((IPlatformObjectBase)platform).PoDisplayName;
      bool disableActivate = false;
      // A listed platform is taken out before its names change and put back afterwards under the
      // same id, so the list stays consistent. It is put back only if the removal reported
      // success.
      if (ExperimentPlatforms.ContainsKey(platformId)) // in experiment ?
      {
        disableActivate = InternalRemovePlatform(platformId);
      }

      // The name info is read before the old name is dropped, so the "experiment" or "hidden" tag
      // moves over to the new name.
      object nameInfo = nameServer.GetPlatformNameInfo(oldDisplayName);
      nameServer.RemovePlatformNames(new string[] { oldDisplayName });
      nameServer.RemovePlatformIds(new string[] { platformId });

      ((IPlatformObjectBase)platform).PoDisplayName = newDisplayName;

      if (disableActivate)
      {
        InternalAddPlatform(platform, platformId);
      }

      // The id is added back after the names, because it was removed together with the old name
      // above.
      nameServer.AddPlatformId(platformId); // this is needed for startup tmp deployment part
      nameServer.AddPlatformName(newDisplayName, nameInfo);
      return true;
    }

    public void InsertIntoExperiment(IPlatformObject platform, string experimentName)
    {
      // A null platform is ignored without raising an error.
      if (platform == null) return;

      //gather children in case of mp
      List<IPlatformObject> children = new List<IPlatformObject>();
      // Children are collected before any renaming so the hidden members can be given nodes
      // afterwards.
      if (platform is IPlatformGroup)
      {
        children.AddRange(((IPlatformGroup)platform).GetChildren());
      }

      bool isRegistered = PlatformHelper.IsPlatformRegistered(
        ((IPlatformObjectBase)platform).PoName);

      IPlatformSeeker seeker = PlatformHelper.GetSeeker((int)((IPlatformObjectBase)platform).ProvidedPlatformType);

      // The flag guarded by SafeFlagResetter goes back to its earlier value once the assignment
      // ends, even if it throws.
      if (seeker != null && !isRegistered)
      {
        // If the device is not yet registered, we have to restore the device assignment before adding the device
        using (new SafeFlagResetter(() => this.automaticAssignmentOnRegister, value => this.automaticAssignmentOnRegister = value))
        {
          seeker.ApplyPlatformAssignment(null, platform);
        }
      }

			// The experiment name is passed as the id for InternalAddPlatform.
			if (!(ContainsPlatform(platform))) // platform not yet in experiment?
			{
        InternalAddPlatform(platform, experimentName);
			}

      // Renames only when the experiment name differs from the current display name.
      if (!String.Equals(experimentName, platform.PoDisplayName))
      {
        RenamePlatform(platform, experimentName);
      }

      // Tags the name as "experiment" before the node is created.
      nameServer.SetPlatformNameInfo(experimentName, "experiment");
      CreateProjectExperimentNodeForPlatformObject(platform); // create node in project experiment explorer

      foreach (IPlatformObject child in children)
      {
        //give unique name if old one not unique
        if (string.IsNullOrEmpty(child.PoDisplayName) || !IsHiddenExperimentPlatform(child.PoDisplayName))
        {
          string defaultName = nameServer.GetDefaultExperimentName(child.ProvidedPlatformType);
          defaultName = nameServer.CreatePlatformName(defaultName,
              "hidden", true);
          child.PoDisplayName = defaultName;
          child.PoExperimentName = nameServer.CreatePlatformId();
        }
        CreateProjectExperimentNodeForMpMember(platform, child); // create node in project experiment explorer
      }

      // Registered platforms begin assignment with null register info after they have been
      // inserted.
      if (isRegistered)
      {
        IPlatformAssignment assignable = platform as IPlatformAssignment;
        if (assignable != null)
          assignable.AssignFromRegisterInfo(PfmAssignmentMode.AssignBegin, null);
      }

      if (PfmPlatformType.VEOSUserInterface == platform.ProvidedPlatformType)
      {
        this.SyncGroupManager.OnCreateVEOSPlatform(platform);
      }

      // Preselects the inserted platform for the UI.
      SetPreselectedPlatform(platform);
    }

    public bool AddPlatform(IPlatformObject platform, string id)
    {
      return InternalAddPlatform(platform, id);
    }

    public bool RemovePlatform(string experimentName)
    {
      bool removed = false;
      IPlatformObject platformObject = null;
      // The experiment name is the key into ExperimentPlatforms. An unknown key returns false and
      // changes nothing.
      if (ExperimentPlatforms.TryGetValue(experimentName, out platformObject))
      {
        if (InternalRemovePlatform(experimentName))
        {
          // Names are released and the experiment name cleared only after the removal succeeds.
          nameServer.RemovePlatformNames(new string[] { experimentName });
          platformObject.PoExperimentName = string.Empty;
          removed = true;
        }
      }
      return removed;
    }

    public void FinalizeAddPlatformToExperiment(IPlatformObject platformObject)
    {
      // Connect the new platform instance if it wasn't
      bool wasConnected = PlatformHelper.IsPlatformConnected(platformObject);

      // Connects with the startup context whether or not the platform was already connected.
      PlatformHelper.ConnectPlatform(platformObject, FeatureManager, ConnectContext.FromStartup);

      // If connection succeeded that the platform wasn't connected
      // now add the platform to the forgotten platforms.
      if (!wasConnected && PlatformHelper.IsPlatformConnected(platformObject) &&
        PlatformHelper.IsForgottenPlatform(platformObject))
      {
        PlatformHelper.AddForgottenPlatformObject(platformObject);
      }
    }

		#endregion

		#region IExperimentPlatformProviderInternal Members

    public IPlatformObject CreateNamedHiddenExperimentPlatform(PfmPlatformType type, string platformId,
      string platformDisplayName)
    {
      // Returns null for an unsupported type or a failed creation.
      IPlatformObject createdPlatformInstance = null;
      // get the created platform information 
      LocalPlatformInfo info = confReader.GetPlatformInfo(type);

      if (info != null)
      {
        // create the platform instance from the creation info
        createdPlatformInstance = PlatformObjectFactory.CreatePlatformObject(
          PlatformObjectType.ProvidedByPlatform, info);

        if (createdPlatformInstance != null)
        {
          // create the platform instance using the ConfigurationData
          ((IPlatformObjectBase)createdPlatformInstance).Create(base.FeatureManager,
            null);

          // A null id gets a fresh one. A given id is used as it is, without checking for
          // duplicates.
          if (platformId == null)
          {
            platformId = nameServer.CreatePlatformId();                    
          }
          createdPlatformInstance.PoExperimentName = platformId;

          // set the PoName to empty string to ensure the unregistered behavior
          ((IPlatformObjectBase)createdPlatformInstance).PoName = string.Empty;

          // set the display name with a default name
          string displayName = string.IsNullOrEmpty(platformDisplayName) || nameServer.IsPlatformNameInUse(platformDisplayName) ?
            nameServer.GetDefaultExperimentName(type) : platformDisplayName;
          // mark the name as "hidden"
          displayName = nameServer.CreatePlatformName(displayName,
            "hidden", true);
          ((IPlatformObjectBase)createdPlatformInstance).PoDisplayName = displayName;

          //check license
          if (OnCheckPlatformLicense != null)
          {
            PlatformObjectEventArgs e =
              new PlatformObjectEventArgs(type, createdPlatformInstance)
              {
                Tag = info.CreationInfo.GetProgId()
              };

            // License handler exceptions are swallowed here as well, so creation goes on.
            DynamicDelegateInvoker.InvokeEvent<PlatformObjectEventArgs, Exception>(OnCheckPlatformLicense, this, e,
              exInfo => { });
          }
        }
      }
      return createdPlatformInstance;
    }

    public IPlatformObject CreateHiddenExperimentPlatform(PfmPlatformType type, string experimentName)
    {
      // The experiment name is used as the platform id, and the display name is generated.
      return CreateNamedHiddenExperimentPlatform(type, experimentName, null);
    }

    public bool IsHiddenExperimentPlatform(string experimentName)
    {
      // A name that is not in use is never hidden. Its info must be a string containing "hidden".
      if (nameServer.IsPlatformNameInUse(experimentName))
      {
        string nameInfo = nameServer.GetPlatformNameInfo(experimentName) as string;
        if (nameInfo != null && nameInfo.Contains("hidden"))
        {
          return true;
        }
      }
      return false;
    }

    public void RemoveHiddenExperimentPlatform(string experimentName)
    {
      // Only the name is released. The platform id and any explorer node are left unchanged.
      nameServer.RemovePlatformNames(new string[] { experimentName });
    }

    #endregion
    
    #region IRenamePlatformProvider Members

    /// <summary>
    /// Gets the default display name.
    /// </summary>
    /// <param name="platform"></param>
    /// <returns></returns>
    public string GetDefaultDisplayName(IPlatformObject platform)
    {
      return Foundation.Utils.DisplayNameBuilder.GetDefaultDisplayName(platform);
    }

    #endregion

    #region IMigratedProjectExistingPlatformProvider Members

    /// <summary>
    /// Is called at the end of the ExternalPlatformManagementMigration.AddPlatformToMigratedExperiment because the order of the
    /// <see cref="SpecialTaskEvent.OnLoadExperiment"/> can't be changed without regression test problems.
    /// </summary>
    /// <param name="platform">The platform.</param>
    /// <returns></returns>
    public bool AddPlatformToMigratedExperiment(IPlatformObject platform)
    {
      bool result = false;

      // SafeFlagResetter brings raisePlatformAddedEvent back to its earlier value even if the add
      // throws.
      using (new SafeFlagResetter(() => this.raisePlatformAddedEvent, value => this.raisePlatformAddedEvent = value))
      {
        // AddPlatformProvider.AddPlatformToExperiment calls AddPlatformProvider.InternalAddPlatform that raises the PlatformAddedToExperiment event.
        result = AddPlatformToExperiment(platform);
      }

      return result;
    }

    #endregion
  }
}
