/*
 * Provides the drawing view model's needle-column context commands and their can-execute checks.
 * These set the needle bed center, insert empty needles or KW needle pairs, and delete or
 * duplicate them at the actioned column or across selected columns. Most checks take the column
 * from the current actioned mouse position and require StateData plus a column inside
 * 0..NrOfNeedles-1. Some command properties cache their ActionRibbonCommand in a backing field on
 * first get, while the insert and duplicate properties build a new one on every get. The file also
 * toggles symbol-view tooltip options, opens a module arrangement for editing, registers an opened
 * module's drawing attribute in GlobalStatus, and pushes the selection bounding rectangle to the
 * needle data tooltip.
 */
using System;
using System.Linq;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Phx.Components;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Commands;
using Phx.Components.UI.VmControls.Common.MouseOverStateData;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

namespace Phx.Components.UI.RasterViews.ViewModels;

public abstract partial class DrawingViewViewModelBase : RasterViewViewModel, IMouseOverStateDataDataSource
{
	/// <summary>
	/// Returns false without opening anything in three cases: the key is 0, no arrangement exists
	/// for the key, or the arrangement is hidden CPS and the user lacks the navigation right.
	/// Otherwise it asks the module arrangement service to open the view and returns true, so
	/// callers can tell whether a view was opened.
	/// </summary>
	protected bool OpenLocalModuleArrangementForEditing(Key16 keKey, ushort? offsetY = null, ushort? offsetX = null)
	{
		// A key value of 0 is treated as "no module arrangement", so the collection lookup is
		// skipped.
		if (keKey.Key == 0)
		{
			return false;
		}

		var moduleArrangement = PatternProjectData.ModuleArrangementCollection.GetModuleArrangement(keKey);
		if (moduleArrangement == null)
		{
			return false;
		}

		// Hidden-CPS arrangements open only when AccessSecurity grants
		// NavigateCPSOnlyModulesOnLocalPattern.
		if (moduleArrangement.MetaData.IsHiddenCps && !AccessSecurity.IsRightGranted(SecurityRights.NavigateCPSOnlyModulesOnLocalPattern))
		{
			return false;
		}

		Position<ushort>? offset = null;
		// An offset is passed only when both coordinates are given; with just one of them the view
		// opens without an offset. Position takes X first, although the method's parameters list Y
		// first.
		if (offsetX.HasValue && offsetY.HasValue)
		{
			offset = new Position<ushort>(offsetX.Value, offsetY.Value);
		}

		ApplicationService.ModuleArrangementService.OpenViewForModuleArrangementElement(PatternProjectData, keKey, offset);
		return true;
	}

	/// <summary>
	/// Reads the KE key and row counts at the actioned position of VisualWorkingState. It returns
	/// (KeKey16.Empty, 0, 0) when either validated coordinate is negative or there is no working
	/// state.
	/// </summary>
	private (KeKey16 KeKey, ushort NrOfRowsStateWithoutFormStates, ushort NrOfRowStatesWithoutFormStates) GetKnittingElementNeedleDataFromCurrentActionedPositionOfStateOrPendingFormState()
	{
		var stateData = VisualWorkingState;
		if (CurrentActionedMousePositionInStateRowColumIndex_Validated.X >= 0 && CurrentActionedMousePositionInStateRowColumIndex_Validated.Y >= 0 && stateData != null)
		{
			return GetKnittingElementNeedleDataAtPosition(stateData, CurrentActionedMousePositionInStateRowColumIndex_Validated);
		}

		return (KeKey16.Empty, 0, 0);
	}

	private void OnShowTooltipControlDataExecute()
	{
		// Flips the control-data tooltip flag; the matching can-execute reports the new value back
		// to the checkable UI element.
		RasterViewOptionsViewModelBase.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsSymbolViewControlDataToolTipActive = !RasterViewOptionsViewModelBase.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsSymbolViewControlDataToolTipActive;
	}

	/// <summary>
	/// Can-execute also syncs check state: for an ICheckableCommandParameter it copies the current
	/// flag into IsChecked, marks it handled and enables the command. Any other parameter,
	/// including null, disables it.
	/// </summary>
	private bool OnShowTooltipControlDataCanExecute(object obj)
	{
		if (obj is ICheckableCommandParameter cb)
		{
			cb.IsChecked = RasterViewOptionsViewModelBase.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsSymbolViewControlDataToolTipActive;
			cb.Handled = true;
			return true;
		}

		return false;
	}

	private void OnShowTooltipNeedleDataExecute()
	{
		// Flips the needle-data tooltip flag, mirrored back by OnShowTooltipNeedleDataCanExecute.
		RasterViewOptionsViewModelBase.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsSymbolViewToolTipActive = !RasterViewOptionsViewModelBase.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsSymbolViewToolTipActive;
	}

	private bool OnShowTooltipNeedleDataCanExecute(object obj)
	{
		if (obj is ICheckableCommandParameter cb)
		{
			cb.IsChecked = RasterViewOptionsViewModelBase.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsSymbolViewToolTipActive;
			cb.Handled = true;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Reflects IsHitPointsBoundingRectInfoVisible into the checkable parameter using the same
	/// handled/enabled pattern as the tooltip toggles.
	/// </summary>
	private bool OnShowHitPointsBoundingRectInfoCommandCanExecute(object obj)
	{
		if (obj is ICheckableCommandParameter cb)
		{
			cb.IsChecked = IsHitPointsBoundingRectInfoVisible;
			cb.Handled = true;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Creates a drawing attribute that matches the opened module's type. It binds the attribute to
	/// the module's region host and module data, then stores it in GlobalStatus.DrawingAttributes
	/// under its attribute kind.
	/// </summary>
	private void SetGlobalStatus(IModuleLocalViewModel moduleLocalViewModel)
	{
		var moduleType = moduleLocalViewModel.ModuleType;
			
		if (false /* other version: moduleType is ModuleTypes.Form or ModuleTypes.PresserLock or ModuleTypes.MotifIntarsia
			or ModuleTypes.Picture or ModuleTypes.Icon or ModuleTypes.Graphic (no such module types here) */)
		{
			var attributeFormNeedleData = DependencyInjectionFactory.GetInstance<IDrawingAttributeFormNeedleData>();
			attributeFormNeedleData.ModuleRegionHost = moduleLocalViewModel.ModuleRegionHost;
			// Shape flags are checked against the union of the opened module's active form flags and
			// the attribute's own flags.
			attributeFormNeedleData.CheckAndSetShapeFlags(moduleLocalViewModel.ModuleData.MetaData.ActiveFormFlags | attributeFormNeedleData.FormFlags, moduleLocalViewModel.ModuleType);
			attributeFormNeedleData.ModuleRegionHost.Module = moduleLocalViewModel.ModuleData;
			attributeFormNeedleData.ModuleRegionHost.CheckAndSetActiveRegion();
				
			GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.ShapeAttribute, out var GS_DrawingAttribute);
			if (!attributeFormNeedleData.Equals(GS_DrawingAttribute))
			{
				GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, attributeFormNeedleData);
			}

			return;
		}
		// For jacquard modules the picture side starts as the first side the jacquard info allows,
		// or the type's default when the list is empty. This attribute is added without comparing
		// it to the one already stored.
		if (moduleType == ModuleTypes.JacquardElement)
		{
			var attributeJacquard = DependencyInjectionFactory.GetInstance<IDrawingAttributeJacquard>();
			attributeJacquard.ModuleRegionHost = moduleLocalViewModel.ModuleRegionHost;
			attributeJacquard.ModuleRegionHost.Module = moduleLocalViewModel.ModuleData;
			var possiblePictureSides = moduleLocalViewModel.ActiveRegionizedModuleViewModel.ModuleJacquardInfoViewModel.PossiblePictureSides;
			attributeJacquard.PictureSide = possiblePictureSides.FirstOrDefault();
			GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.Jacquard, attributeJacquard);

			return;
		}

		// All other module types get a knitting-element attribute whose region host is pointed at
		// the module's data.
		var attributeKnittingElement = DependencyInjectionFactory.GetInstance<IDrawingAttributeKnittingElement>();
		attributeKnittingElement.ModuleRegionHost = moduleLocalViewModel.ModuleRegionHost;
		attributeKnittingElement.ModuleRegionHost.Module = moduleLocalViewModel.ModuleData;

		// The new attribute is compared with the one stored under KnittingElement and is added
		// only when they differ.
		GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.KnittingElement, out var Gs_DrawingAttribute);
		if (!attributeKnittingElement.Equals(Gs_DrawingAttribute))
		{
			GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.KnittingElement, attributeKnittingElement);
		}
	}

	/// <summary>
	/// Same check-state sync as the other toggles, driven by
	/// IsControlDataKnittingElementPreviewActive.
	/// </summary>
	protected bool OnShowTooltipControlDataKePreviewCanExecute(object obj)
	{
		if (obj is ICheckableCommandParameter cb && true /* other version: StateData?.StateKind != StateKind.PendingFormState (no such state kind here) */)
		{
			cb.IsChecked = RasterViewOptionsViewModelBase.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsControlDataKnittingElementPreviewActive;
			cb.Handled = true;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Same check-state sync, driven by IsKnittingElementPreviewActive.
	/// </summary>
	protected bool OnShowTooltipNeedleDataKePreviewCanExecute(object obj)
	{
		if (obj is ICheckableCommandParameter cb && true /* other version: StateData?.StateKind != StateKind.PendingFormState (no such state kind here) */)
		{
			cb.IsChecked = RasterViewOptionsViewModelBase.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsKnittingElementPreviewActive;
			cb.Handled = true;
			return true;
		}

		return false;
	}

	#region SetNeedleBedCenterCommands

	public bool IsColumnZeroNeedleBedCenter { get; set; }

	/// <summary>
	/// Gets the command to set the needle bed center to the column at the current mouse position.
	/// </summary>
	public ActionRibbonCommand SetNeedleBedCenterCommand
	{
		get
		{
			// Built once and cached in setNeedleBedCenterCommand, so every binding shares one
			// instance and its can-execute.
			if (this.setNeedleBedCenterCommand ==  null)
			{
				void ExecuteCommand()
				{
					// The column index is zero-based, and one is added before it goes to
					// SetNeedleBedCenter; column 0 is passed as 1. The default-center command
					// below passes values on the same scale.
					var needleColumnIndex = this.CurrentActionedMousePositionInStateRowColumIndex_Validated.X + 1;
					ApplicationService.StateDataService.SetNeedleBedCenter(this.StateDataBaseViewModel, needleColumnIndex);
				}

				bool CanExecuteCommand(object o)
				{
					// Can-execute uses the not-validated position and enables only for columns
					// 0..NrOfNeedles-1, while execute reads the validated position.
					var posCol = this.CurrentActionedMousePositionInStateRowColumIndex_NotValidated.X;
					if (this.StateData == null || posCol < 0 || posCol >= this.StateData.NrOfNeedles)
					{
						return false;
					}

					return true;
				}

				this.setNeedleBedCenterCommand = new ActionRibbonCommand(ExecuteCommand, CanExecuteCommand)
				{
					ImageSourceSmallKey = "NeedleBedCenter16",
					LabelTranslationKey = "SetNBCenterContextColumnBar",
				};
			}
			return this.setNeedleBedCenterCommand;
		}
	}

	/// <summary>
	/// Gets the command to define the default (center) needle bed center for given state or form element.
	/// </summary>
	public ActionRibbonCommand SetDefaultNeedleBedNumerationCommand
	{
		get
		{
			if (this.setDefaultNeedleBedNumerationCommand == null)
			{
				void ExecuteCommand()
				{
					// Picks the middle needle by halving NrOfNeedles and rounding away from zero.
					// For example, 9 needles gives 4.5, which rounds to 5, and 10 needles gives 5.
					var needleColumnIndex = (int)Math.Round(this.StateData.NrOfNeedles / 2d, MidpointRounding.AwayFromZero);
					ApplicationService.StateDataService.SetNeedleBedCenter(this.StateDataBaseViewModel, needleColumnIndex);
				}

				// Cached like the command above, but created without a can-execute delegate.
				this.setDefaultNeedleBedNumerationCommand
					= new ActionRibbonCommand(ExecuteCommand)
						  {
							  ImageSourceSmallKey = "DeleteNeedleBedCenter16",
							  LabelTranslationKey = "SetNBCenterContextColumnBarDefault"
						  };
			}

			return this.setDefaultNeedleBedNumerationCommand;
		}
	}
	#endregion

	#region Insert Empty Needle Commands

	public ActionRibbonCommand InsertEmptyNeedleToLeftCommand
	{
		get
		{
			// A new command is created on every get. The left command passes true to both its
			// execute and can-execute, and the right command passes false.
			return new ActionRibbonCommand(() => this.InsertEmptyNeedleToCommandExecute(true), (o) => this.InsertEmptyNeedleToCommandCanExecute(true))
				       {
					       LabelTranslationKey = "SymbolView_ContextMenu_NeedleBarInsertEmptyColumnLeft",
				       };
		}
	}

	public ActionRibbonCommand InsertEmptyNeedleToRightCommand
	{
		get
		{
			return new ActionRibbonCommand(() => this.InsertEmptyNeedleToCommandExecute(false), (o) => this.InsertEmptyNeedleToCommandCanExecute(false))
				       {
					       LabelTranslationKey = "SymbolView_ContextMenu_NeedleBarInsertEmptyColumnRight"
				       };
		}
	}

	public ActionRibbonCommand InsertEmptyKwNeedlePairToLeftCommand
	{
		get
		{
			// The KW needle pair variants go through InsertEmptyKwNeedlePairToCommandCanExecute,
			// which first asks CanChangeStateSizeKw.
			return new ActionRibbonCommand(() => this.InsertEmptyKwNeedlePairToCommandExecute(true), (o) => this.InsertEmptyKwNeedlePairToCommandCanExecute(true))
				       {
					       LabelTranslationKey = "SymbolView_ContextMenu_NeedleBarInsertEmptyKwNeedlePairLeft",
				       };
		}
	}

	public ActionRibbonCommand InsertEmptyKwNeedlePairToRightCommand
	{
		get
		{
			return new ActionRibbonCommand(() => this.InsertEmptyKwNeedlePairToCommandExecute(false), (o) => this.InsertEmptyKwNeedlePairToCommandCanExecute(false))
				       {
					       LabelTranslationKey = "SymbolView_ContextMenu_NeedleBarInsertEmptyKwNeedlePairRight"
				       };
		}
	}

	#endregion

	#region Delete Needle Commands

	public ActionRibbonCommand DeleteColumnCommand
	{
		get
		{
			// Created on first access and reused afterwards; enabling is decided by
			// NeedleRemoveCommandCanExecute.
			if (this.deleteColumnCommand == null)
			{
				this.deleteColumnCommand = new ActionRibbonCommand(NeedleRemoveCommandExecute, NeedleRemoveCommandCanExecute)
					                           {
						                           LabelTranslationKey = "RasterView_MenuItem_NeedleBarRemoveColumn",
						                           ImageSourceSmallKey = "Delete16"
					                           };
			}

			return this.deleteColumnCommand;
		}
	}

	public ActionRibbonCommand DeleteKwNeedlePairCommand
	{
		get
		{
			// Cached like DeleteColumnCommand; DeleteKwNeedlePairCommandCanExecute adds the KW
			// size gate.
			if (this.deleteKwNeedlePairCommand == null)
			{
				this.deleteKwNeedlePairCommand = new ActionRibbonCommand(DeleteKwNeedlePairCommandExecute, DeleteKwNeedlePairCommandCanExecute)
					                           {
						                           LabelTranslationKey = "RasterView_MenuItem_NeedleBarRemoveKwNeedlePair",
						                           ImageSourceSmallKey = "Delete16"
					                           };
			}

			return this.deleteKwNeedlePairCommand;
		}
	}

	public ActionRibbonCommand DeleteSelectedColumnsCommand
	{
		get
		{
			// The hotkey comes from the drawing-view hotkey configuration under the DeleteColumn
			// action.
			if (this.deleteSelectedColumnsCommand == null)
			{
				this.deleteSelectedColumnsCommand = new ActionRibbonCommand(SelectedNeedlesRemoveCommandExecute, SelectedNeedlesRemoveCommandCanExecute)
					                                    {
						                                    LabelTranslationKey = "RasterView_MenuItem_NeedleBarRemoveColumnSelection",
						                                    ImageSourceSmallKey = "Delete16",
						                                    HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DeleteColumn, typeof(IHotkeyConfigurationDrawingView))
					                                    };
			}
			return this.deleteSelectedColumnsCommand;
		}
	}

	public ActionRibbonCommand DeleteSelectedKwNeedlePairsCommand
	{
		get
		{
			if (this.deleteSelectedKwNeedlePairsCommand == null)
			{
				// Looks up its hotkey under the same DeleteColumn action as
				// DeleteSelectedColumnsCommand.
				this.deleteSelectedKwNeedlePairsCommand = new ActionRibbonCommand(DeleteSelectedKwNeedlePairsCommandExecute, DeleteSelectedKwNeedlePairsCommandCanExecute)
					                                    {
						                                    LabelTranslationKey = "RasterView_MenuItem_NeedleBarRemoveKwNeedlePairSelection",
						                                    ImageSourceSmallKey = "Delete16",
						                                    HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DeleteColumn, typeof(IHotkeyConfigurationDrawingView))
					                                    };
			}
			return this.deleteSelectedKwNeedlePairsCommand;
		}
	}
	#endregion

	#region Duplicate Needle Commands
	public ActionRibbonCommand DuplicateNeedleCommand
	{
		get
		{
			// Like the insert commands, the duplicate commands are built anew on each property
			// read.
			return new ActionRibbonCommand(DuplicateNeedleCommandExecute, DuplicateNeedleCommandCanExecute)
				       {
					       LabelTranslationKey = "SymbolView_ContextMenu_NeedleBarDuplicateNeedle",
				       };
		}
	}

	public ActionRibbonCommand DuplicateKwNeedlePairCommand
	{
		get
		{
			return new ActionRibbonCommand(DuplicateKwNeedlePairCommandExecute, DuplicateKwNeedlePairCommandCanExecute)
				       {
					       LabelTranslationKey = "SymbolView_ContextMenu_NeedleBarDuplicateKwNeedlePair",
				       };
		}
	}

	public ActionRibbonCommand DuplicateNeedleSelectionCommand
	{
		get
		{

			return new ActionRibbonCommand(DuplicateNeedleSelectionCommandExecute, DuplicateNeedleSelectionCommandCanExecute)
				       {
					       LabelTranslationKey = "SymbolView_ContextMenu_NeedleBarDuplicateSelection",
				       };
		}
	}

	public ActionRibbonCommand DuplicateKwNeedlePairSelectionCommand
	{
		get
		{
			return new ActionRibbonCommand(DuplicateKwNeedlePairSelectionCommandExecute, DuplicateKwNeedlePairSelectionCommandCanExecute)
				       {
					       LabelTranslationKey = "SymbolView_ContextMenu_NeedleBarDuplicateSelectionKwNeedlePair",
				       };
		}
	}
	#endregion

	/// <summary>
	/// Asks the selection bounding-rect service for the extent of the state's selection. It
	/// converts that into a WPF Rect for SelectionBoundingRectNdArea and then hands the rect to the
	/// needle data tooltip when one exists.
	/// </summary>
	protected virtual void SetSelectionBoundingRectNdArea()
	{
		var selectionBoundingRect = SelectionBoundingRectBusiness.GetBoundingRectOfSelectionInState(StateData);

		SelectionBoundingRectNdArea = new Rect(new Point(selectionBoundingRect.X, selectionBoundingRect.Y), new Size(selectionBoundingRect.Width, selectionBoundingRect.Height));
		NeedleDataToolTipViewModel?.SetSelectionArea(SelectionBoundingRectNdArea);
	}

	/// <summary>
	/// Resolved through the dependency injection factory on every access rather than held in a
	/// field.
	/// </summary>
	protected ISelectionBoundingRect SelectionBoundingRectBusiness => DependencyInjectionFactory.GetInstance<ISelectionBoundingRect>();


	public Rect SelectionBoundingRectNdArea
	{
		get => this.selectionBoundingRectNdArea;

		set
		{
			// Skips the change notification when the rectangle is equal to the stored one, so
			// bindings refresh only on real changes.
			if (this.selectionBoundingRectNdArea == value) return;
			this.selectionBoundingRectNdArea = value;
			OnAutoPropertyChanged();
		}
	}

	/// <summary>
	/// Enabled only when StateData exists and the actioned column lies in 0..NrOfNeedles-1. With
	/// 100 needles, column 99 passes while 100 and -1 fail.
	/// </summary>
	protected virtual bool DuplicateNeedleCommandCanExecute(object o)
	{
		var posCol = this.CurrentActionedMousePositionInStateRowColumIndex_NotValidated.X;
		if (StateData == null || posCol < 0 || posCol >= StateData.NrOfNeedles)
		{
			return false;
		}

		return true;
	}


	/// <summary>
	/// The KW size gate is checked first, so an override of CanChangeStateSizeKw that returns false
	/// disables the command whatever the mouse position is.
	/// </summary>
	protected virtual bool DuplicateKwNeedlePairCommandCanExecute(object o)
	{
		if (!CanChangeStateSizeKw())
		{
			return false;
		}

		var posCol = this.CurrentActionedMousePositionInStateRowColumIndex_NotValidated.X;
		if (StateData == null || posCol < 0 || posCol >= StateData.NrOfNeedles)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// In the base class it always returns true. Every KW needle pair can-execute in this file
	/// calls it first, so one override can turn off insert, duplicate and delete of KW pairs
	/// together.
	/// </summary>
	protected virtual bool CanChangeStateSizeKw()
	{
		return true;
	}

	/// <summary>
	/// Enabled when StateData exists and at least one column has IsColumnSelected set; the mouse
	/// position plays no part.
	/// </summary>
	protected virtual bool DuplicateNeedleSelectionCommandCanExecute(object o)
	{
		if (StateData == null)
		{
			return false;
		}

		if (!StateData.Columns.Where((column) => column.IsColumnSelected).ToArray().Any())
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Same selection rule as DuplicateNeedleSelectionCommandCanExecute, preceded by the KW size
	/// gate.
	/// </summary>
	protected virtual bool DuplicateKwNeedlePairSelectionCommandCanExecute(object o)
	{
		if (!CanChangeStateSizeKw())
		{
			return false;
		}

		if (StateData == null)
		{
			return false;
		}

		if (!StateData.Columns.Where((column) => column.IsColumnSelected).ToArray().Any())
		{
			return false;
		}

		return true;
	}

	#region Private methods (Can Execute)
	/// <summary>
	/// Same column range rule as the duplicate check, shared by the left and right insert commands.
	/// </summary>
	protected virtual bool InsertEmptyNeedleToCommandCanExecute(bool toLeft)
	{
		var posCol = this.CurrentActionedMousePositionInStateRowColumIndex_NotValidated.X;
		if (StateData == null || posCol < 0 || posCol >= StateData.NrOfNeedles)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Adds the KW size gate in front of the column range rule used for single-needle inserts.
	/// </summary>
	protected virtual bool InsertEmptyKwNeedlePairToCommandCanExecute(bool toLeft)
	{
		if (!CanChangeStateSizeKw())
		{
			return false;
		}

		var posCol = this.CurrentActionedMousePositionInStateRowColumIndex_NotValidated.X;
		if (StateData == null || posCol < 0 || posCol >= StateData.NrOfNeedles)
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Needs StateData, then leaves the decision to CanRemoveColumnOfCurrentMousePosition.
	/// </summary>
	private bool NeedleRemoveCommandCanExecute(object o)
	{
		if (this.StateData == null)
		{
			return false;
		}

		var kind = this.StateData.StateKind;
		if (false /* other version: kind == StateKind.FormState || kind == StateKind.ComplexFormState (no such state kinds here) */)
		{
			return false;
		}

		return this.CanRemoveColumnOfCurrentMousePosition();
	}

	/// <summary>
	/// Applies the KW size gate, then the same StateData and column-removal checks as
	/// NeedleRemoveCommandCanExecute.
	/// </summary>
	private bool DeleteKwNeedlePairCommandCanExecute(object o)
	{
		if (!CanChangeStateSizeKw())
		{
			return false;
		}

		if (this.StateData == null)
		{
			return false;
		}

		var kind = this.StateData.StateKind;
		if (false /* other version: kind == StateKind.FormState || kind == StateKind.ComplexFormState (no such state kinds here) */)
		{
			return false;
		}

		return this.CanRemoveColumnOfCurrentMousePosition();
	}

	/// <summary>
	/// Needs StateData and at least one selected column, then leaves the final decision to
	/// CanRemoveSelectedColumns.
	/// </summary>
	private bool SelectedNeedlesRemoveCommandCanExecute(object o)
	{
		if (this.StateData == null)
		{
			return false;
		}

		var kind = this.StateData.StateKind;
		if (false /* other version: kind == StateKind.FormState || kind == StateKind.ComplexFormState (no such state kinds here) */)
		{
			return false;
		}

		if (!this.StateData.Columns.Where((d) => d.IsColumnSelected).ToArray().Any())
		{
			return false;
		}

		return this.CanRemoveSelectedColumns();
	}
	#endregion
}
