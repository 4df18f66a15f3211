namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>
    /// The sixth version of the project and experiment support of the host.
    /// </summary>
    public interface IProjectExperimentHelper6 : IProjectExperimentHelper5
    {
        /// <summary>Sets the display name the navigator restores for the platform of the item.</summary>
        void SetNavigatorItemRestoreInfoDisplayName(object navigatorItem, string platformName, string displayName);
    }

    /// <summary>
    /// The eighth version of the project and experiment support of the host.
    /// </summary>
    public interface IProjectExperimentHelper8 : IProjectExperimentHelper6
    {
        /// <summary>Creates the add-platform wizard from the pages the providers offer and shows it.</summary>
        void CreateAndDisplayAddPlatformWizard();
    }

    /// <summary>
    /// Removes the navigator items of experiment nodes from the project.
    /// </summary>
    public interface IProjectNavigatorItemHelper
    {
        /// <summary>Removes the navigator item of the experiment node.</summary>
        void RemoveItem(IExperimentNode node);
    }
}
