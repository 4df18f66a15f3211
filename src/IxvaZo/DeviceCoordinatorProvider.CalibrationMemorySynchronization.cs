using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using torneTec.Common.Automation;
using torneTec.ControlDesk.ProgressBar;
using torneTec.ExceptionLogger;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Dialogs;
using torneTec.PlatformManagement.Foundation.Utils;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    public partial class DeviceCoordinatorProvider
    {
        /// <summary>
        /// Checks the calibration memory of the affected platforms before the online calibration
        /// starts (step PerformMemorySynchronization). When connected platforms have a calibration
        /// memory that does not match the data sets, the calibration memory dialog lets the user
        /// choose the commands that make it consistent, and the chosen commands run with progress
        /// on the progress bar. Under automation no dialog is shown: the commands the platforms
        /// preselect are run, as an OK without changes in the dialog would.
        /// </summary>
        /// <param name="progressContext">The progress bar of the sequence; may be null.</param>
        /// <param name="affectedPlatforms">The names of the platforms to calibrate.</param>
        /// <returns>
        /// Cancel when no platform is affected or the user cancels; OK when the memory is consistent
        /// or the chosen commands have run; Ignore when the user chose measurement only (every item
        /// is skipped).
        /// </returns>
        private DialogResult CheckOnlineStates(IProgressContext progressContext, string[] affectedPlatforms)
        {
            // Without platforms there is nothing to calibrate; the caller stops the sequence only
            // when platforms were affected.
            if (affectedPlatforms == null || affectedPlatforms.Length == 0)
            {
                return DialogResult.Cancel;
            }

            // Only connected platforms can synchronize their memory; the dialog lists only these.
            List<IPlatformObject> inconsistentPlatforms = CalibrationMemoryHelper.GetInconsistentPlatforms(FeatureManager, affectedPlatforms)
                .Where(IsConnectedForMemorySynchronization)
                .ToList();
            if (inconsistentPlatforms.Count == 0)
            {
                return DialogResult.OK;
            }

            IProgressContext progress = progressContext ?? new DetachedProgressContext();

            // Nobody is there to answer a dialog under automation, so it must not block.
            if (AutomationFlag.IsAutomated)
            {
                ExecutePreselectedCalibrationMemoryCommands(inconsistentPlatforms, progress);
                return DialogResult.OK;
            }

            using (CalibrationMemoryDialog dialog = new CalibrationMemoryDialog())
            using (CalibrationMemoryViewModel viewModel = new CalibrationMemoryViewModel(dialog, FeatureManager, affectedPlatforms))
            {
                IWin32Window owner = GetMemorySynchronizationDialogOwner();
                DialogResult result = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();

                // OK runs the chosen commands; measurement only (Ignore) sends Skip for every item.
                if (result == DialogResult.OK || result == DialogResult.Ignore)
                {
                    viewModel.ExecuteCommands(progress);
                }
                return result;
            }
        }

        /// <summary>
        /// Runs, for each platform, the command the platform preselects for each page that accepts
        /// commands, or for the device itself when it has no pages (its first command when none is
        /// preselected); the "none" option (-1) is never sent.
        /// </summary>
        private void ExecutePreselectedCalibrationMemoryCommands(IEnumerable<IPlatformObject> platforms, IProgressContext progress)
        {
            try
            {
                foreach (IPlatformObject platform in platforms)
                {
                    IPlatformCalibration calibration = platform as IPlatformCalibration;
                    if (calibration == null)
                    {
                        continue;
                    }

                    bool hasPages = false;
                    int pageIndex = 0;
                    string pageName;
                    int pageType;
                    // Pages count from 1; index 0 holds the commands of the device itself.
                    while (CalibrationMemoryHelper.ReadPagesInformation(++pageIndex, platform.PoInternalInterfaces, out pageName, out pageType))
                    {
                        hasPages = true;
                        if (CalibrationMemoryHelper.ReadPageState(pageIndex, pageType, platform) == 0)
                        {
                            continue;
                        }

                        List<CalibrationMemoryOption> pageCommands = new List<CalibrationMemoryOption>();
                        CalibrationMemoryOption selected;
                        CalibrationMemoryHelper.ReadCommandsInformation(pageIndex, platform, ref pageCommands, out selected);
                        if (selected != null && selected.ID >= 0)
                        {
                            progress.Status = $"Device: {platform.PoDisplayName}      Page: {pageName}      Command: {selected.DisplayText} ";
                            calibration.ExecuteCalibrationMemoryCmd(selected.ID, pageType);
                        }
                    }

                    if (!hasPages)
                    {
                        List<CalibrationMemoryOption> deviceCommands = new List<CalibrationMemoryOption>();
                        CalibrationMemoryOption selected;
                        CalibrationMemoryHelper.ReadCommandsInformation(0, platform, ref deviceCommands, out selected);
                        CalibrationMemoryOption command = selected ?? deviceCommands.FirstOrDefault();
                        if (command != null && command.ID >= 0)
                        {
                            progress.Status = $"Device: {platform.PoDisplayName}      Command: {command.DisplayText} ";
                            calibration.ExecuteCalibrationMemoryCmd(command.ID, -1);
                        }
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // As in the dialog: a failing command ends the synchronization but not the start.
                UnexpectedExceptionLogFactory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
            }
        }

        /// <summary>Tells whether the platform is connected, the condition of the calibration memory dialog for listing it.</summary>
        private static bool IsConnectedForMemorySynchronization(IPlatformObject platform)
        {
            IBasePlatform basePlatform = platform as IBasePlatform;
            if (basePlatform == null)
            {
                return false;
            }
            object state = basePlatform.GetPlatformState(PlatformStates.Connection);
            return state != null
                && torneTec.PlatformManagement.Automation.ConnectionState.EN100CS_CONNECTION_STATE_CONNECTED
                    == (torneTec.PlatformManagement.Automation.ConnectionState)Convert.ToInt32(state);
        }

        /// <summary>Gets the application window as owner of the dialog, or null when the host names none.</summary>
        private IWin32Window GetMemorySynchronizationDialogOwner()
        {
            IComponentServices componentServices = serviceProvider?.GetService(typeof(IComponentServices).GUID) as IComponentServices;
            if (componentServices == null || componentServices.ApplicationWindow == IntPtr.Zero)
            {
                return null;
            }
            return new NativeWindowWrapper(componentServices.ApplicationWindow);
        }

        /// <summary>A progress bar nobody shows, for a sequence that has none.</summary>
        private sealed class DetachedProgressContext : IProgressContext
        {
            public int Value { get; set; }

            public int Minimum { get; set; }

            public int Maximum { get; set; }

            public bool IsIndeterminate { get; set; }

            public string Status { get; set; }
        }
    }
}
