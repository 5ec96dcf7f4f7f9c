/*
 * Builds a manual-technology module from an imported directory entry whose children describe
 * widening or narrowing form graphics, and trims transparent edge columns from imported elements.
 * ProcessKeFormModuleDir creates the module and lets ProcessKeNarrowingFormModuleContainer append
 * rows for each child container, sharing the row counter y by ref. In the non-1x1 case it inserts
 * a marker row and runs the containers a second time. It then marks a decimation region, runs
 * ProcessKeNarrowingFormModuleSymbolIds and adds the module to the collection. CreateTrimmedClone
 * replaces its ref arguments with PhxClone results before removing columns, and shifts or clamps
 * the recorded column cycles to match the new width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Importers.M1Import
{
   public partial class ImportSPF
   {
      /// <summary>
      /// S20.a - Process Module Blocks with widening graphic (module type 8)
      /// S20.b - Process Module Blocks with marrowing graphic (module type 6)
      /// In order to keep everything a little bit simpler in Phx.Com all with have irregular widening OR narrowing graphics
      /// </summary>
      private partial class ProcessorKeWidening
      {
         /// <summary>
         /// All module and pattern state is reached through the owning importer kept in P.
         /// </summary>
         public ProcessorKeWidening(ImportSPF parendObj)
         {
            P = parendObj;
         }

         private ImportSPF P { get; set; }
         int dbgCounter = 0;
         /// <summary>
         /// Set at the start of each ProcessKeFormModuleDir call. When neither flag is set, that
         /// call returns without creating a module.
         /// </summary>
         bool isWidening = false;
         bool isNarrowing = false;

         internal void ProcessKeFormModuleDir(ImportSPF.ImportedDirMetaData d)
         {
            isWidening = false /* other version: d.ModuleType == ModuleTypes.KeMoebel_DecimationForm */;
            isNarrowing = false /* other version: d.ModuleType == ModuleTypes.KeMoebel_Narrowing */;
            if (!isWidening && !isNarrowing)
               return;

            // Running row counter passed by ref to the container processing, which advances it as
            // rows are added. It starts one higher when the parent directory is 1x1.
            int y = 1;
            P.currentModuleData = P.patternCollection.PatternProject.ModuleCollection.CreateModule(d.ModuleType);
            // The module starts 12 needles wide with one row.
            P.currentModuleData.Create(d.guid, 12, 1, KnittingTechnology.Manual);
            P.currentModuleData.ModuleSubType = d.ModuleSubType;
            P.currentModuleData.Key = d.keyInPattern;
            P.currentModuleData.MetaData.Name = d.name;
            P.currentModuleData.StateData.ResetChanges();
            // Color
            if (d.itemColor != null)
               P.currentModuleData.MetaData.Color = d.itemColor.PhxClone();

            if (d.attributes.attribParentDirIs1x1.GetValueOrDefault(0) == 1)
               y++;

            // First pass over all child containers, with the last flag false.
            foreach (var ckey in d.listChildContainerKeys)
            {
               ProcessKeNarrowingFormModuleContainer(ckey, ref y, false, d);
            }

            uint rowIdStart;
            uint rowIdEnd;
            // In the 1x1 case the region runs from row index 1, skipping the first row, to the
            // last row. Otherwise it runs from the marker row to the last row of the second pass.
            if (d.attributes.attribParentDirIs1x1.GetValueOrDefault(0) == 1)
            {
               // 1x1 with separating row before the module
               rowIdStart = P.currentModuleData.StateData.GetRowByIndex(1).RowId;
               rowIdEnd = P.currentModuleData.StateData.GetRowByIndex(P.currentModuleData.StateData.NrOfRows - 1).RowId;
            }
            else
            {
               // insert a separating row of markers in the middle
               P.AddTechnicRow(P.currentModuleData, 2, new SymbolId[] { }, SymbolId.N00001_WhiteUp, new SymbolId[] { }, y++);
               // The marker row just added is the last row, so its id becomes the region start.
               rowIdStart = P.currentModuleData.StateData.GetRowByIndex(P.currentModuleData.StateData.NrOfRows - 1).RowId;

               foreach (var ckey in d.listChildContainerKeys)
               {
                  // Second pass over the same containers, with the last flag true, appended after
                  // the marker row.
                  ProcessKeNarrowingFormModuleContainer(ckey, ref y, true, d);
               }

               rowIdEnd = P.currentModuleData.StateData.GetRowByIndex(P.currentModuleData.StateData.NrOfRows - 1).RowId;
            }

            // add the narrowing region
            if (rowIdStart != rowIdEnd)
            {
               // A region is added only when start and end differ; a single-row range gets none.
               P.currentModuleData.StateData.AddRegion(rowIdStart, rowIdEnd).RegionKind = ModuleRegionKind.KeMoebel_DecimationRegion;
            }

            ProcessKeNarrowingFormModuleSymbolIds(P.currentModuleData);

            P.patternCollection.PatternProject.ModuleCollection.AddModule(P.currentModuleData);
            P.currentModuleData = null;
         }

         /// <summary>
         /// Left to right, the start and repeat elements lose transparent columns only on the left;
         /// right to left, only on the right. The end element is trimmed on both sides. Each ref
         /// argument may be replaced by a trimmed clone.
         /// </summary>
         private void CreateTrimmedNarrowingModuleClones(ref ElementInsertData m1ModuleDataRowStart, ref ElementInsertData m1ModuleDataRowRepeat, ref ElementInsertData m1ModuleDataRowEnd, bool bDirectionLeft2Right)
         {
            if (bDirectionLeft2Right)
            {
               CreateTrimmedClone(ref m1ModuleDataRowStart.KnitElement, ref m1ModuleDataRowStart.MetaData, true, false);
               CreateTrimmedClone(ref m1ModuleDataRowRepeat.KnitElement, ref m1ModuleDataRowRepeat.MetaData, true, false);
            }
            else
            {
               CreateTrimmedClone(ref m1ModuleDataRowStart.KnitElement, ref m1ModuleDataRowStart.MetaData, false, true);
               CreateTrimmedClone(ref m1ModuleDataRowRepeat.KnitElement, ref m1ModuleDataRowRepeat.MetaData, false, true);
            }
            CreateTrimmedClone(ref m1ModuleDataRowEnd.KnitElement, ref m1ModuleDataRowEnd.MetaData, true, true);
         }

         /// <summary>
         /// Returns true when a clone was made and trimmed. A null element, or one with nothing to
         /// trim, leaves both ref arguments as they were and returns false.
         /// </summary>
         private bool CreateTrimmedClone(
            ref IModuleData ke,
            ref ImportedKnittingElementMetaData metaData,
            bool trimAtLeft,
            bool trimAtRight)
         {
            bool bChanged = false;

            if (ke != null)
            {
               if (trimAtLeft)
               {
                  // trim Columns at left
                  int nrColsToTrim = ImportExtensionFuctions.GetCountOfTransparentColsAtLeft(ke);
                  // When every column is transparent, one is kept. Example: 5 of 5 transparent
                  // columns trims only 4.
                  if (nrColsToTrim == ke.StateData.NrOfNeedles) // all of them must not be trimmed to avoid an wrong pure clone
                     nrColsToTrim--;

                  if (nrColsToTrim > 0)
                  {  // data must be changed -> performance loss -> thus, first clone both
                     // bChanged is shared by both sides, so the element and its metadata are
                     // cloned at most once per call.
                     if (!bChanged)
                     {
                        bChanged = true;
                        ke = ke.PhxClone();
                        metaData = metaData.PhxClone();
                     }
                     ke.StateData.RemoveNeedles(0, nrColsToTrim, false);
                     metaData.sizeX = (ushort)ke.StateData.NrOfNeedles;

                     #region set up a adjusted collection of cycles
                     // The keys are copied to a list so entries can be replaced or removed inside
                     // the loop.
                     foreach (var colKey in metaData.columnCycles.Keys.ToList())
                     {
                        var entry = metaData.columnCycles[colKey];
                        var cycleData = entry.Item2.PhxClone();

                        // Left trimming shifts both cycle ends left. Example with 3 trimmed
                        // columns: cycle 2..6 becomes 0..3 after clamping its start at 0. Cycle
                        // 1..2 ends at -1 and is removed.
                        cycleData.m1YTo -= nrColsToTrim;
                        if (cycleData.m1YTo >= 0)
                        {
                           cycleData.m1YFrom -= nrColsToTrim;
                           cycleData.m1YFrom = cycleData.m1YFrom >= 0 ? cycleData.m1YFrom : 0;
                           metaData.columnCycles[colKey] = new ValueTuple<ITableItemRefColumnCycle, ImportedKnittingElementMetaData.AdditionalM1CycleData>(entry.Item1, cycleData);
                        }
                        else
                        {
                           metaData.columnCycles.Remove(colKey);
                        }
                     }
                     #endregion
                  }
               }

               if (trimAtRight)
               {
                  // trim Columns at right
                  int nrColsToTrim = ImportExtensionFuctions.GetCountOfTransparentColsAtRight(ke);
                  if (nrColsToTrim == ke.StateData.NrOfNeedles) // all of them must not be trimmed to avoid an wrong pure clone
                     nrColsToTrim--;

                  if (nrColsToTrim > 0)
                  {  // data must be changed -> performance loss -> thus, first clone both
                     if (!bChanged)
                     {
                        bChanged = true;
                        ke = ke.PhxClone();
                        metaData = metaData.PhxClone();
                     }
                     // Removes the last nrColsToTrim needles.
                     ke.StateData.RemoveNeedles(ke.StateData.NrOfNeedles - nrColsToTrim, nrColsToTrim, false);
                     metaData.sizeX = (ushort)ke.StateData.NrOfNeedles;

                     #region set up a adjusted collection of cycles
                     foreach (var colKey in metaData.columnCycles.Keys.ToList())
                     {
                        var entry = metaData.columnCycles[colKey];

                        var cycleData = entry.Item2.PhxClone();
                        // Right trimming only clamps the end to the new last column; a cycle whose
                        // end falls below its start is removed.
                        int lastCol = ke.StateData.NrOfNeedles - 1;
                        // Example: 10 needles trimmed by 2 give lastCol 7. Cycle 5..9 becomes
                        // 5..7, while cycle 8..9 ends at 7, below its start, and is removed.
                        if (cycleData.m1YTo > lastCol)
                           cycleData.m1YTo = lastCol;
                        if (cycleData.m1YTo >= cycleData.m1YFrom)
                        {
                           metaData.columnCycles[colKey] = new ValueTuple<ITableItemRefColumnCycle, ImportedKnittingElementMetaData.AdditionalM1CycleData>(entry.Item1, cycleData);
                        }
                        else
                        {
                           metaData.columnCycles.Remove(colKey);
                        }
                     }
                     #endregion
                  }
               }
            }

            return bChanged;
         }
      }
   }
}
