/*
 * Shows the table's items in a data grid and keeps a single selected item. The constructor copies
 * the setup table's items into Items, adds a read-only index column and a description column, then
 * selects the first item. Adding an item runs the base add first. If any item is flagged IsYcl,
 * the last item in Items then gets its own copies of that item's correction values.
 */
using System.Collections.ObjectModel;
using System.Linq;

using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;

namespace Phx.Components.SetupEditor.ViewModel.Table.Ycli;

/// <summary>
/// This class is the view model of the YCLI table.
/// </summary>
[HelpTopic(HelpTopicId.CorrectionTableYCLI)]
public sealed class SetupTableYcliViewModel : SetupTableBaseViewModel<SetupTableItemYcli>
{
    /// <summary>
    /// Defines the columns of the setup table.
    /// </summary>
    private enum Columns
    {
        /// <summary>
        /// The index column.
        /// </summary>
        Index,
        /// <summary>
        /// The description column.
        /// </summary>
        Description
    }

    /// <summary>
    /// Backing field for SelectedItemYcli. Only its setter writes it, and only with non-null
    /// values.
    /// </summary>
    private SetupTableItemYcli selectedItemYcil;

    public SetupTableYcliViewModel(SetupTable<SetupTableItemYcli> setupTable) : base(setupTable)
    {
        // Items starts out with the setup table's items in their stored order.
        foreach (var setupTableItemYcli in SetupTable.Items)
        {
            Items.Add(setupTableItemYcli);
        }

        #region Setup columns

        // The index column is shown but its cells can't be edited. The binding path comes from an
        // expression on DummyItem, not from a string literal.
        ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Index)
        {
            Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.Index),
            CellProperties =
            {
                CanUserEdit = false
            },
            ColumnProperties =
            {
                TranslationKey = "Tables_YCI_Column_MainIndex",
                TranslationToolTipKey = "IndexLineTableHeader"
            }
        });

        // No CanUserEdit is set here, so the description cells keep the wrapper's default
        // editability.
        ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Description)
        {
            Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.Description),
            ColumnProperties =
            {
                TranslationKey = "DescriptionHeaderTables",
                TranslationToolTipKey = "DescriptionTooltipTables",
            }
        });

        #endregion

        // On an empty table FirstOrDefault yields null, which the setter ignores, so the selection
        // stays null.
        SelectedItemYcli = Items.FirstOrDefault();
    }

    /// <summary>
    /// Gets or sets the selected item of <see cref="SetupTableYcliViewModel"/>
    /// </summary>
    public SetupTableItemYcli SelectedItemYcli
    {
        get => selectedItemYcil;
        set
        {
            // Null is rejected, so a selection made here can't be cleared through this property.
            // Assigning the current item again raises no notification.
            if (selectedItemYcil != value && value != null)
            {
                selectedItemYcil = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Adds a new item to the setup table.
    /// </summary>
    protected override void OnAddItemCommandExecute()
    {
        // The base add runs first because the code below treats Items.Last() as the item to fill.
        // It relies on the add leaving that item at the end.
        base.OnAddItemCommandExecute();
        
        // The first IsYcl item serves as the template. If there is none, the last item keeps
        // whatever correction values the base add gave it.
        var itemYcli = Items.FirstOrDefault(y => y.IsYcl);
        if (itemYcli != null)
        {
            // A fresh collection keeps the target from sharing the template's collection instance.
            ObservableCollection<SetupTableItemYcliCorrectionValue> correctionValues = new();

            foreach (var correctionValue in itemYcli.YarnCarrierWarpCorrectionTableViewModel.CorrectionValues)
            {
                // Every field is copied into a new object whose ModifyParent is the last item.
                // Editing these copies later leaves the template's values unchanged.
                SetupTableItemYcliCorrectionValue setupTableItemYcliCorrectionValue = new SetupTableItemYcliCorrectionValue()
                {
                    ModifyParent = Items.Last(),
                    Name = correctionValue.Name,
                    AutarcicSpeed = correctionValue.AutarcicSpeed,
                    CorrectionValueHorizontalLeft = correctionValue.CorrectionValueHorizontalLeft,
                    CorrectionValueHorizontalRight = correctionValue.CorrectionValueHorizontalRight,
                    CorrectionValueVertical = correctionValue.CorrectionValueVertical,
                    CorrectionValueVerticalLayingStart = correctionValue.CorrectionValueVerticalLayingStart,
                    CorrectionValueVerticalLayingEnd = correctionValue.CorrectionValueVerticalLayingEnd,
                    CorrectionSwing = correctionValue.CorrectionSwing,
                    CorrectionSwingLayingStart = correctionValue.CorrectionSwingLayingStart,
                    CorrectionSwingLayingEnd = correctionValue.CorrectionSwingLayingEnd,
                    YarnCarrierNumber = correctionValue.YarnCarrierNumber
                };
                correctionValues.Add(setupTableItemYcliCorrectionValue);
            }

            // The whole collection is replaced at once rather than filled item by item.
            Items.Last().YarnCarrierWarpCorrectionTableViewModel.CorrectionValues = correctionValues;                      
        }
    }
}
