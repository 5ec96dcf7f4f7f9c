/*
 * Backs the yarn carrier editing view in two modes: recolor mode, built from a recolor slim state
 * and its update service, and order mode, built from order data alone. The constructors connect to
 * the configuration and machine view models and create the domain and property child view models.
 * Cleanup later disconnects them and cleans up the children. Visibility flags for slot colours,
 * technic colours, supplier groups and measure wheels are copied onto the left domain view model.
 * The Sen flags decide where a moved base track position is stored in the YC track table. The
 * ribbon commands run recolor operations, copy the resulting evidence messages onto the slim
 * state, fire the finish event, clear the selection and empty the YC track table.
 */
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls.Slot;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.YarnCarrierProperties;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcTrackRef;
using Phx.DependencyInjection;
using Phx.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModel
{
	/// <summary>
	/// Hotkeys reach this class through HandleHotKey, which serves both hotkey interfaces.
	/// </summary>
	[HelpTopic(HelpTopicId.YarnCarriersDataViewModel)]
	public class YarnCarriersDataViewModel : ViewModelBase, IHotkeyYarnCarrierDialogViewModel, IHotKeyMouseOverClient
	{
		#region SubTypes

		internal enum SenEditState { Conform, Exclusive }

		#endregion

		#region Fields

		private bool isTechnicColorVisible;
		private bool isFournisseurGroupVisible;
		private bool isYarnMeasureWheelVisible;
		private bool showTechnicColorResetButton;
		private bool showFournisseurGroupButton;
		private bool showYarnMeasureWheelButton;
		private bool isDragDropDescriptionVisible;
		private YarnCarriersDataMode yarnCarriersDataMode;
		/// <summary>
		/// Slot colours start visible. The colour control area also starts shown, but each
		/// constructor then sets it to IsRecolorMode.
		/// </summary>
		private bool isSlotColorVisible = true;
		private bool showColorsVisibilityControlArea = true;
		/// <summary>
		/// Starts at 400; both constructors raise it to 700 when the machine has 16 or more tracks.
		/// </summary>
		private double ycControlHeight = 400d;

		#endregion

		#region Properties

		/// <summary>
		/// Resolved once per instance; its YarnCarrierSelectionService is cleared by
		/// ClearYarnCarrierSelectedElements.
		/// </summary>
		public IGlobalStatus GlobalStatus { get; } = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

		/// <summary>
		/// Only Sen1 starts visible. Each IsSenXVisible setter changes its own flag only, so
		/// several flags can be true at once. OnTrackBasePositionChanged then writes to the lowest
		/// visible Sen among 2 to 4.
		/// </summary>
		private bool isSen1Visible = true;
		private bool isSen2Visible;
		private bool isSen3Visible;
		private bool isSen4Visible;

		/// <summary>
		/// Set to true through SenGetModified when a base position moves while Sen1 is hidden. When
		/// Sen1 is visible, OnTrackBasePositionChanged reads these to seed split positions.
		/// </summary>
		private bool isSen2Independent;
		private bool isSen3Independent;
		private bool isSen4Independent;

		/// <summary>
		/// Kept in step with YcDomainViewModel.ActiveSen by the VisibleSen setter.
		/// </summary>
		private SenUsage visibleSen;


		/// <summary>
		/// Right starts visible and left hidden. Each setter only changes its own flag while the
		/// other side is visible, so both sides can never be hidden together.
		/// </summary>
		private bool isLeftYlrVisible;
		private bool isRightYlrVisible = true;
		#endregion Properties

		/// <summary>
		/// Builds the five commands. The four ribbon commands share CanExecuteYarnCarrierCommands,
		/// so they stay disabled in order mode, where RecolorSlimStateViewModel is null.
		/// ResetTechnicYarnPreset has no can-execute check.
		/// </summary>
		private YarnCarriersDataViewModel()
		{
			ResetTechnicYarnPreset = new ActionCommand(OnResetTechnicYarnPresetCommandExecute);
			ShiftYcToMagazineCommand = new ActionRibbonCommand(OnShiftYcToMagazineCommandExecute, CanExecuteYarnCarrierCommands)
			{
				ImageSourceSmallKey = "RecolorYarnCarrierToMagazine16",
				ImageSourceLargeKey = "RecolorYarnCarrierToMagazine32",
				LabelTranslationKey = "MainWindowRecolorPattern_ShiftYcToMagazineCommand_Label",
				ScreenTipDescriptionTranslationKey = "MainWindowRecolorPattern_ShiftYcToMagazineCommand_Tooltip"
			};
			ReallocateTechnicYarnPresetCommand = new ActionRibbonCommand(OnReallocateTechnicYarnPresetCommandExecute, CanExecuteYarnCarrierCommands)
			{
				ImageSourceSmallKey = "YcLoadTechnicPresettings16",
				ImageSourceLargeKey = "YcLoadTechnicPresettings16",
				LabelTranslationKey = "MainWindowRecolorPattern_ReallocateTechnicYarnPresetCommand_Label",
				ScreenTipDescriptionTranslationKey = "MainWindowRecolorPattern_ReallocateTechnicYarnPresetCommand_Tooltip"
			};
			StartYarnCarrierDefinitionViewCommand = new ActionRibbonCommand(OnStartYarnCarrierDefinitionViewCommandExecute, CanExecuteYarnCarrierCommands)
			{
				ImageSourceSmallKey = "Recalculate16",
				ImageSourceLargeKey = "Recalculate16",
				LabelTranslationKey = "MainWindowRecolorPattern_RecolorInitialize",
				ScreenTipDescriptionTranslationKey = "MainWindowRecolorPattern_RecolorInitialize_ToolTip"
			};
			AllocateYarnCarrierToTrackCommand = new ActionRibbonCommand(OnAllocateYarnCarrierToTrackCommandExecute, CanExecuteYarnCarrierCommands)
			{ LabelTranslationKey = "AllocateYcToTrack", ScreenTipDescriptionTranslationKey = "AllocateYcToTrackTooltip", ScreenTipHeaderTranslationKey = "AllocateYcToTrackTooltipHeader", ImageSourceSmallKey = "AllocateYcToTrack16", ImageSourceLargeKey = "AllocateYcToTrack16"};
		}

		/// <summary>
		/// Recolor-mode constructor: data comes from the slim state view model, and commands act
		/// through the update service.
		/// </summary>
		public YarnCarriersDataViewModel(IRecolorSlimStateViewModel recolorSlimStateViewModel, IUpdateRecolorSlimStateService updateRecolorSlimStateService)
			: this()
		{
			// A slim state is required here; without one the constructor throws.
			if (recolorSlimStateViewModel.RecolorSlimState == null)
			{
				throw new Exception("Fadenführer definieren ohne RecolorSlimState ist nicht möglich.");
			}

			IsRecolorMode = true;
			IsDragDropDescriptionVisible = true;
			ShowColorsVisibilityControlArea = IsRecolorMode;
			RecolorSlimStateViewModel = recolorSlimStateViewModel;
			OrderDataViewModel = RecolorSlimStateViewModel.OrderDataViewModel;
			PatternCollectionViewModel = OrderDataViewModel.PatternCollectionViewModel;
			TableYcViewModel = RecolorSlimStateViewModel.TableYcViewModel;
			TableYcTrackViewModel = OrderDataViewModel.TableYcTrackViewModel;
			UpdateRecolorSlimStateService = updateRecolorSlimStateService;
			YcViewBusiness = updateRecolorSlimStateService.YcViewBusiness;
			ConfigurationDataViewModel = PatternCollectionViewModel.ConfigurationDataViewModel;
			// Both handlers are removed again in Cleanup; the child view models need this instance
			// alive until then.
			ConfigurationDataViewModel.ConfigurationChanged += OnConfigurationChanged;
			MachineDataViewModel = PatternCollectionViewModel.MachineDataViewModel;
			MachineDataViewModel.MachineTrackYcConfigViewModel.AttributeChanged += OnMachineTrackYcConfigChanged;
			// Computed once here. Recolor mode never subscribes to feed wheel changes, so this
			// value is not refreshed afterwards.
			ShowFournisseurGroupButton = MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() != FeedWheelType.None;
			// True when the collection's configuration, or any single pattern's configuration,
			// uses a yarn length control working mode other than None.
			ShowYarnMeasureWheelButton = (ConfigurationDataViewModel.YarnLengthControlWorkingMode != YarnLengthControlWorkingMode.None)
										 ||
										 OrderDataViewModel.SinglePatternCollection.FirstOrDefault(x => x.ConfigurationDataViewModel.YarnLengthControlWorkingMode != YarnLengthControlWorkingMode.None) != null;
			// Recolor mode has two domains. The second one is created like the first and then
			// switched to the right YLR, both through the property and through SetActiveYlr.
			YcDomainViewModel = new YcDomainViewModel(this) { ActiveYlr = Ylr.Left };
			YcDomainForRightYlrViewModel = new YcDomainViewModel(this) { ActiveYlr = Ylr.Left };
			YcDomainForRightYlrViewModel.ActiveYlr = Ylr.Right;
			YcDomainForRightYlrViewModel.SetActiveYlr(Ylr.Right);
			YarnCarrierPropertiesViewModel = new YarnCarrierPropertiesViewModel(this);
			// MultipleYarnCarrierPropertiesViewModel = new MultipleYarnCarrierPropertiesViewModel(this); (declared nowhere; no code shows what the several-carriers panel holds)
			// Runs after YarnCarrierPropertiesViewModel exists, because it reads IsBms from it.
			UpdateYRall();
			if (MachineDataViewModel.MachineTrackYcConfigViewModel.TrackCount >= 16)
			{
				ycControlHeight = 700;
			}
		}

		/// <summary>
		/// Order-mode constructor: there is no slim state or update service, and only the left
		/// domain exists. YcDomainForRightYlrViewModel stays null, so every use of it is
		/// null-guarded.
		/// </summary>
		public YarnCarriersDataViewModel(IOrderDataViewModel orderDataViewModel)
			: this()
		{
			IsRecolorMode = false;
			ShowColorsVisibilityControlArea = IsRecolorMode;

			OrderDataViewModel = orderDataViewModel;
			PatternCollectionViewModel = OrderDataViewModel.PatternCollectionViewModel;
			TableYcViewModel = OrderDataViewModel.TableYcViewModel;
			TableYcTrackViewModel = OrderDataViewModel.TableYcTrackViewModel;
			UpdateRecolorSlimStateService = null;
			YcViewBusiness = null;
			ConfigurationDataViewModel = PatternCollectionViewModel.ConfigurationDataViewModel;
			ConfigurationDataViewModel.ConfigurationChanged += OnConfigurationChanged;
			MachineDataViewModel = PatternCollectionViewModel.MachineDataViewModel;
			MachineDataViewModel.MachineTrackYcConfigViewModel.AttributeChanged += OnMachineTrackYcConfigChanged;
			// Only order mode follows feed wheel changes live; see OnFeedWheelOnDataChanged.
			MachineDataViewModel.MachineData.Attrib.FeedWheel.DataChanged += OnFeedWheelOnDataChanged;
			ShowFournisseurGroupButton = MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() != FeedWheelType.None;
			ShowYarnMeasureWheelButton = (ConfigurationDataViewModel.YarnLengthControlWorkingMode != YarnLengthControlWorkingMode.None)
										 ||
										 OrderDataViewModel.SinglePatternCollection.FirstOrDefault(x => x.ConfigurationDataViewModel.YarnLengthControlWorkingMode != YarnLengthControlWorkingMode.None) != null;
			YcDomainViewModel = new YcDomainViewModel(this);
			YarnCarrierPropertiesViewModel = new YarnCarrierPropertiesViewModel(this);
			// MultipleYarnCarrierPropertiesViewModel = new MultipleYarnCarrierPropertiesViewModel(this); (declared nowhere; no code shows what the several-carriers panel holds)
			if (MachineDataViewModel.MachineTrackYcConfigViewModel.TrackCount >= 16)
			{
				ycControlHeight = 700;
			}
		}

		public ActionRibbonCommand AllocateYarnCarrierToTrackCommand { get; }

		[NotNull]
		public IConfigurationDataViewModel ConfigurationDataViewModel { get; }

		public bool IsRecolorMode { get; }

		public double YcControlHeight
		{
			get { return ycControlHeight; }
			// Changes of 0.01 or less are ignored. For example, 400 to 400.005 raises no
			// notification, while 400 to 700 does.
			set
			{
				if (Math.Abs(YcControlHeight - value) > 0.01)
				{
					ycControlHeight = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool IsSlotColorVisible
		{
			get { return isSlotColorVisible; }
			set
			{
				// Like the three setters below, this pushes the value only to the left domain, not
				// to YcDomainForRightYlrViewModel.
				if (isSlotColorVisible != value)
				{
					isSlotColorVisible = value;
					OnAutoPropertyChanged();

					if (YcDomainViewModel != null)
					{
						YcDomainViewModel.IsSlotColorVisible = isSlotColorVisible;
					}
				}
			}
		}

		public bool IsTechnicColorVisible
		{
			get { return isTechnicColorVisible; }
			set
			{
				if (isTechnicColorVisible != value)
				{
					isTechnicColorVisible = value;
					OnAutoPropertyChanged();

					if (YcDomainViewModel != null)
					{
						YcDomainViewModel.IsTechnicColorVisible = isTechnicColorVisible;
					}
				}
			}
		}

		public bool IsFournisseurGroupVisible
		{
			get { return isFournisseurGroupVisible; }
			set
			{
				if (isFournisseurGroupVisible != value)
				{
					isFournisseurGroupVisible = value;
					OnAutoPropertyChanged();

					if (YcDomainViewModel != null)
					{
						YcDomainViewModel.IsFournisseurGroupVisible = isFournisseurGroupVisible;
					}
				}
			}
		}

		public bool IsYarnMeasureWheelVisible
		{
			get { return isYarnMeasureWheelVisible; }
			set
			{
				if (isYarnMeasureWheelVisible != value)
				{
					isYarnMeasureWheelVisible = value;
					OnAutoPropertyChanged();

					if (YcDomainViewModel != null)
					{
						YcDomainViewModel.IsYarnMeasureWheelVisible = isYarnMeasureWheelVisible;
					}
				}
			}
		}

		[UsedImplicitly]
		public bool IsBorderFixationEnabled // used in Xaml
		{
			get
			{
				var firstSelectedPatternViewModel = OrderDataViewModel.SinglePatternCollection.First();
				return false; // other version: firstSelectedPatternViewModel.ConfigurationDataViewModel.ConfigurationData.BorderFixationBehaviour == BorderFixationBehaviourKind.Fix (no Fix kind here)
			}
		}

		[NotNull]
		public IOrderDataViewModel OrderDataViewModel { get; }

		[NotNull]
		public IPatternCollectionViewModel PatternCollectionViewModel { get; }

		/// <summary>
		/// Returns the order name when working with orders, otherwise the current single pattern's
		/// name, and an empty string when neither applies.
		/// </summary>
		public string TitleForToolWindow
		{
			get
			{
				if (PatternCollectionViewModel.IsWorkingWithOrders)
				{
					return OrderDataViewModel.Name;
				}

				if (PatternCollectionViewModel.CurrentSinglePatternDataViewModel != null)
				{
					return PatternCollectionViewModel.CurrentSinglePatternDataViewModel.Name;
				}

				return string.Empty;
			}
		}

		public ActionRibbonCommand ReallocateTechnicYarnPresetCommand { get; }

		public IRecolorSlimStateViewModel RecolorSlimStateViewModel { get; }

		public ActionCommand ResetTechnicYarnPreset { get; }

		public ActionRibbonCommand ShiftYcToMagazineCommand { get; }

		public bool ShowColorsVisibilityControlArea
		{
			get { return showColorsVisibilityControlArea; }
			set
			{
				if (showColorsVisibilityControlArea != value)
				{
					showColorsVisibilityControlArea = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool IsDragDropDescriptionVisible
		{
			get { return isDragDropDescriptionVisible; }
			set
			{
				if (IsDragDropDescriptionVisible != value)
				{
					isDragDropDescriptionVisible = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool ShowTechnicColorResetButton
		{
			get { return showTechnicColorResetButton; }
			set
			{
				if (showTechnicColorResetButton != value)
				{
					showTechnicColorResetButton = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool ShowFournisseurGroupButton
		{
			get { return showFournisseurGroupButton; }
			set
			{
				if (showFournisseurGroupButton != value)
				{
					showFournisseurGroupButton = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool ShowYarnMeasureWheelButton
		{
			get { return showYarnMeasureWheelButton; }
			set
			{
				if (showYarnMeasureWheelButton != value)
				{
					showYarnMeasureWheelButton = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public ActionRibbonCommand StartYarnCarrierDefinitionViewCommand { get; }

		[NotNull]
		public ITableYcTrackViewModel TableYcTrackViewModel { get; }

		[NotNull]
		public ITableYcViewModel TableYcViewModel { get; }

		public IUpdateRecolorSlimStateService UpdateRecolorSlimStateService { get; }

		public YarnCarrierPropertiesViewModel YarnCarrierPropertiesViewModel { get; }

		// public MultipleYarnCarrierPropertiesViewModel MultipleYarnCarrierPropertiesViewModel { get; } (declared nowhere; no code shows what the several-carriers panel holds)

		public YcDomainViewModel YcDomainViewModel { get; }

		public YcDomainViewModel YcDomainForRightYlrViewModel { get; }

		public IYcViewBusiness YcViewBusiness { get; }

		/// <summary>
		/// Rebuilt from the translation table on every read: three help texts separated by blank
		/// lines.
		/// </summary>
		public string DragDropTooltip
		{
			get { return Translation["YarnCarrierDialog_DragAndDrop_QuickHelp_MoveYarnCarrierEmptyPosition"] + Environment.NewLine + Environment.NewLine
			             + Translation["YarnCarrierDialog_DragAndDrop_QuickHelp_MoveYarnCarrierTechnicalColorPosition"] + Environment.NewLine + Environment.NewLine +
			             Translation["YarnCarrierDialog_DragAndDrop_QuickHelp_MoveYarnCarrierToSetPosition"];
			}
		}

		[NotNull]
		internal IMachineDataViewModel MachineDataViewModel { get; }

		// implements the hotkeys
		public override bool HandleHotKey(KeyEventArgs e)
		{
			// Returns true when the key was handled here. Select and deselect act on the left
			// domain only; colour picking is delegated to SlotControl; all other actions go to the
			// base class.
			var action = HotkeyConfiguration.GetHotKeyAction(this, e);
			switch (action)
			{				
				case HotkeyActions.YcDeselectAll:
					{
						YcDomainViewModel.DeselectAll();
						return true;
					}
				case HotkeyActions.YcSelectAll:
					{
						YcDomainViewModel.SelectAll();
						return true;
					}
				case HotkeyActions.YcPickColor: // pick color under cursor
					{
						return SlotControl.HandlePickColor();
					}
				default:
					{
						return base.HandleHotKey(e);
					}
			}
		}

		/// <summary>
		/// Removing the feed wheel handler is harmless in recolor mode, where it was never added.
		/// The null-conditional calls cover the right domain, which is null in order mode.
		/// </summary>
		public override void Cleanup()
		{
			ConfigurationDataViewModel.ConfigurationChanged -= OnConfigurationChanged;
			MachineDataViewModel.MachineTrackYcConfigViewModel.AttributeChanged -= OnMachineTrackYcConfigChanged;
			MachineDataViewModel.MachineData.Attrib.FeedWheel.DataChanged -= OnFeedWheelOnDataChanged;
			YcDomainViewModel?.Cleanup();
			YcDomainForRightYlrViewModel?.Cleanup();
			YarnCarrierPropertiesViewModel?.Cleanup();
			// MultipleYarnCarrierPropertiesViewModel?.Cleanup(); (declared nowhere)
			base.Cleanup();
		}

		/// <summary>
		/// Stores a moved base track position in the YC track table. Example: Sen1 is visible, Sen2
		/// is independent with no split position, and the base moves from 5 to 7.
		/// TrackSplitPositionSen2 becomes 5, so Sen2 keeps its old position. No other Sen is
		/// visible, so the row keeps Sen2 = 5 and is added.
		/// </summary>
		public void OnTrackBasePositionChanged(YcTrackViewModel ycTrackViewModel, byte oldBasePosition)
		{
			// In most cases there will be only one YC track table row per track index, because the user can hide only one track position. 
			// But in the case of a sen independent configuration, there will be more than one row per track index.

			var itemYcTrack = TableYcTrackViewModel.Items.FirstOrDefault(x => x.IsReferenced && x.Track == ycTrackViewModel.TrackIndex && x.YcTrackEntryType == YcTrackEntryType.BasisTandemPosition);

			// only possible when generating new data
			ITableItemRefYcTrack dataItemRefYcTrack = null;
			// The row is null when the track has no referenced BasisTandemPosition row yet.
			if (itemYcTrack != null)
			{
				dataItemRefYcTrack = itemYcTrack.DataItem;
			}

			if (dataItemRefYcTrack == null)
			{
				// The key is reserved before the item is created. The new row is not in the table
				// until UpdateYcTrackItem adds it.
				Key16 itemKey = TableYcTrackViewModel.DataTable.GetNextFreeKey();
				dataItemRefYcTrack = this.TableYcTrackViewModel.CreateItem();
				dataItemRefYcTrack.Key = itemKey;
				dataItemRefYcTrack.Track = ycTrackViewModel.TrackIndex;
				dataItemRefYcTrack.YcTrackEntryType = YcTrackEntryType.BasisTandemPosition;
			}

			// Moving the base while another Sen is shown detaches that Sen from Sen1 by marking it
			// independent. For Sen1 itself, SenGetModified does nothing.
			if (!IsSen1Visible)
			{
				SenGetModified(VisibleSen);
			}

			// With Sen1 visible, each independent Sen that has no split position yet is pinned to
			// the base position from before the move.
			if (IsSen1Visible)
			{
				if (!dataItemRefYcTrack.TrackSplitPositionSen2.HasValue && isSen2Independent)
				{
					dataItemRefYcTrack.TrackSplitPositionSen2 = oldBasePosition;
				}
				if (!dataItemRefYcTrack.TrackSplitPositionSen3.HasValue && isSen3Independent)
				{
					dataItemRefYcTrack.TrackSplitPositionSen3 = oldBasePosition;
				}
				if (!dataItemRefYcTrack.TrackSplitPositionSen4.HasValue && isSen4Independent)
				{
					dataItemRefYcTrack.TrackSplitPositionSen4 = oldBasePosition;
				}
			}

			// Only the first visible Sen in the order 2, 3, 4 receives the new position.
			if (isSen2Visible)
			{
				dataItemRefYcTrack.TrackSplitPositionSen2 = ycTrackViewModel.BaseTrackPosition;
			}
			else if (isSen3Visible)
			{
				dataItemRefYcTrack.TrackSplitPositionSen3 = ycTrackViewModel.BaseTrackPosition;
			}
			else if (isSen4Visible)
			{
				dataItemRefYcTrack.TrackSplitPositionSen4 = ycTrackViewModel.BaseTrackPosition;
			}

			// If no split position was set, the row is removed instead of added.
			UpdateYcTrackItem(dataItemRefYcTrack);
		}

		/// <summary>
		/// Marks the technic state of this one carrier key invalid in the left domain.
		/// </summary>
		public void UpdateTableItem(ITableItemYcViewModel itemYc)
		{
			YcDomainViewModel.SetTechnicStateForYcInvalid([itemYc.Key]);
		}

		/// <summary>
		/// True only in recolor mode while the slim state is not out of date.
		/// </summary>
		private bool CanExecuteYarnCarrierCommands(object obj)
		{
			return RecolorSlimStateViewModel != null
			       && !RecolorSlimStateViewModel.IsOutOfDate &&
			       true; // other version: RecolorSlimStateViewModel.StateInformation != RecolorSlimStateInformation.RecolorPreparationFailed (no such state here)
		}

		/// <summary>
		/// Empties all three selection collections of the shared selection service: colour
		/// parameters, yarn areas and carriers.
		/// </summary>
		private void ClearYarnCarrierSelectedElements()
		{
			GlobalStatus.YarnCarrierSelectionService.SelectedColorParameterViewModels.Clear();
			GlobalStatus.YarnCarrierSelectionService.SelectedYarnAreas.Clear();
			GlobalStatus.YarnCarrierSelectionService.SelectedYarnCarrierViewModels.Clear();
		}

		/// <summary>
		/// Reassigns carriers across all regions and then replaces the slim state's evidence
		/// messages with the new ones. The array is empty when there are none, which drops the
		/// older messages.
		/// </summary>
		private void OnAllocateYarnCarrierToTrackCommandExecute()
		{
			var recolorSlimState = UpdateRecolorSlimStateService;
			recolorSlimState.AllRegionsRecolor.ReassignYarnCarriers();
			IEvidenceMessageData[] evidenceMessage = recolorSlimState.AllRegionsRecolor.Messages()
																	 .Select(m => m.Data)
																	 .ToArray();
			RecolorSlimStateViewModel.RecolorSlimState.EvidenceMessages = evidenceMessage;
			RecolorSlimStateViewModel.RecolorSlimState?.UpdateTransactionClient();
			recolorSlimState.FireFinishChangesEvent();

			ClearYarnCarrierSelectedElements();
			YcDomainViewModel.ResetSenInformation();

			// The items are copied with ToList because RemoveItem changes Items while the loop
			// runs. Afterwards the YC track table is empty.
			foreach (var itemYcTrack in YcDomainViewModel.ParentViewModel.TableYcTrackViewModel.Items.ToList())
			{
				YcDomainViewModel.ParentViewModel.TableYcTrackViewModel.RemoveItem(itemYcTrack);
			}
		}

		/// <summary>
		/// A SensUsed change re-raises SenCount, HasSen2 to HasSen4 and IsSen2Visible to
		/// IsSen4Visible, then redraws the Sen picture. A SenDistance change re-raises SenDistance
		/// only.
		/// </summary>
		private void OnConfigurationChanged(object sender, EventArgs<ConfigurationProperties> e)
		{
			switch (e.Argument)
			{
				case ConfigurationProperties.SensUsed:
					{
						OnPropertyChanged(() => SenCount);
						OnPropertyChanged(() => HasSen2);
						OnPropertyChanged(() => HasSen3);
						OnPropertyChanged(() => HasSen4);
						OnPropertyChanged(() => IsSen2Visible);
						OnPropertyChanged(() => IsSen3Visible);
						OnPropertyChanged(() => IsSen4Visible);
						// SenCount already reads SensUsed, so this assignment finds the values
						// equal and its setter changes nothing.
						SenCount = ConfigurationDataViewModel.SensUsed;
						YcDomainViewModel.FireUpdateSenPictureEvent();
						break;
					}

				case ConfigurationProperties.SenDistance:
					{
						OnPropertyChanged(() => SenDistance);
						break;
					}
			}
		}

		private void OnFeedWheelOnDataChanged(object sender, EventArgs<FeedWheelProperties> e)
		{
			// Reacts only to changes of the active feed wheel type.
			if (e.Argument == FeedWheelProperties.Type // the active feed wheel type, which the button reads
			    /* other version: || e.Argument == FeedWheelProperties.FournisseurWheels
			    || e.Argument == FeedWheelProperties.FeederlessApparatus */)
			{
				ShowFournisseurGroupButton = MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() != FeedWheelType.None;
				// When the button goes away, the supplier group is hidden as well.
				if (!ShowFournisseurGroupButton)
				{
					IsFournisseurGroupVisible = false;
				}
			}
		}

		/// <summary>
		/// Rails are half the track count, using integer division: 16 tracks give 8 rails and 15
		/// give 7. Both domains are updated.
		/// </summary>
		private void OnMachineTrackYcConfigChanged(object sender, EventArgs<TrackYcConfigProperties> e)
		{
			YcDomainViewModel.VisibleRails = (byte)(MachineDataViewModel.MachineTrackYcConfigViewModel.TrackCount / 2);
			if (YcDomainForRightYlrViewModel != null)
			{
				YcDomainForRightYlrViewModel.VisibleRails = (byte)(MachineDataViewModel.MachineTrackYcConfigViewModel.TrackCount / 2);
			}
		}

		/// <summary>
		/// With AllRegionsRecolor present, the preset is applied there and no messages are copied.
		/// Otherwise an IApplyTechnicPreset from the container runs on the slim state, and its
		/// messages replace the evidence messages.
		/// </summary>
		private void OnReallocateTechnicYarnPresetCommandExecute()
		{
			var recolorSlimState = UpdateRecolorSlimStateService.AllRegionsRecolor;

			IEnumerable<EvidenceMessage> evidenceMessageAll = null;
			if (recolorSlimState != null)
			{
				// The slim state has already this data for this current state ...
				recolorSlimState.ApplyTechnicPreset();
			}
			else
			{
				// ... but the facade can also be used in the Pattern Project workflow.

				var applyTechnicPreset = DependencyInjectionFactory.GetInstance<IApplyTechnicPreset>();
				applyTechnicPreset.SetStateData(RecolorSlimStateViewModel.RecolorSlimState);
				applyTechnicPreset.Run();
				evidenceMessageAll = applyTechnicPreset.GetMessages();
			}

			if (evidenceMessageAll != null)
			{
				 RecolorSlimStateViewModel.RecolorSlimState.EvidenceMessages = evidenceMessageAll.Select(m => m.Data)
				                                                                                 .ToArray();
			}

			// Unlike the other commands, the finish event fires only after the YC track table has
			// been emptied, and the selection is not cleared.
			YcDomainViewModel.ResetSenInformation();
			foreach (var itemYcTrack in YcDomainViewModel.ParentViewModel.TableYcTrackViewModel.Items.ToList())
			{
				YcDomainViewModel.ParentViewModel.TableYcTrackViewModel.RemoveItem(itemYcTrack);
			}

			UpdateRecolorSlimStateService.FireFinishChangesEvent();
		}

		/// <summary>
		/// Builds the machine-defined carrier descriptions from the machine data and writes their
		/// technic yarn presets into the yarn carrier data table.
		/// </summary>
		private void OnResetTechnicYarnPresetCommandExecute()
		{
			bool isValidKnittingProgram = false; // other version: PatternCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.DesignInProject

			YarnCarrierDescription.SetTechnicYarnPresets(YarnCarrierDescription.GetMachineDefinedYarnCarrierDescriptions(MachineDataViewModel.MachineData, isValidKnittingProgram), TableYcViewModel.DataTable);
		}

		private void OnShiftYcToMagazineCommandExecute()
		{
			var recolorSlimState = UpdateRecolorSlimStateService.AllRegionsRecolor;

			// Without AllRegionsRecolor the command stops here, leaving the selection and the YC
			// track table untouched.
			if (recolorSlimState == null)
			{
				return;
			}

			recolorSlimState.RecolorYarnCarriersToMagazine();
			// Messages are copied to the order's slim state only when there are some, so earlier
			// messages survive an empty run.
			if (recolorSlimState.Messages().Any() && recolorSlimState.Order.RecolorSlimState != null)
			{

				recolorSlimState.Order.RecolorSlimState.EvidenceMessages = recolorSlimState.Messages()
				                                                                           .Select(m => m.Data)
				                                                                           .ToArray();
		}

			UpdateRecolorSlimStateService.FireFinishChangesEvent();
			ClearYarnCarrierSelectedElements();
			YcDomainViewModel.ResetSenInformation();
			foreach (var itemYcTrack in YcDomainViewModel.ParentViewModel.TableYcTrackViewModel.Items.ToList())
			{
				YcDomainViewModel.ParentViewModel.TableYcTrackViewModel.RemoveItem(itemYcTrack);
			}
		}

		/// <summary>
		/// Reinitialises all regions. The messages come from the update service itself, are copied
		/// only when non-empty, and the transaction client is updated in either case.
		/// </summary>
		private void OnStartYarnCarrierDefinitionViewCommandExecute()
		{
			UpdateRecolorSlimStateService.AllRegionsRecolor.ReInit();
			List<EvidenceMessage> infoMessages = UpdateRecolorSlimStateService.Messages?.ToList();

			if (infoMessages != null && infoMessages.Any())
			{
				RecolorSlimStateViewModel.RecolorSlimState.EvidenceMessages = infoMessages.Select(m => m.Data)
				                                                                          .ToArray();
			}
			RecolorSlimStateViewModel.RecolorSlimState.UpdateTransactionClient();

			UpdateRecolorSlimStateService.FireFinishChangesEvent();
			ClearYarnCarrierSelectedElements();
			YcDomainViewModel.ResetSenInformation();

			foreach (var itemYcTrack in YcDomainViewModel.ParentViewModel.TableYcTrackViewModel.Items.ToList())
			{
				YcDomainViewModel.ParentViewModel.TableYcTrackViewModel.RemoveItem(itemYcTrack);
			}
		}

		/// <summary>
		/// Recomputes usage for every slot of the left domain, and of the right domain when it
		/// exists.
		/// </summary>
		private void UpdateUsedYarnCarrier()
		{
			YcDomainViewModel.YcSlotViewModelCollection.ForEach(itm => itm.UpdateUsage());
			YcDomainForRightYlrViewModel?.YcSlotViewModelCollection.ForEach(itm => itm.UpdateUsage());
		}
		private void UpdateYRall()
		{
			if (false /* YarnCarrierPropertiesViewModel.IsBms: declared nowhere; no code shows how a BMS machine is told */)
			{
				TableYcViewModel.Items.ForEach(itm => itm.IsYRall = false);
			}
		}

		/// <summary>
		/// ResetDataMode runs while the field still holds the old mode, so it can undo that mode's
		/// settings. The new mode is then stored, pushed to the properties view model and applied.
		/// </summary>
		public YarnCarriersDataMode YarnCarriersDataMode
		{
			get { return yarnCarriersDataMode; }
			set
			{
				if (yarnCarriersDataMode != value)
				{
					ResetDataMode();
					yarnCarriersDataMode = value;
					YarnCarrierPropertiesViewModel.YarnCarriersDataMode = value;
					UpdateDataMode();
					OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Only AvailableYarnsAndCarriersActive leaves state to undo. The colour area is set to the
		/// opposite of what UpdateDataMode set on entry: in recolor mode the area is hidden on
		/// leaving this mode, and in order mode it is shown.
		/// </summary>
		private void ResetDataMode()
		{
			if (yarnCarriersDataMode == YarnCarriersDataMode.AvailableYarnsAndCarriersActive)
			{
				YarnCarrierPropertiesViewModel.ShowTechnicColorPreset = false;
				ShowColorsVisibilityControlArea = !IsRecolorMode;
				YcDomainViewModel.RemoveSelectionExpectedKey();
				YarnCarrierPropertiesViewModel.TableItemYcViewModel = null;
			}
		}

		private void UpdateDataMode()
		{
			switch (yarnCarriersDataMode)
			{
				case YarnCarriersDataMode.AvailableYarnsAndCarriersActive:
					{
						if (YarnCarrierPropertiesViewModel != null)
						{
							YarnCarrierPropertiesViewModel.ShowTechnicColorPreset = false;
						}

						ShowColorsVisibilityControlArea = IsRecolorMode;
						YcDomainViewModel.YcParkDisplayMode = DisplayMode.YarnAndCarrier;
						UpdateUsedYarnCarrier();
						break;
					}
				case YarnCarriersDataMode.SenKnittingAreasActive:
					{
						// The domain follows the Sen last made visible. Sen1 has its own display
						// mode, and Sens 2 to 4 share OtherSen.
						YcDomainViewModel.ActiveSen = VisibleSen;
						YcDomainViewModel.YcParkDisplayMode = (YcDomainViewModel.ActiveSen == SenUsage.Sen1) ? DisplayMode.Sen1 : DisplayMode.OtherSen;
						UpdateUsedYarnCarrier();
						break;
					}
				case YarnCarriersDataMode.TandemYlrActive:
					YcDomainViewModel.YcParkDisplayMode = DisplayMode.Ylr;
					// The right-side domain exists only in recolour mode.
					if (YcDomainForRightYlrViewModel != null)
					{
						YcDomainForRightYlrViewModel.YcParkDisplayMode = DisplayMode.RightYlr;
					}
					UpdateUsedYarnCarrier();
					break;
			}
		}

		/// <summary>
		/// Stored in the configuration as SensUsed. Raising HasSen2 to HasSen4 lets bound controls
		/// follow the new count.
		/// </summary>
		public byte SenCount
		{
			get { return ConfigurationDataViewModel.SensUsed; }
			set
			{
				if (SenCount != value)
				{
					bool isReduce = (SenCount > value);

					ConfigurationDataViewModel.SensUsed = value;
					OnPropertyChanged(() => HasSen2);
					OnPropertyChanged(() => HasSen3);
					OnPropertyChanged(() => HasSen4);

					OnAutoPropertyChanged();

					// On a reduction, only the highest visible Sen above the new count is hidden,
					// and the setter stops after the first one. Example: going from 4 to 2 with
					// Sen4 visible hides Sen4 and returns without checking Sen3. With only Sen3
					// visible, Sen3 is hidden. VisibleSen is not changed here.
					if (isReduce)
					{
						if (isSen4Visible && SenCount < 4)
						{
							isSen4Visible = false;
							OnPropertyChanged(() => IsSen4Visible);
							return;
						}
						if (isSen3Visible && SenCount < 3)
						{
							isSen3Visible = false;
							OnPropertyChanged(() => IsSen3Visible);
							return;
						}
						if (isSen2Visible && SenCount < 2)
						{
							isSen2Visible = false;
							OnPropertyChanged(() => IsSen2Visible);
						}
					}
				}
			}
		}

		/// <summary>
		/// Turning a Sen on makes it VisibleSen and refreshes slot usage. Turning it off clears
		/// only the flag, and VisibleSen keeps its value. The three setters below work the same
		/// way.
		/// </summary>
		public bool IsSen1Visible
		{
			get { return isSen1Visible; }
			set
			{
				if (isSen1Visible != value)
				{
					isSen1Visible = value;
					if (value)
					{
						VisibleSen = SenUsage.Sen1;
						UpdateUsedYarnCarrier();
					}
					OnAutoPropertyChanged();
				}
			}
		}

		public bool IsSen2Visible
		{
			get { return isSen2Visible; }
			set
			{
				if (isSen2Visible != value)
				{
					isSen2Visible = value;
					if (value)
					{
						VisibleSen = SenUsage.Sen2;
						UpdateUsedYarnCarrier();
					}
					OnAutoPropertyChanged();
				}
			}
		}

		public bool IsSen3Visible
		{
			get { return isSen3Visible; }
			set
			{
				if (isSen3Visible != value)
				{
					isSen3Visible = value;
					if (value)
					{
						VisibleSen = SenUsage.Sen3;
						UpdateUsedYarnCarrier();
					}
					OnAutoPropertyChanged();
				}
			}
		}

		public bool IsSen4Visible
		{
			get { return isSen4Visible; }
			set
			{
				if (isSen4Visible != value)
				{
					isSen4Visible = value;
					if (value)
					{
						VisibleSen = SenUsage.Sen4;
						UpdateUsedYarnCarrier();
					}
					OnAutoPropertyChanged();
				}
			}
		}



		#region HasSensx

		/// <summary>
		/// Derived from SensUsed, so these only change when SenCount changes.
		/// </summary>
		public bool HasSen2 => SenCount >= 2;

		public bool HasSen3 => SenCount >= 3;

		public bool HasSen4 => SenCount >= 4;
		#endregion HasSensx

		#region IsSenXIndependent

		public bool IsSen2Independent
		{
			get { return isSen2Independent; }
			set
			{
				if (isSen2Independent != value)
				{
					isSen2Independent = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool IsSen3Independent
		{
			get { return isSen3Independent; }
			set
			{
				if (isSen3Independent != value)
				{
					isSen3Independent = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool IsSen4Independent
		{
			get { return isSen4Independent; }
			set
			{
				if (isSen4Independent != value)
				{
					isSen4Independent = value;
					OnAutoPropertyChanged();
				}
			}
		}

		#endregion IsSenXIndependent

		/// <summary>
		/// A new array on each read, holding the selectable Sen numbers 1 to 4.
		/// </summary>
		public byte[] SenCollection
		{
			get { return new byte[4] { 1, 2, 3, 4 }; }
		}

		public double SenDistance
		{
			// Stored in tenths as an unsigned integer: a stored 125 reads as 12.5.
			get { return Math.Round(ConfigurationDataViewModel.SenDistance / 10.0, 1); }

			set
			{
				// Converted to tenths before comparing, so setting 12.5 over a stored 125 raises
				// no notification, while 3.2 stores 32.
				int valueToStore = Convert.ToInt32(value * 10);
				if (ConfigurationDataViewModel.SenDistance != valueToStore)
				{
					ConfigurationDataViewModel.SenDistance = (uint)Math.Round(value * 10);
					OnAutoPropertyChanged();
				}
			}
		}

		// called from Track Control: check if movement of basis position is allowed in TandemConfiguration
		internal bool TrackCheckBasePositionMove(byte sen)
		{
			switch (sen)
			{
				case 2:
					{
						return isSen2Independent || (IsSen2Visible && YarnCarriersDataMode == YarnCarriersDataMode.SenKnittingAreasActive);
					}
				case 3:
					{
						return isSen3Independent || (IsSen3Visible && YarnCarriersDataMode == YarnCarriersDataMode.SenKnittingAreasActive);
					}
				case 4:
					{
						return isSen4Independent || (IsSen4Visible && YarnCarriersDataMode == YarnCarriersDataMode.SenKnittingAreasActive);
					}
			}
			return false;
		}

		/// <summary>
		/// Private, but still raises a change notification, and it keeps the left domain's
		/// ActiveSen equal to this value.
		/// </summary>
		private SenUsage VisibleSen
		{
			get { return visibleSen; }
			set
			{
				if (visibleSen != value)
				{
					visibleSen = value;
					YcDomainViewModel.ActiveSen = value;
					OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Marks Sens 2 to 4 independent through their public setters, which raises notifications.
		/// Sen1 and any other value are left alone.
		/// </summary>
		private void SenGetModified(SenUsage sen)
		{
			switch (sen)
			{
				case SenUsage.Sen2:
					{
						IsSen2Independent = true;
						break;
					}
				case SenUsage.Sen3:
					{
						IsSen3Independent = true;
						break;
					}
				case SenUsage.Sen4:
					{
						IsSen4Independent = true;
						break;
					}
			}
		}

		private void UpdateYcTrackItem(ITableItemRefYcTrack tableEntry)
		{
			// Only BasisTandemPosition rows are handled; other entry types pass through unchanged.
			if (tableEntry.YcTrackEntryType == YcTrackEntryType.BasisTandemPosition)
			{
				// TableEntry is not referenced => Delete entry and return
				if (!tableEntry.TrackSplitPositionSen2.HasValue && !tableEntry.TrackSplitPositionSen3.HasValue && !tableEntry.TrackSplitPositionSen4.HasValue)
				{
					TableYcTrackViewModel.DataTable.Remove(tableEntry);
					return;
				}

				// TableEntry is referenced => Add entry
				TableYcTrackViewModel.DataTable.Add(tableEntry);
			}
		}

		/// <summary>
		/// A change is accepted only while the right side is visible. Example: right is true and
		/// left is false; setting left to true succeeds and makes Left the left domain's active
		/// YLR. After that, right can be hidden, but left cannot be hidden again.
		/// </summary>
		public bool IsLeftYlrVisible
		{
			get { return isLeftYlrVisible; }
			set
			{
				if (isLeftYlrVisible != value)
				{
					if (isRightYlrVisible)
					{
						isLeftYlrVisible = value;
						if (isLeftYlrVisible)
						{
							YcDomainViewModel.SetActiveYlr(Ylr.Left);
						}
						OnAutoPropertyChanged();
					}
				}
			}
		}

		/// <summary>
		/// The mirror of IsLeftYlrVisible: a change is accepted only while the left side is
		/// visible. Making this side visible sets Right as the active YLR of the left domain, not
		/// of YcDomainForRightYlrViewModel.
		/// </summary>
		public bool IsRightYlrVisible
		{
			get { return isRightYlrVisible; }
			set
			{
				if (isRightYlrVisible != value)
				{
					if (isLeftYlrVisible)
					{
						isRightYlrVisible = value;
						if (isRightYlrVisible)
						{
							YcDomainViewModel.SetActiveYlr(Ylr.Right);
						}
						OnAutoPropertyChanged();
					}
				}
			}
		}
	}
}
