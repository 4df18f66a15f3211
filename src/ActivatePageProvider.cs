using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties;
using torneTec.PlatformManagement.Foundation;

namespace torneTec.PlatformManagement.FeatureProvider
{
    /// <summary>
    /// The feature "ActivatePageProvider": switches the active calibration memory page of platforms
    /// that have calibration memory (IPlatformCalibration). A page is activated through the
    /// platform's own "Activate" command offered for that page.
    /// </summary>
    public class ActivatePageProvider : FeatureProviderBase
    {
        /// <summary>The page type of the working page.</summary>
        private const int WorkingPageType = 0;

        /// <summary>The page type of the reference page.</summary>
        private const int ReferencePageType = 1;

        /// <summary>Pages are numbered from 1; this bounds the search for a page of a type.</summary>
        private const int MaxPages = 256;

        /// <summary>Gets the sub module number of the provider.</summary>
        protected override int SubModuleNumber
        {
            get { return int.Parse(Resources.IDS_SUBMODULENUMBER); }
        }

        /// <summary>
        /// Runs the page command for all experiment platforms with calibration memory: the
        /// reference page command activates their reference page, the working page command their
        /// working page, and the reserved working page command activates their active page again
        /// so that the connected parameters are read anew.
        /// </summary>
        public void OnCommand(int commandId)
        {
            if (commandId == (int)Commands.BTN_ONLINE_PROP_CAL)
            {
                ActivateOnSupportingPlatforms(ReferencePageType);
            }
            else if (commandId == (int)Commands.BTN_ONLINE_WORKING_PAGE)
            {
                ActivateOnSupportingPlatforms(WorkingPageType);
            }
            else if (commandId == (int)Commands.BTN_ONLINE_WORKING_PAGE_RESERVED)
            {
                foreach (IPlatformObject platform in GetSupportingPlatforms())
                {
                    int pageType;
                    if (TryGetActivePageType((IPlatformCalibration)platform, out pageType))
                    {
                        Activate(platform, pageType, false);
                    }
                }
            }
        }

        /// <summary>
        /// Activates the page of the type on the named experiment platform; with skipIfActive a page
        /// of that type that is already active is left as it is. Returns whether the page of the type
        /// is active afterwards (false for unknown platforms, platforms without calibration memory
        /// and types the platform has no page of or cannot activate).
        /// </summary>
        public bool SetMemoryPage(string platformName, int pageType, bool skipIfActive)
        {
            IExperimentPlatformAccess access = FeatureManager?.GetFeature("AddPlatform") as IExperimentPlatformAccess;
            IPlatformObject platform = access == null || platformName == null ? null : access.GetPlatform(platformName);
            return Activate(platform, pageType, skipIfActive);
        }

        /// <summary>Activates the page type on every experiment platform with calibration memory.</summary>
        private void ActivateOnSupportingPlatforms(int pageType)
        {
            foreach (IPlatformObject platform in GetSupportingPlatforms())
            {
                Activate(platform, pageType, true);
            }
        }

        /// <summary>Gets the experiment platforms with calibration memory.</summary>
        private List<IPlatformObject> GetSupportingPlatforms()
        {
            IExperimentPlatformAccess access = FeatureManager?.GetFeature("AddPlatform") as IExperimentPlatformAccess;
            IEnumerable<IPlatformObject> platforms = access == null ? null : access.GetPlatforms(ExperimentPlatformAccessScope.Experiment);
            return (platforms ?? Enumerable.Empty<IPlatformObject>()).Where(p => p is IPlatformCalibration).ToList();
        }

        /// <summary>Activates the page type on the platform; see SetMemoryPage.</summary>
        private static bool Activate(IPlatformObject platform, int pageType, bool skipIfActive)
        {
            IPlatformCalibration calibration = platform as IPlatformCalibration;
            if (calibration == null)
            {
                return false;
            }
            int activeType;
            if (skipIfActive && TryGetActivePageType(calibration, out activeType) && activeType == pageType)
            {
                return true;
            }
            int pageIndex = FindPage(calibration, pageType);
            if (pageIndex < 1)
            {
                return false;
            }
            int commandId = FindActivateCommand(calibration, pageIndex);
            if (commandId < 0)
            {
                return false;
            }
            calibration.ExecuteCalibrationMemoryCmd(commandId, pageType);
            return TryGetActivePageType(calibration, out activeType) && activeType == pageType;
        }

        /// <summary>Reads the type of the platform's active page; false when no page is active.</summary>
        private static bool TryGetActivePageType(IPlatformCalibration calibration, out int pageType)
        {
            pageType = -1;
            int active = calibration.ActiveCalibrationMemoryPage;
            string pageName;
            return active >= 1 && calibration.ReadCalibrationMemoryPage(active, out pageName, out pageType);
        }

        /// <summary>Finds the index of the first page of the type, or -1.</summary>
        private static int FindPage(IPlatformCalibration calibration, int pageType)
        {
            for (int index = 1; index <= MaxPages; index++)
            {
                string pageName;
                int type;
                if (!calibration.ReadCalibrationMemoryPage(index, out pageName, out type))
                {
                    break;
                }
                if (type == pageType)
                {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>Finds the id of the command offered for the page whose name starts with "Activate", or -1.</summary>
        private static int FindActivateCommand(IPlatformCalibration calibration, int pageIndex)
        {
            int[] ids;
            string[] names;
            string[] descriptions;
            int selected;
            calibration.ReadCalibrationMemoryCommands(pageIndex, out ids, out names, out descriptions, out selected);
            for (int i = 0; ids != null && names != null && i < ids.Length && i < names.Length; i++)
            {
                if (names[i] != null && names[i].TrimStart().StartsWith("Activate", StringComparison.OrdinalIgnoreCase))
                {
                    return ids[i];
                }
            }
            return -1;
        }
    }
}
