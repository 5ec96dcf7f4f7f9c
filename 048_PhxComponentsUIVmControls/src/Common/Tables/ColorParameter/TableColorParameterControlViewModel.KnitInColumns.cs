/*
 * Builds the knit-in group of grid columns for the color parameter table and appends them to
 * ColumnsSource. Each column is a wrapper object whose bindings are property paths produced by
 * Property.NameOf from expressions on DummyItem, so a renamed row property changes the path along
 * with it. Every column in the group shares columnGroupKnitInBrush as its background and sets
 * CanDefineByDefaultRow. Picking a cell is routed to one of this class's Pick handlers. Three of
 * the columns start hidden and show their cells only when a row property allows them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Command;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Validation;
using static Phx.Components.UI.BasicControls.Validation.ValidationRules;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.CpsConnectedDevices.Base;
using Phx.Components.UI.VmControls.IntarisRepository;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.KnitInOut;
using Phx.Components.Data.Identifier;
using Phx.Components.Services.TableCleaningService;
using Dalranix.Cps.Data.Translations.Language.Globals;
using Dalranix.Cps.Data.Translations.Language.Common.Tooltips.Keys;
using Phx.Components.Services.Command.SupportRepositoryReferenceManualyCommand.Common;
using Phx.Components.Services.Command.RepositoryCommand;
using Phx.Components.UI.VmControls.DialogBox.YarnCarrierDialog.Model;
using System.Xaml;
using Phx.Components.UI.VmControls.Utilities.Converter;
using Dalranix.Cps.Data.Translations.Language.Common.ColorParameterDataGrid.Keys;
using Phx.Components.Data.PatternData.Tables.Presentation;
using Phx.Components.QueryFactory.PatternProject.KeLibrary.NodeIds;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.KnitInOut.ItemRef;
using Phx.Components.QueryFactory.PatternProject.Base.Header;


#pragma warning disable 414

namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter
{
    /// <summary>
    /// The table of color parameters in the knitting program
    /// </summary>
    public partial class TableColorParameterControlViewModel : TableBaseControlViewModel<ITableRefColorParameter, ITableItemRefColorParameter, ITableItemColorParameterViewModel, TableItemColorParameterWrapperViewModel>
    {
        /// <summary>
        /// Appends seven knit-in columns to ColumnsSource, one Add call each, so they land in the
        /// same order as the calls below. Moving an Add changes where that column sits in the
        /// group. The method only fills ColumnsSource; the brush, DummyItem, the resource templates
        /// and the Pick handlers it reads must already be available when it runs.
        /// </summary>
        private void CreateKnitInColumns()
        {
            // Its value is not the point here; the variable gives Property.NameOf a typed target
            // from which the member names EnumValue and Value are taken for the combo box
            // SelectedValuePath settings.
            var defaultComboBoxItem = default(ComboBoxHelperItemViewModel);

            // First knitting direction picker. Its options come from the row's
            // ItemsKnitInDirection list, and the selected entry's EnumValue is written to
            // KnitInFirstKnittingDirection. This column has no delete binding and no enable or
            // visibility gating, so every row shows it. The tooltip key is derived from the
            // FirstKnittingDirection type in the PatternData tables namespace.
            ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(ColorParameterColumns.KnitInFirstKnittingDirection)
            {
                Binding = Property.NameOf(() => DummyItem.KnitInFirstKnittingDirection),
                ComboBoxItemTemplateSelector = DataGridColorParameterResource.ColorParameterDummyDataTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf(() => DummyItem.ItemsKnitInDirection),
                SelectedValuePath = Property.NameOf(() => defaultComboBoxItem.EnumValue),
                CellProperties =
                {
                    ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorKnitInDirectionToolTipDataTemplate,
                    HandlePickAction = PickKnitInFirstKnittingDirection
                },
                ColumnProperties =
                {
                    CanDefineByDefaultRow = true,
                    Background = columnGroupKnitInBrush,
                    HeaderIconResource = "KnitInStartDirection16",
                    IgnoreThemeForHeaderIcons = true,
                    TranslationToolTipKey = GetColumnNameTranslationKey(typeof(Phx.Components.Data.PatternData.Tables.FirstKnittingDirection))
                }
            });

            // Minimum column count for knit-in. The default comes from the default row's
            // KnitInViewModel.CountMinColumns, and OnlyUseDefaultValueInEditMode limits that
            // default to editing. Validation goes through ColumnCountForKnitInValidation. Sorting
            // is off for this column. Unlike the row offset column further down, it sets no
            // DeleteCommandPropertyBinding.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(ColorParameterColumns.KnitInCountMinColumns)
            {
                Binding = Property.NameOf(() => DummyItem.KnitInCountMinColumns),
                DefaultValueBindingPath = Property.NameOf(() => DummyItem.DefaultItemViewModel.ItemViewModel.KnitInViewModel.CountMinColumns),
                OnlyUseDefaultValueInEditMode = true,
                ValidationBindingPath = Property.NameOf(() => DummyItem.ColumnCountForKnitInValidation),
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorColumnCountForKnitInToolTipDataTemplate,
                    HandlePickAction = PickKnitInCountMinColumns
                },
                ColumnProperties =
                {
                    CanDefineByDefaultRow = true,
                    CanUserSort = false,
                    Background = columnGroupKnitInBrush,
                    HeaderIconResource = "KnitInColumnLimit16",
                    IgnoreThemeForHeaderIcons = true,
                    TranslationToolTipKey = GetColumnNameTranslationKey(typeof(ColumnCountForKnitIn))
                }
            });

            // Knit-in knitting element, chosen from a popup list. The cell displays the
            // inheritance-aware identifier view model, but delete and copy-paste both act on
            // KnitInKnittingElement, so what is shown and what is cleared or copied are different
            // properties. The popup body comes from KnitInKnittingActionSelector, and its open
            // state is two-way tied to IsKnitInKnittingElementSelectorOpen with no close button.
            // The header icon is wider than tall, so its size is set explicitly to 24 by 16.
            ColumnsSource.Add(new KnittingElementColumnPropertyWrapper(ColorParameterColumns.KnitInKnittingElement)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.KnitInViewModel.KnittingActionIdentifierWithInheritanceViewModel),
                PopupContentBindingPath = Property.NameOf(() => DummyItem.KnitInKnittingActionSelector),
                DataTemplate = DataGridColorParameterResource.KnittingElementWithInheritanceDataGridDataTemplate,
                PopupTemplate = DataGridKnittingElementResource.KnittingElementListBoxPopupDataTemplate,
                IsDropDownOpenBindingPath = Property.NameOf(() => DummyItem.IsKnitInKnittingElementSelectorOpen),
                IsCloseButtonVisible = false,
                DeleteCommandPropertyBinding = Property.NameOf(() => DummyItem.KnitInKnittingElement),
                CellProperties =
                {
                    ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorKnitInKnittingElementToolTipDataTemplate,
                    HandlePickAction = PickKnitIn
                },
                ColumnProperties =
                {
                    CanDefineByDefaultRow = true,
                    Background = columnGroupKnitInBrush,
                    HeaderIconResource = "KnitInTechnicElement16x24",
                    IgnoreThemeForHeaderIcons = true,
                    HeaderIconSize = new Dimension<int>(24, 16),
                    TranslationToolTipKey = GetColumnNameTranslationKey(typeof(KnitInKe)),
                    CopyPasteBindingPath = Property.NameOf(() => DummyItem.KnitInKnittingElement)
                }
            });

            // Repetition width of the knit-in element. It reads the selected item's Value, not the
            // EnumValue used by the direction column above. IsEnabled and IsVisible are both bound
            // to CanDefineKnitInRepetitionWidth, so a row that cannot define a width shows no
            // editable cell. The column starts hidden. Its tooltip uses a literal translation key
            // rather than GetColumnNameTranslationKey.
            ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(ColorParameterColumns.KnitInRepetitionWidth)
            {
                Binding = Property.NameOf(() => DummyItem.KnitInRepetitionWidth),
                ComboBoxItemTemplateSelector = DataGridColorParameterResource.KnittingElementKnitInOutRepetitionWidthDataTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf(() => DummyItem.ItemsKnitInRepetition),
                SelectedValuePath = Property.NameOf(() => defaultComboBoxItem.Value),
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    IsEnabledBindingPath = Property.NameOf(() => DummyItem.CanDefineKnitInRepetitionWidth),
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.CanDefineKnitInRepetitionWidth),
                    ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorKnitInRepetitionWidthToolTipDataTemplate,
                    HandlePickAction = PickKnitInRepetitionWidth
                },
                ColumnProperties =
                {
                    CanDefineByDefaultRow = true,
                    Background = columnGroupKnitInBrush,
                    HeaderIconResource = "KnitInTechnicElementWidth16x24",
                    IgnoreThemeForHeaderIcons = true,
                    HeaderIconSize = new Dimension<int>(24, 16),
                    IsVisible = false,
                    TranslationToolTipKey = "YarnCarrierDialog_FPM_HeaderTooltipKnittingElementKnitInRepetionWidth"
                }
            });

            // Row offset for moving the knit-in. The number falls back to the default row's
            // MoveRowOffset while editing and is checked by
            // KnittingElementKnitInMoveRowOffsetValidation. Delete clears the same
            // KnitInMoveRowOffset property the cell shows. Cells are enabled and shown only while
            // CanDefineKnitInMoveRowOffset holds, and the column itself starts hidden.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(ColorParameterColumns.KnitInMoveRowOffset)
            {
                Binding = Property.NameOf(() => DummyItem.KnitInMoveRowOffset),
                DefaultValueBindingPath = Property.NameOf(() => DummyItem.DefaultItemViewModel.ItemViewModel.KnitInViewModel.MoveRowOffset),
                OnlyUseDefaultValueInEditMode = true,
                ValidationBindingPath = Property.NameOf(() => DummyItem.KnittingElementKnitInMoveRowOffsetValidation),
                DeleteCommandPropertyBinding = Property.NameOf(() => DummyItem.KnitInMoveRowOffset),
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    IsEnabledBindingPath = Property.NameOf(() => DummyItem.CanDefineKnitInMoveRowOffset),
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.CanDefineKnitInMoveRowOffset),
                    ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorKnitInMoveRowOffsetToolTipDataTemplate,
                    HandlePickAction = PickKnitInMoveRowOffset
                },
                ColumnProperties =
                {
                    CanDefineByDefaultRow = true,
                    Background = columnGroupKnitInBrush,
                    IsVisible = false,
                    HeaderIconResource = "KnitInRowOffsetCastOff16",
                    IgnoreThemeForHeaderIcons = true,
                    TranslationToolTipKey = "YarnCarrierDialog_FPM_HeaderTooltipKnittingElementKnitInMoveRowOffset"
                }
            });

            // Row placement combo box. No SelectedValuePath is set, so the binding takes the whole
            // selected entry through SelectedItemKnitInRowPlacement. Delete goes straight to
            // KnitInViewModel.RowPlacement, and copy-paste goes through
            // CopyPasteKnitInRowPlacement, so three different paths touch the same setting. This
            // is the only column in the group given a fixed width, 50.
            ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(ColorParameterColumns.KnitInRowPlacement)
            {
                Binding = Property.NameOf(() => DummyItem.SelectedItemKnitInRowPlacement),
                ComboBoxItemTemplateSelector = DataGridColorParameterResource.ColorParameterDummyDataTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf(() => DummyItem.ItemsKnitInRowPlacement),
                DeleteCommandPropertyBinding = Property.NameOf(() => DummyItem.ItemViewModel.KnitInViewModel.RowPlacement),
                CellProperties =
                {
                    ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorKnitInRowPlacementToolTipDataTemplate,
                    HandlePickAction = PickKnitInRowPlacement
                },
                ColumnProperties =
                {
                    CanDefineByDefaultRow = true,
                    Background = columnGroupKnitInBrush,
                    HeaderIconResource = "KnitInOffset16",
                    IgnoreThemeForHeaderIcons = true,
                    TranslationToolTipKey = GetColumnNameTranslationKey(typeof(RowPlacementKnitIn)),
                    Width = new DataGridLength(50),
                    CopyPasteBindingPath = Property.NameOf(() => DummyItem.CopyPasteKnitInRowPlacement)
                }
            });

            #region Binding knitin

            // Binding or knot element at the beginning of the color field. This column has the
            // same popup setup as the knit-in element column, with its own selector and open-state
            // property. Delete and copy-paste both use
            // BindingOrKnotAtColorFieldBeginKnittingElement on KnitInViewModel. There is no
            // visibility binding, so the cell stays visible even when
            // IsKnitInBindingOrKnotAtColorFieldBeginKnittingElementEditAble disables it.
            // Qualifying ColorParameterColumns with the class name names the same type as the
            // unqualified uses above.
            ColumnsSource.Add(new KnittingElementColumnPropertyWrapper(TableColorParameterControlViewModel.ColorParameterColumns.KnitInBindingOrKnotAtColorFieldBeginKnittingElement)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.KnitInViewModel.BindingOrKnotAtColorFieldBeginKnittingActionIdentifierWithInheritanceViewModel),
                PopupContentBindingPath = Property.NameOf(() => DummyItem.BindingBeginKnittingActionSelector),
                DataTemplate = DataGridColorParameterResource.KnittingElementWithInheritanceDataGridDataTemplate,
                PopupTemplate = DataGridKnittingElementResource.KnittingElementListBoxPopupDataTemplate,
                IsDropDownOpenBindingPath = Property.NameOf(() => DummyItem.IsBindingBeginKnittingElementSelectorOpen),
                IsCloseButtonVisible = false,
                DeleteCommandPropertyBinding = Property.NameOf(() => DummyItem.ItemViewModel.KnitInViewModel.BindingOrKnotAtColorFieldBeginKnittingElement),
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf(() => DummyItem.IsKnitInBindingOrKnotAtColorFieldBeginKnittingElementEditAble),
                    ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorBindingBeginKnittingElementToolTipDataTemplate,
                    HandlePickAction = PickKnitInBindingOrKnot
                },
                ColumnProperties =
                {
                    CanDefineByDefaultRow = true,
                    Background = columnGroupKnitInBrush,
                    HeaderIconResource = "KnitInBinding16",
                    IgnoreThemeForHeaderIcons = true,
                    TranslationToolTipKey = GetColumnNameTranslationKey(typeof(BindingColorFieldBeginKe)),
                    CopyPasteBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.KnitInViewModel.BindingOrKnotAtColorFieldBeginKnittingElement)
                }
            });

            #endregion

            // Column offset of the knot at the color field begin. It uses the default row's
            // KnotColumnOffset only in edit mode and is validated by
            // KnotColumnOffsetKnitInValidation. Cells are enabled and shown only while
            // CanDefineColorFieldBeginKnotColumnOffset holds. Sorting is off, the column starts
            // hidden, and no delete binding is set.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(TableColorParameterControlViewModel.ColorParameterColumns.KnitInKnotColumnOffset)
            {
                Binding = Property.NameOf(() => DummyItem.KnitInKnotColumnOffset),
                DefaultValueBindingPath = Property.NameOf(() => DummyItem.DefaultItemViewModel.ItemViewModel.KnitInViewModel.KnotColumnOffset),
                OnlyUseDefaultValueInEditMode = true,
                ValidationBindingPath = Property.NameOf(() => DummyItem.KnotColumnOffsetKnitInValidation),
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    IsEnabledBindingPath = Property.NameOf(() => DummyItem.CanDefineColorFieldBeginKnotColumnOffset),
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.CanDefineColorFieldBeginKnotColumnOffset),
                    ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorKnotColumnOffsetKnitInToolTipDataTemplate,
                    HandlePickAction = PickKnitInKnotColumnOffset
                },
                ColumnProperties =
                {
                    CanDefineByDefaultRow = true,
                    CanUserSort = false,
                    Background = columnGroupKnitInBrush,
                    HeaderIconResource = "KnitInTechnicElementKnot16",
                    IgnoreThemeForHeaderIcons = true,
                    IsVisible = false,
                    TranslationToolTipKey = GetColumnNameTranslationKey(typeof(KnotColumnOffsetKnitIn))
                }
            });
        }
    }
}
