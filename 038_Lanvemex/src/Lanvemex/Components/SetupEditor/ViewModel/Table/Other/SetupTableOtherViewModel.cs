/*
 * Shows a read-only view of an "other" setup table. The constructor sorts each source item into
 * one of three places. An item carrying a Comment sets the Comment property, a named item whose
 * Type contains "Meta" goes to MyMetaItems, and any other named item goes to Items; items with
 * neither are dropped. It then adds three non-editable columns, wraps MyMetaItems in its own view,
 * and turns on live sorting by Index for ListCollectionView. Comment is the one value written
 * back, into the first table item that still has a comment.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Framework;

namespace Phx.Components.SetupEditor.ViewModel.Table.Other;

[HelpTopic(HelpTopicId.SetupOtherTable)]
public sealed class SetupTableOtherViewModel : SetupTableBaseViewModel<SetupTableItemOther>
{
    private string comment;

    public ObservableCollection<SetupTableItemOther> MyMetaItems { get; } = new();

    public SetupTableOtherViewModel(SetupTable<SetupTableItemOther> tableOther)
        : base(tableOther)
    {
        // Comment is checked before Name, so an item with both goes only to Comment. Every comment
        // item passes through the setter, so the last one seen decides the property, and each
        // assignment is also copied into the first comment item.
        foreach (SetupTableItemOther item in SetupTable.Items)
        {
            if (item.Comment != null)
            {
                Comment = item.Comment;
            }
            else if (item.Name != null)
            {
                // Type must be non-null for named items here. The match is case-sensitive, so a
                // Type of "meta" lands in Items.
                if (item.Type.Contains("Meta"))
                {
                    MyMetaItems.Add(item);
                } 
                else
                {
                    Items.Add(item);
                }
            }
        }

        // This column binds to Name and is read-only, yet it still reports errors through
        // IndexValidation.
        ColumnsSource.Add(
            new TextColumnPropertyWrapper(Columns.Index)
            {
                Binding = Property.NameOf(() => DummyItem.Name),
                CanBeNull = false,
                ValidationBindingPath = Property.NameOf(() => DummyItem.IndexValidation),
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    CanUserEdit = false,
                },
                ColumnProperties =
                {
                    TranslationKey = "SetupEditor_TableOther_Name",
                    TranslationToolTipKey = "IndexLineTableHeader",
                    CanUserResize = false,
                }
            }
        );

        // Values show with two decimals and use the carriage speed ranges; editing is turned off,
        // as in the other two columns.
        ColumnsSource.Add(
            new NumberColumnPropertyWrapper(Columns.Speed)
            {
                Binding = Property.NameOf(() => DummyItem.Value),
                DecimalPlaces = 2,
                MaxValue = SetupRanges.Table_CarriageSpeed_Speed_MaxValue,
                MinValue = SetupRanges.Table_CarriageSpeed_Speed_MinValue,
                StepSize = SetupRanges.Table_CarriageSpeed_Speed_Increment,
                StringFormat = "0.00",
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    CanUserEdit = false,
                },
                ColumnProperties =
                {
                    TranslationKey = "SetupEditor_TableOther_Value",
                    TranslationToolTipKey = "CounterValueToolTipTables",
                }
            }
        );

        ColumnsSource.Add(
            new TextColumnPropertyWrapper(Columns.Description)
            {
                Binding = Property.NameOf(() => DummyItem.Description),
                CellProperties = { CanUserEdit = false },
                ColumnProperties =
                {
                    TranslationKey = "DescriptionHeaderTables",
                    TranslationToolTipKey = "DescriptionTooltipTables",
                }
            }
        );

        // No sort is set on this view, so meta items keep the order in which they were read.
        MyMetaListCollectionView = new ListCollectionView(MyMetaItems);

        // Live sorting moves a row as soon as its Index changes, rather than only on refresh; the
        // direction is ascending, as set below.
        ListCollectionView.IsLiveSorting = true;

        ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.Index));

        ListCollectionView.SortDescriptions.Add(
            new SortDescription(Property.NameOf(() => DummyItem.Index), ListSortDirection.Ascending)
        );
    }

    public ListCollectionView MyMetaListCollectionView { get; }

    public string Comment
    {
        get => comment;
        set
        {
            if (comment != value)
            {
                comment = value;

                OnAutoPropertyChanged();

                // If that item's comment is set to null here, later writes find no comment item
                // and only change the field.
                SetupTableItemOther commentItem = SetupTable.Items.FirstOrDefault(o => o.Comment != null);
                if (commentItem != null)
                {
                    commentItem.Comment = value;
                }
            }
        }
    }

    private enum Columns
    {
        Index,
        Speed,
        Description
    }
}
