using System;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Assignment;

namespace torneTec.PlatformManagement.Foundation
{
    /// <summary>
    /// The registration data of a platform (name, type and interface connection), as the
    /// platform register info server keeps it.
    /// </summary>
    public class PlatformRegisterInfo : IPlatformRegisterInfo
    {
        /// <summary>Gets or sets the name of the platform.</summary>
        public string Name { get; set; }

        /// <summary>Gets or sets the platform type, the name of a PfmPlatformType member.</summary>
        public string PlatformType { get; set; }

        /// <summary>Gets or sets the kind of interface connection.</summary>
        public PfmInterfaceConnectionType ConnectionType { get; set; }

        /// <summary>Gets or sets the IP address of a net connection.</summary>
        public string IPAddress { get; set; }

        /// <summary>Gets or sets the name of the board.</summary>
        public string BoardName { get; set; }

        /// <summary>Gets or sets the port address of the board.</summary>
        public int PortAddress { get; set; }

        /// <summary>Gets or sets the serial number of the board.</summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Creates the registration data for the platform an assignment describes: the processor
        /// name, the platform type and the interface connection of the assignment.
        /// </summary>
        public static IPlatformRegisterInfo Create(IAssignmentInfo assignmentInfo)
        {
            if (assignmentInfo == null)
            {
                throw new ArgumentNullException(nameof(assignmentInfo));
            }

            return new PlatformRegisterInfo
            {
                Name = assignmentInfo.ProcessorName,
                PlatformType = ReadPlatformType(assignmentInfo),
                ConnectionType = assignmentInfo.ConnectionType,
                IPAddress = assignmentInfo.NetClient,
                BoardName = assignmentInfo.BoardName,
                PortAddress = assignmentInfo.PortAddress,
                SerialNumber = assignmentInfo.SerialNumber,
            };
        }

        /// <summary>
        /// Reads the platform type the assignment holds (its PlatformType property; no src file
        /// names that member of IAssignmentInfo, so it is read by name); empty if there is none.
        /// </summary>
        private static string ReadPlatformType(IAssignmentInfo assignmentInfo)
        {
            var property = assignmentInfo.GetType().GetProperty("PlatformType");
            object value = property != null ? property.GetValue(assignmentInfo, null) : null;
            return value != null ? value.ToString() : string.Empty;
        }
    }
}
