namespace Phx.Components.SetupEditor.ViewModel.Table.YarnCarrier
{
  using Phx.Components.SetupEditor.SetupProject.Tables;
  using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
  using Phx.Components.UI.BasicControls.Helpers;
  using System.Windows;

  /// <summary>
  /// The view model of the set up table for yarn carrier width.
  /// </summary>
  public sealed class SetupTableYarnCarrierWidthViewModel : SetupTableBaseViewModel<SetupTableItemYarnCarrierWidth>
  {
    /// <summary>
    /// Columns of the setup table.
    /// </summary>
    private enum Columns
    {
      /// <summary>
      /// Index tags the column showing each carrier's Name, which the grid cannot edit.
      /// </summary>
      Index,

      /// <summary>
      /// The enum members only identify the columns; CabinetWidth backs the yarn carrier width
      /// column.
      /// </summary>
      CabinetWidth,

      /// <summary>
      /// Each column is added with its own Columns member, so new columns need a new member here.
      /// </summary>
      Description

    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SetupTableYarnCarrierWidthViewModel"/> class.
    /// </summary>
    /// <param name="setupTable">The set up table.</param>
    public SetupTableYarnCarrierWidthViewModel(SetupTable<SetupTableItemYarnCarrierWidth> setupTable)
      : base(setupTable)
    {
      // Add items to the collection
      foreach (var item in this.SetupTable.Items)
      {
        // The grid binds to Items, not SetupTable.Items, so items are copied in once here; items
        // added to SetupTable.Items after construction do not show up.
        this.Items.Add(item);
      }

      // YC Sintral Name
      this.ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Index)
      {
        Binding = Property.NameOf(() => DummyItem.Name),
        CellProperties = { CanUserEdit = false },
        ColumnProperties = { TranslationKey = "Table_Yc_Column_YarnCarrierSintralName_Header", TranslationToolTipKey = "Table_Yc_Column_YarnCarrierSintralName_ToolTip" }
      });

      // YC Width
      this.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.CabinetWidth)
      {
        Binding = Property.NameOf(() => DummyItem.CabinetWidth),
        MinValue = 30,
        MaxValue = 200,
        StepSize = 1,
        CellProperties = { HorizontalAlignment = HorizontalAlignment.Center },
        ColumnProperties = { TranslationKey = "Table_YcWidth_Column_YcWidth_Header" },
      });

      // Description
      this.ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Description)
      {
        Binding = Property.NameOf(() => DummyItem.Description),
        ColumnProperties = { TranslationKey = "DescriptionHeaderTables", TranslationToolTipKey = "DescriptionTooltipTables" }
      });
    }

  }
}
