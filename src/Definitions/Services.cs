using System;

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    /// <summary>
    /// Services of the host application.
    /// </summary>
    [System.Runtime.InteropServices.Guid("6E9BD5C6-CA52-4F15-A33D-8F9DDB0252C7")]
    public interface IComponentServices
    {
        /// <summary>Gets the handle of the application window.</summary>
        IntPtr ApplicationWindow { get; }

        /// <summary>Gets the application object.</summary>
        object CWinApp { get; }

        /// <summary>Sets an application variable of the host to the value.</summary>
        void SetApplicationVariable(string name, string value);
    }

    /// <summary>
    /// Why wizard pages are requested.
    /// </summary>
    public enum WizardPurpose
    {
        /// <summary>Adding a platform.</summary>
        WP_Add,
        /// <summary>Configuring a platform.</summary>
        WP_Configure,
        /// <summary>Configuring a platform (other name of WP_Configure).</summary>
        Configure = WP_Configure,
        /// <summary>Executing a configuration, e.g. after an import.</summary>
        Execute,
    }

    /// <summary>
    /// Calibration memory commands of a platform.
    /// </summary>
    public interface IPlatformCalibration
    {
        /// <summary>Executes the calibration memory command on the page type.</summary>
        void ExecuteCalibrationMemoryCmd(int commandId, int pageType);

        /// <summary>Gets whether the calibration memory matches the data sets of the experiment.</summary>
        bool IsCalibrationMemoryConsistent { get; }

        /// <summary>Gets the index of the active page (pages count from 1), or -1 when none is active.</summary>
        int ActiveCalibrationMemoryPage { get; }

        /// <summary>Reads name and type of the page; false when there is no page with that index (pages count from 1).</summary>
        bool ReadCalibrationMemoryPage(int pageIndex, out string pageName, out int pageType);

        /// <summary>Reads the state of the page; 0 means no command can be applied to it.</summary>
        int ReadCalibrationMemoryPageState(int pageIndex, int pageType);

        /// <summary>Reads the commands offered for the page (index 0: the device itself) and the id of the preselected one (-1: none).</summary>
        void ReadCalibrationMemoryCommands(int pageIndex, out int[] commandIds, out string[] commandNames, out string[] commandDescriptions, out int selectedCommandId);

        /// <summary>Reads the checksums of the page in the data set and on the ECU.</summary>
        void ReadCalibrationMemoryChecksums(int pageIndex, int pageType, out string dataSetChecksum, out string ecuChecksum);

        /// <summary>Adds a memory image of the class at the index (-1: a new one); index tells where it was added (-1: not added).</summary>
        bool AddMemoryImage(int memoryClass, int requestedIndex, out int index);

        /// <summary>Loads the file of the format into the memory image.</summary>
        bool LoadMemoryImage(int index, string fileName, HexFileFormats format);

        /// <summary>Removes the memory image.</summary>
        bool RemoveMemoryImage(int index);

        /// <summary>Starts online calibration.</summary>
        void StartCalibration();

        /// <summary>Stops online calibration.</summary>
        void StopCalibration();

        /// <summary>Uploads the calibration data from the hardware.</summary>
        void Upload();

        /// <summary>Downloads the calibration data to the hardware.</summary>
        void Download();
    }
}
