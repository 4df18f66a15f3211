using System.Collections.Generic;
using System.Linq;
using torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Dialogs
{
    /// <summary>
    /// Reads the calibration memory of platforms through IPlatformCalibration. Platforms without
    /// it have no pages, no commands, and are never inconsistent.
    /// </summary>
    public static class CalibrationMemoryHelper
    {
        /// <summary>Gets the named platforms of the "AddPlatform" feature whose calibration memory is inconsistent; all experiment platforms when no names are given.</summary>
        public static IEnumerable<IPlatformObject> GetInconsistentPlatforms(IFeatureManager featureManager, string[] affectedPlatformNames)
        {
            if (!(featureManager?.GetFeature("AddPlatform") is IExperimentPlatformAccess platformAccess))
            {
                return Enumerable.Empty<IPlatformObject>();
            }

            IEnumerable<IPlatformObject> platforms = affectedPlatformNames == null
                ? platformAccess.GetPlatforms(ExperimentPlatformAccessScope.Experiment) ?? Enumerable.Empty<IPlatformObject>()
                : affectedPlatformNames.Select(platformAccess.GetPlatform);

            return platforms
                .Where(platform => platform is IPlatformCalibration calibration && !calibration.IsCalibrationMemoryConsistent)
                .ToList();
        }

        /// <summary>Adds the commands of the page (index 0: the device itself) to the list; selected is the preselected one, or null.</summary>
        public static void ReadCommandsInformation(int pageIndex, IPlatformObject platform, ref List<CalibrationMemoryOption> commands, out CalibrationMemoryOption selected)
        {
            selected = null;
            if (!(platform is IPlatformCalibration calibration))
            {
                return;
            }

            calibration.ReadCalibrationMemoryCommands(pageIndex, out int[] ids, out string[] names, out string[] descriptions, out int selectedId);
            if (commands == null)
            {
                commands = new List<CalibrationMemoryOption>();
            }

            for (int i = 0; i < (ids?.Length ?? 0); i++)
            {
                var option = new CalibrationMemoryOption(
                    names != null && i < names.Length ? names[i] : ids[i].ToString(),
                    ids[i],
                    descriptions != null && i < descriptions.Length ? descriptions[i] : string.Empty);
                commands.Add(option);
                if (ids[i] == selectedId)
                {
                    selected = option;
                }
            }
        }

        /// <summary>Reads name and type of the page (pages count from 1) from the platform's internal interfaces; false when there is no such page.</summary>
        public static bool ReadPagesInformation(int pageIndex, object internalInterfaces, out string pageName, out int pageType)
        {
            pageName = string.Empty;
            pageType = -1;
            return internalInterfaces is IPlatformCalibration calibration
                && calibration.ReadCalibrationMemoryPage(pageIndex, out pageName, out pageType);
        }

        /// <summary>Reads the state of the page; 0 (no command applies) for platforms without calibration memory.</summary>
        public static int ReadPageState(int pageIndex, int pageType, IPlatformObject platform)
        {
            return platform is IPlatformCalibration calibration ? calibration.ReadCalibrationMemoryPageState(pageIndex, pageType) : 0;
        }

        /// <summary>Reads the checksums of the page in the data set and on the ECU; empty for platforms without calibration memory.</summary>
        public static void ReadChecksums(int pageIndex, int pageType, IPlatformObject platform, out string dataSetCrc, out string ecuCrc)
        {
            dataSetCrc = string.Empty;
            ecuCrc = string.Empty;
            if (platform is IPlatformCalibration calibration)
            {
                calibration.ReadCalibrationMemoryChecksums(pageIndex, pageType, out dataSetCrc, out ecuCrc);
            }
        }

        /// <summary>Gets the index of the active page, or -1.</summary>
        public static int GetActivePage(IPlatformObject platform)
        {
            return platform is IPlatformCalibration calibration ? calibration.ActiveCalibrationMemoryPage : -1;
        }
    }
}
