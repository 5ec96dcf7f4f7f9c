/*
 * Builds the column set of the plating color data grid and decides which columns are visible.
 * CreateColumns appends column wrappers to ColumnsSource in a fixed order: key, global status,
 * ikat, presser foot, plating color button, automatic color, eight popup color slots labeled A to
 * H, and description. It then calls UpdateColumnVisibility, which sets the ikat column from
 * SupportYpi and hands off to UpdateColumnPresserFootVisibility. That method reads the pattern
 * project's kind and its machine data, and it writes the shared SupportPresserFoot flag as well as
 * the presser foot column's visibility.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.ServiceContracts.IO;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Helpers.Profile;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.Tables.Base.Dialog;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.UI.VmControls.Resources.Icons;
using Phx.Components.ViewModelFactory.StaticRepositories.PresserFootTypeKind;

namespace Phx.Components.UI.VmControls.Common.Tables.PlatingColor
{
    /// <summary>
    /// ViewModel of the plating color table
    /// </summary>
    public partial class TablePlatingColorControlViewModel
        : TableBaseControlViewModel<Data.PatternData.Tables.ITableItemRefColor>
    {
        #region private functions

        /// <summary>
        /// Creates all columns which are displayed in the table
        /// </summary>
        private void CreateColumns()
        {
            // The null value only gives the lambdas below a static type, so binding paths such as
            // ItemViewModel.Key are written against the row wrapper and its ItemViewModel and are
            // checked by the compiler instead of being typed as strings. The plating color column
            // and the eight slot columns use string.Empty as their binding instead of a property
            // path, and route clicks through the wrapper's commands and through PickPlatingColor
            // and PickColor1 to PickColor8. Each slot column N pairs IsSlotNDropDownOpen,
            // CopyPasteSlotN and ColorNViewModel.IndicatorText, so a new slot needs all three on
            // the wrapper.
            var dummyItem = (TableItemPlatingColorWrapperViewModel)null;

            //Key
            ColumnsSource.Add(new TextColumnPropertyWrapper(PlatingColorColumns.Key)
            {
                Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.ItemViewModel.Key),
                CellProperties =
                {
                    CanUserEdit = false
                },
                ColumnProperties =
                {
                    LocalizedName = "KEY",
                    TranslationToolTipKey = "Key",
                    IsAvailableInHeaderContextMenu = false,
                    IsVisible = IsKeyColumnShown
                }
            });
            //is in global Status
            ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(PlatingColorColumns.IsInGlobalStatus)
            {
                Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.IsInGlobalStatus),
                IconResource = "GsAttributeBoth16",
                CanBeNull = false,
                ColumnProperties =
                    {
                        IsAvailableInHeaderContextMenu = false,
                        IsVisible = supportGlobalStatus,
                        CanUserResize = false,
                        CanUserSort = false,
                        HeaderIconResource = "GsAttributeBoth16",
                        TranslationToolTipKey = "GlobalStateFrontRearTooltipTables"
                    }
            });
            //IsIkatPlating
            ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(PlatingColorColumns.IsIkatPlating)
            {
                Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.ItemViewModel.IsIkatPlating),
                CanBeNull = false,
                ColumnProperties =
                {
                     IsAvailableInHeaderContextMenu = false,
                     CanUserResize = false,
                     CanUserSort = false,
                     LocalizedName = "ikat",
                     TranslationToolTipKey = "PlatingColorTable_IsIkatPlating_ToolTip"
                }
            });
            //Presser foot
            ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(PlatingColorColumns.PresserFootType)
            {
                Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.ItemViewModel.SelectedPresserFoot),
                ComboBoxItemTemplateSelector = Phx.Components.UI.VmControls.Resources.ComboBoxSelectorResource.DataGridPresserFootTypeTemplateSelector,
                ItemsSourceBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf<IEnumerable<IPresserFootTypeKindItemViewModel>>(() => dummyItem.ItemViewModel.PresserFootCollection),
                CanBeNull = false,
                ColumnProperties =
                {
                    IsAvailableInHeaderContextMenu = false,
                    CanUserResize = false,
                    CanUserSort = false,
                    HeaderIconResource = "PresserFootWCdSubContextRowBar16",
                    CopyPasteBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.ItemViewModel.PresserFootType),
                    TranslationToolTipKey = "ShowPresserFootWCdSubContextRowBar"
                },
                CellProperties =
                    {
                        ToolTipBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf<IPresserFootTypeKindItemViewModel>(() => dummyItem.ItemViewModel.SelectedPresserFoot)
                    }

            });
            //Plating color
            ColumnsSource.Add(new ButtonColumnPropertyWrapper(PlatingColorColumns.PlatingColor)
            {
                Binding = string.Empty,
                CommandParameterPath = string.Empty,
                CommandPath = Property.NameOf(() => dummyItem.ChangeColorCommand),
                ButtonTemplate = DataGridCellDataTemplateResource.PlatingColorDataTemplate,
                CanBeNull = false,
                CellProperties =
                    {
                       HandlePickAction= this.PickPlatingColor
                    },
                ColumnProperties =
                    {
                        IsAvailableInHeaderContextMenu = false,
                        CanUserResize = false,
                        CopyPasteBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.ItemViewModel.TableItemColorViewModel.ColorInHex),
                        TranslationToolTipKey = "ColorTooltipTables",
                        HeaderIconResource = "PlatingColorBase16",
                        Width = new System.Windows.Controls.DataGridLength(34),
                        SortMemberPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.ItemViewModel.IsUsed)
                    }
            });
            //IsAutomaticPlatingColor
            ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(PlatingColorColumns.IsAutomaticPlatingColor)
            {
                Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.ItemViewModel.IsAutomaticPlatingColor),
                CanBeNull = false,
                ColumnProperties =
                {
                    IsAvailableInHeaderContextMenu = false,
                    CanUserResize = false,
                    CanUserSort = false,
                    TranslationToolTipKey = "TablePlatingColor_MixColors_Tooltip",
                    HeaderIconResource = "AllocateColorKe16"
                }
            });
            //PlatingColor1
            ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(PlatingColorColumns.Color1)
            {
                Binding = string.Empty,
                PopupContentBindingPath = string.Empty,
                IsDropDownOpenBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.IsSlot1DropDownOpen),
                CanBeNull = false,
                DataTemplate = DataGridCellDataTemplateResource.PlatingColorSlot1ColorDataTemplate,
                PopupTemplate = DataGridCellDataTemplateResource.PlatingColor1SelectionPopupDataTemplate,
                CellProperties =
                    {
                        ToolTipBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.ItemViewModel.Color1ViewModel.IndicatorText),
                        HandlePickAction = this.PickColor1
                    },
                ColumnProperties =
                {
                    CanUserResize = false,
                    CanCopyContent = true,
                    CanUserPasteContentOnAllColumns = true,
                    LocalizedName = "A",
                    CopyPasteBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.CopyPasteSlot1),
                    ContextMenu = DataGridContextMenuResource.PlatingColorContextMenuCellSelection,
                    ShowPencilIcon = true
                }
            });
            //PlatingColor2
            ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(PlatingColorColumns.Color2)
            {
                Binding = string.Empty,
                PopupContentBindingPath = string.Empty,
                IsDropDownOpenBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.IsSlot2DropDownOpen),
                CanBeNull = false,
                DataTemplate = DataGridCellDataTemplateResource.PlatingColorSlot2ColorDataTemplate,
                PopupTemplate = DataGridCellDataTemplateResource.PlatingColor2SelectionPopupDataTemplate,
                CellProperties =
                    {
                        ToolTipBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.ItemViewModel.Color2ViewModel.IndicatorText),
                        HandlePickAction = this.PickColor2
                    },
                ColumnProperties =
                {
                    CanUserResize = false,
                    CanCopyContent = true,
                    CanUserPasteContentOnAllColumns = true,
                    LocalizedName = "B",
                    CopyPasteBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.CopyPasteSlot2),
                    ContextMenu = DataGridContextMenuResource.PlatingColorContextMenuCellSelection,
                    ShowPencilIcon = true
                }
            });
            //PlatingColor3
            ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(PlatingColorColumns.Color3)
            {
                Binding = string.Empty,
                PopupContentBindingPath = string.Empty,
                IsDropDownOpenBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.IsSlot3DropDownOpen),
                CanBeNull = false,
                DataTemplate = DataGridCellDataTemplateResource.PlatingColorSlot3ColorDataTemplate,
                PopupTemplate = DataGridCellDataTemplateResource.PlatingColor3SelectionPopupDataTemplate,
                CellProperties =
                    {
                        ToolTipBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.ItemViewModel.Color3ViewModel.IndicatorText),
                        HandlePickAction = this.PickColor3
                    },
                ColumnProperties =
                {
                    CanUserResize = false,
                    CanCopyContent = true,
                    CanUserPasteContentOnAllColumns = true,
                    LocalizedName = "C",
                    CopyPasteBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.CopyPasteSlot3),
                    ContextMenu = DataGridContextMenuResource.PlatingColorContextMenuCellSelection,
                    ShowPencilIcon = true
                }
            });
            //PlatingColor4
            ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(PlatingColorColumns.Color4)
            {
                Binding = string.Empty,
                PopupContentBindingPath = string.Empty,
                IsDropDownOpenBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.IsSlot4DropDownOpen),
                CanBeNull = false,
                DataTemplate = DataGridCellDataTemplateResource.PlatingColorSlot4ColorDataTemplate,
                PopupTemplate = DataGridCellDataTemplateResource.PlatingColor4SelectionPopupDataTemplate,
                CellProperties =
                    {
                        ToolTipBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.ItemViewModel.Color4ViewModel.IndicatorText),
                        HandlePickAction = this.PickColor4
                    },
                ColumnProperties =
                {
                    CanUserResize = false,
                    CanCopyContent = true,
                    LocalizedName = "D",
                    CanUserPasteContentOnAllColumns = true,
                    CopyPasteBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.CopyPasteSlot4),
                    ContextMenu = DataGridContextMenuResource.PlatingColorContextMenuCellSelection,
                    ShowPencilIcon = true
                }
            });
            //PlatingColor5
            ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(PlatingColorColumns.Color5)
            {
                Binding = string.Empty,
                PopupContentBindingPath = string.Empty,
                IsDropDownOpenBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.IsSlot5DropDownOpen),
                CanBeNull = false,
                DataTemplate = DataGridCellDataTemplateResource.PlatingColorSlot5ColorDataTemplate,
                PopupTemplate = DataGridCellDataTemplateResource.PlatingColor5SelectionPopupDataTemplate,
                CellProperties =
                    {
                        ToolTipBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.ItemViewModel.Color5ViewModel.IndicatorText),
                        HandlePickAction = this.PickColor5
                    },
                ColumnProperties =
                {
                    CanUserResize = false,
                    CanCopyContent = true,
                    CanUserPasteContentOnAllColumns = true,
                    LocalizedName = "E",
                    CopyPasteBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.CopyPasteSlot5),
                    ContextMenu = DataGridContextMenuResource.PlatingColorContextMenuCellSelection,
                    ShowPencilIcon = true
                }
            });
            //PlatingColor6
            ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(PlatingColorColumns.Color6)
            {
                Binding = string.Empty,
                PopupContentBindingPath = string.Empty,
                IsDropDownOpenBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.IsSlot6DropDownOpen),
                CanBeNull = false,
                DataTemplate = DataGridCellDataTemplateResource.PlatingColorSlot6ColorDataTemplate,
                PopupTemplate = DataGridCellDataTemplateResource.PlatingColor6SelectionPopupDataTemplate,
                CellProperties =
                    {
                        ToolTipBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.ItemViewModel.Color6ViewModel.IndicatorText),
                        HandlePickAction = this.PickColor6
                    },
                ColumnProperties =
                {
                    CanUserResize = false,
                    CanCopyContent = true,
                    CanUserPasteContentOnAllColumns = true,
                    LocalizedName = "F",
                    CopyPasteBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.CopyPasteSlot6),
                    ContextMenu = DataGridContextMenuResource.PlatingColorContextMenuCellSelection,
                    ShowPencilIcon = true
                }
            });
            //PlatingColor7
            ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(PlatingColorColumns.Color7)
            {
                Binding = string.Empty,
                PopupContentBindingPath = string.Empty,
                IsDropDownOpenBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.IsSlot7DropDownOpen),
                CanBeNull = false,
                DataTemplate = DataGridCellDataTemplateResource.PlatingColorSlot7ColorDataTemplate,
                PopupTemplate = DataGridCellDataTemplateResource.PlatingColor7SelectionPopupDataTemplate,
                CellProperties =
                    {
                        ToolTipBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.ItemViewModel.Color7ViewModel.IndicatorText),
                        HandlePickAction = this.PickColor7
                    },
                ColumnProperties =
                {
                    CanUserResize = false,
                    CanCopyContent = true,
                    CanUserPasteContentOnAllColumns = true,
                    LocalizedName = "G",
                    CopyPasteBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.CopyPasteSlot7),
                    ContextMenu = DataGridContextMenuResource.PlatingColorContextMenuCellSelection,
                    ShowPencilIcon = true
                }
            }); 
            //Platingcolor8
            ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(PlatingColorColumns.Color8)
            {
                Binding = string.Empty,
                PopupContentBindingPath = string.Empty,
                IsDropDownOpenBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.IsSlot8DropDownOpen),
                CanBeNull = false,
                DataTemplate = DataGridCellDataTemplateResource.PlatingColorSlot8ColorDataTemplate,
                PopupTemplate = DataGridCellDataTemplateResource.PlatingColor8SelectionPopupDataTemplate,
                CellProperties =
                    {
                        ToolTipBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.ItemViewModel.Color8ViewModel.IndicatorText),
                        HandlePickAction = this.PickColor8
                    },
                ColumnProperties =
                {
                    CanUserResize = false,
                    CanCopyContent = true,
                    CanUserPasteContentOnAllColumns = true,
                    LocalizedName = "H",
                    CopyPasteBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.CopyPasteSlot8),
                    ContextMenu = DataGridContextMenuResource.PlatingColorContextMenuCellSelection,
                    ShowPencilIcon = true
                }
            });
            //Description
            ColumnsSource.Add(new TextColumnPropertyWrapper(PlatingColorColumns.Description)
            {
                Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.ItemViewModel.Description),
                ColumnProperties =
                    {
                        TranslationKey = "DescriptionHeaderTables",
                        TranslationToolTipKey = "DescriptionTooltipTables"
                    }
            });
            // This call has to stay after every ColumnsSource.Add. UpdateColumnVisibility and
            // UpdateColumnPresserFootVisibility look up the ikat and presser foot columns with
            // First, which throws InvalidOperationException when no column matches. The key and
            // global status columns get their visibility once, from IsKeyColumnShown and
            // supportGlobalStatus at creation. Only the ikat and presser foot columns are
            // recomputed here.
            this.UpdateColumnVisibility();
        }

        /// <summary>
        /// Recomputes visibility for the ikat column and, through
        /// UpdateColumnPresserFootVisibility, for the presser foot column. Columns are found by
        /// their PlatingColorColumns identification rather than by index, so reordering the Add
        /// calls in CreateColumns does not affect this method.
        /// </summary>
        private void UpdateColumnVisibility()
        {
            // While ColumnsSource is empty, the whole method does nothing, so a call made before
            // CreateColumns has run is harmless. Once any column exists, though, the lookups below
            // expect both the ikat and presser foot columns to be present. A ColumnsSource filled
            // with other columns but missing either of these would make First throw.
            if (this.ColumnsSource.Any())
            {
                // ColumnIdentification is cast to PlatingColorColumns before the comparison, so
                // every column in ColumnsSource must carry a value that makes sense as that enum.
                // Each column in CreateColumns gets one through its wrapper constructor.
                var column = this.ColumnsSource.First(itm => (PlatingColorColumns)itm.ColumnIdentification == PlatingColorColumns.IsIkatPlating);
                // SupportYpi maps directly onto the column: true shows the ikat check box column,
                // and false hides it. The underlying IsIkatPlating values on the rows are not
                // touched by this line.
                column.ColumnProperties.IsVisible = SupportYpi;
                // The presser foot column is recomputed on every pass through here, together with
                // the ikat column. Its state therefore also follows the current project kind and
                // machine data whenever UpdateColumnVisibility runs.
                UpdateColumnPresserFootVisibility();
            }
        }

        /// <summary>
        /// This method has no empty-column guard of its own and calls First on ColumnsSource in
        /// both branches. It relies on its caller having checked that columns exist, so it throws
        /// if it is called before CreateColumns.
        /// </summary>
        private void UpdateColumnPresserFootVisibility()
        {
            // Only Pattern and WorkFile projects look at the machine's presser foot data. Every
            // other project kind takes the else branch, where the column is always hidden.
            if ((PatternProjectDataViewModel.ProjectKind == Data.PatternData.PatternProject.PatternProjectKind.Pattern) || (PatternProjectDataViewModel.ProjectKind == Data.PatternData.PatternProject.PatternProjectKind.WorkFile))
            {
                // The presser foot column is looked up by identification and not by position. It
                // is therefore found regardless of how many columns come before it.
                var columnPresserFootType = this.ColumnsSource.First(itm => (PlatingColorColumns)itm.ColumnIdentification == PlatingColorColumns.PresserFootType);
                // Takes the first possible mounted presser foot type ID that is not None. For
                // example, possible IDs {None, X} select X. A sequence with only None entries, or
                // an empty one, has no match, and FirstOrDefault then falls back to the default
                // value of PresserFootTypeId.
                var mountedPresserFoot = PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.PresserFoot.PossibleMountedTypeIDs().FirstOrDefault(x => x != PresserFootTypeId.None);
                // SupportPresserFoot is state kept on the view model beyond the column, and this
                // branch is the only place in this method that assigns it. The column visibility
                // on the next line is copied from the flag, so the two always agree after a
                // Pattern or WorkFile pass.
                SupportPresserFoot = mountedPresserFoot != PresserFootTypeId.None;
                // This branch shows the column exactly when the machine data yielded a mounted
                // type other than None.
                columnPresserFootType.ColumnProperties.IsVisible = SupportPresserFoot;
            }
            else
            {
                // The same lookup as in the other branch. As there, it throws if the presser foot
                // column was never added to ColumnsSource.
                var columnPresserFootType = this.ColumnsSource.First(itm => (PlatingColorColumns)itm.ColumnIdentification == PlatingColorColumns.PresserFootType);
                // The column is hidden here without touching SupportPresserFoot. For project kinds
                // other than Pattern and WorkFile, that flag keeps whatever value it held before,
                // for example from an earlier pass over a Pattern project.
                columnPresserFootType.ColumnProperties.IsVisible = false;
            }
        }
        #endregion
    }
}
