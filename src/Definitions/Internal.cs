using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace torneTec.InterfaceDefinitions.PlatformManagement.Internal
{
    /// <summary>
    /// The states every platform reports.
    /// </summary>
    public interface IBasePlatform
    {
        /// <summary>Gets the value of the state; its type depends on the state asked for.</summary>
        dynamic GetPlatformState(PlatformStates state);

        /// <summary>Connects the platform to its hardware.</summary>
        void Connect();

        /// <summary>Disconnects the platform from its hardware.</summary>
        void Disconnect();

        /// <summary>Takes (true) or releases (false) the hardware resources the platform holds.</summary>
        void HandleRessources(bool acquire);

        /// <summary>Sets the value of the state; its type depends on the state.</summary>
        void SetPlatformState(PlatformStates state, object value);
    }

    /// <summary>
    /// The icons of the experiment tree.
    /// </summary>
    public interface IPlatformIconProvider
    {
        /// <summary>Gets the image list of the experiment icons.</summary>
        ImageList GetExperimentIcons();

        /// <summary>Gets the index of the first platform icon in the navigator's image list.</summary>
        int IconOffset { get; }

        /// <summary>Gets the index of the first state icon in the navigator's image list.</summary>
        int StateIconOffset { get; }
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

        /// <summary>Destroys the named experiment platform; false when it cannot be destroyed.</summary>
        bool DestroyExperimentPlatform(string name);

        /// <summary>Occurs when a platform is created, so that its licence can be checked.</summary>
        event EventHandler<PlatformObjectEventArgs> OnCheckPlatformLicense;

        /// <summary>Gets the property object of the add-platform panel.</summary>
        Internal.IAddPlatformPropertyObjectInternal AddPlatformPoInternal { get; }

        /// <summary>Creates a platform with the given id and display name.</summary>
        IPlatformObject CreateNamedPlatform(PfmPlatformType type, string id, string displayName, bool ignoreExistingNames);

        /// <summary>Creates an experiment platform of the type.</summary>
        IPlatformObject CreateExperimentPlatform(PfmPlatformType type);

        /// <summary>Creates a hidden experiment platform with the experiment name.</summary>
        IPlatformObject CreateHiddenExperimentPlatform(PfmPlatformType type, string experimentName);

        /// <summary>Adds a created platform under the id.</summary>
        bool AddPlatform(IPlatformObject platform, string id);

        /// <summary>Adds a platform to an experiment migrated from an older version.</summary>
        bool AddPlatformToMigratedExperiment(IPlatformObject platform);

        /// <summary>Shows the configuration of the platform.</summary>
        void ConfigurePlatform(IPlatformObject platform);

        /// <summary>Tells whether the experiment platform is hidden.</summary>
        bool IsHiddenExperimentPlatform(string experimentName);

        /// <summary>Tells whether the platform can be assigned to the experiment.</summary>
        bool IsAssignablePlatform(IPlatformObject platform);

        /// <summary>Tells whether the display name must be checked for clashes.</summary>
        bool DisplayNameCheckIsRequired(string name);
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

        /// <summary>Gets the platform objects of the kind the predicate accepts.</summary>
        IEnumerable<IPlatformObject> GetPlatformObjects(PlatformObjectType type, Func<IPlatformObject, bool> predicate);

        /// <summary>Gets the manager that creates assignment informations.</summary>
        IAssignmentManager AssignmentManager { get; }

        /// <summary>Gets the seeker of the platform, or null.</summary>
        IPlatformSeeker GetSeeker(IPlatformObject platform);

        /// <summary>Gets the registration information of the real platforms.</summary>
        IPlatformRegisterInfoServer PlatformRegisterInfoServer { get; }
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
}
