/*
 * Starts and stops online calibration and measurement, globally or for one platform, by running
 * sequences taken from a sequence controller. It exposes these actions to COM automation and
 * passes calibration state changes of hardware platforms on to automation subscribers. The host
 * drives the lifecycle through component state events subscribed in Create. Connecting components
 * fetches the platform access feature, hooks command and platform events, and registers the
 * provider as a service and at the sequence controller. Inserting GUI elements registers two
 * command IDs and fetches helper features; the two removal events undo these steps.
 * ShowPlatformStateDialog builds a per-platform success or failure list from a context's child
 * messages and turns it into a transition result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using torneTec.Common;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Events;
using torneTec.Common.FeatureManager;
using torneTec.Common.Foundation.GUIDataStructures.Misc;
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandler.MessageWrapper;
using torneTec.Common.PlatformServices;
using torneTec.Common.ServiceProviderInterfaces;
using torneTec.Common.Types.Automation.Events;
using torneTec.ControlDeskSequenceController.Enums;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.ExceptionLogger;
using torneTec.PlatformManagement.Dialogs;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.Foundation.Utils;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.Automation;
using Messages = torneTec.PlatformManagement.FeatureProvider.IxvaZo.Messages;
using Properties = torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties;
using Performance = torneTec.Common.Performance;


namespace torneTec.PlatformManagement.FeatureProvider
{
    /// <summary>
    /// Exposed to COM without a generated class interface. The calibration management interface is
    /// the default interface, and the events interface is declared as the COM event source, so the
    /// public events of that interface below reach COM clients as events.
    /// </summary>
    [ComVisible ( true )]
    [ComDefaultInterface ( typeof ( ToolAutomation.ControlDeskNG.IXaCalibrationManagement ) )]
    [
    ClassInterface ( ClassInterfaceType.None ),
    ProgId ( "torneTec.OnlineCalibrationProvider.2" ),
    CLRAutomationEventInterface ( typeof ( ToolAutomation.ControlDeskNG.IXaCalibrationManagementEvents ) ),
    ComSourceInterfaces ( typeof ( ToolAutomation.ControlDeskNG.COMEvents.IXaCalibrationManagementEvents ) )
    ]
    public class OnlineCalibrationProvider : FeatureProviderBase, IXDeskCommand, ToolAutomation.ControlDeskNG.IXaCalibrationManagement,
        IAutomationPropertiesSupport, IEventSourceInformation, IEventSourceParentInformation,
        ToolAutomation.ControlDeskNG.IXaCalibrationManagementEvents, IOnlineCalibrationProvider, ICSCClientIdentity
    {
        #region fields
        /// <summary>
        /// Obtained in poStates_OnInsertGUIElements and used there to register the start and stop
        /// command IDs. poStates_OnRemoveGUIElements unregisters both IDs through it without a null
        /// check and then sets it to null, so GUI insertion must run before GUI removal.
        /// </summary>
        private ICommandManager commandManager;
        /// <summary>
        /// Hardware platform access, set when components are connected and cleared when GUI
        /// elements are removed. OnUpdateCommandUi, StartOnlineCalibrationInternal and
        /// ShowPlatformStateDialog expect it to be set. ConnectEvents and DisconnectEvents skip
        /// their work while it is null, and VerifyConfiguration reports ERROR while it is null.
        /// </summary>
        private IExperimentPlatformAccess platformAccess;
        /// <summary>
        /// Created in the constructor so Create can report a missing component state interface.
        /// VerifyConfiguration requires it to be non-null, and poStates_OnRemoveGUIElements sets it
        /// to null as the last step.
        /// </summary>
        private IMessageHandler msgHandler;
        /// <summary>
        /// Fetched at GUI insertion. ShowPlatformStateDialog reads the active experiment's
        /// platforms from it before doing anything else.
        /// </summary>
        private IProjectExperimentHelper projectExperimentHelper;
        /// <summary>
        /// Receives the page and parameter refresh commands from the three automation methods that
        /// forward a command ID to its OnCommand.
        /// </summary>
        private ActivatePageProvider activatePageProvider;
        /// <summary>
        /// Returned unchanged by ProposedCalibration, so automation gets null until GUI elements
        /// have been inserted.
        /// </summary>
        private ToolAutomation.ControlDeskNG.IXaProposedCalibration proposedCalProvider;
        /// <summary>
        /// Decides for each automation method whether the call goes through the invoker or runs
        /// directly on the calling thread.
        /// </summary>
        private STAInvoker staInvoker;

        /// <summary>
        /// Holds the key stored by SetUniqueKey and returned by UniqueKey; it stays null until a
        /// key is set.
        /// </summary>
        private int[] uniqueEventSourceID;
        /// <summary>
        /// Holds the parent stored by SetParent and returned by Parent.
        /// </summary>
        private IEventSourceInformation parentEventSourceInfo;

        /// <summary>
        /// One logger shared by all instances. It records exceptions from event subscribers and the
        /// connect and disconnect calls made around experiment load and close.
        /// </summary>
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region construction

        /// <summary>
        /// Constructor: Initializes the internal and external member variables 
        /// </summary>
        public OnlineCalibrationProvider ( )
                : base ( ) {

            // create msgHandler
            msgHandler = MessageHandlerFactory.CreateMessageHandler (
                            PlatformManagementConstants.s_PlatformManagement, SubModuleNumber,
                            PlatformManagementConstants.GetComponentName ( ) );

            // Both the message handler and the invoker exist before Create runs. Create can
            // therefore report a failure through msgHandler, and the automation methods can check
            // InvokeRequired at any time.
            staInvoker = new STAInvoker ( );
        }
       
        /// <summary>
        /// Initializes the feature provider
        /// </summary>
        public override bool Create ( object featureManager, object configuration ) {

            // The base class must accept the feature manager and configuration first. Otherwise no
            // lifecycle handler is subscribed and creation reports failure.
            if  ( !base.Create ( featureManager, configuration )) {
                return false;
            }

            // Cast to IComponentStateEvents
            IComponentStateEvents poStates = base.FeatureManager as IComponentStateEvents;
            // Without the component state events interface this provider would never get its
            // lifecycle callbacks. Creation fails, after a message the user must acknowledge, if a
            // message handler exists.
            if  ( null == poStates ) {

                // interface seems to be not supplied by the feature manager host
                if  ( null != msgHandler ) {

                    // submit error message
                    Messages.IDS_CREATE_FEATURE_FAILED error = new Messages.IDS_CREATE_FEATURE_FAILED (
                                        PlatformManagementConstants.GetComponentName ( ) );
                    // The error message is submitted as a child message with no further context
                    // arguments.
                    msgHandler.SubmitChildMessage (
                                        error.MessageCode,
                                        error.Severity,
                                        DialogFormat.USER_ACKNOWLEDGE,
                                        error.Parameters,
                                        null,
                                        null);
                }
                // Returning false here means none of the four lifecycle handlers below are
                // subscribed.
                return false;
            }

            // get event source object
            if  ( null != poStates ) {

                // These four subscriptions drive the rest of the lifecycle.
                // poStates_OnRemoveGUIElements removes all four again, including its own.
                poStates.OnInsertGUIElements += new EventHandler <ComponentStateEventArgs> ( poStates_OnInsertGUIElements );
                poStates.OnRemoveGUIElements += new EventHandler <ComponentStateEventArgs> ( poStates_OnRemoveGUIElements );

                // Connecting components is where platform access, command routing, service
                // registration and sequence hooks are set up.
                poStates.OnConnectToOtherComponents += 
                                    new EventHandler <ComponentStateEventArgs> ( poStates_OnConnectToOtherComponents );
                // The counterpart that reverses the connect step.
                poStates.OnRemoveComponentConnections += 
                                    new EventHandler <ComponentStateEventArgs> ( poStates_OnRemoveComponentConnections );
            } else {
                MessageWrapper.SubmitAndForget ( new Messages.IDS_CONNECT_FAILED ( ) );
                return false;
            }

            return true;
        }

        /// <summary>
        /// The result is OK only when the base check passes and both the message handler and
        /// platform access are present. platformAccess is set only once components are connected,
        /// so before that, or after GUI removal, the result is ERROR.
        /// </summary>
        public override long VerifyConfiguration() {
          if (base.VerifyConfiguration() != (int)ComponentConfigurationCheckResult.OK || msgHandler == null || platformAccess == null) {
            return (int)ComponentConfigurationCheckResult.ERROR;
            }
            return (int)ComponentConfigurationCheckResult.OK;
        }

        /// <summary>
        /// The feature provider part needs its own submodule number
        /// read it from resources
        /// </summary>
        protected override int SubModuleNumber {
            get {
                // Parsed from a resource string on every read. The constructor reads it while
                // creating the message handler, so a resource that is not a plain integer makes
                // Int32.Parse throw during construction.
                return Int32.Parse ( Properties.Resources.IDS_SUBMODULENUMBER );
            }
        }

        #endregion

        #region event handler for project events

        /// <summary>
        /// Handles commands raised by the project experiment support feature for a single platform,
        /// passed as e.PlatformObject. Each branch sets CommandHandled only when its action
        /// actually ran. Otherwise the command is left unhandled here, for example when a
        /// measurement cannot start right now.
        /// </summary>
        private void expEvents_OnCommand ( ref CommandEventArgs e ) {
            if  ( (int)Commands.MNU_START_ONLINECALIBRATION == e.CommandID ) {
                // call method
                ((IOnlineCalibrationProvider)this).StartOnlineCalibration(e.PlatformObject);
                // Menu start of calibration for one platform. A null or non-platform object falls
                // back to the global start command inside StartOnlineCalibration.
                e.CommandHandled = true;
            }
            else if( (int)Commands.BTN_START_MEASUREMENT == e.CommandID || (int)Commands.MNU_START_MEASUREMENT == e.CommandID) {
                // Before starting a measurement from the menu, a platform whose calibration is
                // Disabled first gets its own online calibration started. The button variant skips
                // that step and goes straight to the measurement check.
                IBasePlatform poPlatform = e.PlatformObject as IBasePlatform;
                // Calibrated is the default so that a sender that is not an IBasePlatform never
                // triggers the calibration step.
                PlatformCalibrationState poCalibState = PlatformCalibrationState.Calibrated;
                if(null != poPlatform) {
                    // The platform state is returned as an object and cast to the enum. A value
                    // that is not of that enum type would make the cast throw.
                    poCalibState = (PlatformCalibrationState)poPlatform.GetPlatformState(PlatformStates.Calibration);
                
                    if(PlatformCalibrationState.Disabled == poCalibState && (int)Commands.MNU_START_MEASUREMENT == e.CommandID) {
                        // call method
                        ((IOnlineCalibrationProvider)this).StartOnlineCalibration(e.PlatformObject);
                    }
                }
            
                // Measurement starts only if the platform supports it at all and can start it
                // right now. If it is supported but cannot start now, nothing happens and the
                // command stays unhandled. If it is not supported, a modal notice is shown, unless
                // automation is running.
                if(PlatformHelper.StartMeasurementPossibleOnPlatform(e.PlatformObject)) {
                    if(PlatformHelper.CanStartMeasurementOnPlatform(e.PlatformObject)) {
                        ((IOnlineCalibrationProvider)this).StartMeasurement(e.PlatformObject);
                        e.CommandHandled = true;
                    }
                }
                else {
                    // In automation no dialog is shown, and the command is still left unhandled.
                    if(false == AutomationFlag.IsAutomated) {
                        Messages.IDS_START_MEASUREMENT_NO_SENSE noSence = new Messages.IDS_START_MEASUREMENT_NO_SENSE();
                        noSence.DialogFormat = DialogFormat.MODAL;
                        MessageWrapper.Submit( noSence);
                    }
                }
            }
            else if( (int)Commands.BTN_STOP_MEASUREMENT == e.CommandID || (int)Commands.MNU_STOP_MEASUREMENT == e.CommandID) {
                IBasePlatform poPlatform = e.PlatformObject as IBasePlatform;
                // Stopped is the default so that a non-IBasePlatform sender goes straight to
                // stopping online calibration.
                MeasurementState poMeasState = MeasurementState.Stopped;
            
                if(null != poPlatform) {
                    poMeasState = (MeasurementState)poPlatform.GetPlatformState(PlatformStates.Measurement);
                    // Only a running measurement is stopped first. Any other state is passed to
                    // the Stopped check below unchanged.
                    if(MeasurementState.Running == poMeasState) {
                        // call method
                        ((IOnlineCalibrationProvider)this).StopMeasurement(e.PlatformObject);
                    
                        // The state is read again after the stop request. Calibration is stopped
                        // only once measurement has really reached Stopped; otherwise the command
                        // stays unhandled and calibration keeps running.
                        poMeasState = (MeasurementState)poPlatform.GetPlatformState(PlatformStates.Measurement);
                    }
                }
            
                // Reached with Stopped either from the default, from a platform that was not
                // measuring, or from a stop that completed.
                if(MeasurementState.Stopped == poMeasState) {
                    // call method
                    ((IOnlineCalibrationProvider)this).StopOnlineCalibration(e.PlatformObject);
                    e.CommandHandled = true;
                }
            }
            else if( (int)Commands.MNU_STOP_ONLINECALIBRATION == e.CommandID) {
            
                // call method
                ((IOnlineCalibrationProvider)this).StopOnlineCalibration(e.PlatformObject);
                // Menu stop of calibration for one platform does not check the measurement state
                // first, unlike the stop measurement branch above.
                e.CommandHandled = true;
            }
        }

        #endregion region

        #region event handler for events from facades

        /// <summary>
        /// Passes a platform's calibration-started event on to automation subscribers. If the
        /// sender can build a facade, the facade is passed instead of the raw platform object. The
        /// try surrounds the whole loop, so an exception from one subscriber is logged and the
        /// remaining subscribers are not called.
        /// </summary>
        private void calEvents_PlatformOnlineCalibrationStarted ( object sender, EventArgs e ) {
            if ( null != PlatformOnlineCalibrationStarted ) {
                try {
                    object oSender = sender;
                    IFacadeFactory poFactory = sender as IFacadeFactory;
                    // This is the same test as the cast above, so poFactory is non-null exactly
                    // when this branch runs.
                    if ( null != sender as IFacadeFactory ) {
                        oSender = poFactory.NewFacade ( null );
                    }
                    // Each delegate is invoked on its own with only the sender object; the
                    // EventArgs are not passed on.
                    foreach ( ToolAutomation.ControlDeskNG.IXaCalibrationManagementEvents_PlatformOnlineCalibrationStarted_EventHandler eventHandler in
                                                PlatformOnlineCalibrationStarted.GetInvocationList ( ) ) {
                        eventHandler ( oSender );
                    }
                }
                catch ( Exception ex ) {
                    Log.Error ( ex );
                }
            }

            // Whether or not anyone subscribed, the platform's checkbox editable state and the
            // experiment icons are refreshed. The starting-failed and stopped handlers do the
            // same, but the starting handler does not.
            PlatformCheckboxProvider.UpdateVisualCheckboxEditableState ( sender as IPlatformObject );
            PlatformHelper.UpdateExperimentIcons ( sender as IPlatformObject, FeatureManager );
        }

        /// <summary>
        /// Passes the starting event on with the same facade substitution as the other three
        /// handlers. It updates no checkboxes or icons.
        /// </summary>
        private void calEvents_PlatformOnlineCalibrationStarting ( object sender, EventArgs e ) {
            if  ( null != PlatformOnlineCalibrationStarting ) {
                try  {
                    object sendeObject = sender;
                    IFacadeFactory facade = sender as IFacadeFactory;
                    if ( null != facade ) {
                        sendeObject = facade.NewFacade ( null );
                    }
                    foreach ( ToolAutomation.ControlDeskNG.IXaCalibrationManagementEvents_PlatformOnlineCalibrationStarting_EventHandler eventHandler in
                        PlatformOnlineCalibrationStarting.GetInvocationList ( ) ) {
                        eventHandler ( sendeObject );
                    }
                }
                catch ( Exception ex ) {
                    Log.Error ( ex );
                }
            }
        }

        /// <summary>
        /// Passes on a failed start. As with the other handlers, an exception from any subscriber
        /// ends the loop and is only logged.
        /// </summary>
        private void calEvents_PlatformOnlineCalibrationStartingFailed ( object sender, EventArgs e ) {
            if  ( null != PlatformOnlineCalibrationStartingFailed ) {
                try  {
                    object oSender = sender;
                    IFacadeFactory poFactory = sender as IFacadeFactory;
                    if ( null != poFactory ) {
                        oSender = poFactory.NewFacade ( null );
                    }
                    foreach ( ToolAutomation.ControlDeskNG.IXaCalibrationManagementEvents_PlatformOnlineCalibrationStartingFailed_EventHandler eventHandler in
                                                PlatformOnlineCalibrationStartingFailed.GetInvocationList ( ) ) {
                        eventHandler ( oSender );
                    }
                }
                catch ( Exception ex ) {
                    Log.Error ( ex );
                }
            }

            // After a failed start, the checkbox and icon state are refreshed so the UI reflects
            // that calibration did not begin.
            PlatformCheckboxProvider.UpdateVisualCheckboxEditableState ( sender as IPlatformObject );
            PlatformHelper.UpdateExperimentIcons ( sender as IPlatformObject, FeatureManager );
        }

        /// <summary>
        /// Passes on a stopped calibration and then refreshes the checkbox and icon state as the
        /// started handler does.
        /// </summary>
        private void calEvents_PlatformOnlineCalibrationStopped ( object sender, EventArgs e ) {
            if ( null != PlatformOnlineCalibrationStopped ) {
                try {
                    object oSender = sender;
                    IFacadeFactory poFactory = sender as IFacadeFactory;
                    if ( null != poFactory ) {
                        oSender = poFactory.NewFacade ( null );
                    }
                    foreach ( ToolAutomation.ControlDeskNG.IXaCalibrationManagementEvents_PlatformOnlineCalibrationStopped_EventHandler eventHandler in
                                                PlatformOnlineCalibrationStopped.GetInvocationList ( ) ) {
                        eventHandler ( oSender );
                    }
                }
                catch ( Exception ex ) {
                    Log.Error ( ex );
                }
            }

            PlatformCheckboxProvider.UpdateVisualCheckboxEditableState ( sender as IPlatformObject );
            PlatformHelper.UpdateExperimentIcons ( sender as IPlatformObject, FeatureManager );
        }

        /// <summary>
        /// Connects online calibration state changed event handler for facades of given platforms.
        /// </summary>
        /// <param name="platforms">list of platform objects to connect the online calibration event handler to.</param>
        private void ConnectPlatformCalibrationEvents ( IEnumerable<IPlatformObject> platforms ) {

            // Only platforms implementing ICalibrationEvents are hooked; others are skipped
            // without notice. Running this twice for the same platform adds each handler twice,
            // and every event is then passed on twice, so connect and disconnect calls must stay
            // paired.
            foreach ( IPlatformObject platformObject in platforms ) {
                ICalibrationEvents calibrationEvents = platformObject as ICalibrationEvents;
                if ( null != calibrationEvents ) {
                    calibrationEvents.PlatformOnlineCalibrationStarted += new EventHandler<EventArgs> ( calEvents_PlatformOnlineCalibrationStarted );
                    calibrationEvents.PlatformOnlineCalibrationStarting += new EventHandler<EventArgs> ( calEvents_PlatformOnlineCalibrationStarting );
                    calibrationEvents.PlatformOnlineCalibrationStartingFailed += new EventHandler<EventArgs> ( calEvents_PlatformOnlineCalibrationStartingFailed );
                    calibrationEvents.PlatformOnlineCalibrationStopped += new EventHandler<EventArgs> ( calEvents_PlatformOnlineCalibrationStopped );
                }
            }
        }

        /// <summary>
        /// Disconnects online calibration state changed event handler for facades of given platforms.
        /// </summary>
        /// <param name="platforms">list of platform objects to disconnect the online calibration event handler from.</param>
        private void DisconnectPlatformCalibrationEvents ( IEnumerable<IPlatformObject> platforms ) {

            // Each removal builds a new delegate for the same instance method. Delegate equality
            // makes it match the one added in ConnectPlatformCalibrationEvents, and removing one
            // that was never added leaves the event unchanged.
            foreach ( IPlatformObject platformObject in platforms ) {
                ICalibrationEvents calibrationEvents = platformObject as ICalibrationEvents;
                if ( null != calibrationEvents ) {
                    try {
                        calibrationEvents.PlatformOnlineCalibrationStarted -= new EventHandler<EventArgs> ( calEvents_PlatformOnlineCalibrationStarted );
                        calibrationEvents.PlatformOnlineCalibrationStarting -= new EventHandler<EventArgs> ( calEvents_PlatformOnlineCalibrationStarting );
                        calibrationEvents.PlatformOnlineCalibrationStartingFailed -= new EventHandler<EventArgs> ( calEvents_PlatformOnlineCalibrationStartingFailed );
                        calibrationEvents.PlatformOnlineCalibrationStopped -= new EventHandler<EventArgs> ( calEvents_PlatformOnlineCalibrationStopped );
                    }
                    catch ( NullReferenceException ex ) {
                        // unsubscribing may throw an exception, if no one was subscribed
                        UnexpectedExceptionLogFactory.CreateLogger ( MethodBase.GetCurrentMethod ( ).DeclaringType?.Name).Error( ex );
                    }
                }
            }
        }

        /// <summary>
        /// Handles platform added event of IExperimentPlatformAccess.
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event attributes</param>
        private void plfAccess_PlatformAdded ( object sender, ExperimentPlatformAccessEventArgs e ) {

            // only hardware
            if  ( ExperimentPlatformAccessScope.Hardware == 
                                        ( e.Scope & ExperimentPlatformAccessScope.Hardware ) ) {

                // Scope is a flag set, and the masked test accepts any event whose scope includes
                // Hardware. For example, Hardware combined with another flag passes, and a scope
                // without the Hardware bit is ignored.
                IExperimentPlatformAccess access = sender as IExperimentPlatformAccess;
                if  ( null != access ) {
                    // The single looked-up platform is wrapped in a one-element array so the
                    // shared connect routine can be reused.
                    IPlatformObject [] platformObjects = { access.GetPlatform ( e.PlatformName ) };
                    ConnectPlatformCalibrationEvents(platformObjects);
                }
            }
        }

        /// <summary>
        /// Handles platform removing event of IExperimentPlatformAccess.
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event attributes</param>
        private void plfAccess_PlatformRemoving ( object sender, ExperimentPlatformAccessEventArgs e ) {

            // only hardware
            if  ( ExperimentPlatformAccessScope.Hardware == 
                                        ( e.Scope & ExperimentPlatformAccessScope.Hardware ) ) {

                // Mirrors plfAccess_PlatformAdded. The platform is looked up by name while it
                // still exists so its handlers can be removed before it goes away.
                IExperimentPlatformAccess access = sender as IExperimentPlatformAccess;
                if  ( null != access ) {
                    IPlatformObject [] platformObjects = { access.GetPlatform ( e.PlatformName ) };
                    DisconnectPlatformCalibrationEvents(platformObjects);
                }
            }
        }

        #endregion 

        #region event handler for own events
        /// <summary>
        /// Runs when the host connects components. The platformAccess field is assigned first. The
        /// same feature is then looked up again into a local of the same name, which hides the
        /// field inside this method, and the local is used for the add and remove subscriptions.
        /// </summary>
        private void poStates_OnConnectToOtherComponents ( object sender, ComponentStateEventArgs e ) {

            // get platform access feature
            this.platformAccess = FeatureManager.GetFeature ( "AddPlatform" ) 
                                        as IExperimentPlatformAccess;
            IProjectExperimentSupportEvents expEvents =
                FeatureManager.GetFeature( PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport )
                                        as IProjectExperimentSupportEvents;

            // start a new calibration by command or menu item
            if  ( null != expEvents ) {
                // Sends per-platform project commands to expEvents_OnCommand. Removal happens in
                // poStates_OnRemoveComponentConnections.
                expEvents.OnCommand += new OnCommandEventHandler ( expEvents_OnCommand );
            }

            IExperimentPlatformAccess platformAccess = FeatureManager.GetFeature ( "AddPlatform" ) 
                                                                    as IExperimentPlatformAccess;

            if ( null != platformAccess ) {
                // New hardware platforms get calibration handlers as they arrive, and departing
                // ones lose them before removal.
                platformAccess.PlatformAdded += new EventHandler<ExperimentPlatformAccessEventArgs> ( plfAccess_PlatformAdded );
                platformAccess.PlatformRemoving += new EventHandler<ExperimentPlatformAccessEventArgs> ( plfAccess_PlatformRemoving );
            }


            // The second argument to the factory is passed as true. The provider registers itself
            // under the GUID of IOnlineCalibrationProvider so other feature providers can fetch it
            // by that interface.
            ISpServiceProvider serviceProvider
                = ObjectFactory.CreateFromQualifiedName<ISpServiceProvider> (
                                        ObjectFactoryTypeNames.ServiceProvider,
                                        true );

            // register the interface for other feature provider 
            Guid gUID2 = typeof ( IOnlineCalibrationProvider ).GUID;
            if  ( Guid.Empty != gUID2 ) {
                serviceProvider.RegisterService ( this, gUID2 );
            }

            // Sequence hooks are added last, after the platformAccess field is set. ConnectEvents
            // reads that field when an experiment load finishes.
            registerAtSequenceController();
        }


        /// <summary>
        /// Reverses the connect step: command routing, the platform added and removing handlers,
        /// service registration and the sequence controller hooks. The features are looked up again
        /// here instead of being read from fields.
        /// </summary>
        private void poStates_OnRemoveComponentConnections ( object sender, ComponentStateEventArgs e ) {
            IProjectExperimentSupportEvents expEvents
                = FeatureManager.GetFeature ( PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport ) as IProjectExperimentSupportEvents;
            if ( null != expEvents ) {
                expEvents.OnCommand -= new OnCommandEventHandler ( expEvents_OnCommand );
            }

            IExperimentPlatformAccess platformAccess = FeatureManager.GetFeature ( "AddPlatform" ) as IExperimentPlatformAccess;
            if ( null != platformAccess ) {
                platformAccess.PlatformAdded -= new EventHandler<ExperimentPlatformAccessEventArgs> ( plfAccess_PlatformAdded );
                platformAccess.PlatformRemoving -= new EventHandler<ExperimentPlatformAccessEventArgs> ( plfAccess_PlatformRemoving );
            }

            ISpServiceProvider poServiceProvider
                = ObjectFactory.CreateFromQualifiedName<ISpServiceProvider> (
                ObjectFactoryTypeNames.ServiceProvider,
                true );

            // unregister the interface for other feature provider 
            Guid gUID2 = typeof ( IOnlineCalibrationProvider ).GUID;
            if ( Guid.Empty != gUID2 ) {
                // Unregisters by the same interface GUID used when registering.
                poServiceProvider.UnregisterService ( gUID2 );
            }

            // After this, the global start and stop finalize events no longer raise the
            // automation-level started and stopped events, and experiment load or close no longer
            // connects or disconnects platform handlers.
            unregisterFromSequenceController();
        }

        /// <summary>
        /// Removes all four lifecycle handlers, including this one, so no further lifecycle events
        /// reach this instance. It then unregisters both command IDs and clears the fields. It
        /// expects poStates_OnInsertGUIElements to have set commandManager, because the unregister
        /// calls use it directly.
        /// </summary>
        void poStates_OnRemoveGUIElements ( object sender, ComponentStateEventArgs e ) {
            IComponentStateEvents poStates = FeatureManager as IComponentStateEvents;
            if  ( null != poStates ) {
                poStates.OnInsertGUIElements -= new EventHandler <ComponentStateEventArgs> ( poStates_OnInsertGUIElements );
                poStates.OnRemoveGUIElements -= new EventHandler <ComponentStateEventArgs> ( poStates_OnRemoveGUIElements );
            
                poStates.OnConnectToOtherComponents -= 
                                        new EventHandler <ComponentStateEventArgs> ( poStates_OnConnectToOtherComponents );
                poStates.OnRemoveComponentConnections -= 
                                        new EventHandler <ComponentStateEventArgs> ( poStates_OnRemoveComponentConnections );
            }

            // unregister command IDS
            commandManager.Unregister ( Commands.BTN_ONLINE_CALIBRATION_START, this );
            // Unregisters the same two IDs that poStates_OnInsertGUIElements registered.
            commandManager.Unregister ( Commands.BTN_ONLINE_STOPPING, this );

            projectExperimentHelper = null;

            commandManager = null;
            // From here on VerifyConfiguration reports ERROR, and ConnectEvents and
            // DisconnectEvents do nothing.
            platformAccess = null;

            msgHandler = null;
        }


        /// <summary>
        /// Registers this instance for the global start and stop command IDs; OnCommand and
        /// OnUpdateCommandUi handle exactly these two IDs. The helper features that the dialog and
        /// the automation members need are fetched here as well.
        /// </summary>
        private void poStates_OnInsertGUIElements ( object sender, ComponentStateEventArgs e ) {
            commandManager 
                = FeatureManager.Coordinator.CommandManager as ICommandManager;

            if  ( null != commandManager ) {
                commandManager.Register(Commands.BTN_ONLINE_CALIBRATION_START, this);
                commandManager.Register(Commands.BTN_ONLINE_STOPPING, this);
            }

            // get needed feature providers
            projectExperimentHelper = FeatureManager.GetFeature (
                                        PlatformManagementConstants.s_FeatureProviderProjectExperimentSupport ) 
                                        as IProjectExperimentHelper;
            // Cast to the concrete page provider class. If the feature is missing or of another
            // type, the field is null.
            activatePageProvider = FeatureManager.GetFeature ( "ActivatePageProvider" ) as ActivatePageProvider;
            proposedCalProvider = FeatureManager.GetFeature ( "ProposedCalibrationProvider" ) 
                                            as ToolAutomation.ControlDeskNG.IXaProposedCalibration;
        }
        #endregion

        /// <summary>
        /// Runs the global start sequence taken from the sequence controller. The performance log
        /// entries and the timer surround only the sequence run, inside try/finally, so the end
        /// entries are written even if the run throws. successfulRun stays false when there is no
        /// controller, no sequence, or an exception, and a failure message is then submitted.
        /// </summary>
        private void OnCommand_StartOnlineCalibration ( ) {

          bool successfulRun = false;
          ISequenceController sequenceController
            = ServiceProviderHelper.ServiceProvider.GetService ( typeof ( ISequenceController ).GUID ) as ISequenceController;
          if ( null != sequenceController ) {
            ICSCSequence sequence = sequenceController.GetSequence ( SequenceTypes.StartGlobalOnlineCalibration );
            if ( null != sequence ) {
              try {
                ICSCContext context = sequence.CreateInitialContext ( );

                // log the start of the 'Start online calibration' command
                // in the Performance.log
                Performance.Logging.WriteMessage ( Properties.Resources.IDS_COMPONENT_NAME,
                    Properties.Resources.IDS_START_ONLINE_CALIBRATION,
                    Properties.Resources.IDS_BEGIN );

                // The timer name must match the one stopped in the finally block so the measured
                // span is closed.
                DSPerformanceTimer.StartTimer ( "OnlineCalibration.Start" );

                // Only the Success flag of the run result is kept.
                successfulRun = sequence.Run ( context ).Success;
              }
              catch ( Exception ex ) {
                UnexpectedExceptionLogFactory.CreateLogger ( MethodBase.GetCurrentMethod ( ).DeclaringType?.Name).Error ( ex );
              }
              finally {
                DSPerformanceTimer.StopTimer ( "OnlineCalibration.Start" );

                // log the end of the 'Start online calibration' command
                // in the Performance.log
                Performance.Logging.WriteMessage ( Properties.Resources.IDS_COMPONENT_NAME,
                      Properties.Resources.IDS_START_ONLINE_CALIBRATION,
                      Properties.Resources.IDS_END );

                // produce needed success message: device is now calibrating
                if ( successfulRun ) {
                  // The online-state message is sent from the finally block, so it follows the end
                  // log entry and is sent only for a successful run.
                  MessageWrapper.SubmitAndForget ( new Messages.IDS_STATE_ONLINE ( ) );
                }
              }
            }
          }
          // Covers every failure path, including a missing controller or sequence, where no log
          // entries were written.
          if ( !successfulRun ) {
            MessageWrapper.SubmitAndForget ( new Messages.IDS_RAISE_STARTGLOBALONLINECALIBRATION_FAILED ( ) );
          }
        }

        /// <summary>
        /// Runs the global stop sequence. Unlike the start command, the log entries and timer here
        /// cover the whole lookup as well, so they are written even when no controller or sequence
        /// is found.
        /// </summary>
        private void OnCommand_StopOnlineCalibration ( ) {

          // log the start of the 'Stop online calibration' command
          // in the Performance.log
          Performance.Logging.WriteMessage ( Properties.Resources.IDS_COMPONENT_NAME,
              Properties.Resources.IDS_STOP_ONLINE_CALIBRATION,
              Properties.Resources.IDS_BEGIN );

          DSPerformanceTimer.StartTimer ( "OnlineCalibration.Stop" );

          bool successfulRun = false;
          ISequenceController sequenceController
            = ServiceProviderHelper.ServiceProvider.GetService ( typeof ( ISequenceController ).GUID ) as ISequenceController;
          if ( null != sequenceController ) {
            ICSCSequence sequence = sequenceController.GetSequence ( SequenceTypes.StopGlobalOnlineCalibration );
            if ( null != sequence ) {
              try {
                ICSCContext context = sequence.CreateInitialContext ( );
                // An exception here is logged by the catch below and leaves successfulRun false.
                successfulRun = sequence.Run ( context ).Success;
              }
              catch ( Exception ex ) {
                UnexpectedExceptionLogFactory.CreateLogger ( MethodBase.GetCurrentMethod ( ).DeclaringType?.Name).Error ( ex );
              }
            }
          }

          // This is not in a finally block, but the catch above already swallows exceptions,
          // so this line is still reached, also without a sequence controller or sequence.
          DSPerformanceTimer.StopTimer ( "OnlineCalibration.Stop" );

          // log the end of the 'Stop online calibration' command
          // in the Performance.log
          Performance.Logging.WriteMessage ( Properties.Resources.IDS_COMPONENT_NAME,
              Properties.Resources.IDS_STOP_ONLINE_CALIBRATION,
              Properties.Resources.IDS_END );
          // A failed or skipped stop sequence submits the stop-failed message after the end log
          // entry.
          if ( !successfulRun ) {
            MessageWrapper.SubmitAndForget ( new Messages.IDS_RAISE_STOPGLOBALONLINECALIBRATION_FAILED ( ) );
          }
        }
        
        #region ToolAutomation.ControlDeskNG.IXaCalibrationManagementEvents
        /// <summary>
        /// Raised from OnOnlineCalibrationStarted when the global start sequence reaches its
        /// finalize step.
        /// </summary>
        public event ToolAutomation.ControlDeskNG.IXaCalibrationManagementEvents_OnlineCalibrationStarted_EventHandler
                                                                                        OnlineCalibrationStarted;

        /// <summary>
        /// Calls each stop subscriber in its own try block. A subscriber that throws is logged, and
        /// the remaining subscribers still run, unlike the per-platform handlers, where one
        /// exception ends the loop.
        /// </summary>
        private void OnOnlineCalibrationStopped() {
            if (OnlineCalibrationStopped != null) {
                foreach (
                    ToolAutomation.ControlDeskNG.IXaCalibrationManagementEvents_OnlineCalibrationStopped_EventHandler eventHandler
                        in
                        OnlineCalibrationStopped.GetInvocationList()) {
                    try {
                        eventHandler();
                    }
                    catch (Exception ex) {
                        Log.Error(ex);
                    }
                }
            }
        }


        /// <summary>
        /// Same per-subscriber isolation as OnOnlineCalibrationStopped, for the started event.
        /// </summary>
        private void OnOnlineCalibrationStarted() {
            if (OnlineCalibrationStarted != null) {
                foreach (
                    ToolAutomation.ControlDeskNG.IXaCalibrationManagementEvents_OnlineCalibrationStarted_EventHandler eventHandler
                        in
                        OnlineCalibrationStarted.GetInvocationList()) {
                    try {
                        eventHandler();
                    }
                    catch (Exception ex) {
                        Log.Error(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Raised from OnOnlineCalibrationStopped when the global stop sequence reaches its
        /// finalize step.
        /// </summary>
        public event ToolAutomation.ControlDeskNG.IXaCalibrationManagementEvents_OnlineCalibrationStopped_EventHandler OnlineCalibrationStopped;

        /// <summary>
        /// Raised by calEvents_PlatformOnlineCalibrationStarted with the platform or its facade as
        /// the argument.
        /// </summary>
        public event ToolAutomation.ControlDeskNG.IXaCalibrationManagementEvents_PlatformOnlineCalibrationStarted_EventHandler PlatformOnlineCalibrationStarted;

        /// <summary>
        /// Raised by calEvents_PlatformOnlineCalibrationStarting.
        /// </summary>
        public event ToolAutomation.ControlDeskNG.IXaCalibrationManagementEvents_PlatformOnlineCalibrationStarting_EventHandler PlatformOnlineCalibrationStarting;

        /// <summary>
        /// Raised by calEvents_PlatformOnlineCalibrationStartingFailed.
        /// </summary>
        public event ToolAutomation.ControlDeskNG.IXaCalibrationManagementEvents_PlatformOnlineCalibrationStartingFailed_EventHandler PlatformOnlineCalibrationStartingFailed;

        /// <summary>
        /// Raised by calEvents_PlatformOnlineCalibrationStopped.
        /// </summary>
        public event ToolAutomation.ControlDeskNG.IXaCalibrationManagementEvents_PlatformOnlineCalibrationStopped_EventHandler PlatformOnlineCalibrationStopped;

        #endregion

        #region IXDeskCommand Members

        /// <summary>
        /// Tests whether one of the commands executed by this class has to be
        /// executed.
        /// </summary>
        /// <param name="itemId">command id</param>
        public void OnCommand ( int itemId ) {
            // Handles the two registered command IDs and ignores all others.
            // StopOnlineCalibration, StartOnlineCalibrationInternal and the per-platform start
            // fallback also call it directly.
            if  ( (int)Commands.BTN_ONLINE_CALIBRATION_START == itemId ) {
                        // call method
                        OnCommand_StartOnlineCalibration ( );
            }
            else if  ( (int)Commands.BTN_ONLINE_STOPPING == itemId ) {
                        // call method
                        OnCommand_StopOnlineCalibration ( );
            }
        }
        #endregion

        #region ICommandEx Members
        
        /// <summary>
        /// All outputs are reset first, so the item comes back disabled, unchecked, not a radio
        /// item and without text unless one of the two IDs enables it. Both IDs need at least one
        /// hardware platform and a loaded experiment. Start is enabled only while not online, and
        /// stop only while online. Example: two platforms, an experiment loaded and online gives
        /// start disabled and stop enabled.
        /// </summary>
        public void OnUpdateCommandUi ( int itemId, out bool itemEnable, out int itemCheck, out bool itemRadio, out string itemText ) {
            itemCheck = 0;
            itemEnable = false;
            itemRadio = false;
            itemText = null;

            // The hardware platform list is fetched for every call, even for other IDs, so
            // platformAccess must be set whenever the command UI is updated.
            List <IPlatformObject> platformObjects 
                = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.Hardware));
            if  ( (int)Commands.BTN_ONLINE_CALIBRATION_START == itemId ) {

                if ( 0 < platformObjects.Count && GlobalStates.IsExperimentLoaded) {
                    itemEnable = !GlobalStates.IsOnline;
                    }
            }
            else if  ( (int)Commands.BTN_ONLINE_STOPPING == itemId ) {

                if ( 0 < platformObjects.Count && GlobalStates.IsExperimentLoaded) {
                    itemEnable = GlobalStates.IsOnline;
                    }
            }
        }
        #endregion
        
        #region ToolAutomation.ControlDeskNG.IXaCalibrationManagement

        /// <summary>
        /// Automation entry that asks the page provider to activate a page. IsAutomated is set for
        /// the duration and reset in finally. Code that checks it, as expEvents_OnCommand and
        /// ShowPlatformStateDialog do, can therefore skip dialogs. A delegate to the provider's
        /// OnCommand is bound by name and given to the invoker when it reports InvokeRequired;
        /// otherwise the provider is called directly.
        /// </summary>
        public void ActivateReferencePageForSupportingPlatforms ( ) {
          try {
            AutomationFlag.IsAutomated = true;

            STAInvoker.STACallWrapperVoid<int> call
              = Delegate.CreateDelegate ( typeof ( STAInvoker.STACallWrapperVoid<int> ),
                    activatePageProvider, "OnCommand" ) as STAInvoker.STACallWrapperVoid<int>;
            // STA invoke
            if ( null != call && staInvoker.InvokeRequired ) {
              // The invoker receives the delegate and the command ID as its argument.
              staInvoker.Call ( call, (int)Commands.BTN_ONLINE_PROP_CAL );
            }
            else {
              activatePageProvider.OnCommand ( (int)Commands.BTN_ONLINE_PROP_CAL );
            }
          }
          finally {
            AutomationFlag.IsAutomated = false;
          }
        }

        /// <summary>
        /// Same invoker pattern as ActivateReferencePageForSupportingPlatforms, but it sends the
        /// working page command ID to the page provider.
        /// </summary>
        public void ActivateWorkingPageForSupportingPlatforms ( ) {
          try {
            AutomationFlag.IsAutomated = true;

            STAInvoker.STACallWrapperVoid<int> call
              = Delegate.CreateDelegate ( typeof ( STAInvoker.STACallWrapperVoid<int> ),
                    activatePageProvider, "OnCommand" ) as STAInvoker.STACallWrapperVoid<int>;
            // STA invoke
            if ( null != call && staInvoker.InvokeRequired ) {
              staInvoker.Call ( call, (int)Commands.BTN_ONLINE_WORKING_PAGE );
            }
            else {
              activatePageProvider.OnCommand ( (int)Commands.BTN_ONLINE_WORKING_PAGE );
            }
          }
          finally {
            AutomationFlag.IsAutomated = false;
          }
        }

        /// <summary>
        /// Passes the proposed calibration feature straight through; null before GUI insertion.
        /// </summary>
        public ToolAutomation.ControlDeskNG.IXaProposedCalibration ProposedCalibration {
            get { return proposedCalProvider; }
        }

        /// <summary>
        /// Same invoker pattern, sending the reserved working page command ID to the page provider.
        /// </summary>
        public void RefreshConnectedParameters() {
          try {
            AutomationFlag.IsAutomated = true;

            STAInvoker.STACallWrapperVoid<int> call
              = Delegate.CreateDelegate ( typeof ( STAInvoker.STACallWrapperVoid<int> ),
                    activatePageProvider, "OnCommand" ) as STAInvoker.STACallWrapperVoid<int>;
            // STA invoke
            if ( null != call && staInvoker.InvokeRequired ) {
              staInvoker.Call ( call, (int)Commands.BTN_ONLINE_WORKING_PAGE_RESERVED );
            }
            else {
              activatePageProvider.OnCommand ( (int)Commands.BTN_ONLINE_WORKING_PAGE_RESERVED );
            }
          }
          finally {
            AutomationFlag.IsAutomated = false;
          }
        }

        /// <summary>
        /// Same invoker pattern, but the delegate targets StartOnlineCalibrationInternal on this
        /// instance by name, so renaming that method breaks the binding at run time. COM exceptions
        /// thrown by the internal method reach the caller, and finally still resets the automation
        /// flag.
        /// </summary>
        public ToolAutomation.ControlDeskNG.StartOnlineCalibrationResult StartOnlineCalibration ( ) {
          try {
            AutomationFlag.IsAutomated = true;

            STAInvoker.STACallWrapper<ToolAutomation.ControlDeskNG.StartOnlineCalibrationResult> call
                  = Delegate.CreateDelegate ( typeof ( STAInvoker.STACallWrapper<ToolAutomation.ControlDeskNG.StartOnlineCalibrationResult> ),
            this, "StartOnlineCalibrationInternal" ) as STAInvoker.STACallWrapper<ToolAutomation.ControlDeskNG.StartOnlineCalibrationResult>;

            // STA invoke
            if ( null != call && staInvoker.InvokeRequired ) {
                  return staInvoker.Call ( call );
                }
                else {
                  return StartOnlineCalibrationInternal ( );
                }
          }
          finally {
            AutomationFlag.IsAutomated = false;
          }
        }

        /// <summary>
        /// Returns the current online calibration state.
        /// </summary>
        public ToolAutomation.ControlDeskNG.OnlineCalibrationState State {
            // Based only on the global online flag, not on per-platform states: online gives
            // Active, anything else gives Stopped.
            get {
                if(GlobalStates.IsOnline) {
                    return ToolAutomation.ControlDeskNG.OnlineCalibrationState.Active;
                }
                else {
                    return ToolAutomation.ControlDeskNG.OnlineCalibrationState.Stopped;
                }                    
            }
        }

        /// <summary>
        /// Sends the stop ID through this provider's own OnCommand, so automation runs the same
        /// global stop sequence as the toolbar command.
        /// </summary>
        public void StopOnlineCalibration ( ) {
          try {
            AutomationFlag.IsAutomated = true;

            STAInvoker.STACallWrapperVoid<int> call
              = Delegate.CreateDelegate ( typeof ( STAInvoker.STACallWrapperVoid<int> ),
                    this, "OnCommand" ) as STAInvoker.STACallWrapperVoid<int>;
            // STA invoke
            if ( null != call && staInvoker.InvokeRequired ) {
              staInvoker.Call ( call,  (int)Commands.BTN_ONLINE_STOPPING );
            }
            else {
              OnCommand ( (int)Commands.BTN_ONLINE_STOPPING );
            }
          }
          finally {
            AutomationFlag.IsAutomated = false;
          }
        }
        #endregion

        #region privat methods

        /// <summary>
        /// Starts global online calibration synchronously and then classifies the outcome from each
        /// hardware platform's calibration state. Example: two platforms, one Disabled, gives
        /// CalibrationCheckFailed. Both Disabled throws. None Disabled gives Successful. No
        /// hardware platforms at all throws the start-failed text.
        /// </summary>
        private ToolAutomation.ControlDeskNG.StartOnlineCalibrationResult StartOnlineCalibrationInternal ( ) {

            // leave if online state is already active
            if(true == Foundation.Utils.GlobalStateHelper.IsOnlineStateActive(FeatureManager)) {
                // Nothing is started when online state is already active, and no platform is
                // inspected.
                return ToolAutomation.ControlDeskNG.StartOnlineCalibrationResult.OnlineStateAlreadyActive;
            }

            // Kept when some platforms have calibration Disabled but at least one other does not.
            ToolAutomation.ControlDeskNG.StartOnlineCalibrationResult result
                                        = ToolAutomation.ControlDeskNG.StartOnlineCalibrationResult.CalibrationCheckFailed;

            // start online calibration
            OnCommand ( (int)Commands.BTN_ONLINE_CALIBRATION_START );

            // we have to check all platforms to determine the result
            bool calibrationSuccessful = true;
            bool calibrationPossible = false;
            bool userPromptWasSet = false;

            // Read after the start command returns, so the states reflect what the start sequence
            // left behind.
            List <IPlatformObject> platformObjects = new List<IPlatformObject>(platformAccess.GetPlatforms(
                ExperimentPlatformAccessScope.Hardware));
            foreach ( IPlatformObject poPlatfObj in platformObjects ) {
                IBasePlatform iBasPlf = poPlatfObj as IBasePlatform;
                if ( null != iBasPlf ) {
                    // Platforms that do not implement IBasePlatform neither fail nor count as
                    // possible. A list made only of such platforms therefore ends as Successful.
                    object currCalStateVal = iBasPlf.GetPlatformState ( PlatformStates.Calibration );
                    if ( (int)PlatformCalibrationState.Disabled == (int)currCalStateVal ) {
                        calibrationSuccessful = false;
                        Common.InterfaceDefinitions.DeviceInterfacesLib.IDeviceProperties2 poDevProp2 
                                                = poPlatfObj.PoInternalInterfaces as Common.InterfaceDefinitions.DeviceInterfacesLib.IDeviceProperties2;
                        // pvValue starts as true. Without the device properties interface the
                        // prompt flag is left as it is.
                        object pvValue = true;
                        if ( null != poDevProp2 ) {
                            poDevProp2.GetProperty ( "PredefinedBehavior", out pvValue );
                            // Once one Disabled platform reports PredefinedBehavior 0, the flag
                            // stays set, and later platforms cannot clear it.
                            if  ( !userPromptWasSet ) {
                                userPromptWasSet = (int)pvValue == 0;
                            }
                        }
                    }
                    else {
                        calibrationPossible = true;
                    }
                }
            }
            // Success needs no Disabled platform and a non-empty list. An empty list keeps
            // calibrationPossible false and falls through to the throw below.
            if ( calibrationSuccessful && 0 < platformObjects.Count ) {
                result = ToolAutomation.ControlDeskNG.StartOnlineCalibrationResult.Successful;
            }
            else if ( !calibrationPossible ) {
                if ( userPromptWasSet ) {
                    // Both throws reach the automation caller as COM errors with a resource text.
                    // The prompt text is chosen when any Disabled platform asked for a user
                    // prompt.
                    throw new System.Runtime.InteropServices.COMException ( Properties.Resources.IDS_PROMPT_USER );
                }
                else {
                    throw new System.Runtime.InteropServices.COMException ( Properties.Resources.IDS_START_CALIBRATION_FAILED );
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the active platforms in the experiment.
        /// </summary>
        public object ActiveExperimentPlatforms {
            // Returns null when the platform object access does not provide the internal
            // interface, or when the filtered result is not an automation platform collection.
            get {
                Automation.IPmPlatforms retValue = null;
                IPlatformObjectAccessInternal platObjAccess = FeatureManager.GetPlatformObjectAccess() as IPlatformObjectAccessInternal;
                if (null != platObjAccess) {
                    retValue = platObjAccess.GetPlatformObjects(PlatformFilter.Active) as Automation.IPmPlatforms;
                }
                return retValue;
            }
        }


        /// <summary>
        /// Return the calibration management feature interface.
        /// </summary>
        public object CalibrationManagement {
                // Automation reaches the calibration management interface through this same
                // instance.
                get {
                    return this;
                }
            }
        #endregion
        
        #region UI Elements

        /// <summary>
        /// Shows a dialog with the calibration state of each platform, if some
        /// platforms could not start online calibration. Returns true if the
        /// user cancelled the dialog.
        /// </summary>
        public bool ShowPlatformStateDialog(IContext context, ref TransitionResult result)
        {
            // The return value. It becomes true only when the dialog was shown and the user
            // cancelled it.
            bool bPromptUser = false;
            bool bSomePlatformHasErrors = false;
            // Counts child messages whose platform turned out not calibrated. It is later compared
            // with a recount over the enabled platforms.
            int countPlatformsHavingErrors = 0;
            // Keyed by display name. Add throws on a duplicate key, and the fill loop stops at the
            // first repeated name before adding it.
            Dictionary <string, object[]> platformList = new Dictionary<string, object[]>();
            // Read first and used only when the incoming result is Fail. It expects
            // projectExperimentHelper to have been set at GUI insertion.
            List<IPlatformObject> activePlatforms = projectExperimentHelper.GetAllPlatformObjectsFromActiveExperiment ( );

            // stores an entry per displayed platform.
            // used to remove other messages from context
            // it is necessary because in cfg there are messages with children as text.
            // Those Messages cause crashes, because messagebox Test in PlatformStatesDlg.OnShowDetails depends on this.
            Dictionary<string, IMessage> platformMessageDict = new Dictionary<string, IMessage>();
            List<IMessage> removeFromMessageList = new List<IMessage>();
            // Holds the message attached to the current row, and across loops the last one built.
            IMessage appendChild = null;
            string sText = string.Empty;

            // If no name provider service is found, module names are used as display names
            // unchanged.
            IPlatformNameProvider platformNameProvider = ServiceProviderAccess.GetType<IPlatformNameProvider>();

            //  Filling of dialog
            foreach(torneTec.Common.MessageHandler.IMessage poMessage in context.ContextMessage.Children) {
                // Reset for each child message so a row never takes over the previous message.
                appendChild = null;

                // get the reallife platform name
                string sKeyPlatform = poMessage.ModuleName;
                // The module name of the child message is the platform key used for the lookup
                // below, while the display name becomes the row key.
                string sRealKeyPlatform = string.Empty;
                if( null != platformNameProvider) {
                    sRealKeyPlatform = platformNameProvider.GetPlatformDisplayName(sKeyPlatform);
                }
                // An empty display name, or no provider at all, falls back to the module name.
                if( string.Empty == sRealKeyPlatform)
                {
                    sRealKeyPlatform = sKeyPlatform;
                }
                // The prefix test ignores case. Example: a name "ld7" or "LD7" becomes "ds7";
                // other names are kept unchanged.
                if( sRealKeyPlatform.StartsWith("LD", StringComparison.CurrentCultureIgnoreCase))
                {
                    // remove 'LD'
                    sRealKeyPlatform = sRealKeyPlatform.Remove(0, 2);
                    sRealKeyPlatform = "ds" + sRealKeyPlatform;
                }

                // The first platform seen again stops the whole fill loop, so later child
                // messages are never looked at. The check uses the display-name keys of the lists.
                if( platformMessageDict.ContainsKey(sRealKeyPlatform)) {
                    // Display error occurred during Online calibration after cancel of Best Calibration dialog
                    // need to remove remaining contexts
                    appendChild = platformMessageDict[sRealKeyPlatform];
                    break;
                }

                // get platform from access
                IBasePlatform poCurrPlatform = platformAccess.GetPlatform(sKeyPlatform) as IBasePlatform;
            
                // Messages whose module name is not a known platform get no row and do not count
                // as errors.
                if(null != poCurrPlatform) {
                    bool bPlatformCalibrated;
                    object currCalStateVal =
                        poCurrPlatform.GetPlatformState(PlatformStates.Calibration);
                    // The platform could be calibrated. So the online calibration success message is added.
                    if((int)PlatformCalibrationState.Calibrated == (int)currCalStateVal || true == PlatformHelper.CanStartMeasurementIfCalibrationDisabled((IPlatformObject)poCurrPlatform)) {

                        // A platform counts as calibrated when its state is Calibrated, or when a
                        // measurement may start even with calibration disabled.
                        Messages.IDS_ONLINE_CAL_SUCCESS m_INFO_CAL_SUCCESS 
                                                                = new Messages.IDS_ONLINE_CAL_SUCCESS(sRealKeyPlatform);
                        m_INFO_CAL_SUCCESS.ModuleName = sRealKeyPlatform;
                        m_INFO_CAL_SUCCESS.DialogFormat = DialogFormat.USER_ACKNOWLEDGE;
                        // The context exists only to build the message. appendChild keeps that
                        // message after the using block disposes the context.
                        using (IContext poSuccessContext = MessageWrapper.CreateContext(m_INFO_CAL_SUCCESS)) {
                            appendChild = poSuccessContext.ContextMessage;
                        }

                        bPlatformCalibrated = true;
                    }
                    // The platform didn't start online calibration. Not supporting platform or errors occurred.
                    else {
                        // Every other calibration state counts as a failure for this row and
                        // raises both the error flag and the error count.
                        Messages.IDS_ONLINE_CAL_FAILED m_ERR_CAL_FAILED 
                                                        = new Messages.IDS_ONLINE_CAL_FAILED(sRealKeyPlatform);
                        m_ERR_CAL_FAILED.DialogFormat = DialogFormat.USER_ACKNOWLEDGE;
                        m_ERR_CAL_FAILED.ModuleName = sRealKeyPlatform;
                        using (IContext poErrorContext=MessageWrapper.CreateContext(m_ERR_CAL_FAILED)) {
                            appendChild = poErrorContext.ContextMessage;
                        }
                        bPlatformCalibrated = false;
                        bSomePlatformHasErrors = true;
                        countPlatformsHavingErrors++;
                    }
                    // The text is taken from the message just built, success or failure, and
                    // becomes the first entry of the row.
                    sText = appendChild.GetMessageText();

                    // Each entry is { message text, platform, calibrated flag }, and the dialog
                    // reads them in that order.
                    platformList.Add(sRealKeyPlatform, new object[] { sText, (IPlatformObject)poCurrPlatform, bPlatformCalibrated });
                    // Kept in step with platformList, so both dictionaries hold the same
                    // display-name keys.
                    platformMessageDict.Add(sRealKeyPlatform, appendChild);
                }
            }

            // The recount and the dialog happen only when the caller passes in Fail. For any other
            // incoming result the method only builds the list, disposes the context and returns
            // false.
            if((int)TransitionResult.Fail == (int)result) {

                // Check again after Best calibration dialog which platform couldn't start online calibration.
                int countUnsuccessfulPlatForms = 0;
                // Here rows are keyed by PoDisplayName, while the fill loop used the converted
                // module name. A platform matches across both only if these names are equal.
                List<IPlatformObject> enabledPlatforms = activePlatforms.Where(PlatformHelper.IsPlatformEnabled).ToList();
                foreach(IPlatformObject plfObject in enabledPlatforms) {
                    IBasePlatform poBasePlatform = plfObject as IBasePlatform;
                    if(null != poBasePlatform) {
                        string displayName = plfObject.PoDisplayName;
                        PlatformCalibrationState currCalibState
                            = (PlatformCalibrationState)poBasePlatform.GetPlatformState(PlatformStates.Calibration);
                        // Counted as failed only if calibration is Disabled and a measurement
                        // cannot start without calibration, the reverse of the success test in the
                        // fill loop.
                        if(currCalibState == PlatformCalibrationState.Disabled && ! PlatformHelper.CanStartMeasurementIfCalibrationDisabled(plfObject)) {
                            // True means the row for this platform is written as failed below.
                            bool replace = true;//platformList has been updated
                            IContext poErrorContext = null;
                            // A failure message and its text are built only for platforms not yet
                            // in the list.
                            if(false == platformList.ContainsKey(displayName)) {
                                // The list could be modified by SHOW_OFFLINE_BEST_CHOICE CFG-modifications.
                                appendChild = null;
                                Messages.IDS_ONLINE_CAL_FAILED m_ERR_CAL_FAILED 
                                                                    = new Messages.IDS_ONLINE_CAL_FAILED(displayName);
                                m_ERR_CAL_FAILED.DialogFormat = DialogFormat.USER_ACKNOWLEDGE;
                                m_ERR_CAL_FAILED.ModuleName = displayName;
                        
                                poErrorContext = MessageWrapper.CreateContext(m_ERR_CAL_FAILED);
                                sText = poErrorContext.ContextMessage.GetMessageText();
                            }

                            // In automation, a PredefinedBehavior of 0 makes a prompt-user message
                            // the row's attached message. The row text stays the failure text.
                            if(AutomationFlag.IsAutomated) {
                                Common.InterfaceDefinitions.DeviceInterfacesLib.IDeviceProperties2 poDevProp2 
                                                        = plfObject.PoInternalInterfaces as Common.InterfaceDefinitions.DeviceInterfacesLib.IDeviceProperties2;
                                object pvValue = true;
                                if ( null != poDevProp2 )
                                {
                                    poDevProp2.GetProperty(
                                        "PredefinedBehavior",
                                        out pvValue);
                                    if(null != pvValue && 0 == (int)pvValue) {
                                        Messages.ERROR_IDS_PROMPT_USER m_ERR_Prompt = new Messages.ERROR_IDS_PROMPT_USER(displayName);
                                        m_ERR_Prompt.DialogFormat = DialogFormat.USER_ACKNOWLEDGE;
                                        // The failure context is disposed before the prompt
                                        // context replaces it, so only one context is open at a
                                        // time.
                                        poErrorContext?.Dispose();
                                        poErrorContext = MessageWrapper.CreateContext ( m_ERR_Prompt );
                                        appendChild = poErrorContext.ContextMessage;
                                    }
                                }
                            }

                            // The context is only needed to produce the message text, so it is
                            // disposed right away. When PredefinedBehavior is 0, this disposes the
                            // prompt context; the failure context was disposed before it was made.
                            if(null != poErrorContext) {
                                poErrorContext.Dispose();
                            }

                            // List is modified. The message needs an update.
                            if(platformList.ContainsKey(displayName)) {
                                // Index 2 is the calibrated flag. A platform already listed as
                                // failed keeps its row because replace is false. One listed as
                                // calibrated is removed and added again as failed, for example
                                // {text, p, true} becomes {sText, p, false}.
                                replace = (bool)platformList[displayName][2];

                                if(replace) {
                                    platformList.Remove(displayName);
                                    platformMessageDict.Remove(displayName);
                                }
                            }

                            // Covers both a new row and a replaced row; both are added to both
                            // dictionaries together.
                            if(replace) {
                                platformList.Add(displayName, new object[] { sText, plfObject, false });
                                platformMessageDict.Add(displayName, appendChild);
                            }

                            // Counted for every Disabled platform, whether or not its row was
                            // replaced.
                            countUnsuccessfulPlatForms++;
                        }
                    }
                }

                // If the recount differs from the fill-loop count, the recount is used and errors
                // are flagged. Example: the fill loop found 1 failure and the recount found 2, so
                // the count becomes 2 and the flag is set. Equal counts leave the flag as the fill
                // loop set it.
                if ( countUnsuccessfulPlatForms != countPlatformsHavingErrors)
                {
                  countPlatformsHavingErrors = countUnsuccessfulPlatForms;
                  bSomePlatformHasErrors = true;
                }

                // get GlobalState object to check the global state
                // check the global state flag which is currently used
                IProductSettingsProviderInternal productSettingsProvider
                    = FeatureManager.GetFeature ( 
                                        PlatformManagementConstants.ProductSettingsProvider ) as IProductSettingsProviderInternal;

                // overtake the value from project store only if we have a valid productSettings provider
                bool bShow = true; // default value if no productSettingsProvider is available
                // Without a product settings provider the overview is shown whenever there are
                // errors.
                if  ( null != productSettingsProvider )
                {
                  // The setting is read as an Int32 and converted: 0 hides the overview, and any
                  // other value shows it.
                  bShow = Convert.ToBoolean( productSettingsProvider.ReadSetting (
                        PlatformManagementSettings.SectionGeneralSettings,
                        PlatformManagementSettings.SettingDisplayPlatformStateOverview,
                        PlatformManagementSettings.DefaultValueSettingDisplayPlatformStateOverview,
                        typeof ( Int32 ) ) );
                }
                // show only timeout messages for these platform which didn't receive a calibration state
                if  ( bSomePlatformHasErrors && bShow != false ) {
                    // create an instance of the service provider
                    ISpServiceProvider serviceProvider
                        = ObjectFactory.CreateFromQualifiedName<ISpServiceProvider> (
                                                ObjectFactoryTypeNames.ServiceProvider,
                                                true );

                    // This branch runs only with errors and the overview enabled. It needs
                    // component services for the application window; if the service is missing,
                    // the result stays Fail and no dialog is shown.
                    Guid gUID = typeof ( IComponentServices ).GUID;
                    if ( Guid.Empty != gUID ) {
                        IComponentServices poComponentServices = serviceProvider.GetService ( gUID ) as IComponentServices;
                        if ( null != poComponentServices ) {
                            // find the active window to use it as parent istance 
                            // for the platform state dialog
                            NativeWindowWrapper iNativeWindow
                                                        = new NativeWindowWrapper(poComponentServices.ApplicationWindow);

                            // When every enabled platform failed, the result becomes Custom before
                            // any dialog. Example: 3 enabled and 3 errors gives Custom; 3 enabled
                            // and 1 error stays Fail unless the user cancels.
                            if(countPlatformsHavingErrors == enabledPlatforms.Count) {
                                // we need the dialog
                                result = TransitionResult.Custom;
                            }

                            // Enabled platforms that have no row are added as calibrated, so the
                            // dialog lists every enabled platform. Their attached message is null,
                            // because appendChild is cleared and not set again.
                            if(platformList.Count != enabledPlatforms.Count) {
                                foreach(IPlatformObject poPlfObj in enabledPlatforms) {
                                    string displayName = poPlfObj.PoDisplayName;

                                    if(false == platformMessageDict.ContainsKey(poPlfObj.PoDisplayName)) {
                                        appendChild = null;
                                        Messages.IDS_ONLINE_CAL_SUCCESS m_INFO_CAL_SUCCESS 
                                                                        = new Messages.IDS_ONLINE_CAL_SUCCESS(displayName);
                                        m_INFO_CAL_SUCCESS.DialogFormat = DialogFormat.USER_ACKNOWLEDGE;
                                        m_INFO_CAL_SUCCESS.ModuleName = displayName;
                                        // Only the text is kept, and the context is disposed at
                                        // the end of the using block.
                                        using (IContext poSuccessContext=MessageWrapper.CreateContext(m_INFO_CAL_SUCCESS)) {
                                            sText = poSuccessContext.ContextMessage.GetMessageText();
                                        }
                                        platformList.Add(displayName, new object[] { sText, poPlfObj, true });
                                        platformMessageDict.Add(displayName, appendChild);
                                    }
                                }
                            }

                            // the logic of DLG creation and useage has to be done 
                             // only for non automation mode 
                            // trigger automation in automation mode and work with just the result
                            if ( false == AutomationFlag.IsAutomated ) {
                                // The dialog is built only outside automation; in automation only
                                // the result is set.
                                PlatformStatesDlg dlg = new PlatformStatesDlg();

                                // set the context and the feature manager
                                dlg.FeatureManager = FeatureManager;

                                // check the platforms which we determined before
                                List<object[]> values = new List<object[]>(platformList.Values);
                                // Each row passes {text, platform, calibrated flag} in dictionary
                                // value order.
                                dlg.CheckedPlatforms(values);
                                List<IMessage> ar_msgs = new List<IMessage>();
                                ar_msgs.Add(context.ContextMessage);
                                ar_msgs.AddRange(removeFromMessageList);
                                // The details start with the whole context message and its
                                // children.
                                dlg.AddDetails(ar_msgs);
                                gUID = typeof ( IDSFeatureManager ).GUID;
                                if(Guid.Empty != gUID) {
                                    IDSFeatureManager poFeatureManager = serviceProvider.GetService ( gUID ) as IDSFeatureManager;
                                    if(null != poFeatureManager) {
                                        // The tree list style is read as a string; a null or
                                        // non-string value is passed on as null.
                                        object oValue = poFeatureManager.GetFeatureValue("PlatformManagement.TreeListViewStyle");
                                        dlg.SetTreeListStyle ( oValue as string );
                                    }
                                }

                                // pause all performance timers while this modal dialog is open
                                // e.g. start online calibration timers in case plant model is not loaded at this moment
                                DSPerformanceTimer.PauseAllTimers();

                                // show the dialog
                                DialogResult poRes = dlg.ShowDialog(iNativeWindow);
                              
                                // resume all performance timers
                                DSPerformanceTimer.ResumeAllTimers();

                                // Cancel returns true and sets the result to Custom. Any other
                                // dialog result leaves the result as set above.
                                if  ( DialogResult.Cancel == poRes ) {
                                  bPromptUser = true;
                                    // return the information used in calling feature
                                    result = TransitionResult.Custom;
                                }
                            }
                            else
                            if(countPlatformsHavingErrors == enabledPlatforms.Count) {
                                // internal state changing is going on here
                                result = TransitionResult.Custom;
                            }
                            else {
                                // In automation the result is Custom only if every enabled
                                // platform failed; otherwise it is Fail.
                                result = TransitionResult.Fail;
                            }
                        }
                    }
                }
                else if(countPlatformsHavingErrors == enabledPlatforms.Count) {
                    // Reached when there are no errors or the overview is hidden. Capacity is 0
                    // here only for an empty list built by ToList, so with no enabled platforms
                    // the result is Fail rather than Custom.
                    if(enabledPlatforms.Capacity == 0)
                        { result = TransitionResult.Fail; }
                    else
                        { result = TransitionResult.Custom;}
                }
                else {
                    // Some but not all enabled platforms failed, so the transition stays Fail.
                    result = TransitionResult.Fail;
                }
            }
            // The caller's context is disposed before returning in every branch above, so the
            // caller must not use it afterwards.
            context.Dispose();
            return bPromptUser;
        }
        
        #endregion

        #region IEventSourceInformation Members

        /// <summary>
        /// Get the unique key.
        /// </summary>
        public int[] UniqueKey { get {return uniqueEventSourceID; } }

        /// <summary>
        /// Set the unique key.
        /// </summary>
        public void SetUniqueKey ( int [] uniqueKey ) { uniqueEventSourceID = uniqueKey; }

        /// <summary>
        /// There are no children.
        /// </summary>
        public IEventSourceInformations Children {
            // This event source reports no child sources.
            get { return null; }
        }

        public IEventSourceInformation GetSourceInfoByID ( int id ) {
            // No child source exists, so any id gives null.
            return null;
        }

        /// <summary>
        /// Gets the name of the feature.
        /// </summary>
        public string Name {
            // Fixed name for this event source, the same for every instance.
            get { return "CalibrationManagement"; }
        }
        #endregion

        #region IEventSourceParentInformation
        /// <summary>
        /// Get the parent event source object.
        /// </summary>
        public IEventSourceInformation Parent {
            // Null until SetParent has been called.
            get { return parentEventSourceInfo; }
        }
        #endregion

        #region IEventSourceParentInformation Members

        /// <summary>
        /// Set the parent.
        /// </summary>
        public void SetParent ( IEventSourceInformation parent ) { parentEventSourceInfo = parent; }

        #endregion


        #region IOnlineCalibrationProvider

        /// <summary>
        /// Runs the local start measurement sequence for just this platform, given by its
        /// experiment name. A disconnected platform gets a message instead, and a non-platform
        /// argument does nothing. The run result is not examined.
        /// </summary>
        void IOnlineCalibrationProvider.StartMeasurement(object platformObject) {
            IPlatformObject platformObj = platformObject as IPlatformObject;
            if (null != platformObj) {
                if (PlatformHelper.IsPlatformConnected(platformObj)) {
                    ISequenceController sequenceController = ServiceProviderHelper.ServiceProvider.GetService<ISequenceController>();
                    if (null != sequenceController) {
                        ICSCSequence sequence = sequenceController.GetSequence(SequenceTypes.StartLocalMeasurement);
                        if (null != sequence) {
                          ICSCContextStartLocalMeasurement context = sequence.CreateInitialContext () as ICSCContextStartLocalMeasurement;
                            context.AffectedPlatforms = new string [ ] { platformObj.PoExperimentName };
                            sequence.Run ( context );
                        }
                    }
                }
                else {
                    MessageWrapper.Submit ( new Messages.IDS_DEVICE_DISCONNECTED ( platformObj.PoDisplayName  ) );
                }
            }
        }

        /// <summary>
        /// A null or non-platform argument falls back to the global start command. The other three
        /// per-platform methods do nothing in that case.
        /// </summary>
        void IOnlineCalibrationProvider.StartOnlineCalibration(object platformObject) {
            IPlatformObject platformObj = platformObject as IPlatformObject;
            if (null != platformObj) {
                ISequenceController sequenceController = ServiceProviderHelper.ServiceProvider.GetService<ISequenceController>();
                if (null != sequenceController) {
                    ICSCSequence sequence = sequenceController.GetSequence(SequenceTypes.StartLocalOnlineCalibration);
                    if (null != sequence) {
                      ICSCContextStartLocalOnlineCalibration context = sequence.CreateInitialContext () as ICSCContextStartLocalOnlineCalibration;
                        // The sequence context receives the platform's experiment name, not its
                        // display name.
                        context.AffectedPlatforms = new string [ ] { platformObj.PoExperimentName };
                        sequence.Run ( context );
                    }
                }
            }
            else {
                OnCommand((int)Commands.BTN_ONLINE_CALIBRATION_START);
            }
        }

        /// <summary>
        /// Runs the local stop measurement sequence for one platform. There is no connection check,
        /// unlike StartMeasurement.
        /// </summary>
        void IOnlineCalibrationProvider.StopMeasurement(object platformObject) {
            IPlatformObject platformObj = platformObject as IPlatformObject;
            if (null != platformObj) {
                ISequenceController sequenceController = ServiceProviderHelper.ServiceProvider.GetService<ISequenceController>();
                if (null != sequenceController) {
                    ICSCSequence sequence = sequenceController.GetSequence(SequenceTypes.StopLocalMeasurement);
                    if (null != sequence) {
                        ICSCContextStopLocalMeasurement context
                                            = sequence.CreateInitialContext() as ICSCContextStopLocalMeasurement;
                        context.AffectedPlatforms = new string[] { platformObj.PoExperimentName };
                        sequence.Run(context);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the local stop calibration sequence for one platform; a non-platform argument does
        /// nothing.
        /// </summary>
        void IOnlineCalibrationProvider.StopOnlineCalibration(object platformObject) {
            IPlatformObject platformObj = platformObject as IPlatformObject;
            if (null != platformObj) {
                ISequenceController sequenceController = ServiceProviderHelper.ServiceProvider.GetService<ISequenceController>();
                if (null != sequenceController) {
                    ICSCSequence sequence = sequenceController.GetSequence(SequenceTypes.StopLocalOnlineCalibration);
                    if (null != sequence) {
                      ICSCContextStopLocalOnlineCalibration context = sequence.CreateInitialContext () as ICSCContextStopLocalOnlineCalibration;
                        context.AffectedPlatforms = new string [ ] { platformObj.PoExperimentName };
                        sequence.Run ( context );
                    }
                }
            }
        }

        #endregion  //IOnlineCalibrationProvider


        #region sequence event handling
        /// <summary>
        /// Hooks the global start and stop finalize events, which raise the automation-level
        /// started and stopped events. It also hooks experiment load and close, which attach
        /// platform calibration handlers after a load and detach them before a close. Here the
        /// controller is looked up through TypeFactoryHelper rather than ServiceProviderHelper.
        /// </summary>
        private void registerAtSequenceController ( ) {

            ISequenceController sequenceController
                = TypeFactoryHelper.ServiceProvider.GetService(typeof(ISequenceController).GUID) as ISequenceController;
            if ( sequenceController != null ) {
                ICSCSequenceEventsStartGlobalOnlineCalibration CSCStartGlobalOnlineCalibration
                    = sequenceController.GetSequence(SequenceTypes.StartGlobalOnlineCalibration) as ICSCSequenceEventsStartGlobalOnlineCalibration;
                if ( CSCStartGlobalOnlineCalibration != null ) {
                    CSCStartGlobalOnlineCalibration.FinalizeGlobalOnlineCalibrationStart += SequenceStartGlobalOnlineCalibration_FinalizeGlobalOnlineCalibrationStart;
                }
                ICSCSequenceEventsStopGlobalOnlineCalibration CSCStopGlobalOnlineCalibration
                    = sequenceController.GetSequence(SequenceTypes.StopGlobalOnlineCalibration) as ICSCSequenceEventsStopGlobalOnlineCalibration;
                if ( CSCStopGlobalOnlineCalibration != null ) {
                    CSCStopGlobalOnlineCalibration.FinalizeGlobalOnlineCalibrationStop += SequenceStopGlobalOnlineCalibration_FinalizeGlobalOnlineCalibrationStop;
                }
                // unregisterFromSequenceController removes these handlers with the same lambdas
                // and -=. The method group conversions to the same instance methods compare equal,
                // so the removal matches.
                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsLoadExperiment>(SequenceTypes.ExperimentLoad
                    , sequence => sequence.PostLoadExperiment += ConnectEvents);
                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsCloseExperiment>(SequenceTypes.ExperimentClose
                    , sequence => sequence.PreCloseExperiment += DisconnectEvents);
            }
        }

        /// <summary>
        /// Mirrors registerAtSequenceController step by step with -=.
        /// </summary>
        private void unregisterFromSequenceController ( ) {

            ISequenceController sequenceController
                = TypeFactoryHelper.ServiceProvider.GetService(typeof(ISequenceController).GUID) as ISequenceController;
            if ( sequenceController != null ) {
                ICSCSequenceEventsStartGlobalOnlineCalibration CSCStartGlobalOnlineCalibration
                    = sequenceController.GetSequence(SequenceTypes.StartGlobalOnlineCalibration) as ICSCSequenceEventsStartGlobalOnlineCalibration;
                if ( CSCStartGlobalOnlineCalibration != null ) {
                    CSCStartGlobalOnlineCalibration.FinalizeGlobalOnlineCalibrationStart -= SequenceStartGlobalOnlineCalibration_FinalizeGlobalOnlineCalibrationStart;
                }
                ICSCSequenceEventsStopGlobalOnlineCalibration CSCStopGlobalOnlineCalibration
                    = sequenceController.GetSequence(SequenceTypes.StopGlobalOnlineCalibration) as ICSCSequenceEventsStopGlobalOnlineCalibration;
                if ( CSCStopGlobalOnlineCalibration != null ) {
                    CSCStopGlobalOnlineCalibration.FinalizeGlobalOnlineCalibrationStop -= SequenceStopGlobalOnlineCalibration_FinalizeGlobalOnlineCalibrationStop;
                }
                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsLoadExperiment>(SequenceTypes.ExperimentLoad
                    , sequence => sequence.PostLoadExperiment -= ConnectEvents);
                CSCUtility.ApplyActionOnSequence<ICSCSequenceEventsCloseExperiment>(SequenceTypes.ExperimentClose
                    , sequence => sequence.PreCloseExperiment -= DisconnectEvents);
            }
        }

        /// <summary>
        /// Receives the finalize step of the global start sequence; the context is not used.
        /// </summary>
        private void SequenceStartGlobalOnlineCalibration_FinalizeGlobalOnlineCalibrationStart(ICSCContext context) {
            OnOnlineCalibrationStarted();
        }

        /// <summary>
        /// After an experiment load, every hardware platform gets the calibration handlers. This
        /// does nothing before components are connected or after GUI removal has cleared
        /// platformAccess.
        /// </summary>
        private void ConnectEvents(ICSCContext context) {
            Log.Info("ConnectEvents");
            if (null != platformAccess) {
                List<IPlatformObject> platformObjects = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.Hardware));
                ConnectPlatformCalibrationEvents(platformObjects);
            }
        }

        /// <summary>
        /// Before an experiment closes, the handlers added by ConnectEvents are removed from every
        /// hardware platform still known to platform access.
        /// </summary>
        private void DisconnectEvents(ICSCContext context) {
            Log.Info("DisconnectEvents");
            if (null != platformAccess) {
                List<IPlatformObject> platformObjects = new List<IPlatformObject>(platformAccess.GetPlatforms(ExperimentPlatformAccessScope.Hardware));
                DisconnectPlatformCalibrationEvents(platformObjects);
            }
        }


        /// <summary>
        /// Receives the finalize step of the global stop sequence; the context is not used.
        /// </summary>
        private void SequenceStopGlobalOnlineCalibration_FinalizeGlobalOnlineCalibrationStop(ICSCContext context) {
            OnOnlineCalibrationStopped();
        }

        #endregion  // sequence event handling
    }
}
