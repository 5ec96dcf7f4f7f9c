/*
 * Builds the grid view model for a take-down main setup table. The constructor passes the table to
 * the base class, copies the table's items into Items, and then adds one column description per
 * shown item property to ColumnsSource. Each column binds to a property name taken from DummyItem
 * through Property.NameOf, so renaming an item property updates the binding. Numeric limits and
 * step sizes come from SetupRanges constants, and header texts come from translation keys.
 */
namespace Phx.Components.SetupEditor.ViewModel.Table.TakeDownMain
{
  using System.Windows;
  using Phx.Framework;
  using UI;
  using UI.BasicControls.Controls.DataGrid.ColumnDefinition;
  using UI.BasicControls.Helpers;

  #region SetupTableTakeDownMain - ViewModel

  /// <summary>
  /// Setup table view model for take down main value
  /// </summary>
  [HelpTopic(HelpTopicId.TableTakeDownMainDesigner)]
  public sealed class SetupTableTakeDownMainViewModel : SetupTableBaseViewModel<SetupProject.Tables.SetupTableItemTakeDownMain>
  {
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="SetupTableTakeDownMainViewModel"/> class.
    /// </summary>
    /// <param name="setupTable">The setup table.</param>
    public SetupTableTakeDownMainViewModel(SetupProject.Tables.SetupTable<SetupProject.Tables.SetupTableItemTakeDownMain> setupTable)
      : base(setupTable)
    {

      // SetupTable is only available after the base constructor has run. This loop adds each
      // existing row to Items in table order. An empty table leaves the grid with no rows but
      // still defines all eleven columns.
      foreach (var itm in SetupTable.Items)
      {
        Items.Add(itm);
      }

      // The Index column is a text column that may not be left empty. Its ValidationBindingPath
      // points at IndexValidation, so validation results exposed by the item appear on this cell
      // rather than being bound to the value itself.
      this.ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Index)
      {
        Binding = Property.NameOf(() => DummyItem.Index),
        CanBeNull = false,
        ValidationBindingPath = Property.NameOf(() => DummyItem.IndexValidation),
        CellProperties =
        {
          HorizontalAlignment = HorizontalAlignment.Right
        },
        ColumnProperties =
        {
          TranslationKey = "SetupEditor_TableTakeDownMain_Column_IndexName",
          TranslationToolTipKey = "IndexLineTableHeader"
        }
      });

      // The format "0.0;-;0.0" uses .NET's positive;negative;zero sections. For example, 12.34
      // shows as "12.3", any negative value shows as a single "-", and zero shows as "0.0".
      // CanBeNull lets the cell be cleared, and the editor is limited to the WMMin range and
      // increment.
      this.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.MinValue)
      {
        Binding = Property.NameOf(() => DummyItem.MinValue),
        CanBeNull = true,
        MaxValue = SetupRanges.Table_MainTakeDown_WMMin_MaxValue,
        MinValue = SetupRanges.Table_MainTakeDown_WMMin_MinValue,
        StringFormat = "0.0;-;0.0",
        StepSize = SetupRanges.Table_MainTakeDown_WMMin_Increment,
        CellProperties =
        {
          HorizontalAlignment = HorizontalAlignment.Right
        },
        ColumnProperties =
        {
          TranslationKey = "WMminHeaderTables",
          TranslationToolTipKey = "WMminTooltipTables"
        }
      });

      // This column uses the same display format and nullability as the minimum column, but it
      // reads its bounds and step from the WMMax range constants.
      this.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.MaxValue)
      {
        Binding = Property.NameOf(() => DummyItem.MaxValue),
        CanBeNull = true,
        MaxValue = SetupRanges.Table_MainTakeDown_WMMax_MaxValue,
        MinValue = SetupRanges.Table_MainTakeDown_WMMax_MinValue,
        StringFormat = "0.0;-;0.0",
        StepSize = SetupRanges.Table_MainTakeDown_WMMax_Increment,
        CellProperties =
        {
          HorizontalAlignment = HorizontalAlignment.Right
        },
        ColumnProperties =
        {
          TranslationKey = "WMmaxHeaderTables",
          TranslationToolTipKey = "WMmaxTooltipTables"
        }
      });

      // Only the two needle columns set a ResetValue. The explicit cast makes that value a ushort
      // rather than an int literal.
      this.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.MinNeedles)
      {
        Binding = Property.NameOf(() => DummyItem.MinNeedles),
        CanBeNull = true,
        MaxValue = SetupRanges.Table_MainTakeDown_NMin_MaxValue,
        MinValue = SetupRanges.Table_MainTakeDown_NMin_MinValue,
        StepSize = SetupRanges.Table_MainTakeDown_NMin_Increment,
        ResetValue = (ushort)0,
        CellProperties =
        {
          HorizontalAlignment = HorizontalAlignment.Right
        },
        ColumnProperties =
        {
          TranslationKey = "NminHeaderTables",
          TranslationToolTipKey = "NminTooltipTables"
        }
      });

      // This column mirrors the minimum-needles column, including the ushort reset value, but it
      // uses the NMax bounds and increment.
      this.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.MaxNeedles)
      {
        Binding = Property.NameOf(() => DummyItem.MaxNeedles),
        CanBeNull = true,
        MaxValue = SetupRanges.Table_MainTakeDown_NMax_MaxValue,
        MinValue = SetupRanges.Table_MainTakeDown_NMax_MinValue,
        StepSize = SetupRanges.Table_MainTakeDown_NMax_Increment,
        ResetValue = (ushort)0,
        CellProperties =
        {
          HorizontalAlignment = HorizontalAlignment.Right
        },
        ColumnProperties =
        {
          TranslationKey = "NmaxHeaderTables",
          TranslationToolTipKey = "NmaxTooltipTables"
        }
      });

      // No StringFormat is set here, unlike the two value columns, so the number is shown without
      // the one-decimal pattern.
      this.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.Impulse)
      {
        Binding = Property.NameOf(() => DummyItem.Impulse),
        CanBeNull = true,
        MaxValue = SetupRanges.Table_MainTakeDown_WMI_MaxValue,
        MinValue = SetupRanges.Table_MainTakeDown_WMI_MinValue,
        StepSize = SetupRanges.Table_MainTakeDown_WMI_Increment,
        CellProperties =
        {
          HorizontalAlignment = HorizontalAlignment.Right
        },
        ColumnProperties =
        {
          TranslationKey = "WMIHeaderTables",
          TranslationToolTipKey = "WMITooltipTables"
        }
      });

      // Unlike every other numeric column, this one sets no CanBeNull, range or step size, so
      // those stay at the wrapper's defaults. Like Index, it shows validation taken from a
      // separate TurnBackValidation property.
      this.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.TurnBack)
      {
        Binding = Property.NameOf(() => DummyItem.TurnBack),
        ValidationBindingPath = Property.NameOf(() => DummyItem.TurnBackValidation),
        CellProperties =
        {
          HorizontalAlignment = HorizontalAlignment.Right
        },
        ColumnProperties =
        {
          TranslationKey = "WM^HeaderTables",
          TranslationToolTipKey = "WM^TooltipTables"
        }
      });

      // This is the first of three control columns that share the same nullable, right-aligned
      // setup. They differ only in their SetupRanges bounds and translation keys.
      this.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.StopMotionControl)
      {
        Binding = Property.NameOf(() => DummyItem.StopMotionControl),
        CanBeNull = true,
        MaxValue = SetupRanges.Table_MainTakeDown_WMC_MaxValue,
        MinValue = SetupRanges.Table_MainTakeDown_WMC_MinValue,
        StepSize = SetupRanges.Table_MainTakeDown_WMC_Increment,
        CellProperties =
        {
          HorizontalAlignment = HorizontalAlignment.Right
        },
        ColumnProperties =
        {
          TranslationKey = "WMCHeaderTables",
          TranslationToolTipKey = "WMCTooltipTables"
        }
      });

      // This column takes its bounds and step from the WMPlusC range constants.
      this.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.BlockingControl)
      {
        Binding = Property.NameOf(() => DummyItem.BlockingControl),
        CanBeNull = true,
        MaxValue = SetupRanges.Table_MainTakeDown_WMPlusC_MaxValue,
        MinValue = SetupRanges.Table_MainTakeDown_WMPlusC_MinValue,
        StepSize = SetupRanges.Table_MainTakeDown_WMPlusC_Increment,
        CellProperties =
        {
          HorizontalAlignment = HorizontalAlignment.Right
        },
        ColumnProperties =
        {
          TranslationKey = "WMPlusCHeaderTables",
          TranslationToolTipKey = "WMPlusCTooltipTables"
        }
      });

      // This column takes its bounds and step from the WMKPlusC range constants.
      this.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.CombControl)
      {
        Binding = Property.NameOf(() => DummyItem.CombControl),
        CanBeNull = true,
        MaxValue = SetupRanges.Table_MainTakeDown_WMKPlusC_MaxValue,
        MinValue = SetupRanges.Table_MainTakeDown_WMKPlusC_MinValue,
        StepSize = SetupRanges.Table_MainTakeDown_WMKPlusC_Increment,
        CellProperties =
        {
          HorizontalAlignment = HorizontalAlignment.Right
        },
        ColumnProperties =
        {
          TranslationKey = "WMKPlusCHeaderTables",
          TranslationToolTipKey = "WMKPlusCTooltipTables"
        }
      });

      // Description is added to ColumnsSource last, even though the Columns enum numbers it 1. It
      // is the only column that sets no cell alignment.
      this.ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Description)
      {
        Binding = Property.NameOf(() => DummyItem.Description),
        ColumnProperties =
        {
          TranslationKey = "DescriptionHeaderTables",
          TranslationToolTipKey = "DescriptionTooltipTables"
        }
      });
    }

    #endregion

    #region Columns

    /// <summary>
    /// The columns of the table
    /// </summary>
    private enum Columns
    {
      /// <summary>
      /// These values identify each column to its wrapper constructor. Their numbering does not
      /// follow the order in which the constructor adds columns, so changing the add order leaves
      /// these numbers unchanged.
      /// </summary>
      Index = 0,
      Description = 1,
      MinValue = 2,
      MaxValue = 3,
      MinNeedles = 4,
      MaxNeedles = 5,
      Impulse = 6,
      TurnBack = 7,
      StopMotionControl = 8,
      BlockingControl = 9,
      CombControl = 10,
    }

    #endregion
  }

  #endregion
}
