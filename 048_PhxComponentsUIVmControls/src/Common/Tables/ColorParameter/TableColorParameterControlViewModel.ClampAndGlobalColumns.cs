/*
 * Builds the multi-gauge, clamp and global column definitions of the color parameter table and
 * appends each one to ColumnsSource. The order of the Add calls sets the order of the entries in
 * ColumnsSource. Every column takes its binding, default-value, validation, delete and copy-paste
 * paths from lambdas over DummyItem, so one definition serves every row wrapper. Cells hand picks
 * to the Pick* handlers, and the shared group brushes give each group its background:
 * columnGroupMultiGaugeBrush, columnGroupClampBrush or columnGroupNoGroup. Header tooltips come
 * either from fixed translation keys or from GetColumnNameTranslationKey applied to the enum type
 * edited in the column.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ScriptableEngineering.PatternGenerators.Pattern;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Events.Entries;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;
using Phx.Components.ViewModelFactory.StaticRepositories.ClampKind;
using Phx.Components.ViewModelFactory.StaticRepositories.ClampRowKind;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Phx.Components.UI.VmControls.Resources.ComboBox;
using Phx.Components.ViewModelFactory.StaticRepositories.Common;

namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter;

public partial class
	TableColorParameterControlViewModel : TableBaseControlViewModel<ITableRefColorParameter,
		ITableItemRefColorParameter, ITableItemColorParameterViewModel, TableItemColorParameterWrapperViewModel>
{
	#region Methods

	/// <summary>
	/// Adds the two multi-gauge columns, the step number and the knitting element, to the
	/// multi-gauge group. Both set CanDefineByDefaultRow, so their values can also be given through
	/// the default row. The step column reads its default from DefaultItemViewModel's
	/// StepMultiGauge, and OnlyUseDefaultValueInEditMode limits that default to edit mode.
	/// StepMultiGaugeValidation supplies the validation state of the cell.
	/// </summary>
	private void CreateMultiGaugeColumns()
	{
		//Multi-Gauge
		ColumnsSource.Add(new NumberColumnPropertyWrapper(ColorParameterColumns.BorderProcessingStepMultiGauge)
		{
			Binding = Property.NameOf(() => DummyItem.ItemViewModel.BorderProcessingViewModel.StepMultiGauge),
			DefaultValueBindingPath = Property.NameOf(() => DummyItem.DefaultItemViewModel.ItemViewModel.BorderProcessingViewModel.StepMultiGauge),
			OnlyUseDefaultValueInEditMode = true,
			ValidationBindingPath = Property.NameOf(() => DummyItem.StepMultiGaugeValidation),
			CellProperties =
			{
				ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorStepMultiGaugeToolTipDataTemplate,
				HorizontalAlignment = HorizontalAlignment.Right,
				HandlePickAction = PickStepMultiGauge,
			},
			ColumnProperties =
			{
				CanDefineByDefaultRow = true,
				Background = columnGroupMultiGaugeBrush,
				HeaderIconResource = "MultiGaugeStep24",
				IgnoreThemeForHeaderIcons = true,
				HeaderIconSize = new(24, 16),
				TranslationToolTipKey = "YarnCarrierDialog_FPM_HeaderTooltipBorderProcessingStepMultiGauge"
			}
		});
		// The cell displays the with-inheritance view model, but delete and copy-paste both act on
		// MultiGaugeKnittingElement. The popup shows the row's
		// BorderProcessingMultiGaugeKnittingActionSelector, and its open state follows
		// IsBorderProcessingMultiGaugeKnittingElementSelectorOpen on the wrapper.
		ColumnsSource.Add(new KnittingElementColumnPropertyWrapper(ColorParameterColumns.BorderProcessingMultiGaugeKnittingElement)
		{
			Binding = Property.NameOf(() => DummyItem.ItemViewModel.BorderProcessingViewModel.MultiGaugeKnittingActionIdentifierWithInheritanceViewModel),
			PopupContentBindingPath = Property.NameOf(() => DummyItem.BorderProcessingMultiGaugeKnittingActionSelector),
			DataTemplate = DataGridColorParameterResource.KnittingElementWithInheritanceDataGridDataTemplate,
			PopupTemplate = DataGridKnittingElementResource.KnittingElementListBoxPopupDataTemplate,
			IsDropDownOpenBindingPath = Property.NameOf(() => DummyItem.IsBorderProcessingMultiGaugeKnittingElementSelectorOpen),
			DeleteCommandPropertyBinding = Property.NameOf(() => DummyItem.ItemViewModel.BorderProcessingViewModel.MultiGaugeKnittingElement),
			CellProperties =
			{
				ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorBorderCorrectingMultiGaugeKnittingElementToolTipDataTemplate,
				HandlePickAction = PickBorderProcessingMultiGauge
			},
			ColumnProperties =
			{
				CanDefineByDefaultRow = true,
				Background = columnGroupMultiGaugeBrush,
				HeaderIconResource = "MultiGaugeKnittingElement24",
				IgnoreThemeForHeaderIcons = true,
				HeaderIconSize = new(24, 16),
				TranslationToolTipKey = "YarnCarrierDialog_FPM_HeaderTooltipBorderProcessingMultiGaugeKnittingElement",
                CopyPasteBindingPath = Property.NameOf(()=> DummyItem.ItemViewModel.BorderProcessingViewModel.MultiGaugeKnittingElement)
			}
		});
	}

	/// <summary>
	/// Adds the clamp group: clamp kind, clamp row kind, clamp open, border position and yarn
	/// carrier in system, in that order. All of them share columnGroupClampBrush as their
	/// background.
	/// </summary>
	private void CreateClampColumns()
	{
		// Selection binds to the wrapper's SelectedClampKindItem, while delete and copy-paste
		// target ClampViewModel.Kind directly. Editing is only possible while
		// AreClampColumnsEditAble is true, the same condition used by the clamp open column.
		ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(ColorParameterColumns.ClampKind)
		{
			Binding = Property.NameOf(() => DummyItem.SelectedClampKindItem),
			ComboBoxItemTemplateSelector = ComboBoxSelectorResource.ClampComboBoxDataTemplateSelector,
			ItemsSourceBindingPath = Property.NameOf(() => DummyItem.ClampItems),
			DeleteCommandPropertyBinding = Property.NameOf(() => DummyItem.ItemViewModel.ClampViewModel.Kind),
			CellProperties =
			{
				IsEnabledBindingPath = Property.NameOf(() => DummyItem.AreClampColumnsEditAble),
				ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorClampingItemToolTipDataTemplate,
				HandlePickAction = PickClampKind
			},
			ColumnProperties =
			{
				CanDefineByDefaultRow = true,
				Background = columnGroupClampBrush,
				HeaderIconResource = "ClampTableHeader16",
				IgnoreThemeForHeaderIcons = true,
				TranslationToolTipKey = GetColumnNameTranslationKey(typeof(ClampKind)),
				CopyPasteBindingPath = Property.NameOf(()=>DummyItem.ItemViewModel.ClampViewModel.Kind)
			}
		});


		// IsClampRowEnabled drives both enabled state and visibility, so a row whose clamp row
		// setting is not enabled shows no editor in this cell at all. Copy-paste goes through the
		// wrapper's CopyPasteClampRowSetting rather than ClampViewModel.RowKind, which delete
		// uses.
		ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(ColorParameterColumns.ClampRowKind)
		{
			Binding = Property.NameOf(() => DummyItem.SelectedClampRowKindItem),
			ComboBoxItemTemplateSelector = ComboBoxSelectorResource.ClampRowComboBoxDataTemplateSelector,
			ItemsSourceBindingPath = Property.NameOf(() => DummyItem.ClampRowItems),
			DeleteCommandPropertyBinding = Property.NameOf(() => DummyItem.ItemViewModel.ClampViewModel.RowKind),
			CellProperties =
			{
				IsEnabledBindingPath = Property.NameOf(() => DummyItem.IsClampRowEnabled),
				IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsClampRowEnabled),
				ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorClampRowItemToolTipDataTemplate,
				HandlePickAction = PickClampRowKind
			},
			ColumnProperties =
			{
				CanDefineByDefaultRow = true,
				Background = columnGroupClampBrush,
				HeaderIconResource = "ClampDelay16",
				IgnoreThemeForHeaderIcons = true,
				TranslationToolTipKey = GetColumnNameTranslationKey(typeof(ClampRowKind)),
				CopyPasteBindingPath = Property.NameOf(()=>DummyItem.CopyPasteClampRowSetting)
			}
		});

		// Same pattern as the clamp kind column: gated by AreClampColumnsEditAble and deleting
		// ClampViewModel.Open. Copy-paste, however, goes through the wrapper's CopyPasteClampOpen.
		ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(ColorParameterColumns.ClampOpen)
		{
			Binding = Property.NameOf(() => DummyItem.SelectedItemClampOpen),
			ComboBoxItemTemplateSelector = DataGridColorParameterResource.ColorParameterDummyDataTemplateSelector,
			ItemsSourceBindingPath = Property.NameOf(() => DummyItem.ItemsClampOpen),
			DeleteCommandPropertyBinding = Property.NameOf(() => DummyItem.ItemViewModel.ClampViewModel.Open),
			CellProperties =
			{
				IsEnabledBindingPath = Property.NameOf(() => DummyItem.AreClampColumnsEditAble),
				ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorClampOpenToolTipDataTemplate,
				HandlePickAction = PickClampOpen
			},
			ColumnProperties =
			{
				CanDefineByDefaultRow = true,
				Background = columnGroupClampBrush,
				HeaderIconResource = "ClampOpenTableHeader16",
				IgnoreThemeForHeaderIcons = true,
				TranslationToolTipKey = GetColumnNameTranslationKey(typeof(ClampOpen)),
				CopyPasteBindingPath = Property.NameOf(()=>DummyItem.CopyPasteClampOpen)
			}
		});


		// No IsEnabledBindingPath is set, so this cell stays editable whatever
		// AreClampColumnsEditAble says, even though it sits in the clamp group. Delete reaches
		// YcBorderPosInstruction by going from ClampViewModel up to its ParentViewModel's
		// AdditionalViewModel.
		ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(ColorParameterColumns.AdditionalYcBorderPosInstruction)
		{
			Binding = Property.NameOf(() => DummyItem.SelectedItemBorderPosition),
			ComboBoxItemTemplateSelector = DataGridColorParameterResource.ColorParameterDummyDataTemplateSelector,
			ItemsSourceBindingPath = Property.NameOf(() => DummyItem.ItemsBorderPosition),
			DeleteCommandPropertyBinding = Property.NameOf(() => DummyItem.ItemViewModel.ClampViewModel.ParentViewModel.AdditionalViewModel.YcBorderPosInstruction),
			CellProperties =
			{
				ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorBorderPostionToolTipDataTemplate,
				HandlePickAction = PickYcBorderPosInstruction
			},
			ColumnProperties =
			{
				CanDefineByDefaultRow = true,
				Background = columnGroupClampBrush,
				HeaderIconResource = "ToSenBorder16",
				IgnoreThemeForHeaderIcons = true,
				TranslationToolTipKey = GetColumnNameTranslationKey(typeof(YcBorderPosInstruction)),
				CopyPasteBindingPath = Property.NameOf(()=>DummyItem.CopyPasteBorderPosition)
			}
		});

		// The local stays null and appears only inside the expression given to Property.NameOf,
		// where it provides a typed receiver for EnumValue.
		ComboBoxHelperItemViewModel defaultComboBoxItem = null;
		// Binds straight to AdditionalViewModel.YcInSystem, not to a wrapper selection property.
		// SelectedValuePath EnumValue makes the combo box match its helper items by their
		// EnumValue against that bound value. No delete or copy-paste path is set for this column.
		ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(ColorParameterColumns.AdditionalYcInSystem)
		{
			Binding = Property.NameOf(() => DummyItem.ItemViewModel.AdditionalViewModel.YcInSystem),
			ComboBoxItemTemplateSelector = DataGridColorParameterResource.ColorParameterYcInSystemDataTemplateSelector,
			ItemsSourceBindingPath = Property.NameOf(() => DummyItem.ItemsYcInSystem),
			SelectedValuePath = Property.NameOf(() => defaultComboBoxItem.EnumValue),
			CellProperties =
			{
				ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorYcInSystemToolTipDataTemplate,
				HandlePickAction = PickAdditionalYcInSystem
			},
			ColumnProperties =
			{
				CanDefineByDefaultRow = true,
				Background = columnGroupClampBrush,
				HeaderIconResource = "SystemCarriage16",
				IgnoreThemeForHeaderIcons = true,
				TranslationToolTipKey = GetColumnNameTranslationKey(typeof(YcInSystem))
			}
		});
	}

	/// <summary>
	/// Adds the columns that belong to no option group, in this order: sub-item toggle, key, color
	/// brush, the two usage indicators, yarn carrier swing and knit-out rows not used.
	/// </summary>
	private void CreateGlobalColumns()
	{
		// Shows the expand toggle for sub-items, with IsMainItem telling the column whether a row
		// is a main item. It cannot be resized or sorted and does not appear in the header context
		// menu.
		ColumnsSource.Add(new ShowSubItemsColumnPropertyWrapper(ColorParameterColumns.IsShownSubItems)
		{
			Binding = Property.NameOf(() => DummyItem.IsShownSubItems),
			IsMainItemBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.IsMainItem),
			ColumnProperties =
			{
				IsAvailableInHeaderContextMenu = false,
				CanUserResize = false,
				CanUserSort = false,
				TranslationToolTipKey = "TableBaseControlViewModel_ShowHideSubColorColumn_ToolTip",
			}
		});

		// Read-only key column with the fixed name "KEY". It is left out of the header context
		// menu, and its visibility comes from IsKeyColumnShown instead of a per-row binding path.
		ColumnsSource.Add(new TextColumnPropertyWrapper(ColorParameterColumns.Key)
		{
			Binding = Property.NameOf(() => DummyItem.ItemViewModel.Key),
			CellProperties =
			{
				CanUserEdit = false
			},
			ColumnProperties =
			{
				LocalizedName = "KEY",
				TranslationToolTipKey = "Key", IsAvailableInHeaderContextMenu = false,
				IsVisible = IsKeyColumnShown
			}
		});
		// Binding to DummyItem itself passes the whole row wrapper to
		// ColorParameterColorBrushDataTemplate, so the template can read any wrapper property. The
		// column is read-only, not copyable, not sortable and starts 72 wide. Picks go to
		// PickColor.
		ColumnsSource.Add(new CustomTemplateColumnPropertyWrapper(ColorParameterColumns.Brush)
		{
			Binding = Property.NameOf(() => DummyItem),
			CustomDataTemplate = DataGridColorParameterResource.ColorParameterColorBrushDataTemplate,
			CellProperties =
			{
				CanUserEdit = false,
				HorizontalAlignment = HorizontalAlignment.Left,
				ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorBrushToolTipDataTemplate,
				HandlePickAction = PickColor
 			},
			ColumnProperties =
			{
				CanUserResize = true,
				CanUserSort = false,
				CanCopyContent = false,
				TranslationToolTipKey = "YarnCarrierDialog_FPM_HeaderTooltipColor",
				Background = columnGroupNoGroup,
				IsAvailableInHeaderContextMenu = false,
				Width = new (72),
				HeaderIconResource = "YarnColors16",
				IgnoreThemeForHeaderIcons = true
			}
		});

		// Read-only indicator bound to the wrapper's MultiSystemColorUsage. It is not copyable,
		// starts 34 wide and is hidden from the header context menu.
		ColumnsSource.Add(new TextColumnPropertyWrapper(ColorParameterColumns.MultiSystemColorUsage)
		{
			Binding = Property.NameOf(() => DummyItem.MultiSystemColorUsage),
			CellProperties =
			{
				CanUserEdit = false,
				ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorMultiSystemColorItemUsagesToolTipDataTemplate
			},
			ColumnProperties =
			{
				CanUserResize = true,
				CanCopyContent = false,
				HeaderIconResource = "MultiSystemColorBase16",
				IgnoreThemeForHeaderIcons = true,
				TranslationToolTipKey = "YarnCarrierDialog_FPM_ToolTipIsMultiSystemColorUsage",
				IsAvailableInHeaderContextMenu = false,
				Width = new (34),
			}
		});
		// Same read-only, 34-wide indicator layout as the multi-system column, here bound to
		// PlatingColorUsage.
		ColumnsSource.Add(new TextColumnPropertyWrapper(ColorParameterColumns.PlatingColorUsage)
		{
			Binding = Property.NameOf(() => DummyItem.PlatingColorUsage),
			CellProperties =
			{
				CanUserEdit = false,
				ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorPlatingColorItemUsagesToolTipDataTemplate
			},
			ColumnProperties =
			{
				CanUserResize = true,
				CanCopyContent = false,
				HeaderIconResource = "PlatingColorBase16",
				IgnoreThemeForHeaderIcons = true,
				TranslationToolTipKey = "YarnCarrierDialog_FPM_ToolTipIsPlatingColorUsage",
				IsAvailableInHeaderContextMenu = false,
				Width = new (34)
			}
		});

		// Null placeholder used only to type the SelectedValuePath expression, as in the clamp
		// method; the name is local to each method.
		ComboBoxHelperItemViewModel defaultComboBoxItem = null;
		// Binds directly to YarnCarrierViewModel.Swing and matches helper items by EnumValue, like
		// the yarn carrier in system column. It takes its tooltip key from the SwingYc type.
		ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(ColorParameterColumns.YarnCarrierSwing)
		{
			Binding = Property.NameOf(() => DummyItem.ItemViewModel.YarnCarrierViewModel.Swing),
			ComboBoxItemTemplateSelector = DataGridColorParameterResource.ColorParameterDummyDataTemplateSelector,
			ItemsSourceBindingPath = Property.NameOf(() => DummyItem.ItemsSwingYarnCarrier),
			SelectedValuePath = Property.NameOf(() => defaultComboBoxItem.EnumValue),
			CellProperties =
			{
				ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorSwingYcToolTipDataTemplate,
				HandlePickAction = PickYarnCarrierSwing
			},
			ColumnProperties =
			{
				CanDefineByDefaultRow = true,
				Background = columnGroupNoGroup, 
				HeaderIconResource = "YarnCarrierSwivelEnabled16",
				IgnoreThemeForHeaderIcons = true,
				TranslationToolTipKey = GetColumnNameTranslationKey(typeof(SwingYc))
			}
		});

		// Binds to the wrapper's KnitOutCountRowsNotUsed and takes its edit-mode default from the
		// default item's KnitOutViewModel.CountRowsNotUsed. CountRowsNotUsedForKnitOutValidation
		// supplies the validation state. Sorting is turned off for this column.
		ColumnsSource.Add(new NumberColumnPropertyWrapper(ColorParameterColumns.KnitOutCountRowsNotUsed)
		{
			Binding = Property.NameOf(() => DummyItem.KnitOutCountRowsNotUsed),
			DefaultValueBindingPath = Property.NameOf(() => DummyItem.DefaultItemViewModel.ItemViewModel.KnitOutViewModel.CountRowsNotUsed),
			OnlyUseDefaultValueInEditMode = true,
			ValidationBindingPath = Property.NameOf(() => DummyItem.CountRowsNotUsedForKnitOutValidation),
			CellProperties =
			{
				HorizontalAlignment = HorizontalAlignment.Right,
				ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorCountRowsNotUsedForKnitOutToolTipDataTemplate,
				HandlePickAction = PickKnitOutCountRowsNotUsed
			},
			ColumnProperties =
			{
				CanDefineByDefaultRow = true,
				CanUserSort = false,
				Background = columnGroupNoGroup, 
				HeaderIconResource = "KnitOutAfterYarnFieldLimit16",
				IgnoreThemeForHeaderIcons = true,
				TranslationToolTipKey = GetColumnNameTranslationKey(typeof(CountRowsNotUsedForKnitOut))
			}
		});
	}
	#endregion methods
}
