/*
 * Backs a raster view of a module's knitting-element state. It builds pattern elements from the
 * current selection and applies drawing-tool hits through an echo proxy and an IHitPointApply
 * service. It keeps tile models, repeat-segment models and region labels in step with changes to
 * state, filter, panel size and zoom. It also exposes ribbon commands that compute design symbols
 * or insert a new region. State data, raster image and options come from the base class and are
 * read here through the ModuleStateData and KnittingElementOptionsViewModel casts, most of which
 * are checked for null before use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Business.Drawing;
using Phx.Components.Business.Drawing.DrawingStrategies;
using Phx.Components.Data;
using Phx.Components.Data.DataTypes;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.KnittingElements.BasicUIBindings;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.Native.Shape;
using Phx.Components.Technic;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.Common;
using Phx.Components.UI.RasterViews.Common.DrawingTools;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.LocalDrawingSimulation;
using Phx.Components.UI.RasterViews.Shapes;
using Phx.Components.UI.RasterViews.ViewModels.Additionals;
using Phx.Components.UI.RasterViews.ViewModels.DrawingBusinessManagement;
using Phx.Components.UI.RasterViews.ViewModels.Models;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Drawing.Additionals;
using Phx.Components.ViewModelFactory.ModelMapping;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Logging.Base;
using ActiproSoftware.Windows.Controls.Ribbon.CommandProviders;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Custom;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.TransactionActionCommands;
using Phx.Translation;
using Dalranix.Patterns.RasterViews.Common.DrawingTools;
using Phx.Components.Data.PatternData.State.NeedleDataHelpers;
using Phx.Components.Native.Drawing.DrawingAttributes.CdMetaData;
using Phx.Components.UI.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.Markers;
using Phx.Components.UI.RasterViews.ViewModels.EvidenceMessages;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;

namespace Phx.Components.UI.RasterViews.ViewModels
{
	/// <summary>
	/// Module view model: its fields hold the design-row determination flag, the tile models and
	/// the highlighted tile shown over the raster, the repeat-segment models, and a ribbon command
	/// built lazily on first access.
	/// </summary>
	public class ModuleViewViewModel : CaMaKeViewViewModel, IEvidenceMessageHostWithFilter
	{
		/// <summary>
		/// When switched on, design symbols are recomputed. The flag is also passed to
		/// ApplyInKnittingElement and to IDetermineDesignSymbols.Determine.
		/// </summary>
		private bool isDetermineControlDataToDesignRow;
		/// <summary>
		/// Starts as an empty array so bindings never see null before UpdateKeTileModels assigns
		/// real models.
		/// </summary>
		private IReadOnlyCollection<KeTileItemModel> keTileItemModels = Array.Empty<KeTileItemModel>();
		/// <summary>
		/// Tile currently highlighted: set by ShowKnittingElementTile and reset to null by the
		/// ViewRasterKeTiles hotkey.
		/// </summary>
		private KeTileItemModel? keTileItemReferenceModel;
		private IReadOnlyCollection<RepeatSegmentItemModel> repeatSegmentModels = Array.Empty<RepeatSegmentItemModel>();
		private ActionRibbonCommand? calculateDesignSymbolsCommand;

		public ModuleViewViewModel(IKnittingElementStateViewModel knittingElementStateDataViewModel, IVmfKnittingElementViewOptionsViewModel? rasterViewBaseOptionViewModel)
			: base(knittingElementStateDataViewModel, rasterViewBaseOptionViewModel)
		{
			// The flag starts off, so no design symbols are determined until the property is set
			// to true.
			this.isDetermineControlDataToDesignRow = false /* ModuleStateData.Module.ModuleType == ModuleTypes.RegionizedModule (other version) */;
			// Labels are built at once from this instance, so they rely on the state the base
			// constructor has already set up.
			RegionLabellingViewModel = new RegionLabellingViewModel();
			RegionLabellingViewModel.UpdateRegionLabels(this);
		}

		/// <summary>
		/// Read from the module metadata through ModuleStateData.
		/// </summary>
		public FabricType FabricType => ModuleStateData.Module.MetaData.FabricType;

		/// <summary>
		/// If this property is set to true, the selected control datas are determined new
		/// </summary>
		public bool IsDetermineControlDataToDesignRow
		{
			get => isDetermineControlDataToDesignRow;
			set
			{
				// Only a real change does anything. Turning the flag on recomputes design symbols
				// with doOverwriteManual false, so manually set symbols are kept. Turning it off
				// leaves existing symbols untouched.
				if (isDetermineControlDataToDesignRow != value)
				{
					isDetermineControlDataToDesignRow = value;
					if (value)
					{
						DetermineDesignSymbols(false);
					}
					OnAutoPropertyChanged();
				}
			}
		}

		public IReadOnlyCollection<KeTileItemModel> KeTileItemModels
		{
			get => keTileItemModels;
			set
			{
				// Reference comparison: a new collection with the same contents still raises
				// change notification.
				if (keTileItemModels == value)
					return;

				keTileItemModels = value;
				OnAutoPropertyChanged();
			}
		}

		public KeTileItemModel? KeTileItemReferenceModel
		{
			get => keTileItemReferenceModel;
			set
			{
				// Reference comparison, so assigning the same tile again raises no notification.
				if (keTileItemReferenceModel == value)
					return;

				keTileItemReferenceModel = value;
				OnAutoPropertyChanged();
			}
		}

		public KnittingElementViewOptionsViewModel? KnittingElementOptionsViewModel
		{
			// The options live in the base class. This returns null unless they are a
			// KnittingElementViewOptionsViewModel, which InitViewOptionsViewModel creates.
			get => RasterViewOptionsViewModelBase as KnittingElementViewOptionsViewModel;
			set => RasterViewOptionsViewModelBase = value;
		}

		/// <summary>
		/// Null when the state is not module state. Most methods below return early in that case.
		/// </summary>
		public IModuleStateData? ModuleStateData => StateData as IModuleStateData;

		public IKnittingElementStateViewModel? KnittingElementStateViewModel => StateDataBaseViewModel as IKnittingElementStateViewModel;

		public RegionLabellingViewModel RegionLabellingViewModel { get; }

		public IReadOnlyCollection<RepeatSegmentItemModel> RepeatSegmentModels
		{
			get => repeatSegmentModels;
			set
			{
				if (repeatSegmentModels == value)
					return;

				repeatSegmentModels = value;
				OnAutoPropertyChanged();
			}
		}

		/// <summary>
		/// Switches off the knitting-element filter through the options chain.
		/// </summary>
		public void DeactivateFilter()
		{
			this.KnittingElementOptionsViewModel.FilterOptionsForKnittingElementViewModel.VmfKnittingElementFilterOptionViewModel.IsFilterActive = false;
		}

		public override void CallHitPointApply(DrawingToolBase drawingToolBusinessRespondingBase)
		{
			// The insert extension mode and echo business are resolved per call, so they follow
			// whatever tool is active at that moment.
			InsertExtensionMode insertExtensionMode = ExternalDrawingComponentsManagementViewModel.Get3rdPartyInsertExtensionMode();

			IRasterImageEchoBusinessBase? drawingToolDependentRasterImageEchoBusiness = ExternalDrawingComponentsManagementViewModel
				.GetDrawingToolDependentRasterImageEchoBusiness(drawingToolBusinessRespondingBase);

			// Nothing is applied when the tool has no echo business or no proxy is produced. The
			// proxy is disposed after the apply.
			if (drawingToolDependentRasterImageEchoBusiness != null)
			{
				using (IRasterImageEchoProxy rasterImageEchoProxy = drawingToolDependentRasterImageEchoBusiness
					.CalculateEchoForRasterImage(insertExtensionMode, GlobalStatus.DrawingAttributeInsertMode, this.RasterImage.HorizontalStateOffset))
				{
					if (rasterImageEchoProxy != null)
					{
						bool isIndividualRackingActive = this.KnittingElementOptionsViewModel.VmfRasterViewBaseOptionsViewModel.ShowRacking;
						bool isSelectionActive = DependencyInjectionFactory.GetInstance<IGlobalStatus>().IsDrawingWithSelectionModeActive;
						HitPointApplyResult hitPointApplyResult;
						// The apply runs inside a transaction unit keyed by the tool's transaction
						// id and this view's group. The result is inspected after the unit closes,
						// and any unsuccessful result becomes an error message.
						using (new TransactionUnit(this.GetTransactionIdForDrawing(drawingToolBusinessRespondingBase), true, this.TransactionGroupId))
						{
							// Unlike the general Apply used in CreatePatternElementFromSelection,
							// this call also receives the design-row determination flag.
							hitPointApplyResult = DependencyInjectionFactory.GetInstance<IHitPointApply>()
								.ApplyInKnittingElement(rasterImageEchoProxy, insertExtensionMode, this.IsDetermineControlDataToDesignRow, this.RasterImage.HorizontalStateOffset, isIndividualRackingActive, isSelectionActive);
						}

						if (hitPointApplyResult != HitPointApplyResult.Sucessfull)
						{
							this.SetErrorMessage(hitPointApplyResult);
						}
					}
				}
			}

			// (other version: no row cd options are picked here - the row identification number and DrawingAttributeKind.CdMetaDataOptions are another version's)
			// // #1_231_885 wenn die Datenzeile nicht angezeigt wird, eine Fehlermeldung anzeigen und Filter anpassen.
			// if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().DrawingAttributes.TryGetValue(DrawingAttributeKind.CdMetaDataOptions, out IDrawingAttributeCdOptions cdDrawingAttribute))
			// {
			// 	if (cdDrawingAttribute.RowDataAttributeIsDesignRow.HasValue)
			// 	{
			// 		if (cdDrawingAttribute.RowDataAttributeIsDesignRow.Value)
			// 		{
			// 			if (!this.KnittingElementOptionsViewModel.FilterOptionsForKnittingElementViewModel.VmfKnittingElementFilterOptionViewModel.ShowDesignRows)
			// 			{
			// 				ErrorMessage = TranslationManager.Translation["RasterView_ErrorMessage_ShowDesignRowsOn"].ToString();
			// 				this.KnittingElementOptionsViewModel.FilterOptionsForKnittingElementViewModel.VmfKnittingElementFilterOptionViewModel.ShowDesignRows = true;
			// 			}
			// 		}
			// 		else
			// 		{
			// 			if (!this.KnittingElementOptionsViewModel.FilterOptionsForKnittingElementViewModel.VmfKnittingElementFilterOptionViewModel.ShowTechnicRows)
			// 			{
			// 				ErrorMessage = TranslationManager.Translation["RasterView_ErrorMessage_ShowTechicRowsOn"].ToString();
			// 				this.KnittingElementOptionsViewModel.FilterOptionsForKnittingElementViewModel.VmfKnittingElementFilterOptionViewModel.ShowTechnicRows = true;
			// 			}
			// 		}
			// 	}
			// }
		}

		/// <summary>
		/// Returns a copy of the selection as a pattern element, together with the bottom-left
		/// position of the selection's bounding rectangle. It returns (null, Empty) when no raster
		/// image exists. Steps: optionally apply the active tool, copy the selection, remove rows
		/// of one kind depending on the filter, then restore the selection.
		/// </summary>
		public override (IPatternElementData? PatternElement, Position<int> originalKeRelativePosition) CreatePatternElementFromSelection(bool usePatternElementForRotateSelection = false)
		{
			if (RasterImage == null)
			{
				return (null, Position<int>.Empty);
			}

			// Uses all state rows when the raster image has no filter.
			IReadOnlyList<IRowData> filteredRows = RasterImage.Filter?.GetFilteredRows() ?? StateData.Rows.ToArray();

			// Control-data kinds of the visible control-data columns, with kind 0 dropped. They
			// are passed to CopySelection.
			var visibleControlData = RasterImage.VisibleControlData.Select(d => d.ToControlDataKind()).Where(d => d is not 0 /* ControlDataKind.None (other version; 0 is "no control data kind" here) */).ToArray();

			bool isIgnoringFilter = false;
			Stream? currentSelectionStream = null;

#pragma warning disable S3776
			// Pre-apply runs only when no drawing attributes are set and the working mode is
			// OverwriteSelection or ChangeValues. Any existing selection is saved first because
			// the apply may change it. It is restored, or the selection cleared, at the end via
			// isIgnoringFilter.
			if (!GlobalStatus.DrawingAttributes.Any())
			{
				if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel.WorkingMode is WorkingModeKind.OverwriteSelection or WorkingModeKind.ChangeValues)
				{
					isIgnoringFilter = true;
					if (StateData.IsSelected)
					{
						currentSelectionStream = StateData.SaveSelection();
					}
					DrawingToolBase? drawingToolBase = DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea;
					if (drawingToolBase != null)
					{
						DrawingToolKind toolKind = DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.DrawingBusinessViewModel.ToolKind;
						// Only these tool kinds trigger the pre-apply; with any other tool the
						// selection is copied as it stands.
						if (toolKind is DrawingToolKind.Edit or DrawingToolKind.Positioning or DrawingToolKind.Rotate or DrawingToolKind.SeparatorToolLine or DrawingToolKind.SeparatorToolModule or DrawingToolKind.ChangeValues or DrawingToolKind.Move or DrawingToolKind.ChangeNeedle or DrawingToolKind.MirrorMask)
						{
							InsertExtensionMode insertExtensionMode = ExternalDrawingComponentsManagementViewModel.Get3rdPartyInsertExtensionMode();

							IRasterImageEchoBusinessBase? drawingToolDependentRasterImageEchoBusiness = ExternalDrawingComponentsManagementViewModel
							.GetDrawingToolDependentRasterImageEchoBusiness(drawingToolBase);

							if (drawingToolDependentRasterImageEchoBusiness != null)
							{
								HitPointApplyResult hitPointApplyResult = HitPointApplyResult.Sucessfull;
								using (IRasterImageEchoProxy rasterImageEchoProxy = drawingToolDependentRasterImageEchoBusiness
								.CalculateEchoForRasterImage(insertExtensionMode, GlobalStatus.DrawingAttributeInsertMode, this.RasterImage.HorizontalStateOffset))
								{
									if (rasterImageEchoProxy != null)
									{
										// This path calls the general Apply without a transaction
										// unit and passes null for one of its arguments. A failure
										// is shown as an error message but does not stop the copy.
										bool isIndividualRackingActive = this.RasterViewOptionsViewModelBase.VmfRasterViewBaseOptionsViewModel.ShowRacking;
										bool isSelectionActive = DependencyInjectionFactory.GetInstance<IGlobalStatus>().IsDrawingWithSelectionModeActive;
										hitPointApplyResult = DependencyInjectionFactory.GetInstance<IHitPointApply>()
										.Apply(rasterImageEchoProxy, insertExtensionMode, this.RasterImage.HorizontalStateOffset, isIndividualRackingActive, null, isSelectionActive);
									}
								}

								if (hitPointApplyResult != HitPointApplyResult.Sucessfull)
								{
									this.SetErrorMessage(hitPointApplyResult);
								}
							}
						}
					}
				}
			}
			// Rows to copy come from NdExecutionAreaFilter when present, which can differ from
			// filteredRows, which is taken from the raster image filter.
			IReadOnlyList<IRowData> rowsToCopy = this.NdExecutionAreaFilter != null ? this.NdExecutionAreaFilter.GetFilteredRows() : this.StateData.Rows;
			// Racking rows are included only when racking is shown and no row in rowsToCopy is
			// row-selected, e.g. a needle-only selection with racking visible.
			bool includeRackingRowsIfNoOtherRowsAreSelected = (this.IsShowRacking && !rowsToCopy.Any(row => row.IsRowSelected));
			// The cast yields null if the copy is not a pattern element; the trimming below checks
			// for that.
			var patternElementStateData = this.StateData.CopySelection(rowsToCopy.ToArray(), visibleControlData, includeRackingRowsIfNoOtherRowsAreSelected) as IPatternElementData;

			// The start position is read from the view's selection before any row is removed from
			// the copy.
			Position<int> startPosition = DrawingToolsHelper.GetBottomLeftPositionOfBoundedRectOfStateSelection(this).selectedCoordinates;
			bool isNoRowOfCurrentFilterSelected = !filteredRows.Any(row => row.IsRowSelected);
			bool isAnyDesignNeedleSelected = filteredRows.Any(row => row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).Occurrences
				.Any(selection => (selection & SelectionKind.Selection) == SelectionKind.Selection));
			bool isNeedleColumnSelected = this.StateData.IsNeedleColumnSelected;
			// Trimming is skipped in one case only: no filtered row is selected, no design needle
			// is selected, and a needle column is selected. Example: a pure column selection keeps
			// both row kinds.
			if (!(isNoRowOfCurrentFilterSelected && !isAnyDesignNeedleSelected && isNeedleColumnSelected))
			{
				// These look at every filtered row, selected or not. If the filter shows only
				// technical rows, the copy loses its design rows. If it shows only design rows,
				// the copy loses its technical rows. With both kinds present, or neither, nothing
				// is removed.
				bool isAnyTechnicalRowSelected = filteredRows.Any(d => d.IsTechnicalRow);
				bool isAnyDesignRowSelected = filteredRows.Any(d => d.IsDesignRow);

				if (isAnyTechnicalRowSelected && !isAnyDesignRowSelected)
				{
					//only technic
					if (patternElementStateData != null)
					{
						var removedRows = patternElementStateData.StateData.Rows
							.Where(d => d.IsDesignRow).ToArray();

						// Renumbering of control-data row number visuals is suppressed while the
						// rows are removed. The copy's previous setting is then put back.
						bool isIgnoreRenumberCdRowNumberVisuals = patternElementStateData.StateData.IsIgnoreRenumberCdRowNumberVisuals;
						patternElementStateData.StateData.IsIgnoreRenumberCdRowNumberVisuals = true;
						patternElementStateData.StateData.RemoveRows(removedRows);
						patternElementStateData.StateData.IsIgnoreRenumberCdRowNumberVisuals = isIgnoreRenumberCdRowNumberVisuals;
					}
				}

				if (!isAnyTechnicalRowSelected && isAnyDesignRowSelected)
				{
					// only design
					if (patternElementStateData != null)
					{
						var removedRows = patternElementStateData.StateData.Rows
							.Where(d => d.IsTechnicalRow).ToArray();
						patternElementStateData.StateData.RemoveRows(removedRows);

						// For a design-only copy that is not for rotation, needles whose visual
						// symbol differs from its manual form become transparent. Needles whose
						// symbol is already manual keep their transparency.
						if (!usePatternElementForRotateSelection)
						{
							foreach (IRowData patternRowData in patternElementStateData.StateData.Rows)
							{
								INeedleDataVisualSymbol manualVisualSymbol = patternRowData.GetOrDefault<INeedleDataVisualSymbol>(NeedleDataKind.VisualSymbol);
								// A writable transparency view. It is stored back with Set only
								// when IsModified reports a change.
								INeedleDataTransparencyRw transparency = patternRowData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();

								for (int index = 0; index < transparency.Length; index++)
								{
									SymbolId symbolToAdd = manualVisualSymbol[index].ToManual();
									if (manualVisualSymbol[index] != symbolToAdd)
									{
										transparency[index] = NeedleTransparency.Transparent;
									}
								}

								if (transparency.IsModified)
								{
									patternRowData.Set(NeedleDataKind.Transparency, transparency);
								}
							}
						}
					}
				}
			}
			// Puts back the selection saved before the pre-apply. If there was none, whatever the
			// apply selected is cleared.
			if (isIgnoringFilter)
			{
				if (currentSelectionStream != null)
					StateData.RestoreSelection(currentSelectionStream);
				else
					StateData.ClearSelection();
			}
			return (patternElementStateData, startPosition);
#pragma warning restore S3776
		}

		/// <summary>
		/// The drawing-tool controller gets the key first and returning true stops further
		/// handling. Otherwise the ViewRasterKeTiles hotkey clears the highlighted tile before the
		/// base class handles the key.
		/// </summary>
		public override bool HandleHotKey(KeyEventArgs e)
		{
			if (DrawingToolsControllerViewModel.HandleHotKey(this, e))
			{
				return true;
			}
			else
			{
				var action = HotkeyConfiguration.GetHotKeyAction(this, e);
				if (action is HotkeyActions.ViewRasterKeTiles)
				{
					KeTileItemReferenceModel = null;
				}
				return base.HandleHotKey(e);
			}
		}

		/// <summary>
		/// Exposes the flag to the base class.
		/// </summary>
		protected override bool GetDetermineControlDataToDesignRow()
		{
			return IsDetermineControlDataToDesignRow;
		}

		/// <summary>
		/// The knitting-element options are created only for knitting-element option types. Setting
		/// them first writes RasterViewOptionsViewModelBase before the base initialisation runs.
		/// </summary>
		public override void InitViewOptionsViewModel(IVmfRasterViewBaseOptionsViewModel vmfRasterViewBaseOptionsViewModel)
		{
			if (vmfRasterViewBaseOptionsViewModel is IVmfKnittingElementViewOptionsViewModel vmfKnittingElementOptionsViewModel)
			{
				KnittingElementOptionsViewModel = new KnittingElementViewOptionsViewModel(this, vmfKnittingElementOptionsViewModel);
			}
			base.InitViewOptionsViewModel(vmfRasterViewBaseOptionsViewModel);
		}

		public override void SetRasterImageStateOrFilter(IStateFilter stateFilter)
		{
			// The old filter is captured before the base replaces it. Labels are rebuilt only when
			// the filter reference actually changes.
			IStateFilter? oldStateFilter = RasterImage?.Filter;
			base.SetRasterImageStateOrFilter(stateFilter);
			if (oldStateFilter != stateFilter)
			{
				RegionLabellingViewModel?.UpdateRegionLabels(this);
			}
		}

		/// <summary>
		/// The state is taken from the filter, else the raster image, else DrawingWorkingState. In
		/// filter-only mode, the Nd area alone decides: all three areas get the new filter only if
		/// the Nd area already shows this state with a different filter. Otherwise all three areas
		/// get both state and filter. The selection bounding rectangle is recomputed in every case.
		/// </summary>
		public override void SetGlobalStatusCurrentActiveDrawingStateAndFilter(IStateFilter? stateFilter, bool setFilterOnlyIfStateIsEqual = false)
		{
			IStateDataBase? stateData = stateFilter?.StateData;

			if (stateData == null && RasterImage != null)
			{
				stateData = RasterImage.State;
			}
			stateData ??= DrawingWorkingState;

			if (setFilterOnlyIfStateIsEqual)
			{
				if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentActiveStateData == stateData &&
				   GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentStateFilter != stateFilter)
				{
					GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentStateFilter = stateFilter;
					GlobalStatus.CurrentActiveDrawingCdAreaViewModel.CurrentStateFilter = stateFilter;
					GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.CurrentStateFilter = stateFilter;
				}
			}
			else
			{
				GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentActiveStateData = stateData;
				GlobalStatus.CurrentActiveDrawingCdAreaViewModel.CurrentActiveStateData = stateData;
				GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.CurrentActiveStateData = stateData;

				GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentStateFilter = stateFilter;
				GlobalStatus.CurrentActiveDrawingCdAreaViewModel.CurrentStateFilter = stateFilter;
				GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.CurrentStateFilter = stateFilter;
			}

			SetSelectionBoundingRectNdArea();
		}

		/// <summary>
		/// Highlights the tile whose inclusive rectangle from start to end contains the position.
		/// Tiles lacking a start or end are skipped. With no break, the last matching tile wins,
		/// and with no match the previous reference stays. Example: start (2,0) and end (5,3) match
		/// (5,3) but not (6,3).
		/// </summary>
		public void ShowKnittingElementTile(Position<int> needlePosition)
		{
			if (ModuleStateData == null)
				return;

			foreach (KeTileItemModel keTile in KeTileItemModels)
			{
				if (keTile.StartPosition != null)
				{
					if (keTile.EndPosition != null)
					{
						if (needlePosition.X >= keTile.StartPosition.Value.X)
						{
							if (needlePosition.X <= keTile.EndPosition.Value.X)
							{
								if (needlePosition.Y >= keTile.StartPosition.Value.Y)
								{
									if (needlePosition.Y <= keTile.EndPosition.Value.Y)
									{
										KeTileItemReferenceModel = keTile;
									}
								}
							}
						}
					}
				}
			}
		}

		protected internal override void RowSeparatorHeight_HasChanged()
		{
			base.RowSeparatorHeight_HasChanged();
			// Separator height changes move the existing labels without rebuilding them.
			RegionLabellingViewModel?.RepositionRegionLabels(this);
		}

		protected override void InitRasterImage()
		{
			base.InitRasterImage();
			// Row separators are switched on for this view after every raster image
			// initialisation.
			this.IsRasterImageRowSeparatorVisible = true;
		}

		protected override void OnRasterImageOnVirtualPanelSizeInstancesChanged(object? sender, EventArgs e)
		{
			// Selected evidence messages with visible pin models are deselected before the base
			// applies the new panel sizes. Labels are rebuilt afterwards.
			var selectedMessages = EvidenceMessagesViewModel?.EvidenceMessageItemViewModels.Where(d => d.IsSelected && d.ArePinModelsVisible).ToArray();
			if (selectedMessages?.Any() == true)
			{
				EvidenceMessagesViewModel?.DeselectAllEvidenceMessageItems();
			}

			base.OnRasterImageOnVirtualPanelSizeInstancesChanged(sender, e);
			RegionLabellingViewModel?.UpdateRegionLabels(this);
		}

		protected override void OnRasterImageStateDataHasChangedAndHandled(object? sender, StateDataChangedMessage e)
		{
			base.OnRasterImageStateDataHasChangedAndHandled(sender, e);
			// Tile models are rebuilt after the base has handled a state change, because each
			// model is built from RasterImage and VisibleRowsInExecutionArea.
			UpdateKeTileModels();
		}

		protected override void RecalculateVirtualPanelSizes()
		{
			base.RecalculateVirtualPanelSizes();

			// Rebuilt after the base recalculation so the models see the new panel sizes.
			UpdateKeTileModels();
		}

		protected override void ZoomValueHasChanged(double zoom)
		{
			// Labels are repositioned before the base zoom handling runs.
			RegionLabellingViewModel?.RepositionRegionLabels(this);
			base.ZoomValueHasChanged(zoom);
		}

		/// <summary>
		/// One model per tile, each given the raster image and the visible rows as they are at
		/// creation time.
		/// </summary>
		private IReadOnlyCollection<KeTileItemModel> CreateKeTileModels(IReadOnlyList<IKeTileItem> keTilesAllKeTiles)
		{
			var models = new List<KeTileItemModel>();

			foreach (IKeTileItem keTileItem in keTilesAllKeTiles)
			{
				models.Add(new KeTileItemModel(keTileItem, RasterImage, VisibleRowsInExecutionArea));
			}

			return models;
		}

		/// <summary>
		/// Yields lazily. ToList runs once per segment, so each model receives its own list of the
		/// region's visible rows.
		/// </summary>
		private IEnumerable<RepeatSegmentItemModel> CreateRepeatSegmentModels(IReadOnlyList<IRepeatSegment> repeatSegmentsSegments, IReadOnlyCollection<IRowData> visibleRowsOfRegion)
		{
			foreach (IRepeatSegment iRepeatSegment in repeatSegmentsSegments)
			{
				yield return new RepeatSegmentItemModel(iRepeatSegment, this.RasterImage, visibleRowsOfRegion.ToList()!);
			}
		}

		/// <summary>
		/// The tile service is resolved per call. CalculateUiFrames must run before AllKeTiles is
		/// read. Without module state, the current models are left as they are.
		/// </summary>
		private void UpdateKeTileModels()
		{
			if (this.ModuleStateData == null)
				return;

			//Calculate
			IKeTiles calc = DependencyInjectionFactory.GetInstance<IKeTiles>();
			calc.CalculateUiFrames(this.ModuleStateData.Module);
			//Create models
			this.KeTileItemModels = this.CreateKeTileModels(calc.AllKeTiles);

			if (false /* this.ModuleStateData.Module.ModuleType == ModuleTypes.RegionizedModule (other version) */)
			{
				// Per region, the service is initialised with the module and region kind. Segment
				// models are added only where alternative end segments can be selected at start
				// and the region has rows visible in the execution area.
				IRepeatSegments repeatSegmentsService = DependencyInjectionFactory.GetInstance<IRepeatSegments>();
				var repeatSegmentModels = new List<RepeatSegmentItemModel>();
				foreach (IModuleRegionData regionData in this.ModuleStateData.Regions)
				{
					repeatSegmentsService.Init(this.ModuleStateData.Module, regionData.RegionKind);

					if (repeatSegmentsService.CanSelectAlternativEndSegmentsAtStart)
					{
						IEnumerable<IRowData> regionFilteredRows = this.ModuleStateData.GetRowsOfRegion(regionData);
						IReadOnlyCollection<IRowData> visibleRowsOfRegion = this.VisibleRowsInExecutionArea.Intersect(regionFilteredRows)
							.ToList();
						if (visibleRowsOfRegion.Any())
						{
							repeatSegmentModels.AddRange(CreateRepeatSegmentModels(repeatSegmentsService.Segments, visibleRowsOfRegion));
						}
					}
				}
				this.RepeatSegmentModels = repeatSegmentModels;
			}
			else
			{
				// With no segments to show, an empty array replaces any earlier models.
				this.RepeatSegmentModels = Array.Empty<RepeatSegmentItemModel>();
			}
		}

		public ActionRibbonCommand CalculateDesignSymbolsCommand
		{
			get
			{
				// Built once on first access and cached. Executing it determines symbols with
				// manual symbols overwritten.
				return this.calculateDesignSymbolsCommand ??= new ActionRibbonCommand(this.OnCalculateDesignSymbolsExecute, this.OnCalculateDesignSymbolsCanExecute)
				{
					LabelTranslationKey = "SymbolView_ContextMenu_CalculateDesignSymbols",
					ImageSourceSmallKey = "Selection16",
					ScreenTipHeaderTranslationKey = "SymbolView_ContextMenu_CalculateDesignSymbolsTooltipHeader",
					ScreenTipDescriptionTranslationKey = "SymbolView_ContextMenu_CalculateDesignSymbolsTooltip",
				};
			}
		}

		/// <summary>
		/// Each read of these properties builds a new command. They are null without module state.
		/// </summary>
		public ActionRibbonCommand? Create1x1L1LeftRegionCommand => this.GetCreateRegionCommand(ModuleRegionKind.Region1x1L1Left);

		public ActionRibbonCommand? Create1x1L1RightRegionCommand => this.GetCreateRegionCommand(ModuleRegionKind.Region1x1L1Right);

		public ActionRibbonCommand? CreateStandardLeftRegionCommand => this.GetCreateRegionCommand(ModuleRegionKind.RegionStandardLeft);

		public ActionRibbonCommand? CreateStandardRightRegionCommand => this.GetCreateRegionCommand(ModuleRegionKind.RegionStandardRight);

		public ActionRibbonCommand? CreateRegionKwL0LeftCommand => this.GetCreateRegionCommand(ModuleRegionKind.RegionKwL0Left);

		public ActionRibbonCommand? CreateRegionKwL0RightCommand => this.GetCreateRegionCommand(ModuleRegionKind.RegionKwL0Right);

		public ActionRibbonCommand? CreateRegionKwL1LeftCommand => this.GetCreateRegionCommand(ModuleRegionKind.RegionKwL1Left);

		public ActionRibbonCommand? CreateRegionKwL1RightCommand => this.GetCreateRegionCommand(ModuleRegionKind.RegionKwL1Right);

		/// <summary>
		/// Standard and 1x1 kinds get a label and tooltips; the Kw kinds get a label only.
		/// </summary>
		private ActionRibbonCommand? GetCreateRegionCommand(ModuleRegionKind targetRegion)
		{
			if (this.ModuleStateData != null)
			{
				var actionRibbonCommand = new ActionRibbonCommand(() => this.OnCreateKeRegionExecute(targetRegion), (o) => this.OnCreateKeRegionCanExecute(targetRegion));
				switch (targetRegion)
				{
					case ModuleRegionKind.RegionStandardLeft:
						actionRibbonCommand.LabelTranslationKey = "CreateKeRegionAllNeedle";
						actionRibbonCommand.ScreenTipDescriptionTranslationKey = "CreateKeRegionAllNeedleTooltip";
						actionRibbonCommand.ScreenTipHeaderTranslationKey = "CreateKeRegionAllNeedleTooltipHeader";
						break;
					case ModuleRegionKind.RegionStandardRight:
						actionRibbonCommand.LabelTranslationKey = "CreateKeRegionAllNeedleMirrored";
						actionRibbonCommand.ScreenTipDescriptionTranslationKey = "CreateKeRegionAllNeedleMirroredTooltip";
						actionRibbonCommand.ScreenTipHeaderTranslationKey = "CreateKeRegionAllNeedleMirroredTooltipHeader";
						break;
					case ModuleRegionKind.Region1x1L1Left:
						actionRibbonCommand.LabelTranslationKey = "CreateKeRegionOneByOne";
						actionRibbonCommand.ScreenTipDescriptionTranslationKey = "CreateKeRegionOneByOneTooltip";
						actionRibbonCommand.ScreenTipHeaderTranslationKey = "CreateKeRegionOneByOneTooltipHeader";
						break;
					case ModuleRegionKind.Region1x1L1Right:
						actionRibbonCommand.LabelTranslationKey = "CreateKeRegionOneByOneMirrored";
						actionRibbonCommand.ScreenTipDescriptionTranslationKey = "CreateKeRegionOneByOneMirroredTooltip";
						actionRibbonCommand.ScreenTipHeaderTranslationKey = "CreateKeRegionOneByOneMirroredTooltipHeader";
						break;
					case ModuleRegionKind.RegionKwL0Left:
						actionRibbonCommand.LabelTranslationKey = "RegionKwL0Left_ToolwinKe";
						break;
					case ModuleRegionKind.RegionKwL0Right:
						actionRibbonCommand.LabelTranslationKey = "RegionKwL0Right_ToolwinKe";
						break;
					case ModuleRegionKind.RegionKwL1Left:
						actionRibbonCommand.LabelTranslationKey = "RegionKwL1Left_ToolwinKe";
						break;
					case ModuleRegionKind.RegionKwL1Right:
						actionRibbonCommand.LabelTranslationKey = "RegionKwL1Right_ToolwinKe";
						break;
				}
				return actionRibbonCommand;
			}
			return null;
		}

		/// <summary>
		/// True when any filtered column is selected. Otherwise only design rows count: rows
		/// visible in CompleteRowFilterInfo, or all rows without it, are checked for a row
		/// selection or any needle selection. Example: no column selected and one visible design
		/// row with a selected needle gives true.
		/// </summary>
		private bool OnCalculateDesignSymbolsCanExecute(object obj)
		{
			if (RasterImage == null)
				return false;

			if (StateData is not IModuleStateData)
				return false;

			var filteredRowsAndColumns = RasterImage.Filter?.GetFilteredRowsAndColumns() ?? (StateData.Rows.ToArray(), StateData.Columns.ToArray());
			bool isColumnSelected = filteredRowsAndColumns.columns.Any(d => d.IsColumnSelected);
			if (!isColumnSelected)
			{
				var rowDatasToCheck = new List<IRowData>();
				if (RasterImage.Filter?.CompleteRowFilterInfo != null)
				{
					// One flag per row index, read for indices 0 to NrOfRows - 1.
					bool[] completeRowVisibility = RasterImage.Filter.CompleteRowFilterInfo;
					for (int i = 0; i < StateData.NrOfRows; i++)
					{
						if (completeRowVisibility[i])
						{
							rowDatasToCheck.Add(StateData.GetRowByIndex(i));
						}
					}
				}
				else
				{
					rowDatasToCheck.AddRange(StateData.Rows);
				}
				isColumnSelected = rowDatasToCheck.Where(d => d.IsDesignRow).Any(_1 => _1.IsRowSelected || _1.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).Occurrences
					.Any(d => d.HasFlag(SelectionKind.Selection)));
			}
			return isColumnSelected;

		}

		private void OnCalculateDesignSymbolsExecute()
		{
			DetermineDesignSymbols(true);
		}

		/// <summary>
		/// Runs inside a weak transaction unit. The ribbon command passes true to overwrite manual
		/// symbols; the flag setter passes false.
		/// </summary>
		private void DetermineDesignSymbols(bool doOverwriteManual = true)
		{
			if (StateData is IModuleStateData stateData)
			{
				using (new WeakTransactionUnit(TransactionId.RasterViewDetermineFromControlDataToDesignRow, this.TransactionGroupId))
				{
					var determineDesignSymbols = DependencyInjectionFactory.GetInstance<IDetermineDesignSymbols>();
					determineDesignSymbols.Module = stateData.Module;
					determineDesignSymbols.Determine(doOverwriteManual, this.IsDetermineControlDataToDesignRow);
				}
			}
		}

		private bool OnCreateKeRegionCanExecute(ModuleRegionKind regionKind)
		{
			if (this.ModuleStateData?.Module is IModuleData)
			{
				// Allowed only for module data with no existing region of the requested kind.
				return this.ModuleStateData.Regions.All(region => region.RegionKind != regionKind);
			}

			return false;
		}

		private void OnCreateKeRegionExecute(ModuleRegionKind targetRegionKind)
		{
			if (this.ModuleStateData == null)
				return;
			// The row under the last actioned mouse position must lie inside the module's rows;
			// otherwise nothing happens.
			if (this.CurrentActionedMousePositionInStateRowColumIndex_Validated.Y < 0 || this.CurrentActionedMousePositionInStateRowColumIndex_Validated.Y >= this.ModuleStateData.NrOfRows)
				return;

			IModuleData moduleData = this.ModuleStateData.Module;
			ModuleRegionKind? sourceRegion = this.ModuleStateData.GetRegionByRowIndex(this.CurrentActionedMousePositionInStateRowColumIndex_Validated.Y)?.RegionKind;

			bool regionHasBeenCreated = false;
			using (new WeakTransactionUnit(TransactionId.RasterViewCreateKERegionExecute, this.TransactionGroupId))
			{
				if (false /* moduleData.ModuleType == ModuleTypes.Module (other version) */)
				{
					DependencyInjectionFactory.GetInstance<IKEMirroring>().MirrorKE(moduleData, targetRegionKind, sourceRegion);
				}
				else
				{
					// The region at row 0 sets how many rows the new region gets. Without one, the
					// method returns before any message is shown.
					IModuleRegionData? sourceRegionStateData = ModuleStateData.GetRegionByRowIndex(0);

					if (sourceRegionStateData == null)
						return;

					var firstRowInRegion = this.ModuleStateData.Rows.First(d => d.RegionOrSinglePatternKey.Key == sourceRegionStateData.Key.Key);
					var lastRowInRegion = this.ModuleStateData.Rows.Last(d => d.RegionOrSinglePatternKey.Key == sourceRegionStateData.Key.Key);

					// Count of GetRowRange between the template region's first and last row by
					// RowId.
					int numberOfRowsToAdd = this.ModuleStateData.GetRowRange(firstRowInRegion.RowId, lastRowInRegion.RowId).Count();

					// Any existing region of the target kind is removed before the new one is
					// inserted.
					IModuleRegionData? targetRegionData = this.ModuleStateData.Regions.FirstOrDefault(d => d.RegionKind == targetRegionKind);
					if (targetRegionData != null)
						this.ModuleStateData.RemoveRegion(targetRegionData);

					// Fixed region order. The new region is placed after the nearest existing
					// region that comes earlier in this list.
					IList<ModuleRegionKind> regionOrder = new List<ModuleRegionKind>
					{
						ModuleRegionKind.RegionStandardLeft,
						ModuleRegionKind.RegionStandardRight,
						ModuleRegionKind.Region1x1L1Left,
						ModuleRegionKind.Region1x1L1Right,
						ModuleRegionKind.RegionKwL0Left,
						ModuleRegionKind.RegionKwL0Right,
						ModuleRegionKind.RegionKwL1Left,
						ModuleRegionKind.RegionKwL1Right
					};

					ModuleRegionKind[] existingRegionKinds = this.ModuleStateData.Regions.Select(region => region.RegionKind).ToArray();

					int targetIndex = 0;
					IModuleRegionData? previousRegion = null;

					// Walks backwards from the slot before the target. Example: target
					// RegionKwL0Left (index 4) with StandardLeft (0) and 1x1L1Right (3) present
					// finds index 3, so rows go after 1x1L1Right's last row and SortIndex becomes
					// 4. With no earlier region present, rows go before the first row and
					// SortIndex becomes 1.
					for (int regionIndex = regionOrder.IndexOf(targetRegionKind) - 1; regionIndex >= 0; regionIndex--)
					{
						if (existingRegionKinds.Contains(regionOrder[regionIndex]))
						{
							targetIndex = regionIndex;
							previousRegion = this.ModuleStateData.Regions.First(region => region.RegionKind == regionOrder[regionIndex]);
							break;
						}
					}

					IRowData targetRow;
					bool addAfter;

					if (previousRegion != null)
					{
						targetRow = this.ModuleStateData.Rows.Last(d => d.RegionOrSinglePatternKey.Key == previousRegion.Key.Key);
						addAfter = true;
					}
					else
					{
						targetRow = this.ModuleStateData.Rows.First();
						addAfter = false;
					}

					int targetRowIndex = targetRow.RowIndex;

					// No needle or control data is copied into the new rows. The first and last of the
					// returned rows give the RowId range for AddRegion, so InsertRows must return
					// them in row order.
					var newRows = this.ModuleStateData.InsertRows(targetRowIndex, numberOfRowsToAdd, addAfter, false, false);

					uint firstRowId = newRows.First().RowId;
					uint lastRowId = newRows.Last().RowId;

					targetRegionData = this.ModuleStateData.AddRegion(firstRowId, lastRowId);
					// SortIndex comes from the predecessor's position in regionOrder, not from its
					// stored SortIndex.
					targetRegionData.SortIndex = targetIndex + 1;

					targetRegionData.RegionKind = targetRegionKind;
					regionHasBeenCreated = true;
				}
			}

			// The region filter items are refreshed whenever supported region kinds are
			// configured.
			if (this.KnittingElementOptionsViewModel.VmfRasterViewBaseOptionsViewModel.VmfKnittingElementFilterOptionViewModel
						.SupportedKnittingElementRegionKinds != null)
			{
				//Triggers the update of the regionfilter items.
				KnittingElementOptionsViewModel.FilterOptionsForKnittingElementViewModel.UpdateRegionFilterItems();
			}

			if (regionHasBeenCreated)
			{
				// The name keys for the Kw kinds lack the "_ToolwinKe" suffix used by their
				// command labels. Any kind not listed throws.
				string kERegionName = targetRegionKind switch
				{
					ModuleRegionKind.RegionStandardLeft => this.Translation["CreateKeRegionAllNeedle"].ToString(),
					ModuleRegionKind.RegionStandardRight => this.Translation["CreateKeRegionAllNeedleMirrored"].ToString(),
					ModuleRegionKind.Region1x1L1Left => this.Translation["CreateKeRegionOneByOne"].ToString(),
					ModuleRegionKind.Region1x1L1Right => this.Translation["CreateKeRegionOneByOneMirrored"].ToString(),
					ModuleRegionKind.RegionKwL0Left => this.Translation["RegionKwL0Left"].ToString(),
					ModuleRegionKind.RegionKwL0Right => this.Translation["RegionKwL0Right"].ToString(),
					ModuleRegionKind.RegionKwL1Left => this.Translation["RegionKwL1Left"].ToString(),
					ModuleRegionKind.RegionKwL1Right => this.Translation["RegionKwL1Right"].ToString(),
					_ => throw new ArgumentOutOfRangeException(nameof(targetRegionKind), targetRegionKind, null)
				};

				// After a region has been created, a translated message naming the region in
				// quotes is placed in ErrorMessage.
				this.ErrorMessage = string.Format(this.Translation["RasterView_ErrorMessage_VariantCouldNotCreatedAutomatically"].ToString(), "\"" + kERegionName + "\"");
			}
		}
	}
}
