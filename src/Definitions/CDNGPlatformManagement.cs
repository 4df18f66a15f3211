using System;
using System.Collections.Generic;
using System.Windows.Forms;
using torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.InterfaceDefinitions.CDNGPlatformManagement
{
    /// <summary>
    /// Information about the application in an application container.
    /// </summary>
    public interface IInfoApplication
    {
        /// <summary>Gets the name of the application.</summary>
        string Name { get; }

        /// <summary>Gets the version of the application.</summary>
        string Version { get; }

        /// <summary>Gets the platform type the application is built for.</summary>
        string PlatformType { get; }

        /// <summary>Gets the path of the container file.</summary>
        string FilePath { get; }
    }

    /// <summary>
    /// Parses application containers.
    /// </summary>
    [System.Runtime.InteropServices.Guid("95EF212D-B3C9-4638-BE17-6C21FA630234")]
    public interface IApplicationContainerParser
    {
        /// <summary>Gets the information of the container at the path.</summary>
        IInfoApplication GetInfoApplication(string filePath);
    }

    /// <summary>
    /// The kinds of platform-specific files; may be combined.
    /// </summary>
    [Flags]
    public enum PlatformSpecificFileType
    {
        /// <summary>No file.</summary>
        None = 0,
        /// <summary>Application files.</summary>
        Application = 1,
        /// <summary>Variable description files.</summary>
        Variables = 2,
        /// <summary>Data files.</summary>
        Data = 4,
    }

    /// <summary>
    /// The result of the platform-specific file dialog.
    /// </summary>
    public class PlatformSpecificFileDialogResult
    {
        /// <summary>Initializes a new result.</summary>
        public PlatformSpecificFileDialogResult(DialogResult dialogResult, string[] fileNames)
        {
            DialogResult = dialogResult;
            FileNames = fileNames;
        }

        /// <summary>Gets how the dialog was closed.</summary>
        public DialogResult DialogResult { get; }

        /// <summary>Gets the chosen files.</summary>
        public string[] FileNames { get; }
    }

    /// <summary>
    /// Shows the platform-specific file dialog.
    /// </summary>
    public interface IPlatformSpecificFileDialogWrapper
    {
        /// <summary>Shows the dialog for the platform types and file types.</summary>
        PlatformSpecificFileDialogResult ShowDialog(IEnumerable<PfmPlatformType> platformTypes, PlatformSpecificFileType fileTypeBitFlag, IntPtr parentHandle, bool allowMultiSelect, string initialDirectory, string fileName);
    }
}
