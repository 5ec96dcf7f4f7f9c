/*
 * Builds and hands out the knitting-element selectors, table columns, hotkeys, clipboard handling
 * and color-table observation for the color-parameter table view model. Nine selector helpers are
 * created once, each gets the same entry settings, and each is handed to one consumer at a time
 * through a getter that first drops the previous consumer's handlers. StartObserve and StopObserve
 * subscribe to and unsubscribe from the project's color table, and additions to that table trigger
 * a refresh of the color-parameter items. Copy and paste run through the base table class, which
 * calls the overrides here for the format name, the per-item copy and wrapper creation.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Tables.YarnCarrierParameter;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Converter;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.LoopProcessingSelector.Helper;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.Tables.Resourcen.Helper;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using static Phx.Components.UI.BasicControls.Helpers.Property;

namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter;

public partial class
	TableColorParameterControlViewModel : TableBaseControlViewModel<ITableRefColorParameter, ITableItemRefColorParameter,
	ITableItemColorParameterViewModel, TableItemColorParameterWrapperViewModel>
{
	/// <summary>
	/// Creates one selector helper per knitting-element column group, each bound to the project
	/// data, with empty allowed type and subtype lists. The shared entry settings are applied
	/// afterwards by the static overload, so every helper ends up with the same empty and
	/// change-directory entries.
	/// </summary>
	private void InitKnittingElementSelector()
	{
		knitInKnittingActionSelector = new KnittingActionSelectorHelper(PatternProjectDataViewModel)
		{
			AllowedKnittingElementTypes = [ /* other version: ModuleTypes.Functional (no such module type here) */ ],
			AllowedKnittingElementSubTypes = [ /* other version: ModuleSubTypes.KnitIn (no such sub types here) */ ],
		};

		knitOutKnittingActionSelector = new KnittingActionSelectorHelper(PatternProjectDataViewModel)
		{
			AllowedKnittingElementTypes = [ /* other version: ModuleTypes.Functional (no such module type here) */ ],
			AllowedKnittingElementSubTypes = [ /* other version: ModuleSubTypes.KnitOut (no such sub types here) */ ],
		};

		bindingBeginKnittingActionSelector = new KnittingActionSelectorHelper(PatternProjectDataViewModel)
		{
			AllowedKnittingElementTypes = [ /* other version: ModuleTypes.Functional (no such module type here) */ ],
			AllowedKnittingElementSubTypes = [ /* other version: ModuleSubTypes.IntarsiaBindingBegin, ModuleSubTypes.KnotAtColorField (no such sub types here) */ ],
		};

		bindingEndKnittingActionSelector = new KnittingActionSelectorHelper(PatternProjectDataViewModel)
		{
			AllowedKnittingElementTypes = [ /* other version: ModuleTypes.Functional (no such module type here) */ ],
			AllowedKnittingElementSubTypes = [ /* other version: ModuleSubTypes.IntarsiaBindingEnd, ModuleSubTypes.KnotAtColorField (no such sub types here) */ ],
		};

		bindingLeftKnittingActionSelector = new KnittingActionSelectorHelper(PatternProjectDataViewModel)
		{
			AllowedKnittingElementTypes = [ /* other version: ModuleTypes.Functional (no such module type here) */ ],
			AllowedKnittingElementSubTypes = [ /* other version: ModuleSubTypes.BorderProcessing (no such sub types here) */ ],
		};

		bindingRightKnittingActionSelector = new KnittingActionSelectorHelper(PatternProjectDataViewModel)
		{
			AllowedKnittingElementTypes = [ /* other version: ModuleTypes.Functional (no such module type here) */ ],
			AllowedKnittingElementSubTypes = [ /* other version: ModuleSubTypes.BorderProcessing (no such sub types here) */ ],
		};

		borderProcessingLeftKnittingActionSelector = new KnittingActionSelectorHelper(PatternProjectDataViewModel)
		{
			AllowedKnittingElementTypes = [ /* other version: ModuleTypes.Functional (no such module type here) */ ],
			AllowedKnittingElementSubTypes = [ /* other version: ModuleSubTypes.BorderTubeKnitting (no such sub types here) */ ]
		};

		borderProcessingRightKnittingActionSelector = new KnittingActionSelectorHelper(PatternProjectDataViewModel)
		{
			AllowedKnittingElementTypes = [ /* other version: ModuleTypes.Functional (no such module type here) */ ],
			AllowedKnittingElementSubTypes = [ /* other version: ModuleSubTypes.BorderTubeKnitting (no such sub types here) */ ]
		};

		borderProcessingMultiGaugeKnittingActionSelector = new KnittingActionSelectorHelper(PatternProjectDataViewModel)
		{
			AllowedKnittingElementTypes = [ /* other version: ModuleTypes.Functional (no such module type here) */ ],
			AllowedKnittingElementSubTypes = [ /* other version: ModuleSubTypes.BorderProcessingMultiGaugeLeft, ModuleSubTypes.BorderProcessingMultiGaugeRight (no such sub types here) */ ]
		};

		// The call order has no effect on the result, since each call touches only its own helper.
		InitKnittingElementSelector(bindingRightKnittingActionSelector);
		InitKnittingElementSelector(bindingBeginKnittingActionSelector);
		InitKnittingElementSelector(bindingLeftKnittingActionSelector);
		InitKnittingElementSelector(bindingEndKnittingActionSelector);
		InitKnittingElementSelector(borderProcessingMultiGaugeKnittingActionSelector);
		InitKnittingElementSelector(borderProcessingLeftKnittingActionSelector);
		InitKnittingElementSelector(knitOutKnittingActionSelector);
		InitKnittingElementSelector(knitInKnittingActionSelector);
		InitKnittingElementSelector(borderProcessingRightKnittingActionSelector);
	}
	/// <summary>
	/// Each getter returns the single shared helper for its group after removing all of its
	/// SelectedKnittingElementChanged handlers. A new consumer therefore starts with no listeners,
	/// and any consumer that got the helper earlier stops receiving change notifications.
	/// </summary>
	internal KnittingActionSelectorHelper GetBindingLeftKnittingElementSelector()
	{
		bindingLeftKnittingActionSelector.ClearSelectedKnittingElementChangedEventHandlers();
		return bindingLeftKnittingActionSelector;
	}
	internal KnittingActionSelectorHelper GetBindingRightKnittingElementSelector()
	{
		bindingRightKnittingActionSelector.ClearSelectedKnittingElementChangedEventHandlers();
		return bindingRightKnittingActionSelector;
	}
	internal KnittingActionSelectorHelper GetBorderProcessingLeftKnittingElementSelector()
	{
		borderProcessingLeftKnittingActionSelector.ClearSelectedKnittingElementChangedEventHandlers();
		return borderProcessingLeftKnittingActionSelector;
	}
	internal KnittingActionSelectorHelper GetBorderProcessingRightKnittingElementSelector()
	{
		borderProcessingRightKnittingActionSelector.ClearSelectedKnittingElementChangedEventHandlers();
		return borderProcessingRightKnittingActionSelector;
	}
	internal KnittingActionSelectorHelper GetBorderProcessingMultiGaugeKnittingElementSelector()
	{
		borderProcessingMultiGaugeKnittingActionSelector.ClearSelectedKnittingElementChangedEventHandlers();
		return borderProcessingMultiGaugeKnittingActionSelector;
	}
	internal KnittingActionSelectorHelper GetBindingEndKnittingElementSelector()
	{
		bindingEndKnittingActionSelector.ClearSelectedKnittingElementChangedEventHandlers();
		return bindingEndKnittingActionSelector;
	}
	internal KnittingActionSelectorHelper GetBindingBeginKnittingElementSelector()
	{
		bindingBeginKnittingActionSelector.ClearSelectedKnittingElementChangedEventHandlers();
		return bindingBeginKnittingActionSelector;
	}
	internal KnittingActionSelectorHelper GetKnitOutKnittingElementSelector()
	{
		knitOutKnittingActionSelector.ClearSelectedKnittingElementChangedEventHandlers();
		return knitOutKnittingActionSelector;
	}
	internal KnittingActionSelectorHelper GetKnitInKnittingElementSelector()
	{
		knitInKnittingActionSelector.ClearSelectedKnittingElementChangedEventHandlers();
		return knitInKnittingActionSelector;
	}

	/// <summary>
	/// Shows the change-directory entry and an empty entry, and sets the empty entry's key to
	/// Guid.Empty. The default key or id is null, so an empty selection and a missing default stay
	/// two different values.
	/// </summary>
	private static void InitKnittingElementSelector(KnittingActionSelectorHelper knittingActionSelectorHelper)
	{
		knittingActionSelectorHelper.ShowChangeDirectoryEntry = true;
		knittingActionSelectorHelper.ShowEmptyEntry = true;
		knittingActionSelectorHelper.EmptyEntryKeyOrId = new UnionKeKeyOrId(Guid.Empty);
		knittingActionSelectorHelper.DefaultKeyOrIdValue = null;
	}

	/// <summary>
	/// Calls StopObserve first so that calling this twice does not register the handlers twice,
	/// which would make each event run the handlers twice.
	/// </summary>
	public void StartObserve()
	{
		StopObserve();
		// Must be called before OnTableColorViewModelChanged because of the IsReferencedChanged
		PatternProjectDataViewModel.TableColorParameterViewModel.UndoGroupId = UndoGroupId;
		// Subscribes to reference changes and to the color item collection, then runs the change
		// handler once with a null sender, a null item and false. That first call applies the
		// current state right away instead of waiting for the first event.
		PatternProjectDataViewModel.TableColorViewModel.IsReferencedChanged += OnTableColorViewModelChanged;
		PatternProjectDataViewModel.TableColorViewModel.Items.AddCollectionChanged(OnTableColorCollectionChanged);
		OnTableColorViewModelChanged(null, new EventArgs<ITableItemColorViewModel, bool>(null, false));
	}

	/// <summary>
	/// Only an Add to the color table refreshes the color-parameter items. Remove, Replace, Move
	/// and Reset are ignored here, so removing a color does not trigger this refresh.
	/// </summary>
	private void OnTableColorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{

		var updateColorParameterItems = false;
		switch (e.Action)
		{
			case NotifyCollectionChangedAction.Add:
				updateColorParameterItems = true;
				break;
		}
		if (updateColorParameterItems)
		{
			UpdateColorParameterItems();
		}
	}

	/// <summary>
	/// Undoes StartObserve: it clears the undo group id back to Guid.Empty and detaches both
	/// handlers that StartObserve attached.
	/// </summary>
	public void StopObserve()
	{
		PatternProjectDataViewModel.TableColorParameterViewModel.UndoGroupId = Guid.Empty;
		PatternProjectDataViewModel.TableColorViewModel.Items.RemoveCollectionChanged(OnTableColorCollectionChanged);
		PatternProjectDataViewModel.TableColorViewModel.IsReferencedChanged -= OnTableColorViewModelChanged;
	}

	/// <summary>
	/// Copy and paste hotkeys are handled here with the grid selection. Any other hotkey, or a copy
	/// or paste whose command refuses the list, falls through to the base handler. Returns true
	/// only when a command ran.
	/// </summary>
	public override bool HandleHotKey(KeyEventArgs e)
	{
		var hotkey = HotkeyConfiguration.GetHotKeyAction(this, e);
		// this must be done so that the correct selection from the dialog is passed
		var itemList = SelectedDataGridItems.OfType<TableItemColorParameterWrapperViewModel>().ToList();
		// Distinct removes duplicate selections, for example the same wrapper listed twice, so
		// each row is copied or pasted once.
		itemList = itemList.Distinct().ToList();
		switch (hotkey)
		{
			case HotkeyActions.PasteItem:
				if (PasteCommand.CanExecute(itemList))
				{
					PasteCommand.Execute(itemList);
					return true;
				}

				break;
			case HotkeyActions.CopyItem:
				if (CopyCommand.CanExecute(itemList))
				{
					CopyCommand.Execute(itemList);
					return true;
				}

				break;
		}

		return base.HandleHotKey(e);
	}

	#region Columns

	/// <summary>
	/// Builds the columns group by group, in this order: global, knit-in, knit-out, binding,
	/// border, multi-gauge and clamp. The description column comes last.
	/// </summary>
	internal sealed override void CreateColumns()
	{
		CreateGlobalColumns();
		CreateKnitInColumns();
		CreateKnitOutColumns();
		CreateBindingColumns();
		CreateBorderColumns();
		// The multi-gauge columns are always made (the single-bed project kind that had none is
		// another version's).
		if (true /* PatternProjectDataViewModel.ProjectKind != PatternProjectKind.SingleBed (other version) */)
		{
			// The multi-gauge columns are always created, because the condition above is the
			// constant true.
			CreateMultiGaugeColumns();
		}

		CreateClampColumns();

		// The description column binds to the property path given by NameOf on DummyItem. It
		// starts hidden (IsVisible false), so the user has to switch it on.
		ColumnsSource.Add(new TextColumnPropertyWrapper(ColorParameterColumns.Description)
		{
			Binding = NameOf(() => DummyItem.ItemViewModel.Description),
			ColumnProperties =
			{
				TranslationKey = "DescriptionHeaderTables",
				TranslationToolTipKey = "DescriptionTooltipTables",
				IsVisible = false
			}
		});
	}
	/// <summary>
	/// Maps a parameter type to its header tooltip translation key. The dictionary indexer throws
	/// KeyNotFoundException for any type not listed, so every column type passed in must have an
	/// entry here. For example, typeof(ClampKind) returns
	/// "YarnCarrierDialog_FPM_HeaderTooltipClampSetting".
	/// </summary>
	internal static string GetColumnNameTranslationKey(Type type)
	{

		// The dictionary is rebuilt on every call, so each lookup pays for building all the
		// entries.
		var tooltips = new Dictionary<Type, string>
		{
			[typeof(CombineYc)] = "YarnCarrierDialog_FPM_HeaderTooltipCombineYc",
			[typeof(SwingYc)] = "YarnCarrierDialog_FPM_HeaderTooltipSwingYc",
			[typeof(FirstKnittingDirection)] = "YarnCarrierDialog_FPM_HeaderTooltipKnitInDirection",
			[typeof(KnitInKe)] = "YarnCarrierDialog_FPM_HeaderTooltipKnitInKe",
			[typeof(RowPlacementKnitIn)] = "YarnCarrierDialog_FPM_HeaderTooltipKnitInRowOffset",
			[typeof(BindingColorFieldBeginKe)] = "YarnCarrierDialog_FPM_HeaderTooltipBindingColorFieldKnitInKe",
			[typeof(KnitOutDirection)] = "YarnCarrierDialog_FPM_HeaderTooltipDirectionKnitOut",
			[typeof(KnitOutKe)] = "YarnCarrierDialog_FPM_HeaderTooltipKnitOutKe",
			[typeof(RowPlacementKnitOut)] = "YarnCarrierDialog_FPM_HeaderTooltipKnitOutRowOffset",
			[typeof(BindingColorFieldEndKe)] = "YarnCarrierDialog_FPM_HeaderTooltipBindingColorFieldKnitOutKe",
			[typeof(LeftBindingType)] = "YarnCarrierDialog_FPM_HeaderTooltipLeftBinding",
			[typeof(RightBindingType)] = "YarnCarrierDialog_FPM_HeaderTooltipRightBinding",
			[typeof(LeftBindingDirection)] = "YarnCarrierDialog_FPM_HeaderTooltipLeftBindingDirection",
			[typeof(RightBindingDirection)] = "YarnCarrierDialog_FPM_HeaderTooltipRightBindingDirection",
			[typeof(LeftBindingKe)] = "YarnCarrierDialog_FPM_HeaderTooltipLeftBindingKe",
			[typeof(RightBindingKe)] = "YarnCarrierDialog_FPM_HeaderTooltipRightBindingKe",
			[typeof(LeftBorderCorrectingKe)] = "YarnCarrierDialog_FPM_HeaderTooltipLeftBorderCorrectingKe",
			[typeof(RightBorderCorrectingKe)] = "YarnCarrierDialog_FPM_HeaderTooltipRightBorderCorrectingKe",
			[typeof(ClampKind)] = "YarnCarrierDialog_FPM_HeaderTooltipClampSetting",
			[typeof(ClampRowKind)] = "YarnCarrierDialog_FPM_HeaderTooltipClampRowKind",
			[typeof(ClampOpen)] = "YarnCarrierDialog_FPM_HeaderTooltipClampOpenSetting",
			[typeof(YcBorderPosInstruction)] = "YarnCarrierDialog_FPM_HeaderTooltipBorderPos",
			[typeof(YcInSystem)] = "YarnCarrierDialog_FPM_HeaderTooltipYcInSystem",
			[typeof(PriorityKnitOut)] = "YarnCarrierDialog_FPM_HeaderTooltipKnitPriorityOut",
			[typeof(PriorityKnitIn)] = "YarnCarrierDialog_FPM_HeaderTooltipPriorityKnitIn",
			[typeof(KnotColumnOffsetKnitIn)] = "YarnCarrierDialog_FPM_HeaderTooltipKnitInKnotColumnOffset",
			[typeof(KnotColumnOffsetKnitOut)] = "YarnCarrierDialog_FPM_HeaderTooltipKnotColumnOffsetForKnitOut",
			[typeof(LeftBorderStep)] = "YarnCarrierDialog_FPM_HeaderTooltipLeftBorderStep",
			[typeof(RightBorderStep)] = "YarnCarrierDialog_FPM_HeaderTooltipRightBorderStep",
			[typeof(ColumnCountForKnitIn)] = "YarnCarrierDialog_FPM_HeaderTooltipColumnsCountKnitIn",
			[typeof(CountRowsNotUsedForKnitOut)] = "YarnCarrierDialog_FPM_HeaderTooltipRowsTillKnitOut"
		};
		return tooltips[type];
	}
	#endregion

	#region Implementation of TableControlViewModel_CopyAndPaste
	protected override void CopyDataItemToItem(ITableItemRefColorParameter clipboardItem, TableItemColorParameterWrapperViewModel wrapperItem)
	{
		// The description and three border and system fields are set through the item's view
		// models. After that, each parameter group of the clipboard item copies itself into the
		// matching parameter object of the target.
		wrapperItem.ItemViewModel.Description = clipboardItem.Description;
		wrapperItem.ItemViewModel.AdditionalViewModel.YcBorderPosInstruction = clipboardItem.Additional.YcBorderPosInstruction;
		wrapperItem.ItemViewModel.AdditionalViewModel.YcBorderPosNeedleOffset = clipboardItem.Additional.YcBorderPosNeedleOffset;
		wrapperItem.ItemViewModel.AdditionalViewModel.YcInSystem = clipboardItem.Additional.YcInSystem;

		clipboardItem.Additional.CopyTo(wrapperItem.ItemViewModel.AdditionalParameter);
		clipboardItem.BorderProcessing.CopyTo(wrapperItem.ItemViewModel.BorderProcessingParameter);
		clipboardItem.Clamp.CopyTo(wrapperItem.ItemViewModel.ClampParameter);
		clipboardItem.IntarsiaBinding.CopyTo(wrapperItem.ItemViewModel.IntarsiaBindingParameter);
		clipboardItem.KnitIn.CopyTo(wrapperItem.ItemViewModel.KnitInParameter);
		clipboardItem.KnitOut.CopyTo(wrapperItem.ItemViewModel.KnitOutParameter);
		clipboardItem.YarnCarrier.CopyTo(wrapperItem.ItemViewModel.YarnCarrierParameter);

		// After the copy, the begin binding or knot element is cleared when this wrapper does not
		// allow editing it. A pasted value therefore cannot remain in a field the user cannot
		// change.
		if (!wrapperItem.IsKnitInBindingOrKnotAtColorFieldBeginKnittingElementEditAble)
		{
			wrapperItem.ItemViewModel.KnitInViewModel.BindingOrKnotAtColorFieldBeginKnittingElement = null;
		}
	}
	#endregion

	/// <summary>
	/// Name of the clipboard format. Copy and paste must use the same string, or pasted data will
	/// not be recognized as color-parameter items.
	/// </summary>
	protected override string GetCopyPasteFormat()
	{
		return "TableColorParameterIndex";
	}

	/// <summary>
	/// ToList returns a new list, so sorting it does not reorder InternalItems directly.
	/// </summary>
	protected override IList<TableItemColorParameterWrapperViewModel> GetItemsForSorting()
	{
		return InternalItems.ToList();
	}

	/// <summary>
	/// Wraps each newly added item view model in a wrapper whose owner is this table.
	/// </summary>
	protected override TableItemColorParameterWrapperViewModel OnItemAdded(ITableItemColorParameterViewModel newItem)
	{
		return new TableItemColorParameterWrapperViewModel(this, newItem);
	}

	/// <summary>
	/// Sets this table as the wrapper's parent. This applies to wrappers that were not created by
	/// OnItemAdded.
	/// </summary>
	protected override void SetParentToItem(TableItemColorParameterWrapperViewModel newWrapper)
	{
		newWrapper.SetParent(this);
	}
}
