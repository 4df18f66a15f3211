using System.Collections.Generic;

namespace torneTec.InterfaceDefinitions.PlatformManagement.Assignment
{
    /// <summary>
    /// A platform whose assignment is described by assignment information.
    /// </summary>
    public interface IPlatformAssignment
    {
        /// <summary>Gets or sets the assignment information of the platform.</summary>
        IAssignmentInfo AssignmentInfo { get; set; }

        /// <summary>Takes the assignment data from the registration information of a real platform.</summary>
        void AssignFromRegisterInfo(PfmAssignmentMode mode, IPlatformRegisterInfo registerInfo);
    }

    /// <summary>
    /// The assignment information of a platform: how it finds its real platform.
    /// </summary>
    public interface IAssignmentInfo
    {
        /// <summary>Gets the assignment mode.</summary>
        PfmAssignmentMode Mode { get; }

        /// <summary>Gets the interface connection of the assigned platform.</summary>
        PfmInterfaceConnectionType ConnectionType { get; }

        /// <summary>Gets the network client (address) of a network connected platform.</summary>
        string NetClient { get; }

        /// <summary>Gets the board name of the assigned platform.</summary>
        string BoardName { get; }

        /// <summary>Gets the port address; 0 matches any port.</summary>
        int PortAddress { get; }

        /// <summary>Gets the serial number of the assigned platform.</summary>
        string SerialNumber { get; }

        /// <summary>Gets the name of the processor the information belongs to.</summary>
        string ProcessorName { get; }

        /// <summary>Gets the assignment information of the member processors, or null.</summary>
        IEnumerable<IAssignmentInfo> Children { get; }
    }

    /// <summary>
    /// The registration information of a real (registered) platform.
    /// </summary>
    public interface IPlatformRegisterInfo
    {
        /// <summary>Gets the name of the registered platform.</summary>
        string Name { get; }

        /// <summary>Gets the platform type name, a PfmPlatformType member name.</summary>
        string PlatformType { get; }

        /// <summary>Gets the interface connection of the platform.</summary>
        PfmInterfaceConnectionType ConnectionType { get; }

        /// <summary>Gets the IP address of a network connected platform.</summary>
        string IPAddress { get; }

        /// <summary>Gets the board name.</summary>
        string BoardName { get; }

        /// <summary>Gets the port address.</summary>
        int PortAddress { get; }

        /// <summary>Gets the serial number.</summary>
        string SerialNumber { get; }
    }

    /// <summary>
    /// A registered (real) platform that carries its registration information.
    /// </summary>
    public interface IPlatformRegister
    {
        /// <summary>Gets the registration information.</summary>
        IPlatformRegisterInfo RegisterInfo { get; }
    }

    /// <summary>
    /// The modes of a platform assignment.
    /// </summary>
    public enum PfmAssignmentMode
    {
        /// <summary>The platform is found by board name and port address.</summary>
        PfmAssignmentModeBoard = 0,
        /// <summary>The platform is found by serial number.</summary>
        PfmAssignmentModeSerialNumber = 1,
        /// <summary>An assignment is being started.</summary>
        AssignBegin = 3,
        /// <summary>The platform is assigned.</summary>
        Assigned = 4,
    }

    /// <summary>
    /// The interface connections of a real platform.
    /// </summary>
    public enum PfmInterfaceConnectionType
    {
        /// <summary>A network connection.</summary>
        Net,
    }
}
