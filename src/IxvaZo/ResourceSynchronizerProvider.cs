/*
 * Provides a feature whose creation and verification rest on the base class. Create passes through
 * the base result. VerifyConfiguration turns any nonzero base result into 2, first submitting a
 * validation-failed message when a message wrapper exists.
 */
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.Common.MessageHandler;
using torneTec.PlatformManagement.Foundation;
namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
  public class ResourceSynchronizerProvider : FeatureProviderBase
  {
    static long g_lTimeOut_Loading_ResourceSynchronizer = 5000;

    #region override
    /// <summary>
    /// Create feature.
    /// </summary>
    public override bool Create(object featureManager, object configuration)
    {
      if (base.Create(featureManager, configuration) != true)
        return false;

      return true;
    }

    /// <summary>
    /// Check, if create(with the given featuremanager and configuration) succeeded.
    /// </summary>
    /// <returns></returns>
    public override long VerifyConfiguration ()
    {
      long resultId = 0;

      // Any nonzero base code, whatever its value, collapses to 2, and 0 means success.
      if (base.VerifyConfiguration() != 0)
      {
        // Without a message wrapper, the failure is reported only through the return value.
        if (MessageWrapper != null)
        {
          // Unable to create the feature at startup.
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
      // The submodule number comes from a resource string, and int.Parse throws FormatException if
      // that string is not a valid integer.
      get { return int.Parse(Resources.IDS_SUBMODULENUMBER); }
    }

    #endregion override


    #region Event handling
    private void poStates_OnConnect(object sender, ComponentStateEventArgs e)
    {
      
    }

    private void events_OnNewPlatformObject(object sender, PlatformObjectEventArgs e)
    {
     
    }

    private void poStates_OnDisconnect(object sender, ComponentStateEventArgs e)
    {
     
    }
    #endregion
  }


}
