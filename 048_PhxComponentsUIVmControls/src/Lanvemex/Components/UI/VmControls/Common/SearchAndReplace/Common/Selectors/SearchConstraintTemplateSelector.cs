using System.Windows;
using System.Windows.Controls;

using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.InsideOutsideForm;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleAction;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleRangeMark;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.StepMark;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Symbol;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.SystemModification;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Ycs;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CarriageDirection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Comb;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionChamberMonitoring;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionClamp;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.FournisseurAdditional;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownFront;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownRear;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.IntarsiaBinding;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingInRacking;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingOut;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingSystem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KwLayer;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockBorderFixation;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockRearrangeRow;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineSlow;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineStop;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalFrontValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalRearValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearType;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SeparateKnitAndTransfer;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Stroke;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SystemFunction;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownFabricSensor;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainAdditional;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainOpen;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferCastingOffCombine;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferMultiSystem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSurrounding;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YcPreset;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YpiAdditional;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CheckAreaYcOffset;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ylc;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleBedDistanceRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using Phx.Components.ViewModelFactory.StaticRepositories.NeedleAction;
using NeedleActionItemViewModel = Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleAction.NeedleActionItemViewModel;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeFlag;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeNarrowingLook;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthNarrowing;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthWidening;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeSteppingDirection;
using Phx.Components.ViewModelFactory.StaticRepositories.Symbol;
using SymbolItemViewModel = Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Symbol.SymbolItemViewModel;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Selectors;

/// <summary>
/// Picks the item template for search and replace values. Items shown inside a ComboBox get compact
/// "selected" templates, and items elsewhere get the full per-type templates.
/// </summary>
public class SearchConstraintTemplateSelector : DataTemplateSelector
{
	/// <summary>
	/// A template for a carriage speed item. A table item of type <see cref="ITableItemCarriageSpeedViewModel"/>.
	/// </summary>
	public DataTemplate CarriageSpeedDataTemplate { get; set; }

	/// <summary>
	/// A template for a color item. A table item of type <see cref="ColorSelectionViewModel"/>.
	/// </summary>
	public DataTemplate ColorDataTemplate { get; set; }

	/// <summary>
	/// A template for a color item. A table item of type <see cref="ColorSelectionViewModel"/>.
	/// </summary>
	public DataTemplate ColorSelectedDataTemplate { get; set; }

	/// <summary>
	/// A template for an comb item. A table item of type <see cref="IControlDataItemCombViewModel"/>.
	/// </summary>
	public DataTemplate CombDataTemplate { get; set; }

	/// <summary>
	/// A template for a cycle item. A table item of type <see cref="ITableItemCycleViewModel"/>.
	/// </summary>
	public DataTemplate CycleDataTemplate { get; set; }

	/// <summary>
	/// A template for a column cycle item. A table item of type <see cref="ITableItemColumnCycleViewModel"/>.
	/// </summary>
	public DataTemplate ColumnCycleDataTemplate { get; set; }

	/// <summary>
	/// A template for a default item.
	/// </summary>
	public DataTemplate DefaultDataTemplate { get; set; }

	/// <summary>
	/// A template for an item with text.
	/// </summary>
	public DataTemplate IndicatorDataTemplate { get; set; }

	/// <summary>
	/// A template for an item with text. A ref item of type <see cref="ITableItemRefBaseViewModel"/>.
	/// </summary>
	public DataTemplate IndicatorRefTableDataTemplate { get; set; }

	/// <summary>
	/// A template for a knitting element item. A item of type <see cref="SearchAndReplaceKnittingElementItemViewModel"/>.
	/// </summary>
	public DataTemplate KnittingElementDataTemplate { get; set; }

	/// <summary>
	/// A template for an knitting element item. A item of type <see cref="SearchAndReplaceKnittingElementItemViewModel"/>.
	/// </summary>
	public DataTemplate KnittingElementSelectedDataTemplate { get; set; }

	/// <summary>
	/// A template for a arrange element item. A item of type <see cref="SearchAndReplaceColorArrangeElementItemViewModel"/>.
	/// </summary>
	public DataTemplate ColorArrangeElementDataTemplate { get; set; }

	/// <summary>
	/// A template for an arrange element item. A item of type <see cref="SearchAndReplaceColorArrangeElementItemViewModel"/>.
	/// </summary>
	public DataTemplate ColorArrangeElementSelectedDataTemplate { get; set; }

	/// <summary>
	/// A template for a karrange element item. A item of type <see cref="SearchAndReplaceKnittingArrangeElementItemViewModel"/>.
	/// </summary>
	public DataTemplate KnittingArrangeElementDataTemplate { get; set; }

	/// <summary>
	/// A template for an karrange element item. A item of type <see cref="SearchAndReplaceKnittingArrangeElementItemViewModel"/>.
	/// </summary>
	public DataTemplate KnittingArrangeElementSelectedDataTemplate { get; set; }

	/// <summary>
	/// A template for a machine stop item. A table item of type <see cref="IControlDataItemMachineStopViewModel"/>.
	/// </summary>
	public DataTemplate MachineStopDataTemplate { get; set; }

	/// <summary>
	/// A template for an only text item. A table item of type <see cref="IControlDataItemCarriageDirectionViewModel"/>, <see cref="IControlDataItemCollectionChamberMonitoringViewModel"/>, <see cref="IControlDataItemIntarsiaBindingViewModel"/>, <see cref="IControlDataItemKnittingInRackingViewModel"/>, <see cref="IControlDataItemKnittingOutViewModel"/>, <see cref="IControlDataItemKnittingSystemViewModel"/>, <see cref="IControlDataItemLockRearrangeRowViewModel"/>, <see cref="IControlDataItemMachineSlowViewModel"/>, <see cref="IControlDataItemSeparateKnitAndTransferViewModel"/>, <see cref="IControlDataItemRackingRearTypeViewModel"/>, <see cref="ITableItemFormBorderColorViewModel"/>, <see cref="ITableItemFormMarksViewModel"/>, <see cref="IControlDataItemStrokeViewModel"/>, <see cref="IControlDataItemTakeDownFabricSensorViewModel"/>, <see cref="IControlDataItemTransferCastingOffCombineViewModel"/>, <see cref="IControlDataItemPresserFootSViewModel"/>, <see cref="IControlDataItemYlcViewModel"/>, <see cref="IControlDataItemRackingRearValueViewModel"/>, <see cref="INeedleActionItemViewModel"/>, <see cref="NeedleActionItemViewModel"/>, <see cref="IControlDataItemRackingAdditionalFrontValueViewModel"/>, <see cref="IControlDataItemRackingAdditionalRearValueViewModel"/>, <see cref="IControlDataItemHoldDownFrontViewModel"/>, <see cref="IControlDataItemHoldDownRearViewModel"/>, <see cref="IControlDataItemLockBorderFixationViewModel"/>, <see cref="IControlDataItemSystemFunctionViewModel"/>, <see cref="IShapeFlagItemViewModel"/>, <see cref="IShapeNarrowingLookItemViewModel"/>, <see cref="IShapeOverlapWidthNarrowingItemViewModel"/>, <see cref="IShapeSteppingDirectionItemViewModel"/>, <see cref="StepMarkItemViewModel"/>, <see cref="IShapeOverlapWidthWideningItemViewModel"/>, <see cref="ITableItemColorViewModel"/>, <see cref="SystemModificationRepositoryItemViewModel"/>, <see cref="InsideOutsideFormRepositoryItemViewModel"/>, <see cref="ITableItemNeedleBedDistanceViewModel"/> or <see cref="IControlDataItemKwLayerViewModel"/>.
	/// </summary>
	public DataTemplate OnlyTextDataTemplate { get; set; }

	/// <summary>
	/// A template for a racking correction item. A table item of type <see cref="ITableItemRackingCorrectionViewModel"/>.
	/// </summary>
	public DataTemplate RackingCorrectionDataTemplate { get; set; }

	/// <summary>
	/// A template for a reclaiming item. A table item of type <see cref="ITableItemReclaimingViewModel"/>.
	/// </summary>
	public DataTemplate ReclaimingDataTemplate { get; set; }

	/// <summary>
	/// A template for a row range mark item. A table item of type <see cref="ITableItemRowRangeMarkViewModel"/>.
	/// </summary>
	public DataTemplate RowRangeMarkDataTemplate { get; set; }

	/// <summary>
	/// A template for a row sintral function call item. A table item of type <see cref="ITableItemRowSintralFunctionCallViewModel"/>.
	/// </summary>
	public DataTemplate RowSintralFunctionCallDataTemplate { get; set; }

	/// <summary>
	/// A template for a sintral print item. A table item of type <see cref="ITableItemSintralPrintViewModel"/>.
	/// </summary>
	public DataTemplate SintralPrintDataTemplate { get; set; }

	/// <summary>
	/// A template for a stitch length item. A table item of type <see cref="ITableItemStitchLengthViewModel"/>.
	/// </summary>
	public DataTemplate StitchLengthDataTemplate { get; set; }

	/// <summary>
	/// A template for a stitch length second item. A table item of type <see cref="ITableItemStitchLengthSecondViewModel"/>.
	/// </summary>
	public DataTemplate StitchLengthSecondDataTemplate { get; set; }

	/// <summary>
	/// A template for a symbol item. A static item of type <see cref="ISymbolItemViewModel"/>, <see cref="SymbolItemViewModel"/> or <see cref="NeedleRangeMarkItemViewModel"/>.
	/// </summary>
	public DataTemplate SymbolDataTemplate { get; set; }

	/// <summary>
	/// A template for a symbol item. A static item of type <see cref="ISymbolItemViewModel"/>, <see cref="SymbolItemViewModel"/> or <see cref="NeedleRangeMarkItemViewModel"/>.
	/// </summary>
	public DataTemplate SymbolSelectedDataTemplate { get; set; }

	/// <summary>
	/// A template for an ycs item. A table item of type <see cref="YcsItemViewModel"/>.
	/// </summary>
	public DataTemplate YcsDataTemplate { get; set; }

	/// <summary>
	/// A template for an ycs item. A table item of type <see cref="YcsItemViewModel"/>.
	/// </summary>
	public DataTemplate YcsSelectedDataTemplate { get; set; }

	/// <summary>
	/// A template for a takedown auxiliary item. A table item of type <see cref="ITableItemTakeDownAuxiliaryViewModel"/>.
	/// </summary>
	public DataTemplate TakeDownAuxiliaryDataTemplate { get; set; }

	/// <summary>
	/// A template for a takedown main additional item. A table item of type <see cref="IControlDataItemTakeDownMainAdditionalViewModel"/>.
	/// </summary>
	public DataTemplate TakeDownMainAdditionalDataTemplate { get; set; }

	/// <summary>
	/// A template for a takedown main item. A table item of type <see cref="ITableItemTakeDownMainViewModel"/>.
	/// </summary>
	public DataTemplate TakeDownMainDataTemplate { get; set; }

	/// <summary>
	/// A template for a presser foot correction item. A table item of type <see cref="ITableItemPresserFootCorrectionViewModel"/>.
	/// </summary>
	public DataTemplate PresserFootCorrectionDataTemplate { get; set; }

	/// <summary>
	/// A template for a collection clamp item. A table item of type <see cref="IControlDataItemCollectionClampViewModel"/>.
	/// </summary>
	public DataTemplate CollectionClampDataTemplate { get; set; }

	/// <summary>
	/// A template for an takedown main open item. A table item of type <see cref="IControlDataItemTakeDownMainOpenViewModel"/>.
	/// </summary>
	public DataTemplate TakeDownMainOpenDataTemplate { get; set; }

	/// <summary>
	/// A template for a transfer multisystem item. A table item of type <see cref="IControlDataItemTransferMultiSystemViewModel"/>.
	/// </summary>
	public DataTemplate TransferMultiSystemDataTemplate { get; set; }

	/// <summary>
	/// A template for a transfer surrounding item. A table item of type <see cref="IControlDataItemTransferSurroundingViewModel"/>.
	/// </summary>
	public DataTemplate TransferSurroundingDataTemplate { get; set; }

	/// <summary>
	/// A template for a presser foot2 item. A table item of type <see cref="IControlDataItemPresserFootWViewModel"/>.
	/// </summary>
	public DataTemplate ControlDataPresserFootWDataTemplate { get; set; }

	/// <summary>
	/// A template for a presser foot item. A table item of type <see cref="IControlDataItemPresserFootEViewModel"/>.
	/// </summary>
	public DataTemplate ControlDataPresserFootEDataTemplate { get; set; }

	/// <summary>
	/// A template for a yci item. A table item of type <see cref="ITableItemYciViewModel"/>.
	/// </summary>
	public DataTemplate YciDataTemplate { get; set; }

	/// <summary>
	/// A template for a yc preset item. A table item of type <see cref="IControlDataItemYcPresetViewModel"/>.
	/// </summary>
	public DataTemplate YcPresetDataTemplate { get; set; }

	/// <summary>
	/// A template for a ydi item. A table item of type <see cref="ITableItemYdiViewModel"/>.
	/// </summary>
	public DataTemplate YdiDataTemplate { get; set; }

	/// <summary>
	/// A template for a ypi item. A table item of type <see cref="ITableItemYpiViewModel"/>.
	/// </summary>
	public DataTemplate YpiDataTemplate { get; set; }

	/// <summary>
	/// A template for an additional ypi item. A table item of type <see cref="IControlDataItemYpiAdditionalViewModel"/>.
	/// </summary>
	public DataTemplate YpiAdditionalDataTemplate { get; set; }

	/// <summary>
	/// A template for an check area yc offset item. A table item of type <see cref="IControlDataItemCheckAreaYcOffsetViewModel"/>.
	/// </summary>
	public DataTemplate CheckAreaYcOffsetDataTemplate { get; set; }

	/// <summary>
	/// A template for an item with text. A index of type <see cref="ITableItemFournisseurIndexViewModel"/>.
	/// </summary>
	public DataTemplate FournisseurDataTemplate { get; set; }

	/// <summary>
	/// A template for an item with text. A index of type <see cref="ITableItemFournisseurIndexViewModel"/>.
	/// </summary>
	public DataTemplate FournisseurSelectedDataTemplate { get; set; }

	/// <summary>
	/// A template for an additional fournisseur item. A index of type <see cref="IControlDataItemFournisseurAdditionalViewModel"/>.
	/// </summary>
	public DataTemplate FournisseurAdditionalDataTemplate { get; set; }

	/// <summary>
	/// Every check is an "is" test applied in order and the first match wins. An item implementing
	/// several of these interfaces therefore takes the template of the earliest check, so moving a
	/// check can change how an item renders.
	/// </summary>
	public override DataTemplate SelectTemplate(object item, DependencyObject container)
	{
		// Finding a ComboBox ancestor means the container lives in a drop-down, and that switches
		// the whole method to the compact branch.
		var comboBox = VisualHelperClass.FindAncestor<ComboBox>(container);
		// The cast is done once here because the color test is needed in both branches.
		var colorSelectionViewModel = item as ColorSelectionViewModel;

		// Inside a ComboBox only the types below get a dedicated template; every other item falls
		// through to IndicatorDataTemplate, not to its type-specific template further down.
		if (comboBox != null)
		{
			// If the item is a fournisseur index, select the FournisseurSelected template
			if (item is ITableItemFournisseurIndexViewModel)
			{
				// Fournisseur indexes are tested before the general ref base check, so they get
				// their own selected template even if they also implement
				// ITableItemRefBaseViewModel.
				return FournisseurSelectedDataTemplate;
			}

			// If the item is a TableItemRefBase object, select the TableItemRefBase container style
			if (item is ITableItemRefBaseViewModel)
			{
				// Any remaining ref table item gets the indicator template for ref tables. Color
				// or symbol view models that implemented ITableItemRefBaseViewModel would also
				// stop here and never reach their own checks.
				return IndicatorRefTableDataTemplate;
			}

			// If the item is a color, select the Color container style
			if (colorSelectionViewModel != null)
			{
				return ColorSelectedDataTemplate;
			}

			// If the item is a knittung element, select the KnittingElement container style
			if (item is SearchAndReplaceKnittingElementItemViewModel)
			{
				return KnittingElementSelectedDataTemplate;
			}

			// If the item is a arrange element, select the ArrangeElement container style
			if (item is SearchAndReplaceColorArrangeElementItemViewModel)
			{
				return ColorArrangeElementSelectedDataTemplate;
			}

			// If the item is a knitting arrange element, select the KnittingArrangeElement container style
			if (item is SearchAndReplaceKnittingArrangeElementItemViewModel)
			{
				return KnittingArrangeElementSelectedDataTemplate;
			}

			// If the item is a symbol, select the Symbol container style
			if (item is ISymbolItemViewModel)
			{
				return SymbolSelectedDataTemplate;
			}

			// If the item is a symbol, select the Symbol container style
			if (item is SymbolItemViewModel)
			{
				return SymbolSelectedDataTemplate;
			}

			// If the item is a NeedleRange Mark Item, select the Symbol container style
			if (item is NeedleRangeMarkItemViewModel)
			{
				return SymbolSelectedDataTemplate;
			}

			// If the item is a YCS, select the YCS container style
			if (item is YcsItemViewModel)
			{
				return YcsSelectedDataTemplate;
			}

			// This is the fallback for every other item in a ComboBox, null included.
			return IndicatorDataTemplate;
		}

		// If the item is a DefaultSearchAndReplaceItemViewModel, select the Default container style
		if (item is DefaultSearchAndReplaceItemViewModel)
		{
			// The default, unknown and remove items all share DefaultDataTemplate. They are
			// checked first outside a ComboBox so these special entries never pick up a
			// type-specific template.
			return DefaultDataTemplate;
		}

		// If the item is a IsUnknownSearchAndReplaceItemViewModel, select the Default container style
		if (item is IsUnknownSearchAndReplaceItemViewModel)
		{
			return DefaultDataTemplate;
		}

		// If the item is a RemoveSearchAndReplaceItemViewModel, select the Default container style
		if (item is RemoveSearchAndReplaceItemViewModel)
		{
			return DefaultDataTemplate;
		}

		// If the item is a IControlDataItemTakeDownMainOpenViewModel, select the TakeDownMainOpen container style
		if (item is IControlDataItemTakeDownMainOpenViewModel)
		{
			return TakeDownMainOpenDataTemplate;
		}

		// If the item is a IControlDataItemCarriageDirectionViewModel, select the OnlyText container style
		if (item is IControlDataItemCarriageDirectionViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IControlDataItemCollectionChamberMonitoringViewModel, select the OnlyText container style
		if (item is IControlDataItemCollectionChamberMonitoringViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a CarriageSpeed object, select the CarriageSpeed container style
		if (item is ITableItemCarriageSpeedViewModel)
		{
			return CarriageSpeedDataTemplate;
		}

		// If the item is a ControlDataItemComb object, select the Comb container style
		if (item is IControlDataItemCombViewModel)
		{
			return CombDataTemplate;
		}

		// If the item is a Cycle object, select the Cycle container style
		if (item is ITableItemCycleViewModel)
		{
			return CycleDataTemplate;
		}

		// If the item is a ColumnCycle object, select the ColumnCycle container style
		if (item is ITableItemColumnCycleViewModel)
		{
			return ColumnCycleDataTemplate;
		}

		// If the item is a IControlDataItemIntarsiaBindingViewModel, select the OnlyText container style
		if (item is IControlDataItemIntarsiaBindingViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IControlDataItemKnittingInRackingViewModel, select the OnlyText container style
		if (item is IControlDataItemKnittingInRackingViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IControlDataItemKnittingOutViewModel, select the OnlyText container style
		if (item is IControlDataItemKnittingOutViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IControlDataItemKnittingSystemViewModel, select the OnlyText container style
		if (item is IControlDataItemKnittingSystemViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IControlDataItemLockRearrangeRowViewModel, select the OnlyText container style
		if (item is IControlDataItemLockRearrangeRowViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IControlDataItemMachineSlowViewModel, select the OnlyText container style
		if (item is IControlDataItemMachineSlowViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IControlDataItemSeparateKnitAndTransferViewModel, select the OnlyText container style
		if (item is IControlDataItemSeparateKnitAndTransferViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IControlDataItemMachineStopViewModel, select the MachineStop container style
		if (item is IControlDataItemMachineStopViewModel)
		{
			return MachineStopDataTemplate;
		}

		// If the item is a TableItemRackingCorrection object, select the RackingCorrection container style
		if (item is ITableItemRackingCorrectionViewModel)
		{
			return RackingCorrectionDataTemplate;
		}

		// If the item is a IControlDataItemRackingRearTypeViewModel, select the OnlyText container style
		if (item is IControlDataItemRackingRearTypeViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a TableItemReclaiming object, select the Reclaiming container style
		if (item is ITableItemReclaimingViewModel)
		{
			return ReclaimingDataTemplate;
		}

		// If the item is a TableItemRowSintralFunctionCall object, select the RowSintralFunctionCall container style
		if (item is ITableItemRowSintralFunctionCallViewModel)
		{
			return RowSintralFunctionCallDataTemplate;
		}

		// If the item is a TableItemSintralPrint object, select the SintralPrint container style
		if (item is ITableItemSintralPrintViewModel)
		{
			return SintralPrintDataTemplate;
		}

		// If the item is a TableItemStitchLength object, select the StitchLength container style
		if (item is ITableItemStitchLengthViewModel)
		{
			return StitchLengthDataTemplate;
		}

		// If the item is a TableItemStitchLengthSecond object, select the StitchLengthSecond container style
		if (item is ITableItemStitchLengthSecondViewModel)
		{
			return StitchLengthSecondDataTemplate;
		}

		// If the item is a TableItemFormBorderColor object, select the OnlyText container style
		if (item is ITableItemFormBorderColorViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a ITableItemFormMarksViewModel, select the OnlyText container style
		if (item is ITableItemFormMarksViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IControlDataItemStrokeViewModel, select the OnlyText container style
		if (item is IControlDataItemStrokeViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a TableItemTakeDownAuxiliary object, select the TakeDownAuxiliary container style
		if (item is ITableItemTakeDownAuxiliaryViewModel)
		{
			return TakeDownAuxiliaryDataTemplate;
		}

		// If the item is a IControlDataItemTakeDownFabricSensorViewModel, select the OnlyText container style
		if (item is IControlDataItemTakeDownFabricSensorViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a TableItemTakeDownMain object, select the TakeDownMain container style
		if (item is ITableItemTakeDownMainViewModel)
		{
			return TakeDownMainDataTemplate;
		}

		// Presser foot correction table items get their own template.
		if (item is ITableItemPresserFootCorrectionViewModel)
		{
			return PresserFootCorrectionDataTemplate;
		}

		// If the item is a IControlDataItemCollectionClampViewModel object, select the CollectionClamp container style
		if (item is IControlDataItemCollectionClampViewModel)
		{
			return CollectionClampDataTemplate;
		}

		// If the item is a IControlDataItemTransferCastingOffCombineViewModel, select the OnlyText container style
		if (item is IControlDataItemTransferCastingOffCombineViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IControlDataItemTransferMultiSystemViewModel, select the TransferMultiSystem container style
		if (item is IControlDataItemTransferMultiSystemViewModel)
		{
			return TransferMultiSystemDataTemplate;
		}

		// If the item is a ControlDataItemTransferSurrounding, select the TransferSurrounding container style
		if (item is IControlDataItemTransferSurroundingViewModel)
		{
			return TransferSurroundingDataTemplate;
		}

		// If the item is a IControlDataItemPresserFootEViewModel, select the PresserFoot container style
		if (item is IControlDataItemPresserFootEViewModel)
		{
			return ControlDataPresserFootEDataTemplate;
		}

		// If the item is a IControlDataItemPresserFootWViewModel, select the PresserFoot container style
		if (item is IControlDataItemPresserFootWViewModel)
		{
			return ControlDataPresserFootWDataTemplate;
		}

		// If the item is a IControlDataItemPresserFootSViewModel, select the OnlyText container style
		if (item is IControlDataItemPresserFootSViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IControlDataItemYlcViewModel, select the OnlyText container style
		if (item is IControlDataItemYlcViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IControlDataItemCheckAreaYcOffsetViewModel object, select the CheckAreaYcOffset container style
		if (item is IControlDataItemCheckAreaYcOffsetViewModel)
		{
			return CheckAreaYcOffsetDataTemplate;
		}

		// If the item is a IControlDataItemRackingRearValueViewModel, select the OnlyText container style
		if (item is IControlDataItemRackingRearValueViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a TableItemYci object, select the Yci container style
		if (item is ITableItemYciViewModel)
		{
			return YciDataTemplate;
		}

		// If the item is a TableItemYdi object, select the Ydi container style
		if (item is ITableItemYdiViewModel)
		{
			return YdiDataTemplate;
		}

		// If the item is a TableItemYpi object, select the Ypi container style
		if (item is ITableItemYpiViewModel)
		{
			return YpiDataTemplate;
		}

		// If the item is a color object, select the Color container style
		if (colorSelectionViewModel != null)
		{
			// Outside a ComboBox, ColorSelectionViewModel is checked only after the table-item
			// interfaces above, so one of those earlier types takes priority if the object also
			// implements it.
			return ColorDataTemplate;
		}

		// If the item is a INeedleActionItemViewModel, select the OnlyText container style
		if (item is INeedleActionItemViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a NeedleActionItemViewModel, select the OnlyText container style
		if (item is NeedleActionItemViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a Symbol object, select the Symbol container style
		if (item is ISymbolItemViewModel)
		{
			// The interface check and the class checks all map to the same symbol template. A
			// SymbolItemViewModel or NeedleRangeMarkItemViewModel reaches the later checks only if
			// it does not implement ISymbolItemViewModel.
			return SymbolDataTemplate;
		}

		// If the item is a Symbol object, select the Symbol container style
		if (item is SymbolItemViewModel)
		{
			return SymbolDataTemplate;
		}

		// If the item is a NeedleRangeMarkItemViewModel object, select the Symbol container style
		if (item is NeedleRangeMarkItemViewModel)
		{
			return SymbolDataTemplate;
		}

		// If the item is a Ycs object, select the Ycs container style
		if (item is YcsItemViewModel)
		{
			return YcsDataTemplate;
		}

		// If the item is a ITableItemRowRangeMarkViewModel object, select the RowRangeMark container style
		if (item is ITableItemRowRangeMarkViewModel)
		{
			return RowRangeMarkDataTemplate;
		}

		// If the item is a IControlDataItemRackingAdditionalFrontValueViewModel, select the OnlyText container style
		if (item is IControlDataItemRackingAdditionalFrontValueViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IControlDataItemRackingAdditionalRearValueViewModel, select the OnlyText container style
		if (item is IControlDataItemRackingAdditionalRearValueViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IControlDataItemHoldDownFrontViewModel, select the OnlyText container style
		if (item is IControlDataItemHoldDownFrontViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IControlDataItemHoldDownRearViewModel, select the OnlyText container style
		if (item is IControlDataItemHoldDownRearViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IControlDataItemLockBorderFixationViewModel, select the OnlyText container style
		if (item is IControlDataItemLockBorderFixationViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IControlDataItemSystemFunctionViewModel, select the OnlyText container style
		if (item is IControlDataItemSystemFunctionViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IControlDataItemYcPresetViewModel, select the YcPreset container style
		if (item is IControlDataItemYcPresetViewModel)
		{
			return YcPresetDataTemplate;
		}

		// If the item is a knittung element, select the KnittingElement container style
		if (item is SearchAndReplaceKnittingElementItemViewModel)
		{
			return KnittingElementDataTemplate;
		}

		// If the item is a arrange element, select the ArrangeElement container style
		if (item is SearchAndReplaceColorArrangeElementItemViewModel)
		{
			return ColorArrangeElementDataTemplate;
		}

		// If the item is a knitting arrange element, select the KnittingArrangeElement container style
		if (item is SearchAndReplaceKnittingArrangeElementItemViewModel)
		{
			return KnittingArrangeElementDataTemplate;
		}

		// If the item is a IControlDataItemTakeDownMainAdditionalViewModel object, select the TakeDownMainAdditional container style
		if (item is IControlDataItemTakeDownMainAdditionalViewModel)
		{
			return TakeDownMainAdditionalDataTemplate;
		}

		// If the item is a IControlDataItemYpiAdditionalViewModel, select the YpiAdditional container style
		if (item is IControlDataItemYpiAdditionalViewModel)
		{
			return YpiAdditionalDataTemplate;
		}

		// If the item is a IShapeFlagItemViewModel, select the OnlyText container style
		if (item is IShapeFlagItemViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IShapeNarrowingLookItemViewModel, select the OnlyText container style
		if (item is IShapeNarrowingLookItemViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IShapeOverlapWidthNarrowingItemViewModel, select the OnlyText container style
		if (item is IShapeOverlapWidthNarrowingItemViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IShapeSteppingDirectionItemViewModel, select the OnlyText container style
		if (item is IShapeSteppingDirectionItemViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a StepMarkItemViewModel, select the OnlyText container style
		if (item is StepMarkItemViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IShapeOverlapWidthWideningItemViewModel, select the OnlyText container style
		if (item is IShapeOverlapWidthWideningItemViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a TableItemColor object, select the OnlyText container style
		if (item is ITableItemColorViewModel)
		{
			// ITableItemColorViewModel shows as plain text here, apart from
			// ColorSelectionViewModel, which was matched earlier.
			return OnlyTextDataTemplate;
		}

		// If the item is a ITableItemFournisseurIndexViewModel object, select the Fournisseur container style
		if (item is ITableItemFournisseurIndexViewModel)
		{
			// Outside a ComboBox, fournisseur indexes are checked late, so any earlier matching
			// interface wins.
			return FournisseurDataTemplate;
		}

		// If the item is a IControlDataItemFournisseurAdditionalViewModel object, select the FournisseurAdditional container style
		if (item is IControlDataItemFournisseurAdditionalViewModel)
		{
			return FournisseurAdditionalDataTemplate;
		}

		// If the item is a SystemModificationRepositoryItemViewModel, select the OnlyText container style
		if (item is SystemModificationRepositoryItemViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a InsideOutsideFormRepositoryItemViewModel, select the OnlyText container style
		if (item is InsideOutsideFormRepositoryItemViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a IControlDataItemKwLayerViewModel, select the OnlyText container style
		if (item is IControlDataItemKwLayerViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// If the item is a TableItemNeedleBedDistance, select the OnlyText container style
		if (item is ITableItemNeedleBedDistanceViewModel)
		{
			return OnlyTextDataTemplate;
		}

		// Unmatched items outside a ComboBox, null included, go to the base selector.
		return base.SelectTemplate(item, container);
	}
}
