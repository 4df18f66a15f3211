/*
 * Reports whether an experiment is loaded and whether it is online, reading each answer afresh
 * from CSCUtility.GetStates on every property access.
 */
using torneTec.Runtime.InteropServices;
using torneTec.ControlDeskSequenceController.Interfaces;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    internal static class GlobalStates
    {
        public static bool IsExperimentLoaded
        {
            get
            {
                return CSCUtility.GetStates().IsExperimentLoaded;
            }
        }

        public static bool IsOnline
        {
            get
            {
                return CSCUtility.GetStates().IsOnline;
            }
        }
    }
} // namespace
