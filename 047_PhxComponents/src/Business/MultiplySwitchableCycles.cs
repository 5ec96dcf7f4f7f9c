/*
 * Creates row-switchable cycle table entries for the rows selected in the active editor and writes
 * their keys into those rows' cycle control data. CreateSwitchableCycles runs both steps inside
 * one Table_ItemAdd transaction. CreateTableEntries must run first, because it fills
 * cycleCounterKeys and minRowValue, which WriteInfoToControlData reads to spread the keys over the
 * selected rows in blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI;
namespace Phx.Components.Business;

class MultiplySwitchableCycles : IMultiplySwitchableCycles
{
    #region Fields

    /// <summary>
    /// Keys are appended in creation order across calls, and WriteInfoToControlData indexes them
    /// from the start of the list.
    /// </summary>
    private readonly List<Key16> cycleCounterKeys = new ();
    private int minRowValue;

    #endregion

    #region Override

    public void CreateSwitchableCycles(string description, string selectedCycleCounter, int repetitionCountMin,
      ITableRefCycle tableCycle)
    {
      using (new TransactionUnit(TransactionId.Table_ItemAdd))
      {
          CreateTableEntries(description, selectedCycleCounter, repetitionCountMin, tableCycle);
          WriteInfoToControlData();
      }
    }

    public void CreateTableEntries(string description, string selectedCycleCounter, int repetitionCountMin, ITableRefCycle tableCycle)
    {
        this.minRowValue = repetitionCountMin;

        // The count is null when the active view is not a state-data editor, which makes every
        // later step produce zero entries.
        int? countOfRows = ((DependencyInjectionFactory.GetInstance<Phx.Components.UI.ApplicationService.IApplicationService>().ViewManagerService.GetActiveView() as IDocumentWindowStateDataViewModelBase)?.StateData)?.Rows.Count(x => x.IsRowSelected);

        // num of create cyclesteps
        int? restrow = countOfRows % repetitionCountMin;
        // This is a ceiling division of selected rows by repetitionCountMin. With 7 rows and a
        // minimum of 3, the rest is 1, the numerator 6 and the divider 2, so 3 entries are
        // created. A zero minimum with a non-null count throws.
        int? numerator = countOfRows - restrow;
        int? devider = numerator / repetitionCountMin;

        int? restOfRowValue;
        if (restrow.GetValueOrDefault() != 0)
        {
            restOfRowValue = devider + 1;
        }
        else
        {
            restOfRowValue = devider;
        }

        int numberOfRepeat = restOfRowValue.GetValueOrDefault();


        for (int i = 0; i < numberOfRepeat; i++)
        {
            var newCycleEntry = tableCycle.CreateItem(tableCycle.GetNextFreeKey());
            // Entry i gets MinValue i + 1, and every entry gets the entry count as MaxValue. With
            // 3 entries this gives 1/3, 2/3 and 3/3.
            newCycleEntry.MinValue = (ushort)(i + 1);

            int maxrow = (int)restOfRowValue;
            newCycleEntry.MaxValue = (ushort)maxrow;

            newCycleEntry.MainNode.Description = description;
            newCycleEntry.CycleBehavior = CycleBehaviorType.RowSwitchableCycle;

            // A selector containing "RS" has the text after its first two characters parsed as the
            // index, so "RS4" gives index 4. One containing "#" becomes a counter named by the
            // whole string, and anything else is a switch without an index.
            if (selectedCycleCounter.Contains("RS"))
            {
                int? index = Convert.ToInt32(selectedCycleCounter.Substring(2));
                newCycleEntry.ItemType = TableItemCycleType.CycleSwitch;
                newCycleEntry.RSIndex = (ushort?)index;
            }
            else if (selectedCycleCounter.Contains("#"))
            {
                // cyclecounter
                newCycleEntry.ItemType = TableItemCycleType.Counter;
                newCycleEntry.CounterName = selectedCycleCounter;
            }
            else 
            { 
                newCycleEntry.ItemType = TableItemCycleType.CycleSwitch;     
            }

            // Speichert die Schlüssel im Feld
            cycleCounterKeys.Add(newCycleEntry.Key);
        }
    }

    /// <summary>
    /// Each selected row receives the key of the current entry, and the entry advances after every
    /// minRowValue rows. With a minimum of 3 and 7 rows, rows 1–3 get the first key, rows 4–6 the
    /// second and row 7 the third.
    /// </summary>
    public void WriteInfoToControlData()
    {
        var activeEditor = DependencyInjectionFactory.GetInstance<Phx.Components.UI.ApplicationService.IApplicationService>().ViewManagerService.GetActiveView() as IDocumentWindowStateDataViewModelBase;
        var selectedRow = activeEditor?.StateData?.Rows.Where(x => x.IsRowSelected).ToList();

        if (selectedRow != null)
        {
            int multipleSwitchingCounter = 0;
            int jumpingMultipleSwitching = 1;

            Dictionary<IRowData, IControlDataCyclesRw> dictionary = new Dictionary<IRowData, IControlDataCyclesRw>();

            foreach (var row in selectedRow)
            {
                // Write to Controldata
                var CycleControldata = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();
                // The key is added to whatever cycles the row already has.
                CycleControldata.Add(cycleCounterKeys[multipleSwitchingCounter]);
                dictionary.Add(row, CycleControldata);
                if (minRowValue == jumpingMultipleSwitching)
                {
                    multipleSwitchingCounter++;
                    jumpingMultipleSwitching = 0;
                }

                jumpingMultipleSwitching++;
            }

            // The writable copies are collected first and written back to their rows only after
            // all selected rows have been processed.
            foreach (var item in dictionary)
            {
                item.Key.Set(ControlDataKind.Cycles, item.Value);
            }

        }
    }



    #endregion
}
