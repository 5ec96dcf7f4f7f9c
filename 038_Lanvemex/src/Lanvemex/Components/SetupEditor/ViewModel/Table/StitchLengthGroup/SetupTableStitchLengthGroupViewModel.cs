/*
 * Holds the state behind the stitch length group table editor: the group items of the wrapped
 * setup table plus two sets of grid column definitions. The constructor copies the table's
 * existing groups into Items and then subscribes to ItemAddEvent, so groups added to the table
 * later are mirrored through OnItemAdd. ColumnsSource describes the group grid, and
 * ColumnsSourceNp describes a grid whose rows are individual stitch length entries showing their
 * group and read-only totals. Removing groups first detaches every stitch length linked to them
 * and only then hands the list to the base removal.
 */
#region Using Directives

using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.MVVM;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Framework;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.VmControls.Resources;

#endregion

namespace Phx.Components.SetupEditor.ViewModel.Table.StitchLengthGroup;

/// <summary>
/// Items, ColumnsSource, DummyItem, SetupTable and the base removal command are used here without
/// being declared, so they come from the generic base class.
/// </summary>
[HelpTopic(HelpTopicId.TableStitchLengthGroup)]
public sealed class SetupTableStitchLengthGroupViewModel : SetupTableBaseViewModel<SetupTableItemStitchLengthGroup>
{
    /// <summary>
    /// Keys for the group grid columns, one per wrapper added to ColumnsSource. Both Value and
    /// MmValue are always added; only their IsVisible flags choose which one appears.
    /// </summary>
    private enum Columns
    {
        Index,
        Value,
        MmValue,
        Description,
        Membership
    }

    /// <summary>
    /// Keys for the stitch length grid in ColumnsSourceNp. Unlike the group grid, only one of Value
    /// and MmValue is actually added, chosen by the same mm setting.
    /// </summary>
    private enum ColumnsForNp
    {
        Index,
        Value,
        MmValue,
        Group,
        Protect,
        NPGK,
        NPK,
        Sum,
        Description,
    }

    /// <summary>
    /// Column definitions for rows of type SetupTableItemStitchLength rather than group items;
    /// filled once by CreateColumnsForColumnsSourceNp during construction.
    /// </summary>
    public ObservableCollection<ColumnPropertyWrapper> ColumnsSourceNp { get; set; } = [];

    public SetupTableStitchLengthGroupViewModel(SetupTable<SetupTableItemStitchLengthGroup> setupTable) : base(setupTable)
    {
        // Copying first and subscribing afterwards means items already in the table are added here
        // directly, and only later additions arrive through OnItemAdd.
        foreach (SetupTableItemStitchLengthGroup item in SetupTable.Items)
        {
            Items.Add(item);
        }
        SetupTable.ItemAddEvent += OnItemAdd;

        // This validator must exist before any index column is built, since the group grid and
        // CreateColumnsForColumnsSourceNp both assign this same instance; creating it later would
        // leave their Validation unset.
        IndexDirectValidation = new Validator();
        // Group indices are checked against a range from 1 to 40.
        RangeRule indexDirectValidationRule = new RangeRule
        {
            Minimum = 1M,
            Maximum = 40
        };
        IndexDirectValidation.AddRule(indexDirectValidationRule);

        ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Index)
        {
            Binding = Property.NameOf(() => DummyItem.Index),
            CanBeNull = false,
            Validation = IndexDirectValidation,
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Center
            },
            ColumnProperties =
            {
                TranslationKey = "TableStitchLengthGroup_NpgkIndex",
                TranslationToolTipKey = "TableStitchLengthGroup_NpgkIndex_ToolTip",
                Width = new DataGridLength(55),
                CanUserResize = false
            }
        });
        // The two value columns have opposite IsVisible flags: with ShowStitchLengthInMm true only
        // the mm column shows, otherwise only the NP column, so exactly one is visible.
        ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.Value)
        {
            Binding = Property.NameOf(() => DummyItem.NpValue),
            MinValue = SetupRanges.Table_StitchLengthGroup_NPCorrectionValue_MinValue,
            MaxValue = SetupRanges.Table_StitchLengthGroup_NPCorrectionValue_MaxValue,
            StepSize = SetupRanges.Table_StitchLengthGroup_NPCorrectionValue_Increment,
            StringFormat = stringFormatTwoDigits,
            DecimalPlaces = 2,
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Center
            },
            ColumnProperties =
            {
                TranslationKey = "TableStitchLengthGroup_NpCorrectionValue",
                TranslationToolTipKey = "TableStitchLengthGroup_NpCorrectionValue_ToolTip",
                IsVisible = !SetupTable.SetupProjectData.Visibility.ShowStitchLengthInMm
            }
        });
        ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.MmValue)
        {
            Binding = Property.NameOf(() => DummyItem.MmValue),
            MinValue = SetupRanges.Table_StitchLengthGroup_MmCorrectionValue_MinValue,
            MaxValue = SetupRanges.Table_StitchLengthGroup_MmCorrectionValue_MaxValue,
            StepSize = SetupRanges.Table_StitchLengthGroup_MmCorrectionValue_Increment,
            StringFormat = stringFormatTwoDigits,
            DecimalPlaces = 2,
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Center
            },
            ColumnProperties =
            {
                TranslationKey = "TableStitchLengthGroup_MmCorrectionValue",
                TranslationToolTipKey = "TableStitchLengthGroup_MmCorrectionValue_ToolTip",
                IsVisible = SetupTable.SetupProjectData.Visibility.ShowStitchLengthInMm
            }
        });
        ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Description)
        {
            Binding = Property.NameOf(() => DummyItem.Description),
            ColumnProperties =
            {
                TranslationKey = "DescriptionHeaderTables",
                TranslationToolTipKey = "DescriptionTooltipTables"
            }
        });
        // Read-only cell drawn by a custom template from the group's AssociatedStitchLengths
        // collection, which is the same collection the removal command reads to find members to
        // detach.
        ColumnsSource.Add(new CustomTemplateColumnPropertyWrapper(Columns.Membership)
        {
            Binding = Property.NameOf(() => DummyItem.AssociatedStitchLengths),
            CustomDataTemplate = DataGridCellDataTemplateResource.StitchLengthGroupAssigneeColumnDataTemplate,
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                CanUserEdit = false
            },
            ColumnProperties =
            {
                TranslationKey = "TableStitchLengthGroup_StitchLengthAssignee",
                TranslationToolTipKey = "TableStitchLengthGroup_StitchLengthAssignee_ToolTip"
            }
        });
        // Runs after IndexDirectValidation is assigned, because its index column reuses that
        // validator.
        CreateColumnsForColumnsSourceNp();
        // command
        RemoveItemCommandForNpgk = new ActionRibbonCommand<IList>(OnRemoveItemCommandForNpgkExecute)
        {
            LabelTranslationKey = "RemoveTableControlContextMenu",
            HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.SetupDataTableRemove, typeof(IHotkeyConfigurationTableControlBase)),
            ImageSourceSmallKey = "Delete16"
        };
    }

    private void CreateColumnsForColumnsSourceNp()
    {
        // Used only inside the expressions given to Property.NameOf to name binding paths; it is
        // never assigned.
        SetupTableItemStitchLength dummyItem = null;

        ColumnsSourceNp.Add(new TextColumnPropertyWrapper(ColumnsForNp.Index)
        {
            Binding = Property.NameOf(() => dummyItem.Index),
            CanBeNull = false,
            Validation = IndexDirectValidation,
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Center
            },
            ColumnProperties =
            {
                TranslationKey = "NPIndexHeaderTables",
                TranslationToolTipKey = "IndexLineTableHeader",
                Width = new DataGridLength(55),
                CanUserResize = false
            }
        });
        // Um hier nur die Spalte NP anzuzeigen, für die auch tatsächlich eine NP in den Setup-Daten hinterlegt ist -> übersichtlicher für den Benutzer
        if (!SetupTable.SetupProjectData.Visibility.ShowStitchLengthInMm)
        {
            ColumnsSourceNp.Add(new NumberColumnPropertyWrapper(ColumnsForNp.Value)
            {
                Binding = Property.NameOf(() => dummyItem.NpValue),
                MinValue = SetupRanges.Table_StitchLength_NP_MinValue,
                MaxValue = SetupRanges.Table_StitchLength_NP_MaxValue,
                StepSize = SetupRanges.Table_StitchLength_NP_Increment,
                StringFormat = stringFormatTwoDigits,
                DecimalPlaces = 2,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center
                },
                ColumnProperties =
                {
                    TranslationKey = "SetupEditor_TableStitchLength_Column_NpValue",
                    TranslationToolTipKey = "SetupEditor_TableStitchLength_Column_NpValue_Tooltip"
                }
            });
        }
        else
        {
            ColumnsSourceNp.Add(new NumberColumnPropertyWrapper(ColumnsForNp.MmValue)
            {
                Binding = Property.NameOf(() => dummyItem.MmValue),
                MaxValue = SetupRanges.Table_Cycle_Value_MaxValue,
                MinValue = SetupRanges.Table_Cycle_Value_MinValue,
                StepSize = SetupRanges.Table_Cycle_Value_Increment,
                StringFormat = stringFormatTwoDigits,
                DecimalPlaces = 2,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center
                },
                ColumnProperties =
                {
                    TranslationKey = "TableStitchLengthGroup_MmCorrectionValue",
                    TranslationToolTipKey = "TableStitchLengthGroup_MmCorrectionValue_ToolTip"
                }
            });
        }
        // Shows the stitch length's group index; OnRemoveItemCommandForNpgkExecute sets this same
        // property to null when the group is deleted.
        ColumnsSourceNp.Add(new TextColumnPropertyWrapper(ColumnsForNp.Group)
        {
            Binding = Property.NameOf(() => dummyItem.StitchLengthGroupIndexUI),
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Center
            },
            ColumnProperties =
            {
                TranslationKey = "SetupEditor_TableStitchLengthGroup_Group",
                TranslationToolTipKey = "SetupEditor_TableStitchLengthGroup_Group_ToolTip"
            }
        });
        // Per stitch length checkbox bound to IsProtect, the only editable column besides index,
        // value and description.
        ColumnsSourceNp.Add(new CheckBoxColumnPropertyWrapper(ColumnsForNp.Protect)
        {
            Binding = Property.NameOf(() => dummyItem.IsProtect),
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Center
            },
            ColumnProperties =
            {
                TranslationKey = "TableStitchLength_StitchLengthGroupProtect",
                TranslationToolTipKey = "TableStitchLength_StitchLengthGroupProtect_ToolTip"
            }
        });
        // Read-only view of the NP value of the group that this stitch length belongs to, reached
        // through the nullable SetupTableItemStitchLengthGroup reference.
        ColumnsSourceNp.Add(new NumberColumnPropertyWrapper(ColumnsForNp.NPGK)
        {
            Binding = Property.NameOf(() => dummyItem.SetupTableItemStitchLengthGroup!.NpValue),
            MinValue = SetupRanges.Table_StitchLengthGroup_NPCorrectionValue_MinValue,
            MaxValue = SetupRanges.Table_StitchLengthGroup_NPCorrectionValue_MaxValue,
            StepSize = SetupRanges.Table_StitchLengthGroup_NPCorrectionValue_Increment,
            StringFormat = stringFormatTwoDigits,
            DecimalPlaces = 2,
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                CanUserEdit = false
            },
            ColumnProperties =
            {
                TranslationKey = "TableStitchLengthGroup_NpgkIndex",
                TranslationToolTipKey = "TableStitchLengthGroup_NpgkIndex_ToolTip"
            }
        });
        // Read-only NPK value taken from the project data, shown under a fixed header instead of a
        // translation key.
        ColumnsSourceNp.Add(new NumberColumnPropertyWrapper(ColumnsForNp.NPK)
        {
            Binding = Property.NameOf(() => dummyItem.SetupProjectData.Npk.Value),
            MinValue = SetupRanges.ConfigurationData_ValueNpk_MinValue,
            MaxValue = SetupRanges.ConfigurationData_ValueNpk_MaxValue,
            StepSize = SetupRanges.ConfigurationData_ValueNpk_Increment,
            StringFormat = stringFormatTwoDigits,
            DecimalPlaces = 2,
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                CanUserEdit = false,
            },
            ColumnProperties =
            {
                LocalizedName = "NPK",
                TranslationToolTipKey = "TableStitchLengthGroup_MmCorrectionValue_ToolTip"
            }
        });
        // Read-only total from the stitch length's Sum property, which the removal path recomputes
        // with UpdateSum after ungrouping.
        ColumnsSourceNp.Add(new TextColumnPropertyWrapper(ColumnsForNp.Sum)
        {
            Binding = Property.NameOf(() => dummyItem.Sum),
            StringFormat = stringFormatTwoDigits,
            CellProperties =
            {
                CanUserEdit = false,
                HorizontalAlignment = HorizontalAlignment.Center
            },
            ColumnProperties =
            {
                LocalizedName = "Σ"
            }
        });
        ColumnsSourceNp.Add(new TextColumnPropertyWrapper(ColumnsForNp.Description)
        {
            Binding = Property.NameOf(() => dummyItem.Description),
            ColumnProperties =
            {
                TranslationKey = "DescriptionHeaderTables",
                TranslationToolTipKey = "DescriptionTooltipTables"
            }
        });
    }

    public Validator IndexDirectValidation { get; }

    /// <summary>
    /// Declared nullable with a setter, but the constructor always assigns it.
    /// </summary>
    public ActionRibbonCommand<IList>? RemoveItemCommandForNpgk { get; set; }

    /// <summary>
    /// The Contains check keeps a group that is already in Items from being listed twice.
    /// </summary>
    private void OnItemAdd(object? sender, EventArgs<SetupTableItemStitchLengthGroup> e)
    {
        if (!Items.Contains(e.Argument))
        {
            Items.Add(e.Argument);
        }
    }

    /// <summary>
    /// Asks the setup table to create the group and then adds it to Items directly, returning it to
    /// the caller.
    /// </summary>
    public SetupTableItemStitchLengthGroup CreateItem()
    {
        SetupTableItemStitchLengthGroup newItem = SetupTable.CreateNewItem();
        Items.Add(newItem);

        return newItem;
    }

    /// <summary>
    /// Parameter must be a non-null list of group items; Cast throws on null or on elements of
    /// another type. Every stitch length linked to any selected group is collected, detached and
    /// refreshed before the base command removes the groups.
    /// </summary>
    private void OnRemoveItemCommandForNpgkExecute(IList? parameter)
    {
        List<SetupTableItemStitchLengthGroup> itemsToRemove = [.. parameter!.Cast<SetupTableItemStitchLengthGroup>()];
        List<SetupTableItemStitchLength> itemsToUnGroup = [];
        foreach (SetupTableItemStitchLengthGroup item in itemsToRemove)
        {
            // Groups not found in Items yield null here and contribute nothing to the ungroup
            // list.
            ObservableCollection<SetupTableItemStitchLength>? associatedValues = Items.FirstOrDefault(itm => itm == item)?.AssociatedStitchLengths;
            if (associatedValues != null)
            {
                // Members are not de-duplicated; removing two groups with 3 and 2 members gives 5
                // entries to ungroup.
                itemsToUnGroup.AddRange(associatedValues);
            }
        }
        // Three separate passes: every collected item loses its group index before any sum is
        // recomputed, and all sums are updated before the group references are refreshed.
        itemsToUnGroup.ForEach(itm => itm.StitchLengthGroupIndexUI = null);
        itemsToUnGroup.ForEach(itm => itm.UpdateSum());
        itemsToUnGroup.ForEach(itm => itm.UpdateSetupTableItemStitchLengthGroup());

        // base command upcall
        base.OnRemoveItemCommandExecute(parameter);
    }

    /// <summary>
    /// Passes the list of items to delete through unchanged and ignores the boolean argument.
    /// </summary>
    public Func<IList?, bool, IList?> PreviewDeleteItems => (inputItemsToDelete, _) => inputItemsToDelete;
    /// <summary>
    /// Routes deletion through the same ungroup-then-remove path as the ribbon command and always
    /// reports success.
    /// </summary>
    public Func<IList?, bool> DeleteItemFunction =>
        arg =>
        {
            OnRemoveItemCommandForNpgkExecute(arg);
            return true;
        };
}
