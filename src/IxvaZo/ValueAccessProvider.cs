/*
 * Builds a DSCValueAccess around the platform-access feature and drives it from
 * platform-management events. Create looks up the "AddPlatform" feature and subscribes to startup,
 * shutdown and platform add and remove events. It then builds the value access with online and
 * measurement state both false. When startup completes, the value access is notified, registered
 * as a service under its type GUID and hooked to global-state changes. On shutdown those
 * subscriptions and the registration are undone and the fields are cleared. Global-state changes
 * are mapped onto the value access's online and measurement flags.
 */
using System;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties;
using torneTec.CmnDSValueAccess;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.Common.MessageHandler;
using torneTec.PlatformManagement.Foundation;
using torneTec.Common.ServiceProviderInterfaces;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
  public class ValueAccessProvider : FeatureProviderBase
  {
    #region Fields

    /// <summary>
    /// Null until Create succeeds and again after shutdown; every handler checks it before using
    /// it.
    /// </summary>
    private DSCValueAccess m_ValueAccess;
    private IExperimentPlatformAccess m_PlatformAccess;

    #endregion

    #region override
    public override bool Create(object featureManager, object configuration)
    {
      if (base.Create(featureManager, configuration) != true)
        return false;

      #region AddPlatforms

      // get the AddPlatform - interface
      if (FeatureManager != null)
      {
        // The feature is fetched by the literal name "AddPlatform". A missing feature, or one that
        // does not implement IExperimentPlatformAccess, fails creation.
        m_PlatformAccess = FeatureManager.GetFeature("AddPlatform") as IExperimentPlatformAccess;
        if (m_PlatformAccess == null)
        {
          // error interface AddPlatform not available
          MessageWrapper.SubmitAndForget(new IDS_CREATE_FEATURE_FAILED(PlatformManagementConstants.GetComponentName()));
          return false;
        }
      }

      #endregion AddPlatforms

      #region Event subscription

      // With a null FeatureManager both as-casts give null, so Create ends in the failure branch
      // below and returns false.
      IPlaformManagementEvents platformEventProvider = FeatureManager as IPlaformManagementEvents;
      IComponentStateEvents platformStateProvider = FeatureManager as IComponentStateEvents;

      // Both interfaces must be present. A partial match subscribes nothing and fails creation.
      if ((platformStateProvider != null) && (platformEventProvider != null))
      {
        platformStateProvider.OnStartupCompleted += new EventHandler<ComponentStateEventArgs>(poStates_OnStartupCompleted);
        platformStateProvider.OnStartShutDown += new EventHandler<ComponentStateEventArgs>(poStates_OnStartShutDown);
        platformEventProvider.OnNewPlatformObject += new EventHandler<PlatformObjectEventArgs>(poEvents_OnNewPlatformObjectEvent);
        platformEventProvider.OnRemovePlatformObject += new EventHandler<PlatformObjectEventArgs>(poEvents_OnRemovePlatformObject);
      }
      else
      {
        // Event subscription failed
        MessageWrapper.SubmitAndForget(new IDS_CONNECT_FAILED());
        return false;
      }

      #endregion Event subscription


      #region feature preparation
      try
      {
        m_ValueAccess = new DSCValueAccess(m_PlatformAccess);
        if (m_ValueAccess == null)
        {
          MessageWrapper.SubmitAndForget(new IDS_CREATE_FEATURE_FAILED("ValueAccessProvider"));
          return false;
        }

      }
      catch
      {
        // Any exception from the DSCValueAccess constructor is reported as a create failure and
        // makes Create return false.
        MessageWrapper.SubmitAndForget(new IDS_CREATE_FEATURE_FAILED("ValueAccessProvider"));
        return false;
      }

      // The value access starts offline and not measuring, and gsm_StateChanged later sets both
      // flags from the global state.
      m_ValueAccess.NotifyOnlineState(false);
      m_ValueAccess.NotifyMeasuremenetState(false);

      #endregion feature preparation

      return true;
    }

    public override long VerifyConfiguration()
    {
      long resultId = 0;

      // Verification also fails when Create stopped before building the value access, and after
      // shutdown has cleared both fields.
      if ((base.VerifyConfiguration() != 0) ||
         (m_PlatformAccess == null) ||
         (m_ValueAccess == null)
         )
      {
        if (MessageWrapper != null)
        {
          MessageWrapper.SubmitAndForget(new IDS_VALIDATION_FAILED(PlatformManagementConstants.GetComponentName()));
        }
        resultId = 2;
      }

      return resultId;
    }

    /// <summary>
    /// Gets the submodule number of the derived class.
    /// </summary>
    protected override int SubModuleNumber
    {
      get { return int.Parse(Resources.IDS_SUBMODULENUMBER); }
    }

    #endregion override

    #region events

    private void poStates_OnStartupCompleted(object sender, ComponentStateEventArgs e)
    {

      try
      {
        if (m_ValueAccess == null)
          return;

        // The value access is told startup is complete before it is registered, so the service is
        // published only after NotifyStartup has run.
        m_ValueAccess.NotifyStartup();

        ISpServiceProvider iSpServProv = TypeFactoryHelper.ServiceProvider;
        if (iSpServProv != null)
        {
          iSpServProv.RegisterService
          (
            m_ValueAccess,
            typeof(DSCValueAccess).GUID
          );
          iSpServProv = null;
        }

        // The global state feature is looked up only here. If it is missing, state changes go
        // unobserved and the initial offline flags remain.
        IGlobalStateProvider globalStateProvider = FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderGlobaleStateManager) as IGlobalStateProvider;
        if (globalStateProvider != null)
        {
          globalStateProvider.StateChanged += new GlobalStateEventHandler(gsm_StateChanged);
          globalStateProvider = null;
        }
      }
      catch // nothing to do; can't throw from eventhandler
      {
      }
    }

    private void poStates_OnStartShutDown(object sender, ComponentStateEventArgs e)
    {
      // This handler is subscribed only after Create found both interfaces on FeatureManager, so
      // these direct casts are expected to succeed.
      IComponentStateEvents stateEventProvider = (IComponentStateEvents)FeatureManager;
      if (stateEventProvider != null)
      {
        // Removing with a new delegate works because delegates for the same method and target
        // compare equal.
        stateEventProvider.OnStartupCompleted -= new EventHandler<ComponentStateEventArgs>(poStates_OnStartupCompleted);
        stateEventProvider.OnStartShutDown -= new EventHandler<ComponentStateEventArgs>(poStates_OnStartShutDown);
        stateEventProvider = null;
      }

      IPlaformManagementEvents platformEventProvider = (IPlaformManagementEvents)FeatureManager;
      if (platformEventProvider != null)
      {
        platformEventProvider.OnNewPlatformObject -= new EventHandler<PlatformObjectEventArgs>(poEvents_OnNewPlatformObjectEvent);
        platformEventProvider.OnRemovePlatformObject -= new EventHandler<PlatformObjectEventArgs>(poEvents_OnRemovePlatformObject);
        platformEventProvider = null;
      }

      IGlobalStateProvider globalStateProvider = FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderGlobaleStateManager) as IGlobalStateProvider;
      if (globalStateProvider != null)
      {
        globalStateProvider.StateChanged -= new GlobalStateEventHandler(gsm_StateChanged);
        globalStateProvider = null;
      }

      m_PlatformAccess = null;

      ISpServiceProvider iSpServProv = TypeFactoryHelper.ServiceProvider;
      if (iSpServProv != null)
      {
        iSpServProv.UnregisterService
        (
          typeof(DSCValueAccess).GUID
        );
        iSpServProv = null;
      }

      // The finally block clears m_ValueAccess even when NotifyShutdown throws, so later events
      // and VerifyConfiguration treat it as gone; the exception still propagates.
      try
      {
        if (m_ValueAccess != null)
        {
          m_ValueAccess.NotifyShutdown();
        }
      }
      finally
      {
        m_ValueAccess = null;
      }
    }

    /// <summary>
    /// Event handler for NewPlatformObject event.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void poEvents_OnNewPlatformObjectEvent(object sender, PlatformObjectEventArgs e)
    {
      if (m_ValueAccess == null)
        return;
    }

    /// <summary>
    /// Event handler for RemovePlatformObject event.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void poEvents_OnRemovePlatformObject(object sender, PlatformObjectEventArgs e)
    {
      // Only the platform's PoName is passed on, and a null PlatformObject is ignored.
      if (e.PlatformObject != null)
      {
        try
        {
          if (m_ValueAccess == null)
            return;
          m_ValueAccess.NotifyPlatformRemoved(e.PlatformObject.PoName);

        }
        catch
        {
          // nothing to do; can't throw from eventhandler
        }
      }
    }

    /// <summary>
    /// Event handler for the global State notification.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void gsm_StateChanged(object sender, GlobalStateEventArgs e)
    {
      if (m_ValueAccess == null)
        return;

      // Both states are re-read from the global state on every change rather than taken from the
      // event arguments.
      int iMeasurementState = GlobalStateHelper.GetGlobalState(GlobalState.MeasurementState, base.FeatureManager);
      int iBoolState = GlobalStateHelper.GetGlobalState(GlobalState.OnlineState, base.FeatureManager);
      BoolState bOnlineState = (BoolState)iBoolState;
      MeasureState eMeasurementState = (MeasureState)iMeasurementState;


      // Online is reported when the online state is True or the measurement state is
      // MeasureOffline. Example: online False with MeasureOffline gives online true and
      // measurement true, while online True with any other measurement state gives online true and
      // measurement false.
      if ((BoolState.True == bOnlineState) || (MeasureState.MeasureOffline == eMeasurementState))
      {
        m_ValueAccess.NotifyOnlineState(true);

      }
      else
      {
        m_ValueAccess.NotifyOnlineState(false);
      }

      if (MeasureState.MeasureOffline == eMeasurementState)
      {
        m_ValueAccess.NotifyMeasuremenetState(true);

      }
      else
      {
        m_ValueAccess.NotifyMeasuremenetState(false);
      }
    }

    #endregion events
  }
}
