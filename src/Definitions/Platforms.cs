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
    }

    /// <summary>
    /// Which platforms an access returns.
    /// </summary>
    public enum ExperimentPlatformAccessScope
    {
        /// <summary>The live collection of the experiment.</summary>
        LiveCollection,
        /// <summary>All platforms.</summary>
        All,
        /// <summary>The platforms of the experiment.</summary>
        Experiment,
        /// <summary>The hardware platforms.</summary>
        Hardware,
        /// <summary>The items of hardware containers.</summary>
        HardwareContainerItems,
        /// <summary>The platforms without hierarchy.</summary>
        FlatPlatforms,
        /// <summary>The online platforms.</summary>
        Online,
        /// <summary>The main platforms.</summary>
        Main,
        /// <summary>The available platforms.</summary>
        Available,
        /// <summary>All platform objects.</summary>
        AllPlatformObjects,
        /// <summary>The active platforms.</summary>
        Active,
    }

    /// <summary>
    /// A platform (device) object.
    /// </summary>
    public interface IPlatformObject
    {
        /// <summary>Gets the name of the platform.</summary>
        string PoName { get; }

        /// <summary>Gets or sets the name of the platform in the experiment.</summary>
        string PoExperimentName { get; set; }

        /// <summary>Gets the displayed name.</summary>
        string PoDisplayName { get; }

        /// <summary>Gets the platform's internal interfaces.</summary>
        object PoInternalInterfaces { get; }

        /// <summary>Gets the type of the platform.</summary>
        PfmPlatformType ProvidedPlatformType { get; }

        /// <summary>Provides the wizard pages for the purpose.</summary>
        object[] ProvideWizardPages(WizardPurpose purpose, int subPurpose);
    }

    /// <summary>
    /// Access to the platforms of the experiment.
    /// </summary>
    public interface IExperimentPlatformAccess
    {
        /// <summary>Gets the platforms of the scope.</summary>
        IEnumerable<IPlatformObject> GetPlatforms(ExperimentPlatformAccessScope scope);

        /// <summary>Gets the platform with the given name, or null.</summary>
        IPlatformObject GetPlatform(string name);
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
    }

    /// <summary>
    /// The internal part of the add-platform provider.
    /// </summary>
    public interface IAddPlatformProviderInternal
    {
        /// <summary>Gets the supported platforms by type.</summary>
        IDictionary SupportedPlatforms { get; }

        /// <summary>Gets the platform name server.</summary>
        IPlatformNameServer PlatformNameServer { get; }

        /// <summary>Creates a hidden experiment platform with the given name.</summary>
        IPlatformObject CreateNamedHiddenExperimentPlatform(PfmPlatformType type, string id, string name);

        /// <summary>Renames the platform.</summary>
        bool InternalRenamePlatform(IPlatformObject platform, string name);

        /// <summary>Destroys the named experiment platform.</summary>
        void DestroyExperimentPlatform(string name);

        /// <summary>Tells whether the platform can be assigned to the experiment.</summary>
        bool IsAssignablePlatform(IPlatformObject platform);

        /// <summary>Tells whether the display name must be checked for clashes.</summary>
        bool DisplayNameCheckIsRequired(string name);
    }

    /// <summary>
    /// Creates unique platform ids.
    /// </summary>
    public interface IPlatformIdServer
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
    /// Manages the platform names.
    /// </summary>
    public interface IPlatformNameServer
    {
        /// <summary>Stores a name.</summary>
        bool AddPlatformName(string name, object info);

        /// <summary>Creates a unique name.</summary>
        string CreatePlatformName(string suggestedName, object info, bool store);

        /// <summary>Gets the default experiment name of the type.</summary>
        string GetDefaultExperimentName(PfmPlatformType type);

        /// <summary>Gets the default name of the type.</summary>
        string GetDefaultName(PfmPlatformType type);

        /// <summary>Gets the info stored with the name.</summary>
        object GetPlatformNameInfo(string name);

        /// <summary>Gets the names stored with the info.</summary>
        IEnumerable<string> GetPlatformNames(object info);

        /// <summary>Tells whether the name is in use.</summary>
        bool IsPlatformNameInUse(string name);

        /// <summary>Removes the names.</summary>
        void RemovePlatformNames(IEnumerable<string> names);

        /// <summary>Sets the info of a name.</summary>
        bool SetPlatformNameInfo(string name, object info);

        /// <summary>Gets the names in use.</summary>
        IEnumerable<string> UsedPlatformNames { get; }
    }

    /// <summary>
    /// Names of platforms that are not active.
    /// </summary>
    public interface IInactivePlatformNameServer
    {
        /// <summary>Adds names.</summary>
        bool AddPlatformNames(IEnumerable<string> names);

        /// <summary>Clears all names.</summary>
        void ClearAll();

        /// <summary>Gets the names.</summary>
        IEnumerable<string> GetPlatformNames();

        /// <summary>Removes names.</summary>
        void RemovePlatformNames(IEnumerable<string> names);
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
    /// The host's platform object manager.
    /// </summary>
    public interface IPlatformObjectManager2
    {
        /// <summary>Gets the host's platform name server.</summary>
        IPlatformNameServer PlatformNameServer { get; }

        /// <summary>Gets the registered platforms the predicate accepts.</summary>
        IEnumerable<IPlatformObject> GetRegisteredPlatforms(Func<IPlatformObject, bool> predicate);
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
