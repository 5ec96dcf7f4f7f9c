/*
 * Reshapes an imported module arrangement found by the metadata's unflagged key. An arrangement
 * with fewer than 3 rows or fewer than 2 needles is rebuilt from appended technic rows and reduced
 * to a single needle. A larger one gets a new first needle column marked stack with action A on
 * every row, plus two technic rows inserted near the top and a changed symbol on row index 2. All
 * technic rows come from InsertTechnicRow on the owning importer.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business.Importers.M1Import
{
   public partial class ImportSPF
   {
      private class ProcessorModuleArrangement
      {
         public ProcessorModuleArrangement(ImportSPF parendObj)
         {
            P = parendObj;
         }

         private ImportSPF P { get; set; }

         internal void ProcessMa(ImportSPF.ImportedKnittingElementMetaData m)
         {  // The corresponding folder was already added in PopulateKgsFileEntryData
            IModuleArrangementData ma = P.currentStateData.FindModuleArrangementDataPresenter().GetModuleArrangement(m.keyInPattern.UnFlaggedKey);
            if (ma.StateData.NrOfRows < 3 || ma.StateData.NrOfNeedles < 2)
            {
               // int.MaxValue as the position appends these four rows after the existing ones.
               P.InsertTechnicRow(ma.StateData, int.MaxValue, ma.StateData.NrOfNeedles, new[] { SymbolId.DesignCaseArg_Left }, SymbolId.stack, new SymbolId[] { }, 1);
               P.InsertTechnicRow(ma.StateData, int.MaxValue, ma.StateData.NrOfNeedles, new[] { SymbolId.DesignCaseArg_Right }, SymbolId.stack, new SymbolId[] { }, 1);
               P.InsertTechnicRow(ma.StateData, int.MaxValue, ma.StateData.NrOfNeedles, new[] { SymbolId.DesignCaseArg_Right_Invers }, SymbolId.stack, new SymbolId[] { }, 1);
               P.InsertTechnicRow(ma.StateData, int.MaxValue, ma.StateData.NrOfNeedles, new[] { SymbolId.stack }, SymbolId.stack, new SymbolId[] { }, 2);
               // Removes every row before the last four, so only the four rows just appended
               // remain; the next insert makes five.
               ma.StateData.RemoveRows(0, ma.StateData.NrOfRows - 4);
               P.InsertTechnicRow(ma.StateData, int.MaxValue, ma.StateData.NrOfNeedles, new[] { SymbolId.stack }, SymbolId.stack, new SymbolId[] { }, 2);
               // Keeps only the last needle. With one needle or fewer nothing is removed.
               if (ma.StateData.NrOfNeedles >= 2)
                  ma.StateData.RemoveNeedles(0, ma.StateData.NrOfNeedles - 1, false);
            }
            else
            {
               // A new needle column is inserted at index 0 to carry the stack marker.
               ma.StateData.InsertNeedles(0, 1, false, false, false);
               for (int i = 0; i < ma.StateData.NrOfRows; i++)
               {
                  IRowData row = ma.StateData.GetRowByIndex(i);
                  INeedleDataSymbolIdRw symbol = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                  INeedleDataNeedleActionRw front = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                  INeedleDataNeedleActionRw rear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                  front[0] = NeedleActionId.A;
                  rear[0] = NeedleActionId.A;
                  symbol[0] = SymbolId.stack;
                  // On row 0 only, every needle after the new column is reset to the default
                  // action value.
                  if (i < 1)
                  {   // first must be not colored => is def value0 (transparent)
                     for (int p = 1; p < ma.StateData.NrOfNeedles; p++)
                     {
                        front[p] = NeedleActionId.Undefined /* NoAction_Transparent: value 0, as the comment above says */;
                        rear[p] = NeedleActionId.Undefined /* NoAction_Transparent: value 0, as the comment above says */;
                     }
                  }
                  // The writable copies are written back so the changes take effect in the row.
                  row.Set(NeedleDataKind.NeedleActionFront, front);
                  row.Set(NeedleDataKind.NeedleActionRear, rear);
                  row.SetEx(NeedleDataKind.SymbolId, symbol);
               }

               P.InsertTechnicRow(ma.StateData, int.MinValue, ma.StateData.NrOfNeedles, new[] { SymbolId.DesignCaseArg_Left }, SymbolId.stack, new SymbolId[] { }, 1);
               P.InsertTechnicRow(ma.StateData, 0, ma.StateData.NrOfNeedles, new[] { SymbolId.DesignCaseArg_Right }, SymbolId.stack, new SymbolId[] { }, 1);
               // If both technic rows went to the top, index 2 is the row that was first before
               // them; its first needle gets the Right_Invers marker.
               IRowData rowData = ma.StateData.GetRowByIndex(2);
               INeedleDataSymbolIdRw symbolid = rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
               symbolid[0] = SymbolId.DesignCaseArg_Right_Invers;
               rowData.SetEx(NeedleDataKind.SymbolId, symbolid);
            }
         }
      }
   }
}
