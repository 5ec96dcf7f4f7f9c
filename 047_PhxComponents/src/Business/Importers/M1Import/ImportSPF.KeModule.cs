/*
 * Merges the child elements of an imported mirror container (base, inverse, raster and raster
 * inverse) into one new Kw module, stacking their rows one block after another and opening one
 * region per block. It first finds the widest child to size the module. It then appends each
 * child's rows, copying every non-default row and needle data kind, and carries over the column
 * layers the children define. While copying, it records in the shared dictionary where each (old
 * child key, source row) now lives: the new module key tagged with the region kind, plus the
 * absolute row index. CorrectKeModuleKeysInPattern reads that dictionary to rewrite key references
 * in pattern state, so it only finds entries after the container has been processed here.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business.Importers.M1Import
{
   public partial class ImportSPF
   {
      private partial class ProcessorKwDrawingMirrorModuleContainer
      {
         /// <summary>
         /// c.childKeys is indexed at positions 0 to 3 directly, so it must hold at least four
         /// entries. Children for which P.getKnitElementData fails are skipped in both passes. The
         /// dictionary is filled in place, and an existing entry for the same key and row is
         /// overwritten.
         /// </summary>
         internal void ProcessKwDrawingMirrorModuleContainer(
               ImportSPF.ImportedContainerMetaData c,
               ref Dictionary<(ushort key, ushort offsetY), (Data.KeKey16 keKey, ushort arrayOffsetY)> KeKeyAndOffsetYReplacementDictionary)
         {
            // Running visual row offset: after each block it grows by the visual row number of
            // that block's last row, so numbering continues across blocks. Example: if the first
            // block ends at visual row 4, the next block's visual row 1 becomes 5.
            int structOffsetY = 0;
            (int modulePosInM1Container, ModuleRegionKind regionKind)[] allRegions =
            {
               (0, ModuleRegionKind.KwDrawingRegionBase),
               (2, ModuleRegionKind.KwDrawingRegionInverse),
               (1, ModuleRegionKind.KwDrawingRegionRaster),
               (3, ModuleRegionKind.KwDrawingRegionRasterInverse)
            };

            // 1* - determine the needed count of "arrays" as a new Kw module can "store" only one one array
            int sizeNeedlesInPattern = 1;
            // Width is the largest sizeX among the children found, and at least 1. Example:
            // children 10, 12 and 8 wide give 12 needles.
            foreach (var reg in allRegions)
            {
               if (P.getKnitElementData(c.childKeys[reg.modulePosInM1Container].UnFlaggedKey, out IModuleData keForSize, out ImportedKnittingElementMetaData keMetaData))
               {
                  sizeNeedlesInPattern = keMetaData.sizeX > sizeNeedlesInPattern ? keMetaData.sizeX : sizeNeedlesInPattern;
               }
            }

            // 2* - Create the module 
            P.currentStateData.FindModulesDataPresenter();
            P.currentModuleData = P.patternCollection.PatternProject.ModuleCollection.CreateModule(ModuleTypes.KwDrawingMirrorModuleContainer);
            // - create a module with the needed size and exactly one row
            IModuleData ke = P.currentModuleData;
            // The module starts with one row, so the rows appended below begin at index 1.
            ke.Create(c.destContainerGuid, sizeNeedlesInPattern, 1, KnittingTechnology.Knitwear);
            ke.ModuleSubType = c.ModuleSubType;
            ke.Key = c.keyUnflaggedInPattern;
            ke.MetaData.Name = c.name;
            ke.MetaData.FabricType = FabricType.Kw;
            ke.MetaData.Description = "";
            ke.StateData.ResetChanges();

            // 3* - Add new KEs with their regions
            #region Fill the layers of the Kw modules
            // - remember what layers were set 
            KwLayer?[] layersToTransfer = new KwLayer?[sizeNeedlesInPattern];

            // Holds the absolute row index in the combined module of the row being added, which
            // is stored as the array offset.
            int insertRowId = -1;
            foreach (var reg in allRegions)
            {
               if (P.getKnitElementData(c.childKeys[reg.modulePosInM1Container].UnFlaggedKey, out IModuleData ke_Blocks, out ImportedKnittingElementMetaData keMetaData_Blocks))
               {
                  // Columns beyond the module width are ignored.
                  for (int col = 0; col < ke_Blocks.StateData.Columns.Count && col < sizeNeedlesInPattern; col++)
                  {
                     IControlDataColumnKwLayer colLayerData = ke_Blocks.StateData.Columns[col].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.KwLayer);
                     if (colLayerData.KnittingLayer != null)
                        layersToTransfer[col] = colLayerData.KnittingLayer;
                  }

                  if (false /* other version: reg.regionKind == ModuleRegionKind.KwDrawingRegionBase */)
                  {
                     #region Set up new parameters (which in M+1 where on module level)
                     M1Attributes m1ModuleAttributes = keMetaData_Blocks.attributes;
                     ke.MetaData.IsAttribTransfer1x1 = m1ModuleAttributes.attribTransfer1x1 != 0;
                     ke.MetaData.IsAttribTransferSurrounding = m1ModuleAttributes.attribTransferSurrounding != 0;
                     ke.MetaData.IsAttribCombineCastOffAndTransfer = m1ModuleAttributes.attribTransferCastoffTogether != 0;
                     ke.MetaData.IsAttribKwTransferLayerSeparation = m1ModuleAttributes.attribTransferLayerSeparate != 0;
                     ke.MetaData.IsAttribKwNoMoveOverLayers = m1ModuleAttributes.attribTransferNoMoveOverLayers != 0;
                     ke.MetaData.Description = ke_Blocks.MetaData.Description;
                     #endregion
                  }

                  // The absolute start index of this block. Example: with the starting row plus a
                  // first block of 3 rows, the second block starts at index 4.
                  int startRowsIdAdded = ke.StateData.NrOfRows;
                  for (int r = 0; r < keMetaData_Blocks.sizeY; r++)
                  {
                     IRowData srcRow = ke_Blocks.StateData.GetRowByIndex(r);
                     IRowData destRow = ke.StateData.AddRow();

                     // - the m7 - array cols is transposed to m9 an row 
                     //   allocate the row offset also for the kereference as it must be handled as an absolute value
                     insertRowId = startRowsIdAdded + r;

                     // The dictionary key and value are ushort, so rows at index 65535 or higher
                     // get no replacement entry.
                     if (insertRowId < ushort.MaxValue && r < ushort.MaxValue)
                     { // preparete the replacement
                        // The replacement key combines the new module's key with this block's
                        // region kind, so references to different children stay distinguishable.
                        KeKey16 replKeModuleKeyKeled = new KeKey16(new Key16(ke.Key.Key), reg.regionKind);
                        KeKeyAndOffsetYReplacementDictionary[(c.childKeys[reg.modulePosInM1Container].UnFlaggedKey.Key, (ushort)r)] = (replKeModuleKeyKeled, (ushort)insertRowId);
                     }

                     // - 1.st new row gets an new region
                     if (r == 0)
                        ke.StateData.AddRegion((uint)destRow.RowIndex, (uint)destRow.RowIndex).RegionKind = reg.regionKind;

                     // - in the combined module: the new row id + structOffsetYFirstNewRow = "row number"
                     destRow.VisualRowNumber = srcRow.VisualRowNumber + structOffsetY;

                     // - modify the offset for the next iteration after last block was processed 
                     if (r == keMetaData_Blocks.sizeY - 1)
                        structOffsetY += srcRow.VisualRowNumber;

                     // - row data: copy everything what has "value"
                     foreach (ControlDataKind reg_cdk in (ControlDataKind[])Enum.GetValues(typeof(ControlDataKind)))
                     {
                        // Every ControlDataKind that holds a non-default value in the source row
                        // is written to the new row as a writable PhxClone.
                        if (!srcRow.IsDefault(reg_cdk))
                        {
                           destRow.Set(reg_cdk, srcRow.GetOrDefault(reg_cdk).PhxClone().GetWriteable());
                        }
                     }
                     // The design flag is copied separately from the data kinds.
                     destRow.IsDesignRow = srcRow.IsDesignRow;

                     // - needle data: copy everything what has "value" - with saving ;)
                     foreach (NeedleDataKind reg_ndk in (NeedleDataKind[])Enum.GetValues(typeof(NeedleDataKind)))
                     {
                        if (!srcRow.IsDefault(reg_ndk))
                        {
                           INeedleDataBaseRw destData = destRow.GetOrDefault(reg_ndk).GetWriteable();
                           INeedleDataBase srcData = srcRow.GetOrDefault(reg_ndk) as INeedleDataBase;
                           // Copies from needle 0 up to the shorter length. Example: with a
                           // 12-needle destination and a 10-needle source, needles 0 to 9 are
                           // copied and 10 to 11 keep their default.
                           destData.CopyFrom(0, srcData, 0, destData.Length < srcData.Length ? destData.Length : srcData.Length);
                           destRow.Set(reg_ndk, destData);

                        }
                     }
                  }
               }
            }
            // - revert the layers
            for (int col = 0; col < sizeNeedlesInPattern; col++)
            {
               // Second pass over the columns, run after all rows exist, so that each column's
               // layer is set once.
               IControlDataColumnKwLayer origData = ke.StateData.Columns[col].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.KwLayer);
               IControlDataColumnKwLayerRw newData = origData.GetWriteable() as IControlDataColumnKwLayerRw;
               // When the writable copy does not expose the Rw interface, that column keeps its
               // current layer.
               if (newData != null)
               {
                  // Columns without a layer from any child alternate: even indexes get layer value
                  // 1 and odd indexes get 0, so columns 0, 1, 2 become 1, 0, 1.
                  if (layersToTransfer[col] != null)
                     newData.SetKnittingLayer(layersToTransfer[col].Value);
                  else
                     newData.SetKnittingLayer((KwLayer)(byte)(col % 2 == 0 ? 1 : 0));
                  ke.StateData.Columns[col].Set(ControlDataKind.KwLayer, newData);
               }
            }
            // -> set Row Boarder
            ke.StateData.ResetChanges();

            // The row count includes the starting row created with the module.
            int rowCount = ke.StateData.NrOfRows;
            if (ke.StateData.Regions.Count > 1 && rowCount > 2)
            {  // test it without the old start row
               // Only the region covering row index 0 is dropped, and only when other regions
               // exist and there are more than two rows; the row itself stays.
               IModuleRegionData regToRemove = ke.StateData.GetRegionByRowIndex(0);
               ke.StateData.RemoveRegion(regToRemove);
            }
            #endregion

            // The module is added to the collection only once it is fully filled, and
            // currentModuleData is cleared so later steps do not write into it.
            P.patternCollection.PatternProject.ModuleCollection.AddModule(P.currentModuleData);
            P.currentModuleData = null;
         }

         /// <summary>
         /// For every row and needle of the given state, the pair (unflagged key, KeOffsetY value)
         /// is looked up, and on a hit the needle's KeKey is replaced by the new tagged module key.
         /// </summary>
         internal void CorrectKeModuleKeysInPattern(
            ref Dictionary<(ushort key, ushort offsetY), (Data.KeKey16 keKey, ushort arrayOffsetY)> KeKeyAndOffsetYReplacementDictionary,
            IStateDataBase state2Process)
         {
            for (int r = 0; r < state2Process.NrOfRows; r++)
            {
               IRowData rowRW = state2Process.GetRowByIndex(r);
               INeedleDataKeKeyRw referenceData = rowRW.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
               INeedleDataKeOffsetY referenceDataOffsetY = rowRW.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);
               for (int n = 0; n < state2Process.NrOfNeedles; n++)
               {
                  // change the key reference to unflagged and add a value in the pattern instead of an '0' value
                  var keyRef = referenceData[n].UnFlaggedKey.Key;
                  // A key of zero marks a needle with no element reference and is left as it is.
                  if (keyRef != 0)
                  {
                     if (KeKeyAndOffsetYReplacementDictionary.TryGetValue((keyRef, referenceDataOffsetY[n]), out var replacementItem))
                     {
                        referenceData[n] = replacementItem.keKey;
                     }
                  }
               }
               // The key array is written back for every row, whether or not any needle changed.
               rowRW.Set(NeedleDataKind.KeKey, referenceData);
            }
         }
      }
   }
}
