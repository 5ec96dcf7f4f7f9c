/*
 * Finishes the import of one drawing module after the earlier import steps have run.
 * ProcessDrawingModule looks up the module by the imported element's unflagged key and may trim a
 * four-row module to two rows. It then widens modules that have connection points by one needle on
 * each side, marks the edge columns and raises the horizontal key offsets that point at the
 * element. Next it normalizes needle actions in non-design rows, retags 1x1 modules as drawing
 * regions, clears knitting colors for copy-marked modules and re-determines design symbols when
 * the symbol check fails. The steps run in a fixed order, and each later loop works on the rows
 * and needle count left by the earlier ones.
 */
using ActiproSoftware.Windows.Controls.Docking;


using Dalranix.Cps.Dialogs;
using Dalranix.Cps.Dialogs.Definitions;

using System.Windows;
using System.Windows.Input;

using Application = System.Windows.Application;
using SW = System.Windows;
using WinForms = System.Windows.Forms;

namespace Phx.Components.Business.Importers.M1Import
{
    using System;
    using System.Collections.Generic;
    using System.IO.Compression;
    using System.Linq;
    using System.Reflection;
    using System.Xml.XPath;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Data.PatternData.Yarn;
    using Phx.Components.Technic;
    using Dalranix.Cps.Business.Basic;
    using Dalranix.Cps.Business.Basic.Extensions;

    public partial class ImportSPF : IImportSPF
    {
        /// <summary>
        /// Processes all operations on MODULE that cannot be done before
        /// </summary>
        private partial class ProcessorDrawingModule
        {
            /// <summary>
            /// Changes the module in place, and also changes key offsets in other state data. When
            /// rows are trimmed it decrements m.sizeY, so code that reads m afterwards sees the new
            /// height. A module with no needles returns right after the optional trim step.
            /// </summary>
            internal void ProcessDrawingModule(ImportedKnittingElementMetaData m)
            {
                // The region host lookup uses UnFlaggedKey, while the offset loop further down
                // compares against keyInPattern.Key.
                IModuleData moduleData = P.currentStateData.FindModulesDataPresenter().GetModuleRegionHost(m.keyInPattern.UnFlaggedKey).Module;
                // Trimming applies only when the stored module and the imported metadata both
                // report exactly four rows and the element type is a drawing module.
                if (moduleData.StateData.NrOfRows == 4 && m.sizeY == 4 && m.ModuleType == ModuleTypes.DrawingModule)
                {
                    // Reads the symbol ids of the last row, index NrOfRows - 1 = 3.
                    INeedleDataSymbolId lastRow = moduleData.StateData.GetRowByIndex(
                        moduleData.StateData.NrOfRows - 1).GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                    // Any one of these basic symbols in that last row triggers the trim.
                    if (lastRow.Contains(SymbolIds.BAS_Round) || lastRow.Contains(SymbolIds.BAS_LeftShort) ||
                        lastRow.Contains(SymbolIds.BAS_RightShort) || lastRow.Contains(SymbolIds.BAS_LeftDashed) ||
                        lastRow.Contains(SymbolIds.BAS_Dash) || lastRow.Contains(SymbolIds.BAS_RightDashed) ||
                        lastRow.Contains(SymbolIds.BAS_LeftLong) || lastRow.Contains(SymbolIds.BAS_RightLong) ||
                        lastRow.Contains(SymbolIds.BAS_Backslash))
                    {
                        // Removes rows starting at index NrOfRows - 2 = 2 with a count of 2, so
                        // rows 2 and 3 go and two rows remain; sizeY drops from 4 to 2 to match.
                        moduleData.StateData.RemoveRows(moduleData.StateData.NrOfRows - 2, 2);
                        m.sizeY -= 2;
                        // Design symbols are derived again after the row removal. SelectAll before
                        // Determine makes the run cover the whole module, and ClearSelection
                        // afterwards leaves no selection behind.
                        IDetermineDesignSymbols bestimmungsAlgorithmus = DependencyInjectionFactory.GetInstance<IDetermineDesignSymbols>();
                        bestimmungsAlgorithmus.Module = moduleData;
                        moduleData.StateData.SelectAll();
                        bestimmungsAlgorithmus.Determine(true, true);
                        moduleData.StateData.ClearSelection();
                    }
                }

                // Guards the connection point code below, which indexes NrOfNeedles - 1 and would
                // reach -1 on a module with no needles.
                if (moduleData.StateData.NrOfNeedles <= 0)
                {
                    return;
                }

                if (m.containsConnectionPoints)
                {
                    // Adds one needle per call, first near the right end and then at index 0, so a
                    // module 10 needles wide becomes 12 and the original content moves one column
                    // to the right.
                    moduleData.StateData.InsertNeedles(moduleData.StateData.NrOfNeedles - 1, 1, true, false, false);
                    moduleData.StateData.InsertNeedles(0, 1, false, false, false);
                    // Every row is processed here, design rows included, so each row gets values
                    // in the new edge columns.
                    for (int j = 0; j < moduleData.StateData.NrOfRows; j++)
                    {
                        IRowData rd = moduleData.StateData.GetRowByIndex(j);
                        // Writable views are taken for each data kind, edited, and stored back
                        // with Set and SetEx once the row is finished.
                        INeedleDataSymbolIdRw keIconsRw = rd.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                        INeedleDataNeedleActionRw naFrontRw = rd.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                        INeedleDataNeedleActionRw naRearRw = rd.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                        INeedleDataColorIndexFrontRw ciFrontRw = rd.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                        INeedleDataColorIndexRearRw ciRearRw = rd.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                        // Both edge needles start as Not on front and rear; they change only when
                        // the row carries a connection point value.
                        naFrontRw[0] = NeedleActionId.Not;
                        naRearRw[0] = NeedleActionId.Not;
                        naFrontRw[moduleData.StateData.NrOfNeedles - 1] = NeedleActionId.Not;
                        naRearRw[moduleData.StateData.NrOfNeedles - 1] = NeedleActionId.Not;
                        string leftNp = null;
                        string rightNp = null;
                        // Connection point values come from row custom metadata as objects and are
                        // turned into strings for short.TryParse; a value that does not parse
                        // leaves the edge column as Not.
                        if (rd.MetaData.GetCustomMetaData("ConnectionPointAtLeftSide") != null)
                        {
                            leftNp = rd.MetaData.GetCustomMetaData("ConnectionPointAtLeftSide").Value.ToString();
                        }
                        if (rd.MetaData.GetCustomMetaData("ConnectionPointAtRightSide") != null)
                        {
                            rightNp = rd.MetaData.GetCustomMetaData("ConnectionPointAtRightSide").Value.ToString();
                        }
                        // do only change dimension if there is a connection and NOT a course
                        if (leftNp != null || rightNp != null)
                        {
                            if (leftNp != null)
                            {
                                short c;
                                int index = 0;
                                // The left marker goes into column 0, the inserted left edge, and
                                // is bounds-checked against the row's own needle count.
                                if (short.TryParse(leftNp, out c) && index >= 0 &&
                                    index < rd.State.NrOfNeedles)
                                {
                                    // The sign picks the symbol. A positive value gets DKIPlus1;
                                    // zero or a negative value gets DKIMinus1 and is negated, so
                                    // the color step works on the magnitude.
                                    if (c > 0)
                                    {
                                        keIconsRw[index] = SymbolIds.DKIPlus1;
                                    }
                                    else
                                    {
                                        keIconsRw[index] = SymbolIds.DKIMinus1;
                                        c = (short)-c;
                                    }
                                    // Maps the magnitude to one of ten low color values from 0xC9
                                    // to 0xD2. For example, c = 3 gives (3 + 1) % 10 = 4, so the
                                    // key is 0xFF with 0xCD. c = 9 wraps to 0, which gives 0xC9,
                                    // and c = 0 gives 1, which gives 0xCA.
                                    c = (short)((c + 1) % 10);

                                    ciFrontRw[index] = ColorTableKeyExtension.CreateColorKey(0xFF, (ushort)(0xC9 + c));
                                    ciRearRw[index] = ColorTableKeyExtension.CreateColorKey(0xFF, (ushort)(0xC9 + c));
                                    // These edge needles are set to NoDesignSymbol. The later
                                    // non-design-row pass skips column 0 and the last column when
                                    // connection points exist, so this setting stays.
                                    naFrontRw[index] = NeedleActionId.NoDesignSymbol;
                                    naRearRw[index] = NeedleActionId.NoDesignSymbol;
                                }
                            }

                            if (rightNp != null)
                            {
                                short c;

                                // The right marker uses the last column of the widened module; the
                                // logic otherwise matches the left side.
                                int index = moduleData.StateData.NrOfNeedles - 1;
                                if (short.TryParse(rightNp, out c) && index >= 0 &&
                                    index < rd.State.NrOfNeedles)
                                {
                                    if (c > 0)
                                    {
                                        keIconsRw[index] = SymbolIds.DKIPlus1;
                                    }
                                    else
                                    {
                                        keIconsRw[index] = SymbolIds.DKIMinus1;
                                        c = (short)-c;
                                    }
                                    c = (short)((c + 1) % 10);
                                    ciFrontRw[index] = ColorTableKeyExtension.CreateColorKey(0xFF, (ushort)(0xC9 + c));
                                    ciRearRw[index] = ColorTableKeyExtension.CreateColorKey(0xFF, (ushort)(0xC9 + c));
                                    naFrontRw[index] = NeedleActionId.NoDesignSymbol;
                                    naRearRw[index] = NeedleActionId.NoDesignSymbol;
                                }
                            }
                        }
                        rd.Set(NeedleDataKind.ColorIndexFront, ciFrontRw);
                        rd.Set(NeedleDataKind.ColorIndexRear, ciRearRw);
                        rd.Set(NeedleDataKind.NeedleActionFront, naFrontRw);
                        rd.Set(NeedleDataKind.NeedleActionRear, naRearRw);
                        rd.SetEx(NeedleDataKind.SymbolId, keIconsRw, true);
                    }

                    // Gathers the current state data plus the state data of each pattern element
                    // in the project, so references to this element by key can be shifted wherever
                    // they appear there.
                    List<IStateDataBase> listOfKeGripperModules = new List<IStateDataBase>();
                    listOfKeGripperModules.Add(P.currentStateData);
                    foreach (IPatternElementData p in P.patternCollection.PatternProject.PatternElementCollection.PatternElements)
                    {
                        listOfKeGripperModules.Add(p.StateData);
                    }

                    // A null or zero dissolution attribute means connection points are not handled
                    // together; any other value means they are.
                    if (m.attributes.attribConnectPtsDissolution.GetValueOrDefault() == 0)
                    {
                        moduleData.MetaData.IsConnectionPointsHandledTogether = false;
                    }
                    else
                    {
                        moduleData.MetaData.IsConnectionPointsHandledTogether = true;
                    }

                    // The needle inserted at index 0 moved the content one column right. To match,
                    // each cell whose key equals the element's key gets its KeOffsetX raised by
                    // one; for example, an offset of 5 becomes 6.
                    foreach (IStateDataBase stateData in listOfKeGripperModules)
                    {
                        for (int k = 0; k < stateData.NrOfRows; k++)
                        {
                            IRowData r = stateData.GetRowByIndex(k);
                            INeedleDataKeKey keInColumn = r.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.Key);

                            INeedleDataKeOffsetXRw modKeOffsetRw = null;
                            for (int needleCount = 0; needleCount < stateData.NrOfNeedles; needleCount++)
                            {
                                // Compares against keyInPattern.Key, not the unflagged key used
                                // for the module lookup.
                                if (keInColumn[needleCount].Key == m.keyInPattern.Key)
                                {
                                    // The writable offset row is created only on the first match,
                                    // so rows without a match are never written back.
                                    if (modKeOffsetRw == null)
                                    {
                                        modKeOffsetRw = r.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
                                    }
                                    modKeOffsetRw[needleCount] = (ushort)(modKeOffsetRw[needleCount] + 1);
                                }
                            }

                            if (modKeOffsetRw != null)
                            {
                                r.Set(NeedleDataKind.KeOffsetX, modKeOffsetRw);
                            }
                        }
                    }
                }

                // NOTE Code goes here if something has to be changed in whole module
                // make new code for all elements and put it here
                for (int rows = 0; rows < moduleData.StateData.NrOfRows; rows++)
                {
                    IRowData rd = moduleData.StateData.GetRowByIndex(rows);
                    // Only non-design rows are normalized here; design rows keep their needle
                    // actions.
                    if (!rd.IsDesignRow)
                    {
                        // By the code, naBackFlag holds the front actions and naFrontFlag holds
                        // the rear ones; the Contains test below checks both sides, so it gives
                        // the same result either way.
                        INeedleDataNeedleAction naBackFlag = rd.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                        INeedleDataNeedleAction naFrontFlag = rd.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                        // A row is handled only if either side contains NoDesignSymbol; the cells
                        // changed inside are those whose action casts to byte 0.
                        if (naBackFlag.Contains(NeedleActionId.NoDesignSymbol) || naFrontFlag.Contains(NeedleActionId.NoDesignSymbol))
                        {
                            INeedleDataNeedleActionRw naFrontFlagRw = rd.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                            INeedleDataNeedleActionRw naBackFlagRw = rd.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                            INeedleDataColorIndexFrontRw ciFrontRw = rd.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                            INeedleDataColorIndexRearRw ciRearRw = rd.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();

                            // When connection points exist, the two edge columns are skipped so
                            // that their markers and colors survive.
                            for (int needleCount = 0; needleCount < moduleData.StateData.NrOfNeedles; needleCount++)
                            {
                                // do only change dimension if there is a connection and NOT a course
                                if (!(m.containsConnectionPoints &&
                                      (needleCount == 0 || needleCount == moduleData.StateData.NrOfNeedles - 1)))
                                {
                                    // if a needle is dropped set this 0 position to active needle, connections can be inserted everywhere and they will follow the drops
                                    if ((byte)naFrontFlagRw[needleCount] == 0)
                                    {
                                        // On each side, an action of byte 0 becomes PatternCount
                                        // and the color on the same side is cleared to key 0.
                                        naFrontFlagRw[needleCount] = NeedleActionId.PatternCount;
                                        ciFrontRw[needleCount] = new Key16(0x00);
                                    }
                                    if ((byte)naBackFlagRw[needleCount] == 0)
                                    {
                                        naBackFlagRw[needleCount] = NeedleActionId.PatternCount;
                                        ciRearRw[needleCount] = new Key16(0x00);
                                    }
                                }
                            }
                            rd.Set(NeedleDataKind.ColorIndexFront, ciFrontRw);
                            rd.Set(NeedleDataKind.ColorIndexRear, ciRearRw);
                            rd.Set(NeedleDataKind.NeedleActionFront, naFrontFlagRw);
                            rd.Set(NeedleDataKind.NeedleActionRear, naBackFlagRw);
                        }
                    }
                }

                // A second pass over non-design rows that contain PatternCount on either side; for
                // each such row it takes writable copies of both color rows and stores them back.
                for (int rows = 0; rows < moduleData.StateData.NrOfRows; rows++)
                {
                    IRowData rd = moduleData.StateData.GetRowByIndex(rows);
                    if (!rd.IsDesignRow)
                    {
                        INeedleDataNeedleAction naBackFlag = rd.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                        INeedleDataNeedleAction naFrontFlag = rd.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                        if (naBackFlag.Contains(NeedleActionId.PatternCount) || naFrontFlag.Contains(NeedleActionId.PatternCount))
                        {
                            INeedleDataColorIndexFrontRw ciFrontRw = rd.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                            INeedleDataColorIndexRearRw ciRearRw = rd.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                            for (int needleCount = 0; needleCount < moduleData.StateData.NrOfNeedles; needleCount++)
                            {
                                // do only change dimension if there is a connection and NOT a course
                                if (!(m.containsConnectionPoints &&
                                      (needleCount == 0 || needleCount == moduleData.StateData.NrOfNeedles - 1)))
                                {
                                    // if a needle is dropped reset color to none
                                    if (false /* other version: naBackFlag[needleCount] == NeedleActionId.PatternCount */ && ciFrontRw[needleCount].Key != 0x00)
                                    {
                                        ciFrontRw[needleCount] = new Key16(0x00);
                                    }
                                    if (false /* other version: naFrontFlag[needleCount] == NeedleActionId.PatternCount */ && ciRearRw[needleCount].Key != 0x00)
                                    {
                                        ciRearRw[needleCount] = new Key16(0x00);
                                    }
                                }
                            }
                            rd.Set(NeedleDataKind.ColorIndexFront, ciFrontRw);
                            rd.Set(NeedleDataKind.ColorIndexRear, ciRearRw);
                        }
                    }
                }

                // change region activation for 1x1, there WAS a problem, after file reload, module was selected, so path was still missing
                // put here code for drawings and 1x1 (which in fact is also a drawing module)
                if (m.is1x1Module)
                {
                    // Retags the first region as a drawing region and makes that region kind the
                    // active one; this expects the module to have at least one region.
                    moduleData.StateData.Regions.FirstOrDefault().RegionKind = ModuleRegionKind.ModuleRegionDwg;
                    moduleData.MetaData.ActiveRegionKind = ModuleRegionKind.ModuleRegionDwg;
                }

                // this code will copy the drawings to CED
                // if the drawings are to copy to CED the import parameter
                // m1ImportOption_AlwaysKeepDrawingKeColor is set true,
                // else the code will set all to NIC (and WI will copy the drawings)
                if (P.ModuleDescriptionContainsCopy2DbMagicValue(moduleData.MetaData.Description))
                {
                    if (!P.m1ImportOption_AlwaysKeepDrawingKeColor)
                    {
                        // Key 0 is filtered out, so a module without colors counts as zero and
                        // still qualifies, the same as a module with one nonzero color.
                        Key16[] modKeArray = moduleData.StateData.GetColors().Where(a => a.Key != 0).ToArray();

                        if (modKeArray != null && modKeArray.Count() <= 1)
                        {
                            // Unlike the passes above, this loop covers every row, design rows
                            // included, and both sides of each needle.
                            for (int rows = 0; rows < moduleData.StateData.NrOfRows; rows++)
                            {
                                IRowData rd = moduleData.StateData.GetRowByIndex(rows);
                                INeedleDataColorIndexFrontRw ciFrontRw = rd.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                                INeedleDataColorIndexRearRw ciRearRw = rd.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                                for (int needleCount = 0; needleCount < moduleData.StateData.NrOfNeedles; needleCount++)
                                {
                                    // Only keys for which IsKnittingColor is true are cleared to
                                    // 0; other keys keep their values.
                                    if (ciFrontRw[needleCount].IsKnittingColor())
                                    {
                                        ciFrontRw[needleCount] = new Key16(0x00);
                                    }

                                    if (ciRearRw[needleCount].IsKnittingColor())
                                    {
                                        ciRearRw[needleCount] = new Key16(0x00);
                                    }
                                }

                                rd.Set(NeedleDataKind.ColorIndexFront, ciFrontRw);
                                rd.Set(NeedleDataKind.ColorIndexRear, ciRearRw);
                            }
                        }
                    }
                }

                // checks the design symbols validity before handing over to CED editor
                // NOTE - no handling of activated regions is possible
                IKECheck kesc = DependencyInjectionFactory.GetInstance<IKECheck>();
                // When Check(true) fails, design symbols are determined again for the whole
                // module, using the same select, determine and clear sequence as the trim step.
                if (kesc != null && !kesc.Check(true))
                {
                    // Outside a database import the module name gets a suffix that records the
                    // recalculation; database imports keep the name unchanged.
                    if (!P.importIntoDb)
                    {
                        moduleData.MetaData.Name = moduleData.MetaData.Name + " (Design Symbols recalculated)";
                    }
                    // recalculate design symbols
                    IDetermineDesignSymbols bestimmungsAlgorithmus = DependencyInjectionFactory.GetInstance<IDetermineDesignSymbols>();
                    bestimmungsAlgorithmus.Module = moduleData;
                    moduleData.StateData.SelectAll();
                    bestimmungsAlgorithmus.Determine(true, true);
                    moduleData.StateData.ClearSelection();
                }
            }
        }

        /// <summary>
        /// Container class holding a PatternModuleData mirror object, and the parent PatternModuleData of the mirror object.
        /// Both used for the KE-name substituting the mirror objects in EbaPatternDetailes during import process.
        /// </summary>
        private partial class ProcessorKwDrawingMirrorModuleContainer
        {
            /// <summary>
            /// Keeps the owning ImportSPF in P so that code in the container can reach importer
            /// state.
            /// </summary>
            public ProcessorKwDrawingMirrorModuleContainer(ImportSPF parendObj)
            {
                this.P = parendObj;
            }
            private ImportSPF P { get; set; }
        }
    }
}
