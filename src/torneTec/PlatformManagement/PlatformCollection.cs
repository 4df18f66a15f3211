namespace torneTec.PlatformManagement
{
  using torneTec.Common.Automation;
  using torneTec.ControlDesk.ReentrancyLib.Sync;
  using torneTec.ControlDeskSequenceController.Enums;
  using torneTec.ControlDeskSequenceController.Interfaces;
  using torneTec.InterfaceDefinitions.PlatformManagement;
  using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
  using torneTec.PlatformManagement;
  using torneTec.PlatformManagement.Automation;
  using torneTec.PlatformManagement.Foundation;
  using torneTec.PlatformManagement.Foundation.Utils;
  using torneTec.PlatformManagement.FeatureProvider.IxvaZo;
  using Properties = torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties;
  using System;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using System.Reflection;
  using System.Runtime.InteropServices;
  using NLog;

  /// <summary>
  /// This COM object enables the automation interface for working on a Platform Management platform collection in the function class context.
  /// This collection consists of one or more platform objects.
  /// </summary>
  [ComVisible(true)]
  [ComDefaultInterface(typeof(IPmPlatforms))]
  [ProgId("torneTec.PlatformCollection.2")]
  [ClassInterface(ClassInterfaceType.None)]
  public class PlatformCollection : PlatformCollectionBase, IPmPlatforms, torneTec.ControlDeskSequenceController.Interfaces.ICSCClientIdentity
  {
    private readonly STAInvoker m_STAInvoker = new STAInvoker();
    private static readonly NLog.Logger Log = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Initializes a new instance of the PlatformCollection class.
    /// </summary>
    /// <param name="filter">Filter</param>
    /// <param name="featureManager">Feature manager</param>
    public PlatformCollection(PlatformFilter filter, IFeatureManager featureManager)
      : base(filter, featureManager)
    {
      // Only experiment-filtered collections are seeded and kept in step with events and the
      // sequence controller. A project-filtered collection starts empty and gets no subscriptions.
      if (PlatformFilter == PlatformFilter.Experiment)
      {
        IAddPlatformProvider addPlatformProvider = FeatureManager.GetFeature("AddPlatform") as IAddPlatformProvider;
        if (addPlatformProvider is IExperimentPlatformAccess)
        {
          ExperimentPlatformAccessScope scope = ExperimentPlatformAccessScope.LiveCollection;
          IEnumerable<IPlatformObject> platformList = (addPlatformProvider as IExperimentPlatformAccess).GetPlatforms(scope);
          // This seeds the list with the current live collection; the handlers subscribed below
          // keep it in step afterwards.
          this.PlatformList.AddRange(platformList);

          // Dispose removes these handlers under the same condition. If the condition changes
          // here, it must change there too, or the provider keeps this object alive and keeps
          // calling into it.
          addPlatformProvider.PlatformAddedToExperiment += new AddPlatformEventHandler(addPlatformProvider_PlatformAddedToExperiment);
          addPlatformProvider.PlatformRemovedFromExperiment += new RemovePlatformEventHandler(addPlatformProvider_PlatformRemovedFromExperiment);
        }

        registerAtSequenceController();
      }
    }

    #region Private members

    private void addPlatformProvider_PlatformAddedToExperiment(PlatformObjectEventArgs e)
    {
      // Only direct additions (reason Added: the platform itself, not a member added to a group
      // already there) are mirrored. A full reload is handled by AddAllPlatforms after an experiment load.
      if (e.Reason == PlatformObjectEventArgs.EventReason.Added)
      {
        this.AddPlatformToList(e.PlatformObject);
      }
    }


    /// <summary>
    /// It will execute the Action in a reentrant lock of the StaInvokerDecoration.
    /// </summary>
    /// <param name="action">Call of the function using the action.</param>
    private void StaInvokerDecoration(Action action)
    {
      // The lock is reentrant, so a nested call on the same thread does not block on itself.
      using (ReentrancyLock.GetToolautomationLock())
      {
        action();
      }
    }

    /// <summary>
    /// It will execute the Func in a reentrant lock of the StaInvokerDecoration.
    /// </summary>
    /// <typeparam name="T">Returntype of the func.</typeparam>
    /// <param name="action">Call of the function using the Func.</param>
    /// <returns>Returntype of the function.</returns>
    private T StaInvokerDecoration<T>(Func<T> action)
    {
      using (ReentrancyLock.GetToolautomationLock())
      {
        return action();
      }
    }

    private void addPlatformProvider_PlatformRemovedFromExperiment(PlatformObjectEventArgs e)
    {
      // Direct removals (reason RemovedFromExperiment, the one the provider raises) are mirrored.
      if (e.Reason == PlatformObjectEventArgs.EventReason.RemovedFromExperiment)
      {
        this.RemovePlatformFromList(e.PlatformObject);
      }
    }
    private void addPlatformProvider_PlatformAddedToProject(PlatformObjectEventArgs e)
    {
      if (e.Reason == PlatformObjectEventArgs.EventReason.DirectAddition)
      {
        this.AddPlatformToList(e.PlatformObject);
      }
    }

    private void addPlatformProvider_PlatformRemovedFromProject(PlatformObjectEventArgs e)
    {
      if (e.Reason == PlatformObjectEventArgs.EventReason.DirectRemoval)
      {
        this.RemovePlatformFromList(e.PlatformObject);
      }
    }

    /// <summary>
    /// Gets the automation API version
    /// </summary>
    private AutomationAPIVersion PlatformAutomationAPIVersion
    {
      get
      {
        string automationAPIVersion = string.Empty;
        IProductSettingsProviderInternal productSettingsProviderInternal = this.FeatureManager.GetFeature(PlatformManagementConstants.ProductSettingsProvider) as IProductSettingsProviderInternal;
        if (productSettingsProviderInternal != null)
        {
          // If the setting is absent, it defaults to "2.0".
          automationAPIVersion = (string)productSettingsProviderInternal.ReadSetting(PlatformManagementSettings.SectionGeneralSettings, PlatformManagementSettings.SettingPlatformAutomationAPIVersion, "2.0", typeof(string));
        }

        // Any unrecognised value, including the empty string used when the provider is missing,
        // maps to V2.
        switch (automationAPIVersion)
        {
          case "1.0": return AutomationAPIVersion.V1;
          case "2.0": return AutomationAPIVersion.V2;
          default: return AutomationAPIVersion.V2;
        }
      }
    }

    private int GetMaximumOfExperimentInstancesCount(PfmPlatformType platformType)
    {
      // int.MaxValue means no limit when the plugin type carries no
      // MaximumOfExperimentInstancesAttribute.
      int maximumCount = int.MaxValue;
      IAddPlatformProviderInternal addPlatformProvider = this.FeatureManager.GetFeature("AddPlatform") as IAddPlatformProviderInternal;
      // The SupportedPlatforms entry is read as a string array. Index 3 holds the plugin type
      // name; entries with fewer than four items fall back to the default.
      var supportedPlatform = addPlatformProvider.SupportedPlatforms[platformType] as string[];
      if (supportedPlatform != null && supportedPlatform.Length >= 4)
      {
        var pluginType = Type.GetType(supportedPlatform[3], false);
        if (null != pluginType)
        {
          // Inherited attributes count, and only the first one found is used.
          if (new List<object>(pluginType.GetCustomAttributes(typeof(MaximumOfExperimentInstancesAttribute), true)).FirstOrDefault() is MaximumOfExperimentInstancesAttribute maximumOfExperimentInstances)
          {
            maximumCount = maximumOfExperimentInstances.Count;
          }
        }
      }
      return maximumCount;
    }

    private int GetActualExperimentInstancesCount(PfmPlatformType platformType)
    {
      int actualCount = 0;
      var platformProvider = this.FeatureManager.GetFeature("AddPlatform") as IExperimentPlatformAccess;
      if (platformProvider != null)
      {
        // Counts the instances of this type currently in the live experiment collection. Without
        // the provider the count is 0.
        actualCount = platformProvider.GetPlatforms(ExperimentPlatformAccessScope.LiveCollection).Where(x => x.ProvidedPlatformType == platformType).Count();
      }

      return actualCount;
    }

    private bool SupportsGlobalPlatform(PlatformType platformType)
    {
      bool globalPlatform = true;
      IAddPlatformProviderInternal addPlatformProvider = this.FeatureManager.GetFeature("AddPlatform") as IAddPlatformProviderInternal;
      var supportedPlatform = addPlatformProvider.SupportedPlatforms[platformType] as string[];
      if (supportedPlatform != null && supportedPlatform.Length >= 4)
      {
        var pluginType = Type.GetType(supportedPlatform[3], false);
        if (null != pluginType)
        {
          if (new List<object>(pluginType.GetCustomAttributes(typeof(SupportsGlobalPlatformAttribute), true)).FirstOrDefault() is SupportsGlobalPlatformAttribute supportsGlobalPlatformAttribute)
          {
            globalPlatform = supportsGlobalPlatformAttribute.IsGlobalPlatformSupported;
          }
        }
      }
      return globalPlatform;
    }

    protected override object InternalAdd(PfmPlatformType platformType, string customName)
    {
      int maximumInstances = this.GetMaximumOfExperimentInstancesCount(platformType);
      int actualInstances = this.GetActualExperimentInstancesCount(platformType);
      // The limit is checked before anything is created, so no hidden platform needs cleanup when
      // the limit is hit. For example, with a maximum of 1 and one live instance, 1 >= 1 throws.
      if (actualInstances >= maximumInstances)
      {
        throw new COMException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.COMExceptionMaximumInstancesReached, maximumInstances));
      }
      
      // In the CalDesk product context, a project-filtered collection refuses to create platforms.
      if (this.FeatureManager.Coordinator.GetProductContext().Contains(Properties.Resources.ProductContextCalDesk) && (this.PlatformFilter == PlatformFilter.Project))
      {
        throw new InvalidOperationException();
      }

      IPlatformObject platformObject = null;
      IAddPlatformProviderInternal addPlatformProvider = this.FeatureManager.GetFeature("AddPlatform") as IAddPlatformProviderInternal;
      if (addPlatformProvider != null)
      {
        {
          // The platform is created hidden and becomes part of the experiment only through
          // AddPlatformToExperiment below.
          platformObject = addPlatformProvider.CreateNamedHiddenExperimentPlatform(platformType, null, customName);
        }

        if (null != platformObject)
        {
          if (customName != null)
          {
            // The custom name is applied again through the provider's rename path after creation.
            addPlatformProvider.InternalRenamePlatform(platformObject, customName);
          }

          IAddPlatformProvider addPlatformProviderV = addPlatformProvider as IAddPlatformProvider;
          if (addPlatformProviderV != null)
          {
            bool result = true;
            // For a project filter the experiment add is skipped and result stays true.
            if (this.PlatformFilter == PlatformFilter.Experiment)
            {
              result = addPlatformProviderV.AddPlatformToExperiment(platformObject);
            }

            if (!result)
            {
              // The experiment name is read before the destroy call, because destruction is looked
              // up by that name. This keeps a failed add from leaving a hidden platform behind.
              string platformName = platformObject.PoExperimentName.Clone() as string;
              addPlatformProvider.DestroyExperimentPlatform(platformName);
              platformObject = null;
              throw new InvalidOperationException();
            }

            // The GUI is refreshed only after the add has succeeded.
            this.FeatureManager.UpdateGUI(FeatureManagerUpdate.FeatureManagerProperties, EventArgs.Empty);
          }
        }
      }

      return platformObject;
    }
    #endregion

    #region Public Members

    /// <summary>
    /// Get the number of added platform objects.
    /// </summary>
    int IPmPlatforms.Count
    {
      get
      {
        // Each member follows the same pattern. A call made off the STA thread is re-dispatched to
        // that thread and re-enters this same member, so the body below only ever runs where
        // InvokeRequired is false. AutomationFlag marks the body as running on behalf of
        // automation for its duration.
        if (m_STAInvoker.InvokeRequired)
        {
          var call = new STAInvoker.STACallWrapper<int>(() => ((IPmPlatforms)this).Count);
          return m_STAInvoker.Call(call);
        }
        using (new AutomationFlag())
        {
          return base.Count;
        }
      }
    }

    /// <summary>
    /// Add a new platform  object to the collection.
    /// </summary>
    /// <param name="PlatformType">Type of platform object</param>
    /// <returns>The interface to the new platform.</returns>
    object IPmPlatforms.Add(PlatformType PlatformType)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        var call = new STAInvoker.STACallWrapper<object, PlatformType>(((IPmPlatforms)this).Add);
        return m_STAInvoker.Call(call, PlatformType);
      }
      using (new AutomationFlag())
      {
        // Mutating automation calls are gated by AppDomain data. Only the exact shape {false,
        // message} refuses the call, and it throws that message. {true, "x"}, a missing entry, or
        // an array of another length all let the call through.
        var settings = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
        if (settings != null)
        {
          if ((settings.Length == 2) &&
              (settings[0] is bool) && !((bool)settings[0]) &&
              (settings[1] is string))
          {
            throw new InvalidOperationException(settings[1] as string);
          }
        }

        // The public Add validates the enum value before casting.
        return this.Add(PlatformType);
      }
    }

    /// <summary>
    /// Add a platform object the collection by its index.
    /// </summary>
    /// <param name="Index">Either an integer which is the index or the name of the platform</param>
    /// <returns>True if the new platform was added, false if the creation of the new platform failed.</returns>
    bool IPmPlatforms.AddExistingPlatform(object Index)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        var call = new STAInvoker.STACallWrapper<bool, object>(((IPmPlatforms)this).AddExistingPlatform);
        return m_STAInvoker.Call(call, Index);
      }

      using (new AutomationFlag())
      {
        var settings = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
        if (settings != null)
        {
          if ((settings.Length == 2) &&
              (settings[0] is bool) && !((bool)settings[0]) &&
              (settings[1] is string))
          {
            throw new InvalidOperationException(settings[1] as string);
          }
        }

        return this.AddExistingPlatform(Index);
      }
    }

    /// <summary>
    /// Add a platform object with a custom name the collection by its index.
    /// </summary>
    /// <param name="Index">Either an integer which is the index or the name of the platform</param>
    /// <param name="PlatformName">The new platform name of the added platform </param>
    /// <returns>True if the new platform was added, false if the creation of the new platform failed.</returns>
    bool IPmPlatforms.AddExistingWithCustomName(object Index, string PlatformName)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        var call = new STAInvoker.STACallWrapper<bool, object, string>(((IPmPlatforms)this).AddExistingWithCustomName);
        return m_STAInvoker.Call(call, Index, PlatformName);
      }

      using (new AutomationFlag())
      {
        var settings = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
        if (settings != null)
        {
          if ((settings.Length == 2) &&
              (settings[0] is bool) && !((bool)settings[0]) &&
              (settings[1] is string))
          {
            throw new InvalidOperationException(settings[1] as string);
          }
        }

        return this.AddExistingWithCustomName(Index, PlatformName);
      }
    }

    /// <summary>
    /// Add a platform object the collection by its index.
    /// </summary>
    /// <param name="Index">Either an integer which is the index or the name of the platform</param>
    /// <returns>True if the new platform was added, false if the creation of the new platform failed.</returns>
    bool IPmPlatforms.AddProjectPlatform(object Index)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        var call = new STAInvoker.STACallWrapper<bool, object>(((IPmPlatforms)this).AddProjectPlatform);
        return m_STAInvoker.Call(call, Index);
      }

      using (new AutomationFlag())
      {
        var settings = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
        if (settings != null)
        {
          if ((settings.Length == 2) &&
              (settings[0] is bool) && !((bool)settings[0]) &&
              (settings[1] is string))
          {
            throw new InvalidOperationException(settings[1] as string);
          }
        }

        return this.AddProjectPlatform(Index);
      }
    }

    /// <summary>
    /// Add a new platform  object to the collection with the custom name.
    /// </summary>
    /// <param name="PlatformType">Type of platform object.</param>
    /// <param name="PlatformName">Name of the platform with the specified type.</param>
    /// <returns>The interface to the new platform.</returns>
    object IPmPlatforms.AddWithCustomName(PlatformType PlatformType, string PlatformName)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        var call = new STAInvoker.STACallWrapper<object, PlatformType, string>(((IPmPlatforms)this).AddWithCustomName);
        return m_STAInvoker.Call(call, PlatformType, PlatformName);
      }
      using (new AutomationFlag())
      {
        var settings = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
        if (settings != null)
        {
          if ((settings.Length == 2) &&
              (settings[0] is bool) && !((bool)settings[0]) &&
              (settings[1] is string))
          {
            throw new InvalidOperationException(settings[1] as string);
          }
        }

        return this.AddWithCustomName(PlatformType, PlatformName);
      }
    }

    /// <summary>
    /// Checks if this key is in the collection.
    /// </summary>
    /// <param name="Index">The key being checked.</param>
    /// <returns>True if in collection, otherwise false.</returns>
    bool IPmPlatforms.Contains(object Index)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        var call = new STAInvoker.STACallWrapper<bool, object>(((IPmPlatforms)this).Contains);
        return m_STAInvoker.Call(call, Index);
      }
      using (new AutomationFlag())
      {
        return base.Contains(Index);
      }
    }

    /// <summary>
    /// Gets the enumerator for the platform collection.
    /// </summary>
    /// <returns>Get the enumerator for the platform collection.</returns>
    System.Collections.IEnumerator IPmPlatforms.GetEnumerator()
    {
      if (m_STAInvoker.InvokeRequired)
      {
        var call = new STAInvoker.STACallWrapper<System.Collections.IEnumerator>(((IPmPlatforms)this).GetEnumerator);
        return m_STAInvoker.Call(call);
      }
      using (new AutomationFlag())
      {
        return base.GetEnumerator();
      }
    }

    /// <summary>
    /// Access specified platform object in collection.
    /// </summary>
    /// <param name="Index">The name or number of the platform in the collection.</param>
    /// <returns>A pointer to the platform interface.</returns>
    object IPmPlatforms.Item(object Index)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        var call = new STAInvoker.STACallWrapper<object, object>(((IPmPlatforms)this).Item);
        return m_STAInvoker.Call(call, Index);
      }
      using (new AutomationFlag())
      {
        return base.Item(Index);
      }
    }

    /// <summary>
    /// Removes a platform from the collection.
    /// </summary>
    /// <param name="Index">The platform index or name to be removed.</param>
    void IPmPlatforms.Remove(object Index)
    {

      if (m_STAInvoker.InvokeRequired)
      {
        var call = new STAInvoker.STACallWrapperVoid<object>(((IPmPlatforms)this).Remove);
        // Remove, RemoveAll and Rename hold the tool automation lock while the call is marshalled
        // to the STA thread. The other members marshal without it, so any change to this set
        // changes which automation calls are serialized against each other.
        StaInvokerDecoration(() => m_STAInvoker.Call(call, Index));
        return;
      }
      using (new AutomationFlag())
      {
        var settings = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
        if (settings != null)
        {
          if ((settings.Length == 2) &&
              (settings[0] is bool) && !((bool)settings[0]) &&
              (settings[1] is string))
          {
            throw new InvalidOperationException(settings[1] as string);
          }
        }

        base.Remove(Index);
      }
    }

    /// <summary>
    /// Removes all platforms from the collection.
    /// </summary>
    /// <returns>True if all platforms were removed.</returns>
    bool IPmPlatforms.RemoveAll()
    {
      if (m_STAInvoker.InvokeRequired)
      {        
        var call = new STAInvoker.STACallWrapper<bool>(((IPmPlatforms)this).RemoveAll);
        return this.StaInvokerDecoration(()=> m_STAInvoker.Call(call));
      }

      using (new AutomationFlag())
      {
        var settings = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
        if (settings != null)
        {
          if ((settings.Length == 2) &&
              (settings[0] is bool) && !((bool)settings[0]) &&
              (settings[1] is string))
          {
            throw new InvalidOperationException(settings[1] as string);
          }
        }
        
        return base.RemoveAll();
      }
    }

    /// <summary>
    /// Renames the specified platform
    /// </summary>
    /// <param name="Index">Index or name of the platform to be renamed.</param>
    /// <param name="NewPlatformName">New name of the platform.</param>
    void IPmPlatforms.Rename(object Index, string NewPlatformName)
    {
      if (m_STAInvoker.InvokeRequired)
      {       
        var call = new STAInvoker.STACallWrapperVoid<object, string>(((IPmPlatforms)this).Rename);
        this.StaInvokerDecoration(()=> m_STAInvoker.Call(call, Index, NewPlatformName));
        return;
      }
      using (new AutomationFlag())
      {
        var settings = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
        if (settings != null)
        {
          if ((settings.Length == 2) &&
              (settings[0] is bool) && !((bool)settings[0]) &&
              (settings[1] is string))
          {
            throw new InvalidOperationException(settings[1] as string);
          }
        }

        base.Rename(Index, NewPlatformName);
      }
    }

    /// <summary>
    /// Adds a existing platform by the given index.
    /// </summary>
    /// <param name="index">The index for the needed platform.</param>
    /// <returns>True if adding existing platform was successful.</returns>
    public bool AddExistingPlatform(object index)
    {
      bool retVal = false;
      using (new AutomationFlag())
      {     
        if (this.PlatformFilter == PlatformFilter.Experiment)
        {
          // The index may be a name, a facade or a number; see
          // GetPlatformFromRegisteredPlatformCollectionByIndex.
          var platform = GetPlatformFromRegisteredPlatformCollectionByIndex(index);
          if (null == platform)
          {
            throw new ArgumentOutOfRangeException("Index");
          }
          var addPlatformProvider = this.FeatureManager.GetFeature("AddPlatform") as IAddPlatformProvider;
          var projectExperimentHelper = this.FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport) as IProjectExperimentHelper;
          if (addPlatformProvider != null && projectExperimentHelper != null)
          {
            // A platform that is not assignable is reported as already in use.
            if ((addPlatformProvider as IAddPlatformProviderInternal).IsAssignablePlatform(platform))
            {
              // A platform that is already in the experiment raises ArgumentException rather than
              // being added twice.
              if (this.PlatformFilter == PlatformFilter.Experiment && (!projectExperimentHelper.IsPlatformInExperiment(platform)))
              {
                addPlatformProvider.AddPlatformToExperiment(platform);
              }
              else
              {
                // This is reached when the platform is already part of the experiment.
                throw new ArgumentException();
              }
            }
            else
            {
              throw new COMException("Platform is already in use");
            }
          }
          this.FeatureManager.UpdateGUI(FeatureManagerUpdate.FeatureManagerProperties, EventArgs.Empty);
          retVal = true;
        }
        else
        {
          throw new InvalidOperationException();
        }
      }

      return retVal;
    }

    private IPlatformObject GetPlatformFromRegisteredPlatformCollectionByIndex(object index)
    {
      IPlatformObject platformObject = null;
      if (index != null)
      {
        // Facade factories count only when they produce a facade; other platforms always count.
        // The list is sorted by PoName, so a numeric index means a position in name order. For
        // example, with registered names "B" and "A", index 0 yields "A".
        List<IPlatformObject> allPlatforms = ((IPlatformObjectManager2)this.FeatureManager.Coordinator.PlatformObjectManager).GetRegisteredPlatforms(o => o is IFacadeFactory ? (((IFacadeFactory)o).NewFacade(null) == null ? false : true) : true).OrderBy(x => x.PoName).ToList();
        if (index is string)
        {
          // get platform by name
          platformObject = allPlatforms.Where(z => z.PoName.Equals((string)index, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
        }
        else if (index is IPlatformFacadeBase)
        {
          // get platform by facade
          platformObject = ((IPlatformFacadeBase)index).OwnerPlatform;
        }
        else if (allPlatforms != null && allPlatforms.Count > 0)
        {
          // get platform by index
          int platformIndex = Convert.ToInt32(index);
          // An out-of-range number yields null, which callers turn into an exception. A value that
          // Convert.ToInt32 cannot convert throws instead. A null index returns null without
          // building the list.
          platformObject = allPlatforms.ElementAtOrDefault(platformIndex);
        }
      }
      return platformObject;
    }

    /// <summary>
    /// Creates a new platform of the given platform type.
    /// </summary>
    /// <param name="platformType">The platform type for the new platform.</param>
    /// <returns>The object of the new platform.</returns>
    public object Add(PlatformType platformType)
    {
      // Undefined enum values are rejected before the cast, which relies on PlatformType and
      // PfmPlatformType sharing numeric values.
      if (!Enum.IsDefined(typeof(PlatformType), platformType))
      {
        throw new ArgumentOutOfRangeException();
      }

      var processedType = (PfmPlatformType)platformType;
      return base.Add(processedType);
    }

    /// <summary>
    /// Creates a new platform of the given platform type with a custom platform name.
    /// </summary>
    /// <param name="platformType">The platform type for the new platform.</param>
    /// <param name="platformName">The name for the new platform.</param>
    /// <returns>The object of the new platform.</returns>
    public object AddWithCustomName(PlatformType platformType, string platformName)
    {
      if (!Enum.IsDefined(typeof(PlatformType), platformType))
      {
        throw new ArgumentOutOfRangeException();
      }

      // The name passes two checks: the syntactic one here and the name server's validation below.
      // A name already present in the experiment is then refused with ArgumentException.
      if (!PlatformNameHelper.IsValidPlatformName(platformName))
      {
        throw new COMException(
          string.Format(
            CultureInfo.CurrentCulture,
            Properties.Resources.IDS_PLATFORM_NAME_INVALID,
            platformName));
      }

      if (this.FeatureManager.GetFeature("AddPlatform") is IExperimentPlatformAccess platformAccess)
      {
        ThrowExceptionIfPlatformNameIsNotValid(platformName, platformAccess);
        if (platformAccess.GetPlatform(platformName) != null)
        {
          throw new ArgumentException();
        }

        var processedType = (PfmPlatformType)platformType;
        var provider = InternalAdd(processedType, platformName);
        // When the created object is a facade factory that yields a facade, the facade is returned
        // to the caller instead of the raw platform object. NewFacade is called a second time to
        // obtain it.
        if (provider != null && provider is IFacadeFactory)
        {
          var facade = provider as IFacadeFactory;
          if (facade.NewFacade(null) != null)
          {
            provider = facade.NewFacade(null);
          }
        }

        return provider;
      }

      // Without experiment platform access nothing is created and null is returned.
      return null;
    }

    /// <summary>
    /// Performs the platform removal.
    /// </summary>
    /// <param name="po">Platform object to remove.</param>
    /// <returns>A value indicating whether the platform was removed successfully.</returns>
    protected override bool RemovePlatformObject(IPlatformObject po)
    {
      if (this.FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport) is IProjectExperimentHelper)
      {
        IAddPlatformProvider addPlatformProvider = this.FeatureManager.GetFeature("AddPlatform") as IAddPlatformProvider;
        if (addPlatformProvider != null)
        {
          // The name is captured before removal so the check below can confirm the platform is
          // really gone. If it is still present, InvalidOperationException is thrown.
          string platformName = po.PoExperimentName;
          addPlatformProvider.RemovePlatformFromExperiment(po);

          // Check whether removal is really done
          if (this.Contains(platformName))
          {
            throw new InvalidOperationException();
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Adds a global platform.
    /// </summary>
    private bool AddProjectPlatform(object index)
    {
      // This method is obsolete; can no longer be used. ProjectPlatforms are no 
      // longer supported; all platforms are in an experiment now and
      // AddExistingPlatform can be used to add platforms to the experiment.
      throw new COMException("Global platforms/devices are no longer supported");
    }


    /// <summary>
    /// Adds a existing platform using the given platform name by the given index.
    /// </summary>
    /// <param name="index">The index for the needed platform.</param>
    /// <param name="platformName">The custom name of the platform.</param>
    /// <returns>True if adding existing platform was successful.</returns>
    public bool AddExistingWithCustomName(object index, string platformName)
    {
      bool retVal = false;

      if (this.PlatformFilter == PlatformFilter.Experiment)
      {
        if (this.FeatureManager.GetFeature("AddPlatform") is IExperimentPlatformAccess experimentPlatformAccess)
        {
          // Names already in use are rejected before the index type is examined.
          if (((IAddPlatformProviderInternal)experimentPlatformAccess).PlatformNameServer.IsPlatformNameInUse(platformName))
          {
            throw new ArgumentException();
          }

          // Only short, int or string indices are accepted here; facades, which
          // AddExistingPlatform accepts, raise ArgumentException.
          if ((index is short) || (index is int) || (index is string))
          {
            ThrowExceptionIfPlatformNameIsNotValid(platformName, experimentPlatformAccess);
            if (!PlatformNameHelper.IsValidPlatformName(platformName))
            {
              throw new COMException(
                string.Format(
                  CultureInfo.CurrentCulture,
                  Properties.Resources.IDS_PLATFORM_NAME_INVALID,
                  platformName));
            }

            // This is the same lock that guards clearing and refilling the list on experiment load
            // and close.
            lock (_syncRoot)
            {
              var platform = GetPlatformFromRegisteredPlatformCollectionByIndex(index);
              if (null != platform)
              {
                var addPlatformProvider = experimentPlatformAccess as IAddPlatformProviderInternal;
                if (addPlatformProvider.IsAssignablePlatform(platform))
                {
                  var platforms = new List<IPlatformObject>(experimentPlatformAccess.GetPlatforms(ExperimentPlatformAccessScope.LiveCollection));

                  // A platform that is already live in the experiment returns false without an
                  // exception.
                  if (platforms.Contains(platform))
                  {
                    return retVal;
                  }

                  // The name is passed to the add, which makes it the display name; the id is the provider's.
                  if (this.PlatformFilter == PlatformFilter.Experiment)
                  {
                    ((IAddPlatformProvider)experimentPlatformAccess).AddPlatformToExperiment(platform, platformName);
                  }

                  retVal = true;
                }
                else
                {
                  throw new COMException("Platform is already in use");
                }
              }
              else
              {
                throw new IndexOutOfRangeException();
              }
            } // lock
          }
          else
          {
            throw new ArgumentException();
          }
        }
      }
      else
      {
        throw new InvalidOperationException();
      }

      return retVal;
    }

    /// <summary>
    /// Throws an exception if the given platform name is not valid.
    /// </summary>
    /// <param name="platformName">The name of the platform that has to verify.</param>
    private static void ThrowExceptionIfPlatformNameIsNotValid(string platformName, IExperimentPlatformAccess platformAccess)
    {
      // The name server's result pairs a validity flag with a message. The message is submitted
      // and its text becomes the COMException message.
      var nameValidationResult = ((platformAccess as IAddPlatformProviderInternal).PlatformNameServer as IPlatformNameValidator).IsPlatformNameValid(platformName);
      if (!nameValidationResult.Item1)
      {
        throw new COMException(SubmitMessageAndGetMessageText(nameValidationResult.Item2));
      }
    }

    /// <summary>
    /// Submits given message to take over center of torneTec.
    /// </summary>
    /// <param name="message">The message to submit.</param>
    /// <returns>A message text.</returns>
    private static string SubmitMessageAndGetMessageText(torneTec.Common.MessageHandler.BaseMessage message)
    {
      var componentName = PlatformManagementConstants.GetComponentName();
      // The submodule number comes from resources, and int.Parse throws if that text is not an
      // integer.
      var platformManagementMessageHandler = torneTec.Common.MessageHandler.MessageHandlerFactory.CreateMessageHandler(PlatformManagementConstants.s_PlatformManagement, int.Parse(Properties.Resources.IDS_SUBMODULENUMBER), componentName);
      return platformManagementMessageHandler.SubmitMessage(message, null, null).GetMessageText();
    }

    /// <summary>
    /// Releases all resources held by an instance.
    /// </summary>
    /// <param name="disposing">A value indicating whether the Dispose method is called directly or from the finalizer.</param>
    protected override void Dispose(bool disposing)
    {
      // This mirrors the constructor's condition so that only the handlers added there are
      // removed.
      IAddPlatformProvider addPlatformProvider = this.FeatureManager.GetFeature("AddPlatform") as IAddPlatformProvider;
      if (addPlatformProvider is IExperimentPlatformAccess && PlatformFilter == PlatformFilter.Experiment)
      {
        addPlatformProvider.PlatformAddedToExperiment -= new AddPlatformEventHandler(addPlatformProvider_PlatformAddedToExperiment);
        addPlatformProvider.PlatformRemovedFromExperiment -= new RemovePlatformEventHandler(addPlatformProvider_PlatformRemovedFromExperiment);
      }

      // Unregister at sequence controller
      unregisterFromSequenceController();

      base.Dispose(disposing);
    }

    #endregion
    #region CSC interface methods

    /// <summary>
    /// Name of this CSC client.
    /// </summary>
    public string Name
    {
      // This is a fixed name that identifies this client to the sequence controller.
      get { return "PlatformCollection"; }
    }

    /// <summary>
    /// Handler for ControlDeskSequenceController's post load experiment event.
    /// </summary>
    /// <param name="context">Context informaion.</param>
    private void AddAllPlatforms(ICSCContext context)
    {
      Log.Info(MethodBase.GetCurrentMethod());
      // Clearing and refilling use two separate locks, so a reader taking the lock in between can
      // see an empty list.
      lock (_syncRoot)
      {
        this.PlatformList.Clear();
      }

      var platformProvider = this.FeatureManager.GetFeature("AddPlatform") as IExperimentPlatformAccess;
      if (platformProvider != null)
      {
        var scope = ExperimentPlatformAccessScope.LiveCollection;
        var platformList = platformProvider.GetPlatforms(scope);
        lock (_syncRoot)
        {
          this.PlatformList.AddRange(platformList);
        }
      }
    }

    /// <summary>
    /// Loading an experiment rebuilds the list and closing one clears it, so the list follows the
    /// open experiment rather than individual events alone.
    /// </summary>
    private void registerAtSequenceController()
    {
      // Add all item to the platform list after experiment was loaded.
      CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsLoadExperiment>(SequenceTypes.stLoadExperiment, sequence => sequence.PostLoadExperiment += AddAllPlatforms);

      // Remove from platform list after experiment was closed.
      CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsCloseExperiment>(SequenceTypes.stCloseExperiment, sequence => sequence.PostCloseExperiment += RemoveAllPlatforms);
    }

    /// <summary>
    /// Handler for ControlDeskSequenceController's post close experiment event.
    /// </summary>
    /// <param name="context">Context informaion.</param>
    private void RemoveAllPlatforms(ICSCContext context)
    {
      Log.Info(MethodBase.GetCurrentMethod());
      lock (_syncRoot)
      {
        this.PlatformList.Clear();
      }
    }

    /// <summary>
    /// These are the counterparts of the subscriptions in registerAtSequenceController and are
    /// called from Dispose.
    /// </summary>
    private void unregisterFromSequenceController()
    {
      CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsLoadExperiment>(SequenceTypes.stLoadExperiment, sequence => sequence.PostLoadExperiment -= AddAllPlatforms);

      CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsCloseExperiment>(SequenceTypes.stCloseExperiment, sequence => sequence.PostCloseExperiment -= RemoveAllPlatforms);
    }
    #endregion
  }
}
