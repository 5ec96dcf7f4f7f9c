using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;

namespace Phx.Components.SetupEditor.ViewModel.Table.Ydi;

/// <summary>
/// This class is the view model of the YDI position table.
/// </summary>
[HelpTopic(HelpTopicId.YarnFeederPositionsTableDI)]
public sealed class SetupTableYdiViewModel : SetupTableBaseViewModel<SetupTableItemYdi>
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
        /// The positionLeft column.
        /// </summary>
        PositionLeft,
        /// <summary>
        /// The positionRight column.
        /// </summary>
        PositionRight,
        /// <summary>
        /// The description column.
        /// </summary>
        Description
    }

    private SetupTableItemYdi selectedItemYdi;

    /// <summary>
    /// Initializes a new instance of the <see cref="SetupTableYdiViewModel"/> class.
    /// </summary>
    /// <param name="setupTable">The setup table.</param>
    public SetupTableYdiViewModel(SetupTable<SetupTableItemYdi> setupTable) : base(setupTable)
    {
        // Stored rows are copied into Items first, so the selection set after the columns are
        // built can find a first row.
        foreach (var setupTableItemYdi in SetupTable.Items)
        {
            Items.Add(setupTableItemYdi);
        }

        #region Setup columns

        // Index is read-only with a fixed 55 unit width that cannot be resized, so users cannot
        // renumber rows from the grid.
        ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Index)
        {
            Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.Index),
            CanBeNull = false,
            CellProperties =
            {
                CanUserEdit = false,
                HorizontalAlignment = HorizontalAlignment.Right,
            },
            ColumnProperties =
            {
                TranslationKey = "YDIndexHeaderTables",
                TranslationToolTipKey = "IndexLineTableHeader",
                Width = new DataGridLength(55.0),
                CanUserResize = false,
            }
        });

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

        // On an empty table FirstOrDefault gives null, which the setter ignores, so the selection
        // stays unset.
        SelectedItemYdi = Items.FirstOrDefault();
    }

    /// <summary>
    /// Gets or sets the selected <see cref="SetupTableItemYdi"/>.
    /// </summary>
    public SetupTableItemYdi SelectedItemYdi
    {
        get => selectedItemYdi;
        set
        {
            // Null is ignored, so the grid clearing its selection never leaves the view model
            // without a selected row once one has been set.
            if (selectedItemYdi != value && value != null)
            {
                selectedItemYdi = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Adds a new item to the setup table.
    /// </summary>
    protected override void OnAddItemCommandExecute()
    {
        base.OnAddItemCommandExecute();
        
        // The first row flagged IsYD is the reference row whose track positions the new row
        // copies; without one, the new row keeps whatever the base added.
        var itemYd = Items.FirstOrDefault(y => y.IsYD);
        if (itemYd != null)
        {
            // Fresh value objects are built so the new row never shares track entries with the
            // reference row, and editing one cannot change the other.
            List<SetupTableItemYdiTrackPositioningValue> trackPositioningValues = new List<SetupTableItemYdiTrackPositioningValue>();

            foreach (var trackPositioningValue in itemYd.TrackPositioningValues)
            {
                SetupTableItemYdiTrackPositioningValue setupTableItemYdiTrackPositioningValue = new SetupTableItemYdiTrackPositioningValue()
                {
                    ModifyParent = Items.Last(),
                    PositionLeft = trackPositioningValue.PositionLeft,
                    PositionRight = trackPositioningValue.PositionRight,
                    Track = trackPositioningValue.Track
                };
                trackPositioningValues.Add(setupTableItemYdiTrackPositioningValue);
            }

            // The list is assigned as a whole after the loop, so the new row gets all copied track
            // positions in one step.
            Items.Last().TrackPositioningValues = trackPositioningValues;
        }
    }
}
