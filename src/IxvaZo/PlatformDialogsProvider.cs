/*
 * Handles device context-menu commands for the platform by showing either a WinForms wizard or a
 * property-sheet wizard built from a COM component. Create hooks platform-dirty and start-shutdown
 * events on the feature manager, and the shutdown handler unhooks both and drops the cached
 * component services. HandleDeviceContextMenuEntry reads menu-item attributes through
 * INavigatorNodes2 and may run the item's handler first. It then asks the platform for wizard
 * pages and falls back to a property sheet when none come back. While either dialog is shown
 * modally, lockPlatformDirty is true and all performance timers are paused.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using torneTec.Common.Base;
using torneTec.Common.Serialization;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.Common.InterfaceDefinitions.DevicePropInterfacesLib;
using torneTec.Common.MessageHandler;
using torneTec.Common.ServiceProviderInterfaces;
using torneTec.Common.Types.Wizard;
using torneTec.Common.Foundation.GUIDataStructures.Misc;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Devices;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages;
using torneTec.Common;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties;
using torneTec.Common.InterfaceDefinitions.DevicePropInterfacesEnums;
using torneTec.ExceptionLogger;
using System.Windows.Forms;
using torneTec.Common.MessageHandler.MessageWrapper;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo {
  public class PlatformDialogsProvider : FeatureProviderBase, IPlatformDialogs {
    #region Members
    /// <summary>
    /// Filled on the first menu command and cleared at shutdown; its CWinApp is handed to the
    /// property sheet for help.
    /// </summary>
    private IComponentServices componentServices;
    /// <summary>
    /// True while a wizard or property sheet is shown modally by this class; also writable through
    /// LockPlatformDirty.
    /// </summary>
    private bool lockPlatformDirty = false;
    #endregion

    #region IFeatureObject Implementation
    #region Public Methods

    /// <summary>
    /// Handlers are attached only after base creation succeeds, and only for the event interfaces
    /// the feature manager implements; pfmEvents_OnStartShutDown removes them again.
    /// </summary>
    public override bool Create(object featureManager, object configuration) {
      if (!base.Create(featureManager, configuration)) {
        return false;
      }
      IPlatformObjectEvents polEvents = FeatureManager as IPlatformObjectEvents;
      if (null != polEvents) {
        polEvents.OnPlatformDirty += new EventHandler<PlatformDirtyEventArgs>(poEvents_OnPlatformDirty);
      }
      IComponentStateEvents pfmEvents = FeatureManager as IComponentStateEvents;
      if (null != pfmEvents) {
        pfmEvents.OnStartShutDown += new EventHandler<ComponentStateEventArgs>(pfmEvents_OnStartShutDown);
      }
      return true;
    }

    /// <summary>
    /// A nonzero base result is reported through the message wrapper, when one exists, and returned
    /// as 2; otherwise 0.
    /// </summary>
    public override long VerifyConfiguration() {
      if (0 != base.VerifyConfiguration()) {
        if (null != MessageWrapper) {
          MessageWrapper.SubmitAndForget(
            new IDS_VALIDATION_FAILED(PlatformManagementConstants.GetComponentName())
          );
        }
        return 2L;
      }
      return 0L;
    }


    #endregion

    #region Protected Properties
    /// <summary>
    /// Parsed from a resource string on every read, so a non-numeric resource would make int.Parse
    /// throw FormatException.
    /// </summary>
    protected override int SubModuleNumber {
      get {
        return int.Parse(Resources.IDS_SUBMODULENUMBER);
      }
    }
    #endregion
    #endregion

    #region IPlatformDialogs Implementation
    /// <summary>
    /// The const values are the attribute ids passed to GetMenuItemAttribute and the handler values
    /// compared against them. Only items whose attribute 1 is the Int32 value 1 and whose attribute
    /// 3 is an Int32 are handled.
    /// </summary>
    public void HandleDeviceContextMenuEntry(IPlatformObject platform, string nodeType, int iMenuItemId) {

      const int adrType = 1;
      const int hdlrType = 3;
      const int componentType = 4;
      const int wizpType = 5;

      const int accSimpleAutomation = 1;

      const int menuWiz = 1;
      const int menuWzDll = 4;

      // The services are looked up once and kept; if the provider is missing, componentServices
      // stays null and the lookup is tried again on the next call.
      if (null == componentServices) {
        ISpServiceProvider serviceProv = ObjectFactory.CreateFromQualifiedName<ISpServiceProvider>(ObjectFactoryTypeNames.ServiceProvider, false, Array.Empty<object>());
        System.Guid reqIid = typeof(IComponentServices).GUID;
        if (System.Guid.Empty != reqIid && null != serviceProv) {
          object service = serviceProv.GetService(reqIid);
          componentServices = service as IComponentServices;
          serviceProv = null;
        }
      }

      INavigatorNodes2 ppINodes = platform.PoInternalInterfaces as INavigatorNodes2;
      if (null != ppINodes) {
        object intfType;
        ppINodes.GetMenuItemAttribute(nodeType, iMenuItemId, adrType, out intfType);
        object specific;
        ppINodes.GetMenuItemAttribute(nodeType, iMenuItemId, hdlrType, out specific);

        // Example: attribute 1 equal to 1 and attribute 3 equal to 4 runs the handler below, and a
        // wizard follows unless the handler leaves false in promptName.
        if (typeof(Int32) == intfType.GetType() && accSimpleAutomation == (int)intfType && typeof(Int32) == specific.GetType()) {
          bool valueHasChanged = true;
          // For handler type 0 or the wizard-DLL type the menu handler runs first. If it hands
          // back a bool in promptName, that bool decides whether a wizard is shown; any other result
          // leaves the default of true.
          if (menuWzDll == (int)specific || 0 == (int)specific) {
            object promptName = "Device";
            object hdlprogID = new object();
            object callressrc = new object();
            object callressrcid = new object();

            ppINodes.CallMenuItemHandler("Device", iMenuItemId, ref promptName, ref hdlprogID, ref callressrc, ref callressrcid);

            if (typeof(System.Boolean) == promptName.GetType()) {
              valueHasChanged = (bool)promptName;
            }
          }
          // Only handler values 1 and 4 open a dialog; with 0, the handler call above is the whole
          // action.
          if (menuWiz == (int)specific || menuWzDll == (int)specific) {
            if (valueHasChanged) {
              object wizardPurpose;
              ppINodes.GetMenuItemAttribute(nodeType, iMenuItemId, wizpType, out wizardPurpose);

              object[] wzpgs = null;
              // Pages are requested only when the wizard-purpose attribute is an Int32; otherwise
              // wzpgs stays null and the property-sheet branch runs.
              if (typeof(Int32) == wizardPurpose.GetType()) {
                wzpgs = platform.ProvideWizardPages(WizardPurpose.WP_Add, (int)wizardPurpose);
              }
              if (null != wzpgs) {
                WizardDialog wzdlg = new WizardDialog();
                if (null != wzdlg) {
                  wzdlg.StartPosition = FormStartPosition.CenterScreen;

                  wzdlg.ShowInTaskbar = false;
                  wzdlg.ShowIcon = false;

                  foreach (object wzpg in wzpgs) {
                    // Entries that are not a Control are passed as null.
                    wzdlg.AddWizardPane(wzpg as Control);
                  }

                  IDeviceProperties2 devprp = platform.PoInternalInterfaces as IDeviceProperties2;
                  if (null != devprp) {
                    // Dirty notifications are locked and performance timers paused while the modal
                    // wizard is open, and restored even if it throws. The wizard is shown only
                    // when the platform exposes IDeviceProperties2.
                    lockPlatformDirty = true;
                    DSPerformanceTimer.PauseAllTimers();
                    try {
                      wzdlg.ShowWizard();
                    } finally {
                      DSPerformanceTimer.ResumeAllTimers();
                      lockPlatformDirty = false;
                    }
                  }
                  // The dialog is disposed whether or not it was shown.
                  wzdlg.Dispose();
                }
              } else {
                object componentClsid;
                ppINodes.GetMenuItemAttribute(nodeType, iMenuItemId, componentType, out componentClsid);
                if (typeof(string) == componentClsid.GetType()) {
                  // Attribute 4 must be a CLSID string; the COM class it names becomes property
                  // object 0, with the platform's internal interfaces as object 1.
                  object propertyPage = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid((string)componentClsid)));
                  if (null != propertyPage) {
                    Dictionary<int, object> objects = new Dictionary<int, object>();
                    objects.Add(0, propertyPage);
                    objects.Add(1, platform.PoInternalInterfaces);

                    DSCPropSheetWizardWrapper propWiz = ObjectFactory.CreateFromQualifiedName<DSCPropSheetWizardWrapper>(ObjectFactoryTypeNames.PropSheetWizardWrapper, false, null);
                    if (null != propWiz) {
                      ISpServiceProvider serviceProv = ObjectFactory.CreateFromQualifiedName<ISpServiceProvider>(ObjectFactoryTypeNames.ServiceProvider, false, Array.Empty<object>());
                      System.Guid reqIid = typeof(IComponentServices).GUID;
                      if (System.Guid.Empty != reqIid) {
                        // Fetches a separate services instance for the parent window.
                        IComponentServices appServices = serviceProv?.GetService(reqIid) as IComponentServices;
                        if (null != appServices) {
                          try {
                            Trace.WriteLine("Before create wizard");
                            // The sheet is parented to the application window and titled with the
                            // experiment name; if creation fails, it is disposed without being
                            // shown.
                            if (propWiz.Create(appServices.ApplicationWindow, platform.PoExperimentName)) {
                              Trace.WriteLine("After create wizard");
                              propWiz.SetAutoApply(false);
                              propWiz.SetResizingAllowed(true);
                              propWiz.SetResizeToPage(true);

                              propWiz.SetPropertyObjects(objects);
                              // Help comes from the cached componentServices, not from appServices
                              // fetched just above.
                              propWiz.EnableHelp(componentServices.CWinApp);

                              // The same locking as the wizard branch; here the finally also
                              // disposes the sheet once the modal loop ends.
                              lockPlatformDirty = true;
                              DSPerformanceTimer.PauseAllTimers();
                              int result = 0;
                              try {
                                result = propWiz.DoModal().ToInt32();
                              } finally {
                                DSPerformanceTimer.ResumeAllTimers();
                                lockPlatformDirty = false;
                                propWiz.Dispose();
                              }
                            } else {
                              Trace.WriteLine("Could not create DSCPropSheetWizard object");
                              propWiz.Dispose();
                            }
                          } catch (AccessViolationException ex) {
                            UnexpectedExceptionLogFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
                            propWiz.Dispose();
                          }
                        }
                      }
                    }
                  }
                }
              }
            }

          }

        }
      }
    }
    #endregion
    #region Properties
    /// <summary>
    /// The dialog paths set the flag back to false when their dialog closes, overwriting any value
    /// set through this property meanwhile.
    /// </summary>
    public bool LockPlatformDirty {
      get {
        return lockPlatformDirty;
      }
      set {
        lockPlatformDirty = value;
      }
    }
    #endregion
    #region Event Handling
    private void poEvents_OnPlatformDirty(object sender, PlatformDirtyEventArgs e) {
    }

    /// <summary>
    /// Each removal builds a new delegate for the same method, which the event matches by target
    /// and method. Clearing componentServices makes the next menu command fetch the services again.
    /// </summary>
    private void pfmEvents_OnStartShutDown(object sender, ComponentStateEventArgs e) {
      IPlatformObjectEvents polEvents = FeatureManager as IPlatformObjectEvents;
      if (null != polEvents) {
        polEvents.OnPlatformDirty -= new EventHandler<PlatformDirtyEventArgs>(poEvents_OnPlatformDirty);
      }
      IComponentStateEvents pfmEvents = FeatureManager as IComponentStateEvents;
      if (null != pfmEvents) {
        pfmEvents.OnStartShutDown -= new EventHandler<ComponentStateEventArgs>(pfmEvents_OnStartShutDown);
      }

      componentServices = null;
    }
    #endregion
  }
}
