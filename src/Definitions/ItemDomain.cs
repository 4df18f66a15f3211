namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>
    /// Where a navigator item belongs (the scope the project/experiment helper reports for it).
    /// </summary>
    public enum ItemDomain
    {
        /// <summary>The scope is unknown.</summary>
        Unknown = 0,
        /// <summary>The item belongs to the active experiment only.</summary>
        LocalExperiment = 1,
        /// <summary>The item belongs to the project and is shared by its experiments.</summary>
        Project = 2,
    }
}
