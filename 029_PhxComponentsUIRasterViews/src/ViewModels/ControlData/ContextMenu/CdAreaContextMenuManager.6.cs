/*
 * Builds context-menu entries for control-data tables and wires each entry to commands that change
 * drawing state. For one table, AddParameterTableRefByItems appends an optional header, one entry
 * per repository item and a closing separator. AddRowRangeMarkItemGroup does the same for a key
 * range of row range marks, with nested group headers. Each entry comes from
 * CreateContextMenuRepositoryItemViewModel, which converts the table item to control data and
 * attaches two commands. One stores the item, or a one-item list of it, as a global drawing
 * attribute and starts the area drawing tool; the other makes the converted control data the
 * default inside a transaction. Both helpers append to a list the caller passes in, so entry order
 * follows call order.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.UI.RasterViews.ViewModels.StateData.ViewModelStateData;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;
using Phx.Extensions;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu;

public partial class CdAreaContextMenuManager : ICleanup
{
#region methods

    /// <summary>
    /// Creates a menu entry for one table item, where T picks the control-data type the item is
    /// converted to. The conversion runs once, when the entry is built, and the default command
    /// captures its result. The active command reads table.Kind and tableItem only when it is
    /// invoked. The repository item is passed through GetTableExRepositoryItem with the table kind
    /// before the entry holds it.
    /// </summary>
    internal ContextMenuRepositoryItemViewModel CreateContextMenuRepositoryItemViewModel<T>(IRepositoryItem repositoryItem,
                                                                                            ITableRefBase table,
                                                                                            ITableItemRefBase tableItem) where T : IControlDataBaseRw
    {
        // A null conversion result stays null through the cast. The entry is still created, and
        // its default command then does nothing because SetRefDefaultControlData skips null.
        var controlData = (IControlDataBaseRw)ConvertTable2ControlData.ConvertTableItem2ControlData<T>(table.Kind, tableItem);
        if (controlData is not null)
        {
            // (other version: the take-down main entry's NoTakeDown instruction; the converted entry keeps its instruction)
            // if (controlData is IControlDataTakeDownMainRw controlDataTakeDownMainRw)
            // {
            //     controlDataTakeDownMainRw.SetTakeDownMainInstruction(IControlDataEnums.TakeDownMain.NoTakeDown);
            //     controlData = controlDataTakeDownMainRw;
            // }
        }

        var contextMenuItemViewModel =
            new ContextMenuRepositoryItemViewModel(table.Kind, GetTableExRepositoryItem(table.Kind, repositoryItem))
            {
                ContextMenuCdAreaActiveItemCommand = new ActionCommand((() =>
                                                                        {
                                                                            // The table kind decides what reaches the drawing
                                                                            // attributes. For the two kinds below, the item is
                                                                            // wrapped in a list typed to its specific interface;
                                                                            // every other kind passes the bare item. All
                                                                            // branches use the TableKind overload, which accepts
                                                                            // any object.
                                                                            switch (table.Kind)
                                                                            {
                                                                                // case TableKind.CdPatternArea: //< Implicit cast hack (other version)
                                                                                    // var tableItemsPatternArea =
                                                                                        // new List<ITableItemRefCycle>
                                                                                        // {
                                                                                            // (ITableItemRefCycle)tableItem
                                                                                        // };
                                                                                    // SetRefGlobalStatusControlData(table.Kind,
                                                                                                                  // tableItemsPatternArea);
                                                                                    // break;
                                                                                // case TableKind.ColumnRangeMarks: //< Implicit cast hack (other version)
                                                                                    // var tableItemsColumnRangeMark =
                                                                                        // new List<ITableItemRefColumnCycle>
                                                                                        // {
                                                                                            // (ITableItemRefColumnCycle)tableItem
                                                                                        // };
                                                                                    // SetRefGlobalStatusControlData(table.Kind,
                                                                                                                  // tableItemsColumnRangeMark);
                                                                                    // break;
                                                                                case TableKind.RowRangeMark: //< Implicit cast hack
                                                                                    // Wrapping the item in a one-element list hands the
                                                                                    // attribute store a collection for this kind. The
                                                                                    // cast throws InvalidCastException if tableItem does
                                                                                    // not implement ITableItemRefRowRangeMark.
                                                                                    var tableItemsRowRange =
                                                                                        new List<ITableItemRefRowRangeMark>
                                                                                        {
                                                                                            (ITableItemRefRowRangeMark)tableItem
                                                                                        };
                                                                                    SetRefGlobalStatusControlData(table.Kind,
                                                                                                                  tableItemsRowRange);
                                                                                    break;
                                                                                case TableKind.SintralPrint: //< Implicit cast hack
                                                                                    // This is the same wrapping as the row range mark
                                                                                    // case, typed for SintralPrint items, with the same
                                                                                    // cast requirement.
                                                                                    var tableItemsSintralPrint =
                                                                                        new List<ITableItemRefSintralPrint>
                                                                                        {
                                                                                            (ITableItemRefSintralPrint)tableItem
                                                                                        };
                                                                                    SetRefGlobalStatusControlData(table.Kind,
                                                                                                                  tableItemsSintralPrint);
                                                                                    break;
                                                                                // These three table kinds are keyed by the converted
                                                                                // control data kind rather than the table kind,
                                                                                // which picks the ControlDataKind overload; this
                                                                                // needs controlData to be non-null.
                                                                                // case TableKind.StitchPattern: (other version)
                                                                                // case TableKind.StitchLengthSubTables: (other version)
                                                                                // case TableKind.StitchPatternWithXfersOnlyYarn: (other version)
                                                                                    // SetRefGlobalStatusControlData(controlData.Kind, tableItem);
                                                                                    // break;
                                                                                default:
                                                                                    // Here tableItem is statically ITableItemRefBase.
                                                                                    // With a TableKind first argument only the object
                                                                                    // overload applies, so the item is passed as it is.
                                                                                    SetRefGlobalStatusControlData(table.Kind, tableItem);
                                                                                    break;
                                                                            }
                                                                        }),
                                                                       null,
                                                                       true),
                ContextMenuCdDefaultAreaActiveItemCommand = new ActionCommand((() =>
                                                                               {
                                                                                   // Uses the controlData captured when the entry was
                                                                                   // built; no conversion happens when the command
                                                                                   // runs.
                                                                                   SetRefDefaultControlData(controlData, tableItem);
                                                                               }),
                                                                              null,
                                                                              true)
            };
        return contextMenuItemViewModel;
    }

    /// <summary>
    /// Makes the given control data the view model's default. Null input is ignored: the current
    /// default stays in place and no transaction is opened.
    /// </summary>
    internal void SetRefDefaultControlData(IControlDataBaseRw controlData, ITableItemRefBase tableItem)
    {
        if (controlData is not null)
        {
            // The change runs inside a transaction unit tagged with the set-default id and the
            // drawing view's transaction group. The unit is opened before Set and closed after it.
            var tu = new TransactionUnit(TransactionId.ViewModelStateDataSetDefaultControlData, true,
                                         DrawingViewViewModelBase.TransactionGroupId);
            DrawingViewViewModelBase.StateData.DefaultControlData.Set(controlData);
            tu.Close();
        }
    }

    /// <summary>
    /// Stores a table item, or a list built by the caller, as the drawing attribute mapped from the
    /// table kind, then starts the area drawing tool. Taking object lets callers pass the typed
    /// lists built for row range marks and SintralPrint items.
    /// </summary>
    internal void SetRefGlobalStatusControlData(TableKind kind, object tableItem)
    {
        GlobalStatus.DrawingAttributes.Add(GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(kind), tableItem);
        // The tool is started only after the attribute has been added, so the attribute is already
        // in place when the tool starts.
        StartCdAreaDrawingTool();
    }

    /// <summary>
    /// Works like the TableKind overload, but maps the drawing attribute kind from a
    /// ControlDataKind and takes only single table items.
    /// </summary>
    internal void SetRefGlobalStatusControlData(ControlDataKind kind, ITableItemRefBase tableItem)
    {
        GlobalStatus.DrawingAttributes.Add(GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(kind), tableItem);
        StartCdAreaDrawingTool();
    }

    /// <summary>
    /// Appends one table's entries to menuItems: a header unless isNoIndexedValue is set, then one
    /// entry per repository item converted through T, then a separator. For example, three items
    /// with isNoIndexedValue false append five entries (header, three items, separator); with it
    /// true, they append four.
    /// </summary>
    private void AddParameterTableRefByItems<T>(ITableRefBase table,
                                                IEnumerable<ITableItemRefParameterBaseViewModel> repositoryItems,
                                                List<ContextMenuItemBaseViewModel> menuItems,
                                                bool isNoIndexedValue = false)
        where T : IControlDataBaseRw
    {
        // Materialises the sequence once, reusing it when it already is an array, because it is
        // read twice: by Any and by ForEach.
        var repositoryItemsArray = repositoryItems as ITableItemRefParameterBaseViewModel[] ?? repositoryItems.ToArray();
        if (!repositoryItemsArray.Any())
        {
            // An empty table adds nothing, not even a header or a separator, so it leaves no trace
            // in the menu.
            return;
        }

        #region Add the LineHeadItem

        // With isNoIndexedValue set, the items follow the preceding entries without a header of
        // their own.
        if (!isNoIndexedValue)
        {
            switch (table.Kind)
            {
                // case TableKind.StitchLengthSubTables: (other version)
                    // menuItems.Add(new ContextMenuTableHeaderStitchLengthItemViewModel(table.Kind, false));
                    // break;
                // case TableKind.RackingCorrectionSubTables: (other version)
                    // var contextMenuTableHeaderRackingCorrectionItemViewModel =
                        // new ContextMenuTableHeaderRackingCorrectionItemViewModel(table.Kind, false);
                    // // On project kinds other than Desktop and Pob4, both additional racking
                    // // columns are shown. On Desktop or Pob4 they depend on the bed: with more than
                    // // two beds, a divisible additional bed shows only left/right and a
                    // // non-divisible one only front/rear; with two beds or fewer the header
                    // // defaults are kept.
                    // if (true /* DrawingViewViewModelBase.PatternProjectData.ProjectKind != PatternProjectKind.Desktop (other version) */ &&
                        // true /* DrawingViewViewModelBase.PatternProjectData.ProjectKind != PatternProjectKind.Pob4 (other version) */)
                    // {
                        // contextMenuTableHeaderRackingCorrectionItemViewModel.IsAdditionalFrontRearVisible = true;
                        // contextMenuTableHeaderRackingCorrectionItemViewModel.IsAdditionalLeftRightVisible = true;
                    // }
                    // else
                    // {
                        // if (DrawingViewViewModelBase.PatternProjectData.PatternCollection.MachineData.Attrib.NeedleBed.Count >
                            // 2)
                        // {
                            // if (DrawingViewViewModelBase.PatternProjectData.PatternCollection.MachineData.Attrib.NeedleBed
                                                        // .IsAdditionalBedDivisible)
                            // {
                                // contextMenuTableHeaderRackingCorrectionItemViewModel.IsAdditionalFrontRearVisible = false;
                                // contextMenuTableHeaderRackingCorrectionItemViewModel.IsAdditionalLeftRightVisible = true;
                            // }
                            // else
                            // {
                                // contextMenuTableHeaderRackingCorrectionItemViewModel.IsAdditionalFrontRearVisible = true;
                                // contextMenuTableHeaderRackingCorrectionItemViewModel.IsAdditionalLeftRightVisible = false;
                            // }
                        // }
                    // }

                    // menuItems.Add(contextMenuTableHeaderRackingCorrectionItemViewModel);
                    // break;
                // case TableKind.TakeDownMainSubTables: (other version)
                    // var contextMenuTableHeaderTakeDownMainItemViewModel =
                        // new ContextMenuTableHeaderTakeDownMainItemViewModel(table.Kind, false);
                    // // Only Desktop and Pob4 projects choose between twin and single take-down
                    // // columns, twin when band take-down is available; other project kinds keep the
                    // // header's default visibility.
                    // if (false /* DrawingViewViewModelBase.PatternProjectData.ProjectKind == PatternProjectKind.Desktop (other version) */ ||
                        // false /* DrawingViewViewModelBase.PatternProjectData.ProjectKind == PatternProjectKind.Pob4 (other version) */)
                    // {
                        // contextMenuTableHeaderTakeDownMainItemViewModel.TakeDownDataVisibility =
                            // DrawingViewViewModelBase.PatternProjectData.PatternCollection.MachineData.Attrib.BandTakeDown
                                                    // .IsAvailable
                                // ? UiTakeDownDataVisibility.TakeDownDataTwin
                                // : UiTakeDownDataVisibility.TakeDownDataSingle;
                    // }

                    // menuItems.Add(contextMenuTableHeaderTakeDownMainItemViewModel);
                    // break;
                default:
                    // Every table kind gets the plain header built from its kind, with false as
                    // the second argument. Group heads in AddRowRangeMarkItemGroup pass true
                    // instead.
                    menuItems.Add(new ContextMenuTableHeaderItemViewModel(table.Kind, false));
                    break;
            }
        }

        #endregion

        repositoryItemsArray.ForEach(d =>
                                     {
                                         // Each parameter view model serves both as the repository
                                         // item and, through DataItem, as the table item the
                                         // commands act on.
                                         menuItems.Add(CreateContextMenuRepositoryItemViewModel<T>(d, table, d.DataItem));
                                     });

        // The condition always holds, so every table that had items ends with a separator.
        if (true /* table.Kind != TableKind.TakeDownAuxSubTables (other version) */ || isNoIndexedValue)
        {
            menuItems.Add(new ContextMenuItemSeparatorViewModel());
        }
    }

    /// <summary>
    /// Appends a group of row range mark entries whose keys fall in [fromRange, toRange], both ends
    /// inclusive, under a header that shows headerText. Unlike AddParameterTableRefByItems, it adds
    /// no separator.
    /// </summary>
    private void AddRowRangeMarkItemGroup(List<ContextMenuItemBaseViewModel> menuItems,
                                          ITableRowRangeMarkViewModel tableRowRangeMarkViewModel,
                                          ushort fromRange,
                                          ushort toRange,
                                          string headerText)

    {
        // Example: with fromRange 10 and toRange 19, items keyed 9, 10, 15 and 20 keep only 10 and
        // 15. The array is built once because it is scanned by Any and then iterated.
        ITableItemRowRangeMarkViewModel[] items =
            tableRowRangeMarkViewModel.Items.Where(d => d.Key.Key >= fromRange && d.Key.Key <= toRange).ToArray();
        // The group is shown only if some item in range is a group item. A range holding only
        // group heads, or nothing at all, adds no header and no entries.
        if (items.Any(d => d.IsGroupItemValue))
        {
            menuItems.Add(new ContextMenuTableHeaderItemViewModel(TableKind.RowRangeMark, false) {HeaderText = headerText});
            // Entries are sorted by Key, so output order does not depend on the order of the Items
            // collection.
            items.OrderBy(d => d.Key).ForEach(d =>
                                              {
                                                  // Group heads become nested headers, marked by true
                                                  // and titled with their description, and they get no
                                                  // commands. All other items, including non-group
                                                  // ones, become selectable entries.
                                                  if (d.IsGroupHeadValue)
                                                  {
                                                      menuItems.Add(new ContextMenuTableHeaderItemViewModel(TableKind.RowRangeMark,
                                                                        true)
                                                                    {HeaderText = d.Description});
                                                  }
                                                  else
                                                  {
                                                      // Row range marks are converted to
                                                      // IControlDataRowRangeMarksRw, with the view model's
                                                      // DataTable passed as the table.
                                                      menuItems.Add(CreateContextMenuRepositoryItemViewModel
                                                          <IControlDataRowRangeMarksRw>(d, tableRowRangeMarkViewModel.DataTable,
                                                                                        d.DataItem));
                                                  }
                                              });
        }
    }

#endregion
}
