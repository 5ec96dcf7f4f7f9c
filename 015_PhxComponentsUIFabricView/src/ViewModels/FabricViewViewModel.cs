/*
 * Drives a single-pattern fabric view. It connects the native fabric renderer, obtained through
 * dependency injection, to the option, update, drop and mouse-over models, and it exposes ribbon
 * commands for tooltips, yarn properties, default view settings and the knit explorer. Mouse
 * movement flows from the knitting element info under the cursor into the mouse-over state and
 * tooltip models, and the color key they report selects which yarn element is highlighted. The
 * yarn properties and explorer module commands read that hover state, so they only act on what is
 * currently under the cursor. Row ids coming from other views are turned into row indexes before
 * they reach the native renderer.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.Dialogs.YarnElement.YarnElementProperties;
using Phx.Components.UI.Dialogs.YarnElement.YarnTextureProperties;
using Phx.Components.UI.Dialogs.YarnElement.YarnTypeProperties;
using Phx.Components.UI.FabricView.ViewModels.Modules;
using Phx.Components.UI.RasterViews.ViewModels.ToolTips;
using Phx.Components.UI.VmControls.Common.MouseOverStateData;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;
using Phx.Components.ViewModelFactory.Option.ViewOption.Fabric;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnToColorAssignmentRef;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

namespace Phx.Components.UI.FabricView.ViewModels;

/// <summary>
/// Acts as its own mouse-over data source, so the mouse-over model reads the state and the racking
/// flag from this instance.
/// </summary>
public class FabricViewViewModel : SinglePatternFabricViewViewModel, IMouseOverStateDataDataSource
{
	/// <summary>
	/// Backing field for HighlightedYarnElementViewModel. Assign it through the property so the old
	/// element loses its mouse-over highlight and the new one gains it.
	/// </summary>
	private IYarnElementViewModel? highlightedYarnElementViewModel;

	public UpdateService UpdateService { get; }

	public OptionViewModel OptionViewModel { get; }

	public DropHandler DropHandler { get; }

	public ActionRibbonCommand ShowTooltipNeedleDataCommand { get; }

	public ActionRibbonCommand ShowTooltipNeedleDataKePreviewCommand { get; }

	public ActionRibbonCommand OpenYarnPropertiesCommand { get; }

	public ActionRibbonCommand ResetUserViewSettingsCommand { get; }

	public ActionRibbonCommand RestoreUserViewSettingsCommand { get; }

	public ActionRibbonCommand SaveUserViewSettingsCommand { get; }

	public ActionRibbonCommand ShowModuleInKnitExplorerCommand { get; }

	public ActionRibbonCommand ShowKnitExplorerCommand { get; }

	public NeedleDataToolTipViewModel MouseOverToolTipViewModel { get; }

	public MouseOverStateDataViewModel MouseOverStateDataViewModel { get; }

	public IFabricViewOptionViewModel FabricViewOptionViewModel { get; }

	/// <summary>
	/// Racking is never offered to the mouse-over data for this view.
	/// </summary>
	bool IMouseOverStateDataDataSource.GetShowRacking()
	{
		return false;
	}

	/// <summary>
	/// Both working states and the interface StateData return the same state object, so the drawing
	/// and visual states cannot diverge here.
	/// </summary>
	public IStateDataBase DrawingWorkingState
	{
		get
		{
			return StateData;
		}
	}

	public IStateDataBase VisualWorkingState
	{
		get
		{
			return StateData;
		}
	}

	IStateDataBase IMouseOverStateDataDataSource.StateData => StateData;

	public FabricViewViewModel(ISinglePatternStateDataBase stateData, ISinglePatternDataViewModel singlePatternDataViewModel, IFabricViewOptionViewModel fabricViewOptionViewModel)
		: base(stateData, singlePatternDataViewModel)
	{
		// FabricViewOptionViewModel must be set and OptionViewModel built before
		// UpdateService.Init below, because Init reads the display parameter from OptionViewModel.
		FabricViewOptionViewModel = fabricViewOptionViewModel;
		OptionViewModel = new OptionViewModel(this, fabricViewOptionViewModel);
		DropHandler = new DropHandler(this);
		UpdateService = new UpdateService(this);
		// Expanded design model projects switch the view into design mode before the native view
		// is created. (other version: no such project kind here)
		if (false /* base.StateData.PatternProject.ProjectKind == PatternProjectKind.ExpandedDesignModel */)
		{
			IsCpsDesignMode = true;
		}
		FabricViewCpp = DependencyInjectionFactory.GetInstance<ISinglePatternFabricViewCpp>();
		// When no native view can be resolved, the constructor shows an error and returns. The
		// update service initialisation, the mouse-over models and every command property after
		// this point then stay unset.
		if (FabricViewCpp == null)
		{
			MessageBox.Show("SinglePatternFabricViewCpp could not be created", "Dependency Injection Error", MessageBoxButton.OK);
			return;
		}
		UpdateService.Init(StateData, OptionViewModel.GetDisplayParameter());
		// The tooltip model is built on the mouse-over state model, and the option model can only
		// configure the tooltip once it exists, so these three lines must keep this order.
		MouseOverStateDataViewModel = new MouseOverStateDataViewModel(this);
		MouseOverToolTipViewModel = new NeedleDataToolTipViewModel(MouseOverStateDataViewModel);
		OptionViewModel.SetToolTipConfiguration(MouseOverToolTipViewModel);
		// Enabled only while the hovered knitting element maps to a module the explorer can show;
		// see OnShowModuleInKnitExplorerCanExecute.
		ActionRibbonCommand showModuleInKnitExplorerCommand = new ActionRibbonCommand(OnShowModuleInKnitExplorerExecute, OnShowModuleInKnitExplorerCanExecute, true)
		{
			LabelTranslationKey = "SymbolView_ContextMenu_ShowKeInKnitExplorer",
			ImageSourceSmallKey = "KnittingElementExplorerIcon"
		};
		ShowModuleInKnitExplorerCommand = showModuleInKnitExplorerCommand;
		ActionRibbonCommand showKnitExplorerCommand = new ActionRibbonCommand(OnShowKnitExplorerCommandExecute)
		{
			LabelTranslationKey = "KnitExplorStartRibbonCommand",
			ImageSourceSmallKey = "KnitExplorerApplication16"
		};
		ShowKnitExplorerCommand = showKnitExplorerCommand;
		ActionRibbonCommand resetUserViewSettingsCommand = new ActionRibbonCommand(OnResetUserViewSettingsCommandExecute)
		{
			LabelTranslationKey = "RasterView_Display_ResetDefaultSetting"
		};
		ResetUserViewSettingsCommand = resetUserViewSettingsCommand;
		ActionRibbonCommand restoreUserViewSettingsCommand = new ActionRibbonCommand(OnRestoreUserViewSettingsCommandExecute)
		{
			LabelTranslationKey = "RasterView_Display_RestoreDefaultSetting"
		};
		RestoreUserViewSettingsCommand = restoreUserViewSettingsCommand;
		ActionRibbonCommand saveUserViewSettingsCommand = new ActionRibbonCommand(OnSaveUserViewSettingsCommandExecute)
		{
			LabelTranslationKey = "RasterView_Display_SaveAsDefaultSetting"
		};
		SaveUserViewSettingsCommand = saveUserViewSettingsCommand;
		// The hotkey is looked up in the hotkey configuration under the needle data tooltip
		// action.
		ActionRibbonCommand showTooltipNeedleDataCommand = new ActionRibbonCommand(OnShowTooltipNeedleDataExecute)
		{
			LabelTranslationKey = "SymbolView_ContextMenu_NeedleAreaShowNdTooltip",
			HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.FvShowToolTipNeedleData, typeof(IHotkeyConfigurationYcView))
		};
		ShowTooltipNeedleDataCommand = showTooltipNeedleDataCommand;
		ActionRibbonCommand showTooltipNeedleDataKePreviewCommand = new ActionRibbonCommand(OnShowTooltipNeedleDataKePreviewExecute)
		{
			LabelTranslationKey = "SymbolView_ContextMenu_NeedleAreaShowNdTooltipWithKePreview"
		};
		ShowTooltipNeedleDataKePreviewCommand = showTooltipNeedleDataKePreviewCommand;
		// Enabled only while a yarn element is highlighted under the cursor.
		ActionRibbonCommand actionRibbonCommand = new ActionRibbonCommand(OnOpenYarnPropertiesCommandExecute, OnOpenYarnPropertiesCommandCanExecute, true)
		{
			LabelTranslationKey = "FabricView_OpenYarnPropertiesCommand"
		};
		OpenYarnPropertiesCommand = actionRibbonCommand;
	}

	public override bool HandleHotKey(KeyEventArgs e)
	{
		switch (HotkeyConfiguration.GetHotKeyAction(this, e))
		{
		// (other version: ToolTipConfigurationType holds no Ndrs, NdrsYarns or Ke)
		// case HotkeyActions.FvShowToolTipNeedleData:
			// SetToolTip(ToolTipConfigurationType.Ndrs);
			// return true;
		// case HotkeyActions.FvShowToolTipNeedleDataAndYarns:
			// SetToolTip(ToolTipConfigurationType.NdrsYarns);
			// return true;
		// case HotkeyActions.FvShowToolTipNeedleDataAndKe:
			// SetToolTip(ToolTipConfigurationType.Ke);
			// return true;
		default:
			return base.HandleHotKey(e);
		}
	}

	public override void DirectXIsStarted()
	{
		// The update service is told that the view is ready before the base start-up runs.
		UpdateService.FabricViewIsReady();
		base.DirectXIsStarted();
	}

	public override void Cleanup()
	{
		// Clearing the highlight first removes the mouse-over highlight from the last hovered yarn
		// element before the option and update services are torn down.
		HighlightedYarnElementViewModel = null;
		OptionViewModel.Cleanup();
		UpdateService.Cleanup();
		base.Cleanup();
	}

	public IYarnElementViewModel? HighlightedYarnElementViewModel
	{
		get
		{
			return highlightedYarnElementViewModel;
		}
		set
		{
			// Compares references, so assigning the element that is already highlighted neither
			// toggles highlight flags nor raises a change notification.
			if (HighlightedYarnElementViewModel == value)
			{
				return;
			}
			// The null-conditional calls let the highlight move from nothing to an element, from
			// an element to nothing, or between two elements.
			highlightedYarnElementViewModel?.SetHighlightMouseOver(value: false);
			highlightedYarnElementViewModel = value;
			highlightedYarnElementViewModel?.SetHighlightMouseOver(value: true);
			OnAutoPropertyChanged("HighlightedYarnElementViewModel");
		}
	}

	public override void SaveOptions()
	{
	}

	public override void CenterView(uint rowId, int columnIndex)
	{
		// Row ids are turned into the row index the native view expects, and an id not found in
		// the state data leaves the view unchanged. After centering, both the transformation and
		// the rendered content are invalidated so the new position is redrawn.
		IRowData rowByUid = base.StateData.GetRowByUid(rowId);
		if (rowByUid != null)
		{
			FabricViewCpp.CenterView(rowByUid.RowIndex, columnIndex);
			TransformationHandler.InvalidateAll();
			DirectXWrapper.InvalidateAll();
		}
	}

	public override void SyncMousePosition(int columnIndex, uint rowId)
	{
		// Mirrors a cursor position from another view. It uses the same id-to-index lookup as
		// CenterView, but only the cursor layer is invalidated because just the highlighted stitch
		// moves.
		IRowData rowByUid = base.StateData.GetRowByUid(rowId);
		if (rowByUid != null)
		{
			FabricViewCpp.HighlightStitch(rowByUid.RowIndex, columnIndex);
			DirectXWrapper.InvalidateCursor();
		}
	}

	public override bool GetMouseOverStatePosition(out int columnIndex, out uint rowId)
	{
		// A knitting element index of zero or less means nothing is hovered, and a row index with
		// no matching row also fails; on failure both outputs are zero. Example: KeIndex 3 at row
		// index 10, column 4 yields the id of row 10 and column 4.
		if (KnittingElementInfo.KeIndex > 0)
		{
			IRowData rowByIndex = base.StateData.GetRowByIndex(KnittingElementInfo.Position_Row);
			if (rowByIndex != null)
			{
				rowId = rowByIndex.RowId;
				columnIndex = KnittingElementInfo.Position_Column;
				return true;
			}
		}
		rowId = 0u;
		columnIndex = 0;
		return false;
	}

	internal override void UpdateMouseOverState()
	{
		// Position takes the column first, then the row.
		Position<int> position = new Position<int>(KnittingElementInfo.Position_Column, KnittingElementInfo.Position_Row);
		MouseOverStateDataViewModel.UpdateAfterMouseMoveYPosition(position, Key16.Empty);
		MouseOverToolTipViewModel.UpdateAfterMouseMoveYPosition(position);
		// After the mouse-over model is updated, its color display key picks the yarn element to
		// highlight, taken from the first yarn-to-color assignment item with an equal key. If no
		// item matches, the null-conditional yields null and the highlight is cleared, the same as
		// for an empty key.
		if (!MouseOverStateDataViewModel.ColorDisplayKey.Equals(Key16.Empty))
		{
			HighlightedYarnElementViewModel = PatternProjectDataViewModel.TableYarnToColorAssignmentViewModel.Items.FirstOrDefault((ITableItemYarnToColorAssignmentViewModel itm) => itm.Key.Equals(MouseOverStateDataViewModel.ColorDisplayKey))?.YarnElementViewModel;
		}
		else
		{
			HighlightedYarnElementViewModel = null;
		}
	}

	protected override DirectXWrapperBase GetDirectXWrapper()
	{
		// The native view renders into a writeable bitmap wrapper bound to this view model.
		return new DirectXWrapperWriteableBitmap(this);
	}

	private void SetToolTip(ToolTipConfigurationType type)
	{
		ISymbolViewToolTipOptionViewModel symbolViewToolTipOptionViewModel = OptionViewModel.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel;
		if (symbolViewToolTipOptionViewModel.IsSymbolViewToolTipActive)
		{
			if (symbolViewToolTipOptionViewModel.CurrentConfigurationType != type)
			{
				symbolViewToolTipOptionViewModel.CurrentConfigurationType = type;
			}
			else
			{
				symbolViewToolTipOptionViewModel.IsSymbolViewToolTipActive = false;
			}
		}
		else
		{
			symbolViewToolTipOptionViewModel.CurrentConfigurationType = type;
			symbolViewToolTipOptionViewModel.IsSymbolViewToolTipActive = true;
		}
	}

	/// <summary>
	/// The defaults slot depends on the state kind and the project kind. Expanded states use the
	/// expanded slot, or the expanded-design slot for expanded design model projects, and all other
	/// states use the technic slot. Restore and reset below pick the slot the same way.
	/// </summary>
	private void OnSaveUserViewSettingsCommandExecute()
	{
		if (base.StateData.StateKind == StateKind.Expanded)
		{
			if (false /* PatternProjectDataViewModel.ProjectKind == PatternProjectKind.ExpandedDesignModel (other version) */)
			{
				OptionViewModel.OptionManagementViewModel.DefaultViewSettingsViewModel.SetFabricViewExpandedOptionDesignDefault(FabricViewOptionViewModel);
			}
			else
			{
				OptionViewModel.OptionManagementViewModel.DefaultViewSettingsViewModel.SetFabricViewExpandedOptionDefault(FabricViewOptionViewModel);
			}
		}
		else
		{
			OptionViewModel.OptionManagementViewModel.DefaultViewSettingsViewModel.SetFabricViewTechnicOptionDefault(FabricViewOptionViewModel);
		}
	}

	/// <summary>
	/// Decides whether OpenYarnPropertiesCommand is enabled; the parameter is ignored.
	/// </summary>
	private bool OnOpenYarnPropertiesCommandCanExecute(object obj)
	{
		if (HighlightedYarnElementViewModel != null)
		{
			return true;
		}
		return false;
	}

	private void OnOpenYarnPropertiesCommandExecute()
	{
		// Checked again because the highlight can change between the enable check and execution.
		if (HighlightedYarnElementViewModel == null)
		{
			return;
		}
		IApplicationService instance = DependencyInjectionFactory.GetInstance<IApplicationService>();
		// The carrier type is tested before the yarn type and texture types, so an element
		// implementing several of these interfaces opens the carrier dialog, and an element
		// matching none of them opens nothing.
		if (!(HighlightedYarnElementViewModel is IYarnCarrierViewModel carrierViewModel))
		{
			if (!(HighlightedYarnElementViewModel is IYarnTypeViewModel typeViewModel))
			{
				if (HighlightedYarnElementViewModel is IYarnTextureViewModel textureViewModel)
				{
					((IMultipleDialogServiceBase<IYarnTexturePropertiesDialog, IYarnTextureViewModel>)instance.DialogContainerService.YarnTexturePropertiesDialogService).OpenDialog(textureViewModel);
				}
			}
			else
			{
				((IMultipleDialogServiceBase<IYarnTypePropertiesDialog, IYarnTypeViewModel>)instance.DialogContainerService.YarnTypePropertiesDialogService).OpenDialog(typeViewModel);
			}
		}
		else
		{
			((IMultipleDialogServiceBase<IYarnCompositionPropertiesDialog, IYarnCarrierViewModel>)instance.DialogContainerService.YarnCarrierPropertiesDialogService).OpenDialog(carrierViewModel);
		}
	}

	private void OnShowTooltipNeedleDataKePreviewExecute()
	{
		// Flips the knitting element preview flag whether or not the tooltip itself is active.
		OptionViewModel.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsKnittingElementPreviewActive = !OptionViewModel.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsKnittingElementPreviewActive;
	}

	private void OnShowTooltipNeedleDataExecute()
	{
		// Toggles tooltip visibility without changing the tooltip configuration type.
		OptionViewModel.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsSymbolViewToolTipActive = !OptionViewModel.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsSymbolViewToolTipActive;
	}

	private void OnRestoreUserViewSettingsCommandExecute()
	{
		if (base.StateData.StateKind == StateKind.Expanded)
		{
			if (false /* PatternProjectDataViewModel.ProjectKind == PatternProjectKind.ExpandedDesignModel (other version) */)
			{
				OptionViewModel.OptionManagementViewModel.DefaultViewSettingsViewModel.UseFabricViewExpandedOptionDesignDefault(FabricViewOptionViewModel);
			}
			else
			{
				OptionViewModel.OptionManagementViewModel.DefaultViewSettingsViewModel.UseFabricViewExpandedOptionDefault(FabricViewOptionViewModel);
			}
		}
		else
		{
			OptionViewModel.OptionManagementViewModel.DefaultViewSettingsViewModel.UseFabricViewTechnicOptionDefault(FabricViewOptionViewModel);
		}
	}

	private void OnResetUserViewSettingsCommandExecute()
	{
		if (base.StateData.StateKind == StateKind.Expanded)
		{
			if (false /* PatternProjectDataViewModel.ProjectKind == PatternProjectKind.ExpandedDesignModel (other version) */)
			{
				OptionViewModel.OptionManagementViewModel.DefaultViewSettingsViewModel.ResetFabricViewExpandedOptionDesignDefault(FabricViewOptionViewModel);
			}
			else
			{
				OptionViewModel.OptionManagementViewModel.DefaultViewSettingsViewModel.ResetFabricViewExpandedOptionDefault(FabricViewOptionViewModel);
			}
		}
		else
		{
			OptionViewModel.OptionManagementViewModel.DefaultViewSettingsViewModel.ResetFabricViewTechnicOptionDefault(FabricViewOptionViewModel);
		}
	}

	private bool OnShowModuleInKnitExplorerCanExecute(object obj)
	{
		KeKey16 knittingElementKey = MouseOverStateDataViewModel.KnittingElementKey;
		// Enabled only when the hovered knitting element has a non-empty key and resolves to a
		// local module. That module must also either come from the database or have a knitting
		// action item in the repository; modules meeting neither test are not offered.
		if (knittingElementKey.Key != KeKey16.Empty.Key && PatternProjectDataViewModel.ModuleCollectionViewModel.GetModuleLocalViewModel(knittingElementKey) is IModuleLocalViewModel moduleLocalViewModel)
		{
			if (moduleLocalViewModel.MetaDataViewModel.IsFromDb)
			{
				return true;
			}
			return PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(moduleLocalViewModel.Id) != null;
		}
		return false;
	}

	/// <summary>
	/// Only expanded design model projects open the explorer in their own mode. Every other project
	/// kind opens it as Pattern.
	/// </summary>
	private void OnShowKnitExplorerCommandExecute()
	{
		if (false /* PatternProjectDataViewModel.ProjectKind == PatternProjectKind.ExpandedDesignModel (other version) */)
		{
			// ProcessStarter.OpenKeExplorer(PatternProjectKind.ExpandedDesignModel.ToString());
		}
		else
		{
			// PatternProjectKind.Technical (other version): the explorer opens a kind it cannot parse as Pattern
			ProcessStarter.OpenKeExplorer(PatternProjectKind.Pattern.ToString());
		}
	}

	private void OnShowModuleInKnitExplorerExecute()
	{
		KeKey16 knittingElementKey = MouseOverStateDataViewModel.KnittingElementKey;
		// Repeats the can-execute checks, so an outdated enable state cannot open the explorer for
		// an unknown or unlisted module.
		if (knittingElementKey.Key == KeKey16.Empty.Key || !(PatternProjectDataViewModel.ModuleCollectionViewModel.GetModuleLocalViewModel(knittingElementKey) is IModuleLocalViewModel moduleLocalViewModel))
		{
			return;
		}
		if (!moduleLocalViewModel.MetaDataViewModel.IsFromDb && PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(moduleLocalViewModel.Id) == null)
		{
			return;
		}
		// Starts the explorer with the project's own kind, unlike ShowKnitExplorerCommand. The
		// module selection is then sent through the inter-process data and is skipped when that is
		// null.
		ProcessStarter.OpenKeExplorer(PatternProjectDataViewModel.PatternProjectData.ProjectKind.ToString());
		base.InterProcessData?.SetSelectionInKnitExplorer(moduleLocalViewModel.Id);
	}
}
