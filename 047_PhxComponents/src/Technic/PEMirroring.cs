using System;
using System.Collections.Generic;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using System.Collections;
using Phx.Components.Technic;
using System.Linq;
using Shape = Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Builds a copy of a pattern element that is flipped left-right and/or top-bottom. It copies
    /// the default, row and control data and mirrors knitting elements (KEs) with their regions and
    /// offsets. The source element is only read; everything is written into the new element.
    /// </summary>
    internal class PEMirroring : IPEMirroring
    {

        //Da Shape-Narrowing/Wideninig nicht immer ersetzt werden muss, wird ein Dict in die Gegenrichtung benutzt
        private static readonly Dictionary<FormFlags, FormFlags> FormFlagMirrors = new()
            {
                // other version: { FormFlags.ShapeNarrowingToRight, FormFlags.ShapeNarrowingToLeft },
                // other version: { FormFlags.ShapeNarrowingToLeft, FormFlags.ShapeNarrowingToRight },
                // other version: { FormFlags.ShapeWideningToRight, FormFlags.ShapeWideningToLeft},
                // other version: { FormFlags.ShapeWideningToLeft, FormFlags.ShapeWideningToRight},
            };


       
        /// <summary>
        /// Index positions inside the int[4] encircling rectangles: first and last needle, then
        /// first and last row. All bounds are inclusive.
        /// </summary>
        private enum RecPos
        {
            StartX = 0,
            EndX = 1,
            StartY = 2,
            EndY = 3
        }
        /// <summary>
        /// Returns null for auto selector projects before any data is copied, so callers must
        /// handle null. mirrorKEs only matters together with mirrorAtVerticalAxis. Flipping rows
        /// alone moves KE blocks without reversing their contents.
        /// </summary>
        public IPatternElementData Mirror(IPatternElementData orgPe, bool mirrorAtVerticalAxis, bool mirrorAtHorizontalAxis, bool mirrorKEs)
        {
            //Kopie des Patterns erzeugen
            //Schauen ob spiegeln überhaupt geht
            

            int nrOfNeedles = orgPe.StateData.NrOfNeedles;

            bool verticalFlip = false;
            List<int[]> modulesEncirclingRecs = [];

            // This flag forces the early null return further down. The later branches that test it
            // therefore never run with it set.
            bool isAutoSelectorProject = false /* other version: orgPe.PatternProject.ProjectKind == PatternProjectKind.AutoSelectorPatternProject */;

            IPatternElementData newPattern;
            if (orgPe.IsMcJacquard )
            {
                newPattern = orgPe.PatternProject.PatternElementCollection.CreateMcJacquardPatternElement();
            }
            else
            {
                newPattern = orgPe.PatternProject.PatternElementCollection.CreatePatternElement();
            }

            if (!isAutoSelectorProject)
            {
                if (orgPe.MetaData.Source == PatternElementSource.Diamond)
                {
                    newPattern.CreateDiamondPatternElement(orgPe.StateData.NrOfNeedles, orgPe.StateData.NrOfRows);
                }
                else
                {
                    IDefaultNeedleData orgPeDefaultNeedleData = orgPe.StateData.DefaultNeedleData;
                    IDefaultNeedleData newPeDefaultNeedleData = newPattern.StateData.DefaultNeedleData;
                    newPeDefaultNeedleData.DefaultNeedleActionFrontValue = orgPeDefaultNeedleData.DefaultNeedleActionFrontValue;
                    newPeDefaultNeedleData.DefaultNeedleActionRearValue = orgPeDefaultNeedleData.DefaultNeedleActionRearValue;
                    newPattern.CreatePatternElement(orgPe.StateData.NrOfNeedles, orgPe.StateData.NrOfRows);
                    newPattern.MetaData.Source = orgPe.MetaData.Source;
                }
            }
            else
            {
                return null;
            }

            
            //Source ist StateSource -> TechCC
            newPattern.MetaData.SourceStateKind = orgPe.MetaData.SourceStateKind;

            //Formularfarben und Darstellung der Zeilennummern übernehmen
            orgPe.TableFormBorderColor.CopyTo(newPattern.TableFormBorderColor);
            orgPe.TableFormMarks.CopyTo(newPattern.TableFormMarks);
            orgPe.TableRowRangeMark.CopyTo(newPattern.TableRowRangeMark);

            // Copies every control data kind the source has set. Kinds that return null are
            // skipped, so the new element keeps its own defaults for them.
            foreach (ControlDataKind cd in Enum.GetValues(typeof(ControlDataKind)))
            {
                if (orgPe.StateData.DefaultControlData.Get(cd) != null)
                {
                    newPattern.StateData.DefaultControlData.Set(orgPe.StateData.DefaultControlData.Get(cd).GetWriteable());
                }
            }

            /*Für jeden Pixel, der in den KE-Informationen ist, wird ein Eintrag im HashSet gemacht.
              Dieses hält alle KE-Instanzen des Musters.
               */
            HashSet<KeKey16> moduleKeys = [];
            //Aus diesem HashSet holt man sich später wieder alle KE-Instanzen raus und spiegelt diese dann auch
            

            BitArray[] columns = new BitArray[orgPe.StateData.NrOfRows];

            // One bit mask per row, NrOfRows by NrOfNeedles. A set bit marks a cell already
            // claimed by an identified KE, so the same KE is not identified again from each of its
            // cells.
            for (int i = 0; i < orgPe.StateData.NrOfRows; i++)
            {
                columns[i] = new BitArray(nrOfNeedles);
            }


            //Alle Zeilen adressieren
            foreach (IRowData orgRow in orgPe.StateData.Rows)
            {
                               
                INeedleDataKeKey reducedModuleKeys = orgRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);

                for (int needle = 0; needle < nrOfNeedles; needle++)
                {
                    // Only the first unvisited cell of a KE starts identification; the OR below
                    // then marks the rest of its field.
                    if (!columns[orgRow.RowIndex][needle] && !reducedModuleKeys.IsEmptyAt(needle)) //Wenn die Spalte in der Zeile nocht nicht behandelt wurde und nicht leer ist
                    {
                        IRegionizedModuleData module = orgPe.StateData.FindModulesDataPresenter().GetRegionizedModule(reducedModuleKeys[needle]);

                        // Every key seen is recorded, even when no module is found for it. The set
                        // later drives region mirroring, and duplicates collapse here.
                        moduleKeys.Add(reducedModuleKeys[needle]);

                        if (module != null)
                        {
                            //Zeilen und Maschen adressieren
                            if (false /* other version: module.ModuleType == ModuleTypes.KEMckmsRib */)
                            {
                                if (!verticalFlip)
                                {
                                    // KEMckmsRib modules are not collected into rectangles. They
                                    // only set verticalFlip, which triggers the jacquard update at
                                    // the end.
                                    verticalFlip = true; //Ruft beim Spiegeln das Anlegen eines neuen Jacquards hervor
                                }
                            }
                            else
                            {
                                var identifier = DependencyInjectionFactory.GetInstance<IKEIdentifier>();
                                BitArray[] keFieldAsBitMask = identifier.Identify(orgPe.StateData, module, orgRow.RowNumber, needle, false);

                                int[] recNrs = new int[] { identifier.EncirclingRectangleFirstNeedle, identifier.EncirclingRectangleLastNeedle, identifier.EncirclingRectangleFirstRow, identifier.EncirclingRectangleLastRow };
                                if (modulesEncirclingRecs.Count > 0)
                                {
                                    bool recExists;

                                    // Merges the new rectangle with any overlapping one already
                                    // stored. The merged rectangle can now reach others, so the
                                    // scan repeats until nothing overlaps. Stored rectangles
                                    // therefore never overlap when the new one is added.
                                    do //Wenn ein enthaltendes Rechteck gefunden wird, wird dieses aus der Liste entfernt und ggf. vergrößert, und erneut untersucht, ob sich dieses Rec nun mit einem bereits vorhandenen überschneidet.
                                    {
                                        recExists = false;

                                        int recListIndex = -1;
                                        for (int i = 0; i < modulesEncirclingRecs.Count; i++)
                                        {
                                            int[] existingRec = modulesEncirclingRecs[i];
                                            // The overlap test asks whether the ranges of the stored
                                            // and the new rectangle intersect, in X and in Y.
                                            // Example: stored needles 3..8, new needles 5..6:
                                            // the ranges share 5..6, so this is counted
                                            // as an X overlap.
                                            if ((existingRec[(int)RecPos.StartX] <= recNrs[(int)RecPos.EndX]) && (existingRec[(int)RecPos.EndX] >= recNrs[(int)RecPos.StartX])) //Überschneidung in X
                                            {
                                                if ((existingRec[(int)RecPos.StartY] <= recNrs[(int)RecPos.EndY]) && (existingRec[(int)RecPos.EndY] >= recNrs[(int)RecPos.StartY])) //Überschneidung in Y
                                                {
                                                    recExists = true;
                                                    recListIndex = i;
                                                    // Growing to the union, e.g. needles 2..5 merged
                                                    // with 4..9 gives 2..9. The old entry is removed and
                                                    // the union is tested again.
                                                    recNrs[0] = Math.Min(recNrs[0], existingRec[0]);
                                                    recNrs[1] = Math.Max(recNrs[1], existingRec[1]);
                                                    recNrs[2] = Math.Min(recNrs[2], existingRec[2]);
                                                    recNrs[3] = Math.Max(recNrs[3], existingRec[3]);
                                    
                                                    break;
                                                }
                                            }
                                        }
                                        if ((recListIndex >= 0) && (recListIndex < modulesEncirclingRecs.Count))
                                        {
                                            modulesEncirclingRecs.RemoveAt(recListIndex);
                                        }
                                    }
                                    while (recExists);
                                    modulesEncirclingRecs.Add(recNrs);
                                }
                                else
                                {
                                    modulesEncirclingRecs.Add(recNrs);
                                }
                          
                                // Marks the whole identified field as visited, row by row within
                                // the rectangle's rows.
                                for (int j = identifier.EncirclingRectangleFirstRow; j <= identifier.EncirclingRectangleLastRow; j++)
                                {
                                    columns[j].Or(keFieldAsBitMask[j]);
                                }
                            }
                        }
                    }
                }
            }

            Dictionary<KeKey16, KeKey16> neuModulKeys = [];


            // Region kinds sit in the high bits of the key. Mirroring swaps left with right; for
            // the rib kinds it also swaps the rows 0-3 and rows 4-7 halves, as the table shows.
            if (mirrorAtVerticalAxis && mirrorKEs)
            {
                //0x2000	Sidewall	Left				    // x2000 => x0
                //0x6000	Sidewall	Right				    // x6000 => x4000
                //0x0000	Diamond		Left		    		// x0000 => x2000
                //0x4000	Diamond		Right		    		// x4000 => x6000
                //0x8000	Diamond rib	Left		- rows 0-3	// x8000 => xA000
                //0xA000	Diamond rib	Left		= rows 4-7	// xA000 => x8000
                //0xC000	Diamond rib	Right	    - rows 0-3	// xC000 => xE000
                //0xE000	Diamond rib	Right	    = rows 4-7	// xE000 => xC000
                Dictionary<ModuleRegionKind, ModuleRegionKind> regionKindMirrors = new()
                        {                                   // Note !!!! region kinds are now encapsulated into module key 
                            { (ModuleRegionKind)0x2000, (ModuleRegionKind)0x0000 },
                            { (ModuleRegionKind)0x6000, (ModuleRegionKind)0x4000 },
                            { (ModuleRegionKind)0x0000, (ModuleRegionKind)0x2000 },
                            { (ModuleRegionKind)0x4000, (ModuleRegionKind)0x6000 },
                            { (ModuleRegionKind)0x8000, (ModuleRegionKind)0xA000 },
                            { (ModuleRegionKind)0xA000, (ModuleRegionKind)0x8000 },
                            { (ModuleRegionKind)0xC000, (ModuleRegionKind)0xE000 },
                            { (ModuleRegionKind)0xE000, (ModuleRegionKind)0xC000 }
                        };


                /*zum gespiegelten KE gehört auch eine Region -> rechts wird zu links und umgekehrt
                    */

                foreach (KeKey16 moduleKey in moduleKeys)
                {
                    Key16 unflaggedKey = moduleKey.UnFlaggedKey;

                    var mod = orgPe.PatternProject.ModuleCollection.GetModuleRegionHost(unflaggedKey)?.Module;
                    if (mod != null)
                    {
                        IModuleStateData stM = mod.StateData;

                        if (false /* other version: mod.ModuleType == ModuleTypes.KEDiamondRib */)
                        {
                            //Kehrt die ModuleRegionKind um (Links -> Rechts  bzw. Rechts -> Links)
                            ModuleRegionKind moduleMap = moduleKey.ModuleRegionKind;
                            // Indexing throws KeyNotFoundException if a key carries a region kind
                            // outside this table.
                            ModuleRegionKind targetRegion = regionKindMirrors[moduleMap];

                            KeKey16 regionFlaggedKey = new KeKey16(unflaggedKey, targetRegion);


                            // If the module already holds data for the opposite region, only the
                            // key is remapped. Otherwise IKEMirroring creates that region in the
                            // module first.
                            if (stM.Regions.Any(reg => reg.RegionKind == targetRegion))
                            // es ist schon eine Gegenüberliegende Region Daten vorhanden (Module war schon zwei mal)
                            //Es wird nur noch das key16 aktualisiert
                            {
                                // Add throws on a duplicate key. moduleKeys is a HashSet, so each
                                // key arrives only once.
                                neuModulKeys.Add(moduleKey, regionFlaggedKey);
                            }
                            else
                            {
                                IKEMirroring mirror = DependencyInjectionFactory.GetInstance<IKEMirroring>();
                                mirror.MirrorKE(mod, targetRegion);

                                neuModulKeys.Add(moduleKey, regionFlaggedKey);
                            }
                        }

                        if (isAutoSelectorProject)
                        {
                            newPattern.PatternProject.ModuleCollection.AddModule(mod);
                        }
                    }
                }
            }

            //Verdoppelung der Module vermeiden -> nicht nochmal Adden
            foreach (var module in orgPe.PatternProject.ModuleCollection.ModuleKeys)
            {
                var mod = orgPe.PatternProject.ModuleCollection.GetModuleRegionHost(module)?.Module;
                if ((mod != null) && !moduleKeys.Contains(mod.Key) && isAutoSelectorProject)
                {
                    newPattern.PatternProject.ModuleCollection.AddModule(mod);
                }
            }


            //Für jede Zeile im Array
            foreach (IRowData orgRow in orgPe.StateData.Rows)
            {
                int rowNrtoWrite;
                
                if (mirrorAtHorizontalAxis)
                {
                    // Row numbers are 1-based, row indices 0-based. With 10 rows, row 1 goes to
                    // index 9 and row 10 to index 0; without flipping, row n goes to index n-1.
                    rowNrtoWrite = orgPe.StateData.NrOfRows - orgRow.RowNumber;
                }
                else
                {
                    rowNrtoWrite = orgRow.RowNumber - 1;
                }

                IRowData row = newPattern.StateData.GetRowByIndex(rowNrtoWrite);

                // Für jedes NeedleData-Element in der Reihe
                foreach (NeedleDataKind nd in Enum.GetValues(typeof(NeedleDataKind)))
                {
                    // These kinds are never copied. Their bits would be evaluated against the
                    // wrong state, so the new element keeps its own values for them.
                    if (false /* other version: the kinds below */)
                    // other version: if (nd == NeedleDataKind.CourseNumberOffset	||	//(Hier stehen Bits, deren Auswertung einen Zustand mit Daten hervorruft, die hier nicht kopiert werden sollen. Wird nach dem falschen Objekt ausgewertet)
                    // other version: nd == NeedleDataKind.WaleNumberOffset	||	//(This consists of bits, on evaluating these a state with incorrect data is created (possibly reading wrong state), therefore every flag of this is set separately. Directed exception where the object itself is neglected.
                    // other version: nd == NeedleDataKind.NeedleLineNumber	||	//(Hier stehen Bits, deren Auswertung einen Zustand mit Daten hervorruft, die hier nicht kopiert werden sollen. Wird nach dem falschen Objekt ausgewertet.)
                    // other version: nd == NeedleDataKind.TileOffsetY        ||
                    // other version: nd == NeedleDataKind.TileOffsetX        ||
                    // other version: nd == NeedleDataKind.UniqueTileId       ||
                    // other version: nd == NeedleDataKind.TransferStitchRef)
                    {
                        continue;
                    }
                    else if (nd == NeedleDataKind.FormFlags)
                    {
                        // A writable copy of the form flags is taken. It is written to the new row
                        // even when unchanged, so flags are copied in every case.
                        INeedleDataFormFlagsRw formFlags = orgRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();

                        // Default (uniform) rows are not reversed, since every needle holds the
                        // same value.
                        if (!orgRow.IsDefault(NeedleDataKind.FormFlags) && mirrorAtVerticalAxis)
                        {

                            // After reversing, a narrowing-on bit moves one needle to the left,
                            // from i to i-1, to keep its place relative to the flipped shaping. At
                            // needle 0 there is no left neighbour and the bit is dropped.
                            formFlags.Reverse();

                            for (int i = 0; i < formFlags.Length; i++)
                            {
                                if (formFlags[i] != FormFlags.None)
                                {
                                    // other version: if (formFlags[i].HasFlag(FormFlags.ShapeNarrowingOn))//Checked ob ein Narrowing auf der Nadel liegt
                                    // other version: {
                                    // other version:     formFlags[i] -= FormFlags.ShapeNarrowingOn;
                                    // other version:     if(i>0)
                                    // other version:     {
                                    // other version:         formFlags[i - 1] |= FormFlags.ShapeNarrowingOn; 
                                    // other version:     }
                                    // other version: }

                                    // Flags to swap are collected first and swapped afterwards.
                                    // Swapping inside the lookup loop would let a just-written
                                    // opposite flag match a later key and be swapped back.
                                    List<FormFlags> formFlagsToSwap = new();

                                    foreach (FormFlags ff in FormFlagMirrors.Keys)
                                    {
                                        if (formFlags[i].HasFlag(ff))
                                        {
                                            formFlagsToSwap.Add(ff);
                                        }
                                    }

                                    foreach (FormFlags ff in formFlagsToSwap)
                                    {
                                        formFlags[i] -= ff;
                                        formFlags[i] |= FormFlagMirrors[ff];
                                    }

                                }
                            }
                        }

                        row.Set(nd, formFlags);
                    }
                    else
                    {
                        INeedleDataBaseRw nds = orgRow.GetOrDefault<INeedleDataBase>(nd).GetWriteable();
                        // Same rule as for form flags: only non-default rows are reversed, and
                        // only for a left-right flip.
                        if (!orgRow.IsDefault(nd) && mirrorAtVerticalAxis)
                        {
                            nds.Reverse();
                        }
                        row.Set(nd, nds);
                    }
                }
              
            
                /* Mittels RowWise-Dictionary auf die Module-KEYS zugreifen, welche gespiegelt wurden, jedoch nur für die Positionen aus der Zeile
                   dann mit den gültigen KEKeys aus dem VDA aktualisieren*/

                row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).TryGetInternalBuffer(out KeKey16[] keKeys);
                
                
                INeedleDataFormFlagsRw formFlagsBuffer = row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();

                #region KE Module Special Intraction Regions Out Of Instance
                // The row's form flags are written back only if at least one stepping direction
                // was changed.
                bool couldRts = false;
                for (int i = 0; i < keKeys.Length; i++)
                {
                    if (mirrorAtVerticalAxis && keKeys[i].Key != KeKey16.Empty.Key)
                    {
                        var module = newPattern.PatternProject.ModuleCollection.GetModuleRegionHost(keKeys[i].UnFlaggedKey)?.Module;
                        if(module  != null)
                        {
                            // For shape narrowing and widening KEs the stepping direction is
                            // swapped between left and right. Any other direction value is left as
                            // it is.
                            if(module.ModuleType == ModuleTypes.NarrowingFormModule || module.ModuleType == ModuleTypes.MultiNarrowingFormModule)
                            {
                                if(FormFlagsEncoder.GetNarrowingSteppingDirection(formFlagsBuffer[i]) == Shape.ShapeSteppingDirection.ToRight)
                                {
                                    formFlagsBuffer[i] = FormFlagsEncoder.SetNarrowingSteppingDirection(formFlagsBuffer[i], Shape.ShapeSteppingDirection.ToLeft);
                                    couldRts = true;
                                }
                                else if (FormFlagsEncoder.GetNarrowingSteppingDirection(formFlagsBuffer[i]) == Shape.ShapeSteppingDirection.ToLeft)
                                {
                                    formFlagsBuffer[i] = FormFlagsEncoder.SetNarrowingSteppingDirection(formFlagsBuffer[i], Shape.ShapeSteppingDirection.ToRight);
                                    couldRts = true;
                                }

                            }
                            else if( module.ModuleType == ModuleTypes.WideningFormModule || module.ModuleType == ModuleTypes.MultiWideningFormModule)
                            {
                                if (FormFlagsEncoder.GetWideningSteppingDirection(formFlagsBuffer[i]) == Shape.ShapeSteppingDirection.ToRight)
                                {
                                    formFlagsBuffer[i] = FormFlagsEncoder.SetWideningSteppingDirection(formFlagsBuffer[i], Shape.ShapeSteppingDirection.ToLeft);
                                    couldRts = true;
                                }
                                else if (FormFlagsEncoder.GetWideningSteppingDirection(formFlagsBuffer[i]) == Shape.ShapeSteppingDirection.ToLeft)
                                {
                                    formFlagsBuffer[i] = FormFlagsEncoder.SetWideningSteppingDirection(formFlagsBuffer[i], Shape.ShapeSteppingDirection.ToRight);
                                    couldRts = true;
                                }
                            }
                        }
                    }
                }

                if(couldRts)
                {
                    row.Set(NeedleDataKind.FormFlags, formFlagsBuffer);
                }
                #endregion

                // Only control data that is used and not at its default is copied. Everything else
                // keeps the new element's defaults.
                orgRow.UsedControlData.ForEach(cd =>
                {
                    if (!orgRow.IsDefault(cd))
                    {
                        row.Set(cd, orgRow.GetOrDefault<IControlDataBase>(cd).GetWriteable());
                    }
                });
                row.IsDesignRow = orgRow.IsDesignRow;
            }


            #region Mirror KE

            foreach (int[] recNrs in modulesEncirclingRecs)
            {
                for (int i = recNrs[(int)RecPos.StartY]; i <= recNrs[(int)RecPos.EndY]; i++)
                {
                    int rowNrtoWrite;

                    if (mirrorAtHorizontalAxis)
                    {
                        // The block moves as a whole but keeps its row order. Example: 10 rows,
                        // rectangle rows 2..4 go to rows 5..7 (10-4-1+0 = 5 up to 7).
                        rowNrtoWrite = orgPe.StateData.NrOfRows - recNrs[(int)RecPos.EndY] - 1 + i - recNrs[(int)RecPos.StartY];
                    }
                    else
                    {
                        rowNrtoWrite = i;
                    }

                    IRowData srcRow = orgPe.StateData.GetRowByIndex(i);
                    IRowData destRow = newPattern.StateData.GetRowByIndex(rowNrtoWrite);
                    int recNeedlesToCopy;

                    if (mirrorAtVerticalAxis)
                    {
                        // Start needle of the mirrored block. Example: 20 needles, rectangle
                        // needles 2..5 (width 4) go to needles 14..17, since 20-5-1 = 14.
                        recNeedlesToCopy = nrOfNeedles - recNrs[(int)RecPos.EndX] - 1;
                    }
                    else
                    {
                        recNeedlesToCopy = recNrs[(int)RecPos.StartX];
                    }

                    // den relevanten Teil kopieren  
                    int copyNrOfNeedles = recNrs[(int)RecPos.EndX] - recNrs[(int)RecPos.StartX] + 1;

                    foreach (NeedleDataKind nd in srcRow.UsedNeedleData)
                    {
                        INeedleDataBase sourceNeedleDataBase = srcRow.GetOrDefault<INeedleDataBase>(nd);
                        INeedleDataBaseRw destNeedleDataBaseRw = destRow.GetOrDefault<INeedleDataBase>(nd).GetWriteable();

                        // Copies the rectangle's needles, unchanged, to the target start. When the
                        // contents are not mirrored, only the block position changes.
                        destNeedleDataBaseRw.CopyFrom(recNeedlesToCopy, sourceNeedleDataBase, recNrs[(int)RecPos.StartX], copyNrOfNeedles);

                        if (mirrorAtVerticalAxis && mirrorKEs)
                        {
                            // Reverses only the copied range, so the KE contents flip while the
                            // rest of the row stays untouched.
                            destNeedleDataBaseRw.Reverse(recNeedlesToCopy, copyNrOfNeedles);
                        }

                        destRow.Set(nd, destNeedleDataBaseRw);
                    }

                    // die KE-Offsets neu einstellen (nur im Falle einer Spiegelung)
                    if (mirrorAtVerticalAxis && mirrorKEs && srcRow.UsedNeedleData.Contains(NeedleDataKind.KeKey))
                    {

                        INeedleDataKeOffsetX destOffsetX = destRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);
                        INeedleDataKeOffsetY destOffsetY = destRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);
  
                        //jetzt nutzung von kekey für auslesen des Tile
                        INeedleDataKeKey newModuleKeys = destRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);

                        for (int n = recNeedlesToCopy; n < recNeedlesToCopy + copyNrOfNeedles; n++)
                        {
                            //Alle Zellen in denen KEs sind
                            if (newModuleKeys[n].Key != 0)
                            {
                                var module = newPattern.PatternProject.ModuleCollection.GetModuleRegionHost(newModuleKeys[n].UnFlaggedKey)?.Module;
                                // Only diamond rib KEs whose key was remapped get their cells
                                // re-inserted from the mirrored region.
                                if (module != null && false /* other version: module.ModuleType == ModuleTypes.KEDiamondRib */ && neuModulKeys.ContainsKey(newModuleKeys[n]))  
                                {
                                    IModuleStateData machineState = module?.StateData;
                                    if (true /* other version: module?.ModuleType != ModuleTypes.KEDiamondRib */)
                                    {
                                        continue;
                                    }

                                    var flaggedKey = neuModulKeys[newModuleKeys[n]];
                                    var modReg = flaggedKey.ModuleRegionKind;
                                    var modState = module?.StateData;
                                    var modRegDat = modState.Regions.First(xy => xy.RegionKind == modReg);
                                    if (modRegDat == null)
                                    {
                                        continue;
                                    }
                                    // The first needle with symbol 0 in the region's first row
                                    // marks the left edge. If there is none, the module's needle
                                    // count is kept.
                                    int mostLeft = module.StateData.NrOfNeedles;
                                    INeedleDataSymbolId symbol = modRegDat.FirstRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                                    for (int q = 0; q < module.StateData.NrOfNeedles; q++)
                                    {
                                        if (symbol[q] == 0)
                                        {
                                            mostLeft = q;
                                            break;
                                        }
                                    }


                                    IRowData[] rows = machineState.GetRowsOfRegion(modRegDat).Where(row => row.IsDesignRow).ToArray();

                                    // Reads only when the Y offset indexes one of the region's
                                    // design rows, which avoids an out-of-range index.
                                    if (destOffsetY[n] < rows.Length)
                                    {
                                        int row = rows.ElementAt((int)(destOffsetY[n])).RowIndex;
                                        // Source cell in the module: the X offset is counted back
                                        // from the left edge. Example: mostLeft 6 and offset 2
                                        // give X 3.
                                        Position<int> insertStart = new() { X = mostLeft - destOffsetX[n] - 1, Y = row }; //from pattern Start Position relativ to field start position

                                        Position<int> insertTo = new() { X = n, Y = rowNrtoWrite }; //target field start position

                                        IKEInsert insert = DependencyInjectionFactory.GetInstance<IKEInsert>();
                                        insert.IsTechnicMode = false;
                                        NeedleDataKind dataToCopy = NeedleDataKind.SymbolId | NeedleDataKind.KeKey | NeedleDataKind.KeOffsetX;

                                        // Copies a single cell (1 by 1) of symbol, key and X
                                        // offset from the module into the mirrored position.
                                        insert.InsertTo(module.StateData, newPattern.StateData, insertStart, insertTo, 1, 1, dataToCopy, false, false, EdgingType.Exact, false);

                                    }
                                }
                            }
                        }

                        INeedleDataKeKeyRw actualBuffer = destRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
                        // The whole source row is reversed so that index n lines up with the
                        // mirrored needle n in the target row, given a full-width flip.
                        List<KeKey16> oldModuleKeys = srcRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Reverse().ToList();

                        for (int n = recNeedlesToCopy; n < recNeedlesToCopy + copyNrOfNeedles; n++)
                        {
                            if (neuModulKeys.ContainsKey(oldModuleKeys[n]))
                            {
                                actualBuffer[n] = neuModulKeys[oldModuleKeys[n]];
                            }
                        }
                        // The key buffer is written back only when a remapped key actually changed
                        // it.
                        if(actualBuffer.IsModified)
                        {
                            destRow.Set(NeedleDataKind.KeKey, actualBuffer);
                        }
                    }
                }
            }


            #endregion


            //POST PROCESSING, immer wenn CC hochgesetzt wird auch immer schauen ob ob Tuch auf homogen Jacquard geholt werden soll


            if (verticalFlip)   //Muster wurde mir neuem Code gespiegelt -> RTS muss geholt werden
            { 

                // Runs only when a KEMckmsRib module was met. The flip may have changed the net
                // and stripe twill jacquards, so they are checked and updated in the new state.
                DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>().CheckAndUpdateAllNetAndStripeTwillJacquardsInState(newPattern.StateData, false);
            }

            return newPattern;
        }
    }
}
