namespace torneTec.InterfaceDefinitions.PlatformManagement.Assignment
{
    /// <summary>
    /// An experiment platform that is assigned to a real platform (a registered platform).
    /// </summary>
    public interface IPlatformAssignment2
    {
        /// <summary>Gets the platform this platform is assigned to, or null.</summary>
        IPlatformObject AssignedPlatform { get; }

        /// <summary>Assigns the platform to the given platform; null removes the assignment.</summary>
        void SetAssignedPlatform(IPlatformObject platform);

        /// <summary>Takes the assignment data from the registration information of a real platform.</summary>
        void AssignFromRegisterInfo(PfmAssignmentMode mode, IPlatformRegisterInfo registerInfo);
    }
}
