using System;
using System.Collections;
using System.Collections.Generic;
using torneTec.Common.MessageHandler;

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>
    /// The platform types of the platform management.
    /// </summary>
    public enum PfmPlatformType
    {
        /// <summary>Unknown type.</summary>
        Unknown = 0,
        /// <summary>A generic module platform.</summary>
        GenericModulePlatform = 1,
        /// <summary>A virtual ECU.</summary>
        PfmPlatformVirtualEcu = 2,
        /// <summary>A user interface of a simulator.</summary>
        VEOSUserInterface = 3,
        /// <summary>An access point.</summary>
        pfmPlatformTypeAccessPoint = 4,
        /// <summary>A rapid prototyping unit.</summary>
        eRapidProtoPlatformRTI1006 = 5,
        /// <summary>A micro prototyping unit.</summary>
        eMicroAutoBoxPlatformRTI1007 = 6,
        /// <summary>A direct test interface.</summary>
        XilDirect = 7,
        /// <summary>A test interface.</summary>
        XilApi = 8,
        /// <summary>A virtual platform.</summary>
        Virtual = 9,
        /// <summary>A generic simulator.</summary>
        SimGeneric = 10,
        /// <summary>A PC.</summary>
        Pc = 11,
        /// <summary>A motion device.</summary>
        MotionPhysicalDevice = 12,
        /// <summary>A fake bus-connected device.</summary>
        FakeBusConnected = 13,
        /// <summary>A fake device.</summary>
        Fake = 14,
        /// <summary>An experiment tree application.</summary>
        ExperimentTreeApplication = 15,
        /// <summary>A desktop platform.</summary>
        DesktopPlatform = 16,
        /// <summary>An ECU.</summary>
        Ecu = 17,
    }

    /// <summary>
    /// The kinds of platform objects the platform object factory creates.
    /// </summary>
    public enum PlatformObjectType
    {
        /// <summary>A local processor platform.</summary>
        Processor,
        /// <summary>A user platform added internally.</summary>
        Custom,
        /// <summary>A user platform added externally.</summary>
        NxtPlatform,
        /// <summary>A platform provided by a platform (other name of Processor).</summary>
        ProvidedByPlatform = Processor,
        /// <summary>A platform (other name of Processor).</summary>
        Platform = Processor,
    }

    /// <summary>
    /// Which platforms an access returns; the values are flags and may be combined. The access
    /// filters only on the experiment (AddPlatformProvider.GetPlatforms), and its events carry the
    /// experiment scope, so the narrower scopes are the experiment scope.
    /// </summary>
    [Flags]
    public enum ExperimentPlatformAccessScope
    {
        /// <summary>The live collection of the experiment (other name of Experiment).</summary>
        LiveCollection = Experiment,
        /// <summary>The platforms of the experiment.</summary>
        Experiment = 0x0001,
        /// <summary>The hardware platforms.</summary>
        Hardware = Experiment,
        /// <summary>The items of hardware containers.</summary>
        HardwareContainerItems = Experiment,
        /// <summary>The platforms without hierarchy.</summary>
        FlatPlatforms = Experiment,
        /// <summary>The online platforms.</summary>
        Online = Experiment,
        /// <summary>The main platforms.</summary>
        Main = Experiment,
        /// <summary>The available platforms.</summary>
        Available = Experiment,
        /// <summary>The active platforms.</summary>
        Active = Experiment,
        /// <summary>The root platforms of the experiment tree.</summary>
        Root = Experiment,
        /// <summary>The platforms no sequence supervises.</summary>
        UnSupervised = Experiment,
        /// <summary>All platforms.</summary>
        All = 0x0FFF,
        /// <summary>All platform objects, platforms and other objects.</summary>
        AllPlatformObjects = 0x1FFF,
        /// <summary>The platforms of the experiment (other name).</summary>
        ExperimentPlatforms = Experiment,
        /// <summary>The platforms of the experiment (other name).</summary>
        WithinExperiment = Experiment,
        /// <summary>The platforms of the local experiment (other name).</summary>
        LocalExperiment = Experiment,
        /// <summary>The online platforms (other name).</summary>
        ExperimentPlatformAccessScope_Online = Online,
        /// <summary>All platforms (other name).</summary>
        AllPlatforms = All,
        /// <summary>All platforms (misspelt name).</summary>
        AllPlaftorms = All,
        /// <summary>All platforms (other name).</summary>
        apasAllPlatforms = All,
    }

    /// <summary>
    /// A platform (device) object.
    /// </summary>
    public interface IPlatformObject
    {
        /// <summary>Gets the name of the platform.</summary>
        string PoName { get; }

        /// <summary>Gets or sets whether the platform is active.</summary>
        bool PoActive { get; set; }

        /// <summary>Gets or sets the name of the platform in the experiment.</summary>
        string PoExperimentName { get; set; }

        /// <summary>Gets the displayed name.</summary>
        string PoDisplayName { get; set; }

        /// <summary>Gets the platform's internal interfaces.</summary>
        object PoInternalInterfaces { get; }

        /// <summary>Gets the type of the platform.</summary>
        PfmPlatformType ProvidedPlatformType { get; }

        /// <summary>Provides the wizard pages for the purpose.</summary>
        object[] ProvideWizardPages(WizardPurpose purpose, int subPurpose);

        /// <summary>Releases the platform.</summary>
        void Dispose();
    }

    /// <summary>
    /// Access to the platforms of the experiment.
    /// </summary>
    [System.Runtime.InteropServices.Guid("3C0F5E52-7A4B-4C1E-9E0B-52D1B8F4A6C1")]
    public interface IExperimentPlatformAccess
    {
        /// <summary>Gets the platforms of the scope.</summary>
        IEnumerable<IPlatformObject> GetPlatforms(ExperimentPlatformAccessScope scope);

        /// <summary>Gets the platform with the given name, or null.</summary>
        IPlatformObject GetPlatform(string name);

        /// <summary>Occurs when a platform has been added.</summary>
        event EventHandler<ExperimentPlatformAccessEventArgs> PlatformAdded;

        /// <summary>Occurs before a platform is removed.</summary>
        event EventHandler<ExperimentPlatformAccessEventArgs> PlatformRemoving;

        /// <summary>Occurs after a platform has been removed.</summary>
        event EventHandler<ExperimentPlatformAccessEventArgs> PlatformRemoved;

        /// <summary>Occurs when the platforms of a scope have been created.</summary>
        event EventHandler<ExperimentPlatformAccessBaseEventArgs> PlatformsCreated;

        /// <summary>Occurs before the platforms of a scope are destroyed.</summary>
        event EventHandler<ExperimentPlatformAccessBaseEventArgs> PlatformsDestroying;

        /// <summary>Occurs after the platforms of a scope have been destroyed.</summary>
        event EventHandler<ExperimentPlatformAccessBaseEventArgs> PlatformsDestroyed;
    }

    /// <summary>Handler of the platform-added events.</summary>
    public delegate void AddPlatformEventHandler(PlatformObjectEventArgs e);

    /// <summary>Handler of the platform-removed events.</summary>
    public delegate void RemovePlatformEventHandler(PlatformObjectEventArgs e);

    /// <summary>
    /// Adds platforms to the experiment and removes them.
    /// </summary>
    public interface IAddPlatformProvider
    {
        /// <summary>Occurs when a platform is added to the experiment.</summary>
        event AddPlatformEventHandler PlatformAddedToExperiment;

        /// <summary>Occurs when a platform is removed from the experiment.</summary>
        event RemovePlatformEventHandler PlatformRemovedFromExperiment;

        /// <summary>Adds the platform to the experiment.</summary>
        bool AddPlatformToExperiment(IPlatformObject platform);

        /// <summary>Adds the platform to the experiment under the name.</summary>
        bool AddPlatformToExperiment(IPlatformObject platform, string name);

        /// <summary>Removes the platform from the experiment.</summary>
        bool RemovePlatformFromExperiment(IPlatformObject platform);

        /// <summary>Gets the experiment platform with the given name, or null.</summary>
        IPlatformObject GetPlatform(string name);
    }

    /// <summary>
    /// Creates unique platform ids; as a name server it also manages the platform names.
    /// </summary>
    public interface IPlatformIdServer : Internal.IPlatformNameServer
    {
        /// <summary>Creates a new id.</summary>
        string CreatePlatformId();

        /// <summary>Removes the ids.</summary>
        void RemovePlatformIds(IEnumerable<string> ids);

        /// <summary>Clears all ids.</summary>
        void ClearPlatformIds();

        /// <summary>Adds an id.</summary>
        bool AddPlatformId(string id);
    }

    /// <summary>
    /// Validates platform names.
    /// </summary>
    public interface IPlatformNameValidator
    {
        /// <summary>Checks the name; the message tells why it is invalid.</summary>
        (bool, BaseMessage) IsPlatformNameValid(string name);
    }

    /// <summary>
    /// A property object with its display priority.
    /// </summary>
    public interface IPageInfo
    {
        /// <summary>Gets the property object.</summary>
        object PropertyObject { get; }

        /// <summary>Gets the priority.</summary>
        int Priority { get; }
    }

    /// <summary>
    /// Dialogs for platforms.
    /// </summary>
    public interface IPlatformDialogs
    {
        /// <summary>Handles a device context menu entry.</summary>
        void HandleDeviceContextMenuEntry(IPlatformObject platform, string nodeType, int iMenuItemId);

        /// <summary>Gets or sets whether dirty notifications are locked.</summary>
        bool LockPlatformDirty { get; set; }
    }
}
