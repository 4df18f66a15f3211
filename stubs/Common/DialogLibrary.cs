// Stand-in for the host's dialog library: the application container parser reads the
// container's XML description, and the file dialog picks the files of the initial directory
// that fit the file name pattern and the file types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.CDNGDialogLibrary.Parser
{
    /// <summary>Reads application containers.</summary>
    public static class ApplicationArchiveParser
    {
        private sealed class InfoApplication : IInfoApplication
        {
            public string Name { get; set; }
            public string Version { get; set; }
            public string PlatformType { get; set; }
            public string FilePath { get; set; }
        }

        /// <summary>
        /// Reads the Application element of the container file: its Name, Version and
        /// PlatformType attributes.
        /// </summary>
        public static IInfoApplication GetInfoApplication(string filePath, object options)
        {
            var document = new XmlDocument();
            document.Load(filePath);
            XmlElement application = document.DocumentElement;
            if (application == null || application.Name != "Application")
            {
                throw new InvalidDataException("No application container: " + filePath);
            }
            return new InfoApplication
            {
                Name = application.GetAttribute("Name"),
                Version = application.GetAttribute("Version"),
                PlatformType = application.GetAttribute("PlatformType"),
                FilePath = filePath,
            };
        }
    }
}

namespace torneTec.CDNGDialogLibrary.Dialogs
{
    /// <summary>The platform-specific file dialog.</summary>
    public static class PlatformSpecificFileDialogWrapper
    {
        private static readonly Dictionary<PlatformSpecificFileType, string> Extensions = new Dictionary<PlatformSpecificFileType, string>
        {
            { PlatformSpecificFileType.Application, ".sdf" },
            { PlatformSpecificFileType.Variables, ".a2l" },
            { PlatformSpecificFileType.Data, ".hex" },
        };

        /// <summary>
        /// Picks the files of the initial directory that fit the file name (a pattern) and one of the
        /// file types; one file unless multi-select is allowed. Cancel when none fits.
        /// </summary>
        public static PlatformSpecificFileDialogResult ShowDialog(IEnumerable<PfmPlatformType> platformTypes, PlatformSpecificFileType fileTypeBitFlag, IntPtr parentHandle, bool allowMultiSelect, string initialDirectory, string fileName)
        {
            var extensions = Extensions.Where(x => fileTypeBitFlag.HasFlag(x.Key)).Select(x => x.Value).ToList();
            string[] files = Directory.Exists(initialDirectory)
                ? Directory.GetFiles(initialDirectory, string.IsNullOrEmpty(fileName) ? "*" : fileName)
                    .Where(f => extensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                    .OrderBy(f => f, StringComparer.Ordinal)
                    .ToArray()
                : new string[0];
            if (!allowMultiSelect)
            {
                files = files.Take(1).ToArray();
            }
            return new PlatformSpecificFileDialogResult(files.Length > 0 ? DialogResult.OK : DialogResult.Cancel, files);
        }
    }
}
