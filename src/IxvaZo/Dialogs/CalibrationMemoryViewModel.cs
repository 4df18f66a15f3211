/*
 * Builds and drives the calibration memory dialog. On load, FillTreeList turns each connected
 * platform returned by CalibrationMemoryHelper.GetInconsistentPlatforms into a tree item, with
 * either page child items or its own command options. Each item is registered in treeItems and
 * under rootItem, which is then bound to the tree list. Tree list events look items up by their
 * ItemID cell to set icons, bold the active page, color differing checksums red and offer a combo
 * box when more than one command exists. The public ExecuteCommands counts steps with
 * InitProgressBar, then sends each chosen command (or Skip in measurement-only mode) to its
 * platform in two progress half-steps.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using torneTec.ControlDesk.ProgressBar;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.BasicControls.ViewModels;
using torneTec.PlatformManagement.FeatureProvider.IxvaZo.Properties;
using torneTec.PlatformManagement.Model;
using torneTec.PlatformManagement.ProgressBar;
using System.Collections.Generic;
using System.Drawing;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo.Dialogs
{
	public class CalibrationMemoryViewModel : ViewModelBase
	{
		private readonly CalibrationMemoryDialog view;
		private readonly RepositoryItemComboBox comboBox;
		private readonly RepositoryItemTextEdit textEdit;
		private readonly string[] affectedPlatforms;
		private bool isEditingAllowed = false;
		private IFeatureManager featureManager;
		private int stepSize = 0;
		private int currentProgress = 0;
		private IExperimentPlatformAccess platformAccess;
		private CalibrationMemoryTree rootItem;
		/// <summary>
		/// Flat lookup list holding both platform and page items; every handler and
		/// GetChildrenForItem resolves ItemIDs through it.
		/// </summary>
		private List<CalibrationMemoryTreeItem> treeItems = new List<CalibrationMemoryTreeItem>();
		/// <summary>
		/// Set only by the measurement-only button; both InitProgressBar and the private
		/// ExecuteCommands read it.
		/// </summary>
		private bool isMeasurementOnly = false;

		/// <summary>
		/// Creates the two editors and registers them with the tree list, so CustomNodeCellEdit can
		/// hand them out per cell, then subscribes to the view and tree list events. The tree
		/// itself is filled later, in the view's Load event.
		/// </summary>
		public CalibrationMemoryViewModel(CalibrationMemoryDialog view, IFeatureManager featureManager, string[] affectedPlatforms)
		{
			this.view = view;
			this.view.Text = Resources.DLG_TITLE_CHOOSE_LOAD;
			this.view.Load += _view_Load;
			this.featureManager = featureManager;
			this.affectedPlatforms = affectedPlatforms;
			this.platformAccess = this.featureManager.GetFeature("AddPlatform") as IExperimentPlatformAccess;
            // DisableTextEditor limits the combo to picking from its list; the listed entries are
            // filled per focused node in TreeListDevices_FocusedNodeChanged.
            this.comboBox = new RepositoryItemComboBox { AutoComplete= false, TextEditStyle = TextEditStyles.DisableTextEditor, AutoHeight = false, Name = "repositoryItemComboBox", ImmediatePopup = true, CycleOnDblClick = true, HighlightedItemStyle = DevExpress.XtraEditors.HighlightStyle.Standard, AccessibleRole = System.Windows.Forms.AccessibleRole.ComboBox, AccessibleName = "accCbxCommands"};
			this.comboBox.EditValueChanged += _comboBox_EditValueChanged;
			this.view.treeListDevices.RepositoryItems.Add(this.comboBox);
			this.textEdit = new RepositoryItemTextEdit();
			this.view.treeListDevices.RepositoryItems.Add(this.textEdit);
		
			// The image list is attached only when the icon feature is present; IconID values
			// index into it.
			if(this.featureManager.GetFeature("PlatformIcons") is torneTec.InterfaceDefinitions.PlatformManagement.Internal.IPlatformIconProvider iconProvider)
			{
				this.view.treeListDevices.SelectImageList = iconProvider.GetExperimentIcons();
            }

			// The bound root of the tree; FillTreeList adds each platform item as its child.
			this.rootItem = new CalibrationMemoryTree("PageName", "Root");

            this.view.treeListDevices.NodeCellStyle += TreeListDevices_NodeCellStyle;
			this.view.treeListDevices.CustomNodeCellEdit += TreeListDevices_CustomNodeCellEdit;
			this.view.treeListDevices.ShowingEditor += TreeListDevices_ShowingEditor;
			this.view.treeListDevices.FocusedNodeChanged += TreeListDevices_FocusedNodeChanged;
            this.view.treeListDevices.CellValueChanged += TreeListDevices_CellValueChanged;
			this.view.buttonMeasurementOnly.Click += ButtonMeasurementOnly_Click;
			this.view.buttonHelp.Click += ButtonHelp_Click;
			this.view.HelpRequested += _view_HelpRequested;
        }

        /// <summary>
        /// InitProgressBar leaves stepSize at -1 when no item has a runnable command, so nothing is
        /// executed and the progress context is left untouched. Otherwise the bar is switched to a
        /// determinate 0..100 range for the run and back to indeterminate afterwards.
        /// </summary>
        public void ExecuteCommands(IProgressContext progressContext)
        {
			InitProgressBar(string.Empty);

            if (stepSize > 0)
            {
                progressContext.Value = 0;
                progressContext.Minimum = 0;
                progressContext.Maximum = 100;
                progressContext.IsIndeterminate = false;

                // Starts from currentProgress (0); the steps add up to at most 100.
                ExecuteCommands(this.currentProgress, stepSize, progressContext);

                progressContext.IsIndeterminate = true;
            }
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
			DisplayHelp();
        }

        private void _view_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            DisplayHelp();
            hlpevent.Handled = true;
        }

        private void DisplayHelp()
        {
            this.featureManager.DisplayHelpMessage(string.Empty, PlatformManagementHelpIDs.IDS_HELP_CALIBRATION_MEMORYDIALOG, this.view.Handle);
        }

        /// <summary>
        /// Sets the flag before closing with DialogResult.Ignore, so a later ExecuteCommands sends
        /// Skip for every platform or page instead of the chosen commands.
        /// </summary>
        private void ButtonMeasurementOnly_Click(object sender, EventArgs e)
        {
			isMeasurementOnly = true;
			view.DialogResult = System.Windows.Forms.DialogResult.Ignore;
			view.Close();
        }

        /// <summary>
        /// Keeps the Information column matched to the selected command by copying its Description;
        /// a null value leaves Information unchanged.
        /// </summary>
        private void TreeListDevices_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (e.Column.FieldName == "Command")
            {
                var item = e.Value as CalibrationMemoryOption;
                if (item != null)
                {
                    e.Node.SetValue("Information", item.Description);
                }
            }
        }

        /// <summary>
        /// Posting the editor commits the combo choice to the node at once, which raises
        /// CellValueChanged without the user leaving the cell.
        /// </summary>
        private void _comboBox_EditValueChanged(object sender, EventArgs e)
        {
            this.view.treeListDevices.PostEditor();
        }

        private void _view_Load(object sender, EventArgs e)
        {
            FillTreeList();
        }

        /// <summary>
        /// Counts one step per page of a platform that has pages, or one per platform otherwise,
        /// using the same walk as the private ExecuteCommands. It then splits the 100% range into
        /// two half-steps per command. Example: 3 steps gives 100 % 6 = 4, 96 / 6 = 16, so each
        /// command adds 16 twice and the bar ends at 96. For 7 steps: 100 % 14 = 2, 98 / 14 = 7,
        /// ending at 98.
        /// </summary>
        private void InitProgressBar(string description)
		{
			int maxStepsCount = 0;
			// -1 remains when no step is counted, which makes the public ExecuteCommands skip the
			// run.
			stepSize = -1;

			foreach (var calPlatform in rootItem.Children.Cast<CalibrationMemoryTreeItem>())
			{
				if (calPlatform.Children.Any())
				{
					foreach (Guid pageID in calPlatform.Children)
					{
						CalibrationMemoryTreeItem page = treeItems.FirstOrDefault(x => x.ItemID == pageID);

						// Measurement only sends Skip for every item, so each counts; otherwise only
						// commands with an ID other than -1 count as steps; -1 is the "none" option.
						if (page != null && (isMeasurementOnly || page.CommandOptions.Any(x => x.ID != -1 && x.Equals(page.Command))))
						{
							maxStepsCount++;
						}
					}
				}
				else
				{
					if (isMeasurementOnly || calPlatform.CommandOptions.Any(x => x.ID != -1 && x.Equals(calPlatform.Command)))
					{
						maxStepsCount++;
					}
				}
			}

			if (maxStepsCount != 0)
			{
				int lastHalfDoneRemainder = 100 % (maxStepsCount * 2);
				int leftoverPercentToAdd = 100 - lastHalfDoneRemainder;
				stepSize = leftoverPercentToAdd / (maxStepsCount * 2);
			}
		}

        /// <summary>
        /// The parameters shadow the fields of the same name, so the progress value is only
        /// advanced locally. Commands are gathered first and executed afterwards, in the order of
        /// rootItem's children and their child sets.
        /// </summary>
        private void ExecuteCommands(int currentProgress, int stepSize, IProgressContext progressContext)
		{
			try
			{
				List<Tuple<CalibrationMemoryTreeItem, CalibrationMemoryOption>> commands = new List<Tuple<CalibrationMemoryTreeItem, CalibrationMemoryOption>>();

				foreach (var calPlatform in rootItem.Children.Cast<CalibrationMemoryTreeItem>())
                {
					if (calPlatform.Children.Any())
					{
						foreach (Guid pageID in calPlatform.Children)
						{
							CalibrationMemoryTreeItem page = treeItems.FirstOrDefault(x => x.ItemID == pageID);

							if (page != null)
							{
								// In measurement-only mode a new Skip option with ID 0 is built
								// for each item; it passes the ID >= 0 filter below.
								CalibrationMemoryOption command = isMeasurementOnly ? new CalibrationMemoryOption("Skip", 0, string.Empty) : page.Command;
									
								// Drops null commands and the "none" option (ID -1), so such pages
								// send nothing.
								if (command != null && command.ID >= 0)
								{
									commands.Add(new Tuple<CalibrationMemoryTreeItem, CalibrationMemoryOption>(page, command));
								}
							}
						}
					}
					else
					{
                        CalibrationMemoryOption command = isMeasurementOnly ? new CalibrationMemoryOption("Skip", 0, string.Empty) : calPlatform.Command;

                        if (command != null && command.ID >= 0)
						{
							commands.Add(new Tuple<CalibrationMemoryTreeItem, CalibrationMemoryOption>(calPlatform, command));
						}
                    }
                }

				foreach (Tuple<CalibrationMemoryTreeItem, CalibrationMemoryOption> command in commands)
				{
					// Platforms are looked up again by experiment name; when none is found, the
					// command is skipped and progress does not advance.
					var selectedPlatform = platformAccess.GetPlatform(command.Item1.PlatformName);

                    if (selectedPlatform != null)
					{
						int commandID = command.Item2.ID;
                        int pageType = command.Item1.PageType;
                        string progressText;
						// PageType -1 marks a platform-level item, so the status text leaves out
						// the page name.
						if (command.Item1.PageType != -1)
						{
							progressText = $"Device: {selectedPlatform.PoDisplayName}      Page: {command.Item1.PageName}      Command: {command.Item2.DisplayText} ";
						}
						else
						{
                            progressText = $"Device: {selectedPlatform.PoDisplayName}      Command: {command.Item2.DisplayText} ";
                        }

						// One half-step before the call and one after, so the bar moves while a
						// possibly long command runs.
						currentProgress += stepSize;
                        progressContext.Status = progressText;
                        progressContext.Value = currentProgress;

                        // Platforms that do not implement IPlatformCalibration still advance both
                        // half-steps without running anything.
                        if (selectedPlatform is IPlatformCalibration calibration)
                        {
                            calibration.ExecuteCalibrationMemoryCmd(commandID, pageType);
                        }

						currentProgress += stepSize;
                        progressContext.Value = currentProgress;
                    }
				}
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				ExceptionLogger.UnexpectedExceptionLogFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType?.Name).Error(ex);
			}

			return;
		}

		/// <summary>
		/// Gets the ID of the device icon
		/// </summary>
		/// <param name="platform"></param>
		/// <returns></returns>
		private int GetPlatformIcon(IPlatformObject platform)
		{
			int nodeIcon = -1;
            // Experiment tree platforms supply the root node icon directly; other platforms are
            // queried through IPlatformInformation and the result is converted to an int.
            if (platform is IExperimentTree experimentFrame)
			{
				nodeIcon = experimentFrame.Root.NodeIcon;
			}
			else
			{
				nodeIcon = System.Convert.ToInt32((platform as IPlatformInformation).GetPlatformInformation(PlatformInformation.PI_ROOT_ICON));
			}

			return nodeIcon;
		}

        [SuppressMessage("Major Code Smell", "S3776:Cognitive Complexity of methods should not be too high", Justification = "Will not be refactord due to time constraints.")]
        private void FillTreeList()
		{
            this.view.treeListDevices.Nodes.Clear();

            CalibrationMemoryHelper.GetInconsistentPlatforms(this.featureManager, this.affectedPlatforms).ToList().ForEach(platform =>
			{
                if (platform is torneTec.InterfaceDefinitions.PlatformManagement.Internal.IBasePlatform basePlatform && basePlatform.GetPlatformState(PlatformStates.PFM_STATE_CONNECTION) == Automation.ConnectionState.EN100CS_CONNECTION_STATE_CONNECTED)
                {
                    int pageindex = 0;
                    CalibrationMemoryOption command_platform;
					List<CalibrationMemoryOption> deviceCommands = new List<CalibrationMemoryOption>();
					// Page index 0 reads the device-level commands and the current device command,
					// which are used only when the platform turns out to have no pages.
					CalibrationMemoryHelper.ReadCommandsInformation(pageindex, platform, ref deviceCommands, out command_platform);

					object icon = GetPlatformIcon(platform);
					CalibrationMemoryTreeItem platformItem = new CalibrationMemoryTreeItem()
                    {
						PageName = platform.PoDisplayName,
						ChildItemsGetter = GetChildrenForItem,
						Command = command_platform,
						DataSetCrc = string.Empty,
						EcuCrc = string.Empty,
						IconID = Convert.ToInt32(icon),
						Information = command_platform != null ? command_platform.Description : string.Empty,
						PlatformName = platform.PoExperimentName
					};

					bool next_page = false;
					object intf = platform.PoInternalInterfaces;
					List<CalibrationMemoryTreeItem> pages = new List<CalibrationMemoryTreeItem>();

					// Pages are numbered from 1 (pre-increment below) and read until
					// ReadPagesInformation returns false, so a platform whose page 1 is not found
					// gets no pages.
					do
					{
						string pageName;
						int pageType;

						next_page = CalibrationMemoryHelper.ReadPagesInformation(++pageindex, intf, out pageName, out pageType);

						if (next_page)
						{
							List<CalibrationMemoryOption> commands = new List<CalibrationMemoryOption>();
							int page_state = CalibrationMemoryHelper.ReadPageState(pageindex, pageType, platform);

							// A page state of 0 offers only the "none" option (ID -1). The page
							// then has one option, so it gets the text editor, cannot be edited,
							// is not counted as a step and sends nothing.
							if (page_state.Equals(0))
							{
								command_platform = new CalibrationMemoryOption(Properties.Resources.IDS_NONE, -1, string.Empty);
								commands.Add(command_platform);
							}
							else
							{
								CalibrationMemoryHelper.ReadCommandsInformation(pageindex, platform, ref commands, out command_platform);
                            }

							CalibrationMemoryHelper.ReadChecksums(pageindex, pageType, platform, out string dataSetCRC, out string eCRC);
							// The page whose index equals the platform's active page is flagged
							// and drawn in bold by TreeListDevices_NodeCellStyle.
							int activePage = CalibrationMemoryHelper.GetActivePage(platform);

							CalibrationMemoryTreeItem pageItem = new CalibrationMemoryTreeItem()
							{
								PageName = pageName,
								ChildItemsGetter = null,
								Command = command_platform,
								DataSetCrc = dataSetCRC,
								EcuCrc = eCRC,
								PageType = pageType,
								IconID = GetPageIcon(pageType),
								IsActivePage = (activePage == pageindex),
								Information = command_platform != null ? command_platform.Description : string.Empty,
								PlatformName = platform.PoExperimentName
							};

							commands.ForEach(x =>
							{
								pageItem.CommandOptions.Add(x);
							});

							pages.Add(pageItem);

							// Pages go only into treeItems, not under rootItem; the tree reaches
							// them through the platform's ChildItemsGetter.
							treeItems.Add(pageItem);
						}

					} while (next_page);

					// A platform with pages carries no command of its own; the pages and the
					// platform are linked by ItemID in both directions.
					if (pages.Any())
					{
						platformItem.Command = null;
						pages.ForEach(x =>
						{
							platformItem.AddChild(x.ItemID);
							x.Parent = platformItem.ItemID;
						});
					}
					else
					{
						deviceCommands.ForEach(x => 
						{ 
                            platformItem.CommandOptions.Add(x);
                        });

						// Without pages, a platform whose device read gave no current command
						// falls back to its first device command, or to a "none" option when there
						// are none.
						if (platformItem.Command == null)
						{
							if (deviceCommands.Any())
							{
								platformItem.Command = deviceCommands.First();
							}
							else
							{
								platformItem.Command = new CalibrationMemoryOption(Properties.Resources.IDS_NONE, -1, string.Empty);
							}
						}
					}

					// rootItem holds the platform for display; treeItems holds it for lookup by
					// ID.
					this.rootItem.AddChild(platformItem);

                    this.treeItems.Add(platformItem);
                }
            });

            // Bound only after all items exist; ExpandAll makes the tree call GetChildrenForItem
            // for each platform node.
            this.view.treeListDevices.DataSource = this.rootItem;
            this.view.treeListDevices.ExpandAll();
        }

        /// <summary>
        /// Gets the icon id for display in the tree view
        /// </summary>
        /// <param name="pageType"></param>
        /// <returns></returns>
        public int GetPageIcon(int pageType)
		{
			// Types 0 and 2 map to image index 12; type 1 and any other value map to 13.
			switch (pageType)
			{
				case 0:
				case 2:					
					return 12;
				case 1:
					return 13;	
				default :
                    return 13;
			}
		}

		/// <summary>
		/// Runs for each drawn cell: it resolves the node's item by ItemID, then applies its icon,
		/// bold for the active page and red for differing checksums.
		/// </summary>
		private void TreeListDevices_NodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e)
		{
			Guid itemID = e.Node != null ? (Guid)e.Node.GetValue("ItemID") : Guid.Empty;
			if (itemID != Guid.Empty)
			{
				var item = treeItems.FirstOrDefault(x => x.ItemID == itemID);

				if (item != null)
				{
					e.Node.ImageIndex = item.IconID;
                    e.Node.SelectImageIndex = item.IconID;

                    if (item.IsActivePage)
					{
						e.Appearance.Font = new Font(e.Appearance.Font, FontStyle.Bold);
					}

					if (e.Column != null)
					{
						// Only the two checksum cells turn red, and only when their hex values
						// differ.
						if (e.Column.FieldName == "EcuCrc" || e.Column.FieldName == "DataSetCrc")
						{
							if (CompareChecksums(item.DataSetCrc, item.EcuCrc) != 0)
							{
								e.Appearance.ForeColor = Color.Red;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns 0, which the caller treats as equal, when either value is null or fails to
		/// parse. Leading '0', 'x' and 'X' characters are stripped before parsing as hex. Example:
		/// "0x1A2B" becomes "1A2B" = 6699 and "0X001a2b" becomes "1a2b" = 6699, so the result is 0.
		/// "0x0" trims to an empty string, fails to parse and also gives 0.
		/// </summary>
		private int CompareChecksums(string checksum1, string checksum2)
		{
			if (checksum1 == null || checksum2 == null)
			{
				return 0;
			}

			if (int.TryParse(checksum1.TrimStart(new char[] { '0', 'x', 'X' }), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out int checksumValue1)
				&& int.TryParse(checksum2.TrimStart(new char[] { '0', 'x', 'X' }), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out int checksumValue2))
			{
				return checksumValue1.CompareTo(checksumValue2);
			}
			return 0;
		}

		/// <summary>
		/// Loads the focused item's options into the shared combo and sets isEditingAllowed, which
		/// TreeListDevices_ShowingEditor reads. If the item is not found, the flag keeps its
		/// previous value. A failing ItemID cast just ends the handler.
		/// </summary>
		private void TreeListDevices_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
		{
			try
			{
				Guid itemID = e.Node != null ? (Guid)e.Node.GetValue("ItemID") : Guid.Empty;

				if (itemID != Guid.Empty)
				{
					var item = treeItems.FirstOrDefault(x => x.ItemID == itemID);

					if (item != null)
					{
						if (item.CommandOptions.Count > 1)
						{
							this.comboBox.BeginUpdate();
							this.comboBox.Items.Clear();
							this.comboBox.Items.AddRange(item.CommandOptions.ToArray());
							this.comboBox.EndUpdate();

							this.isEditingAllowed = true;
						}
						else
						{
							this.isEditingAllowed = false;
                        }
					}
				}
			}
			catch (InvalidCastException) 
			{
				return;
			}
		}

		private void TreeListDevices_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
		{
            e.Cancel = !isEditingAllowed;
		}

		/// <summary>
		/// Only the Command column is customized: it gets the combo when the item has more than one
		/// option and plain text otherwise. The combo's items always reflect the currently focused
		/// node.
		/// </summary>
		private void TreeListDevices_CustomNodeCellEdit(object sender, GetCustomNodeCellEditEventArgs e)
		{
            string fieldName = e.Column != null ? e.Column.FieldName : string.Empty;

            if (fieldName == "Command")
			{
				try
				{
					Guid itemID = e.Node != null ? (Guid)e.Node.GetValue("ItemID") : Guid.Empty;

					if (itemID != Guid.Empty)
					{
						var item = treeItems.FirstOrDefault(x => x.ItemID == itemID);

						if (item != null)
						{
							if (item.CommandOptions.Count > 1)
							{
								e.RepositoryItem = this.comboBox;
							}
							else
							{
								e.RepositoryItem = this.textEdit;
							}
						}
					}
				}
				catch (InvalidCastException) 
				{
					return;
				}
			}
		}

		/// <summary>
		/// Called by the tree for items with a ChildItemsGetter. It resolves the item's child IDs
		/// through treeItems, skipping unknown IDs, and returns an empty list if the ItemID cast
		/// fails.
		/// </summary>
		private System.Collections.Generic.IList<TreeList.IVirtualTreeListData> GetChildrenForItem(TreeList.IVirtualTreeListData item)
		{
            List<TreeList.IVirtualTreeListData> virtualTreeListData = new List<TreeList.IVirtualTreeListData>();

			try
			{
				Guid cellValueItemID = (Guid)(item as TreeListTreeItem<ITreeListRowData>).GetCellValue("ItemID");

				var treeItem = treeItems.FirstOrDefault(x => x.ItemID == cellValueItemID);

                if (treeItem != null)
                {
                    foreach (Guid childID in treeItem.Children)
                    {
                        CalibrationMemoryTreeItem child = treeItems.FirstOrDefault(x => x.ItemID == childID);

                        if (child != null)
                        {
                            virtualTreeListData.Add(child);
                        }
                    }
                }
            }
			catch (InvalidCastException)
			{
				return virtualTreeListData;
			}

			return virtualTreeListData;
		}

		protected override void Dispose(bool disposing)
		{
			// The Disposed check keeps a repeated Dispose call from reaching the base a second
			// time.
			if (!this.Disposed)
			{
				base.Dispose(disposing);
			}
		}
	}
}
