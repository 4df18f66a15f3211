/*
 * Wraps the four ISimpleProgressProvider calls in static helpers that do nothing when the provider
 * is null, so callers can pass an optional provider without checking it themselves.
 */
using System;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.WizardPagesLib;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
  public static class ProgressBarHelper
  {
    public static bool StartNewGlobalProgress(ISimpleProgressProvider progressProvider, string title, string description)
    {
      // Stays false for a null provider, so the caller gets the same result as for a refused
      // start.
      bool returnValue = false;
      if (progressProvider != null)
      {
        returnValue = progressProvider.StartNewGlobalProgress(title, description);
      }
      return returnValue;
    }

    /// <summary>
    /// The step is passed through unchanged; what it means is up to the provider.
    /// </summary>
    public static void Progress(ISimpleProgressProvider progressProvider, int step)
    {
      if (progressProvider != null)
      {
        progressProvider.Progress(step);
      }
    }

    public static void ChangeDescription(ISimpleProgressProvider progressProvider, string text)
    {
      if (progressProvider != null)
      {
        progressProvider.ChangeDescription(text);
      }
    }

    public static void CloseProgressbar(ISimpleProgressProvider progressProvider)
    {
      if (progressProvider != null)
      {
        progressProvider.CloseProgressbar();
      }
    }

  }
}
