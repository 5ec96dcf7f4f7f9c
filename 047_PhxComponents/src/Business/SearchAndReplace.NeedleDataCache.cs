/*
 * Builds per-row caches of needle data and compares a cached search pattern against a window of a
 * cached target pattern. FillCacheRowByRow is called once per row, in row order, and appends one
 * buffer per enabled option group, so the list index of each buffer is the row index later passed
 * to Equals as yInPe. Equals takes the search cache as this and the searched cache as stateCache,
 * slices each stateCache row at xPos for testLength stitches, and compares the slices with the
 * full search rows. The static SelectionChecker turns each stitch's selection flags into the bools
 * that FillCacheRowByRow stores.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Dalranix.Cps.Algorithms.Configuration;
using Dalranix.Cps.Algorithms.Text;
using Dalranix.Cps.Diagnostics;
using Dalranix.Cps.Localization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{
    /// <summary>
    ///   Suchen (und Ersetzen) von Musterinhalten
    /// </summary>
    internal partial class SearchAndReplace: ISearchAndReplace
    {
        /// <summary>
        /// Maps SelectionKind flag values to a bool and keeps the result in a static dictionary
        /// shared by every caller in the process.
        /// </summary>
        private static class SelectionChecker
        {
            /// <summary>
            /// Returns true when the value contains the Selection flag. It computes HasFlag only
            /// the first time a combination is seen; later calls read the cached result.
            /// </summary>
            public static bool IsSelected(SelectionKind source)
            {
                if(Cache.ContainsKey(source))
                {
                    return Cache[source];
                }

                var value = source.HasFlag(SelectionKind.Selection); // Nur die ausgewählten Maschen

                Cache.Add(source, value);

                return value;
            }

            /// <summary>
            /// One entry per distinct SelectionKind value seen so far. Entries are never removed,
            /// and the map is shared by all NeedleDataCache instances.
            /// </summary>
            private static readonly Dictionary<SelectionKind, bool> Cache = new Dictionary<SelectionKind, bool>();
        }

        private partial class NeedleDataCache
        {
            /// <summary>
            /// Appends the buffers of one row to the lists of every enabled option group. Row order
            /// in the lists follows call order, so rows must be passed from the first row onward.
            /// Selection flags can come from a second row, which defaults to the same row.
            /// </summary>
            public void FillCacheRowByRow(IRowData rowForCaching, IRowData rowWithSelectionDataForCaching = null)
            {
                // When no separate selection row is given, selection flags are read from the row
                // whose needle data is cached.
                if(rowWithSelectionDataForCaching == null)
                {
                    rowWithSelectionDataForCaching = rowForCaching;
                }

                // Each group adds its front and rear buffers together, so paired lists such as
                // ColorFront and ColorRear always have the same count. Equals relies on this when
                // it checks only the first list's count.
                if(PatternElementOptions.IsOptionColor) 
                {
                    rowForCaching.GetOrDefault<INeedleDataBase<Key16>>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] frontColorbuffer);
                    rowForCaching.GetOrDefault<INeedleDataBase<Key16>>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[] rearColorbuffer);

                    ColorFront.Add(frontColorbuffer);
                    ColorRear.Add(rearColorbuffer);
                }

                // Six lists grow together here. Equals checks the count of NeedleActionFront only
                // and then indexes all six with the same row index.
                if(PatternElementOptions.IsOptionNeedleAction)
                {
                    rowForCaching.GetOrDefault<INeedleDataBase<NeedleActionId>>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] frontNeedleActionBuffer);
                    rowForCaching.GetOrDefault<INeedleDataBase<NeedleActionId>>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] rearNeedleActionBuffer);

                    NeedleActionFront.Add(frontNeedleActionBuffer);
                    NeedleActionRear.Add(rearNeedleActionBuffer);

                    rowForCaching.GetOrDefault<INeedleDataBase<JKey16>>(NeedleDataKind.JacquardKey).TryGetInternalBuffer(out JKey16[] jacquardbuffer);
                    Jacquards.Add(jacquardbuffer);

                    rowForCaching.GetOrDefault<INeedleDataBase<KeKey16>>(NeedleDataKind.KeKey).TryGetInternalBuffer(out KeKey16[] knittingElementbuffer);
                    rowForCaching.GetOrDefault<INeedleDataBase<ushort>>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out ushort[] knittingElementOffsetXCache);
                    rowForCaching.GetOrDefault<INeedleDataBase<ushort>>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out ushort[] knittingElementOffsetYCache);

                    KnittingElements.Add(knittingElementbuffer);

                    KnittingElementOffsetX.Add(knittingElementOffsetXCache);
                    KnittingElementOffsetY.Add(knittingElementOffsetYCache);
                }

                if(PatternElementOptions.IsOptionStitchLength)
                {
                    rowForCaching.GetOrDefault<INeedleDataBase<Key16>>(NeedleDataKind.StitchLengthIndexFront).TryGetInternalBuffer(out Key16[] frontStitchLengthbuffer);
                    rowForCaching.GetOrDefault<INeedleDataBase<Key16>>(NeedleDataKind.StitchLengthIndexRear).TryGetInternalBuffer(out Key16[] rearStitchLengthbuffer);

                    StitchLengthFront.Add(frontStitchLengthbuffer);
                    StitchLengthRear.Add(rearStitchLengthbuffer);
                }

                if(PatternElementOptions.IsOptionNotSunken)
                {
                    rowForCaching.GetOrDefault<INeedleDataBase<SystemModificationKind>>(NeedleDataKind.SystemModificationFront).TryGetInternalBuffer(out SystemModificationKind[] frontSystemModificationcache);
                    rowForCaching.GetOrDefault<INeedleDataBase<SystemModificationKind>>(NeedleDataKind.SystemModificationRear).TryGetInternalBuffer(out SystemModificationKind[] rearSystemModificationcache);

                    SystemModificationFront.Add(frontSystemModificationcache);
                    SystemModificationRear.Add(rearSystemModificationcache);
                }

                if(PatternElementOptions.IsOptionShapeForm)
                {
                    rowForCaching.GetOrDefault<INeedleDataBase<FormFlags>>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out FormFlags[] shapeFlagsCache);
                    ShapeFlags.Add(shapeFlagsCache);

                    rowForCaching.GetOrDefault<INeedleDataBase<KeKey16>>(NeedleDataKind.FormModuleKey).TryGetInternalBuffer(out KeKey16[] formModuleKeycache);
                    FormModuleKeys.Add(formModuleKeycache);

                    rowForCaching.GetOrDefault<INeedleDataBase<NeedleTransparency>>(NeedleDataKind.Transparency).TryGetInternalBuffer(out NeedleTransparency[] transparencyCache);
                    Transparency.Add(transparencyCache);
                }

                if(PatternElementOptions.IsOptionStitchLengthSecond)
                {
                    rowForCaching.GetOrDefault<INeedleDataBase<Key16>>(NeedleDataKind.StitchLengthSecondFront).TryGetInternalBuffer(out Key16[] stitchLengthSecondFrontCache);
                    rowForCaching.GetOrDefault<INeedleDataBase<Key16>>(NeedleDataKind.StitchLengthSecondRear).TryGetInternalBuffer(out Key16[] stitchLengthSecondRearCache);

                    StitchLengthSecondFront.Add(stitchLengthSecondFrontCache);
                    StitchLengthSecondRear.Add(stitchLengthSecondRearCache);
                }

                // Selection is cached only for a non-pattern-element search, one bool per stitch
                // of the selection row.
                if(SearchInSelection && !IsPatternElement) // Bei Musterelementen benötigen wir kein Selection Cache
                {
                    rowWithSelectionDataForCaching.GetOrDefault<INeedleDataBase<SelectionKind>>(NeedleDataKind.Selection).TryGetInternalBuffer(out SelectionKind[] frontSelectionBuffer);

                    // The array length follows the selection row, which can differ from the row
                    // whose needle data was cached when a separate selection row is passed.
                    var boolSelectionBuffer = new bool[frontSelectionBuffer.Length];

                    for(var i = 0; i < frontSelectionBuffer.Length; i++)
                    {
                        boolSelectionBuffer[i] = SelectionChecker.IsSelected(frontSelectionBuffer[i]);
                    }

                    Selections.Add(boolSelectionBuffer);
                }
            }

            /// <summary>
            /// Returns true when row yInPe of this cache matches the stitches xPos to
            /// xPos+testLength-1 of the same row in stateCache, for every enabled option group. It
            /// stops at the first group that fails. A missing row in stateCache gives false. If no
            /// option is enabled and SearchInSelection is off, the result is always true.
            /// </summary>
            public bool Equals(NeedleDataCache stateCache, int yInPe, int xPos, int testLength)
            {
                if(PatternElementOptions.IsOptionColor)
                {
                    // Farben             
                    if(stateCache.ColorFront.Count <= yInPe)
                    {
                        return false;
                    }

                    // Skip and Take clip at the row end. With a row of 10 stitches, xPos 7 and
                    // testLength 4, the slice has only 3 elements, so it cannot equal a search row
                    // of 4. An xPos past the row end gives an empty slice.
                    var frontColorBuffer       = stateCache.ColorFront[yInPe].Skip(xPos).Take(testLength).ToArray();    
                    var rearColorBuffer        = stateCache.ColorRear[yInPe].Skip(xPos).Take(testLength).ToArray();

                    // ToList copies the stored row, so the wildcard substitution below changes
                    // only this comparison and leaves the cached buffer intact for later window
                    // positions.
                    var frontColorBufferMine   = ColorFront[yInPe].ToList();        
                    var rearColorBufferMine    = ColorRear[yInPe].ToList();

                    // Ist Suchmuster ein Musterelemnt, dann Farben bei 0 ignorieren                            
                    if(IsPatternElement) 
                    {
                        // Iterates over the search row's length but indexes the searched slice. If
                        // the slice is shorter, the loop stops at its end and SequenceEqual rejects
                        // the match.
                        for(var i = 0; i < frontColorBufferMine.Count && i < frontColorBuffer.Length && i < rearColorBuffer.Length; i++)
                        {
                            // Example: search front colors [0, 5] against a slice [3, 5]. Index 0
                            // takes 3 from the slice, giving [3, 5], which matches. For a
                            // non-pattern-element search, 0 is compared as a real value.
                            if(frontColorBufferMine[i].Key == 0) // 0 ist gleich überspringen, da das ein Musterelement mit vermutlich gleichen Maschenwerten ist
                            {
                                frontColorBufferMine[i] = frontColorBuffer[i];
                            }

                            if(rearColorBufferMine[i].Key == 0) // 0 ist gleich überspringen, da das ein Musterelement mit vermutlich gleichen Maschenwerten ist
                            {
                                rearColorBufferMine[i] = rearColorBuffer[i];
                            }
                        }
                    }

                    // Both sides must match element by element, and both must have the same
                    // length.
                    if(!frontColorBuffer.SequenceEqual(frontColorBufferMine) || !rearColorBuffer.SequenceEqual(rearColorBufferMine))
                    {
                        return false;
                    }
                }

                if(PatternElementOptions.IsOptionNeedleAction)
                {
                    // Nadelaktionen             
                    if(stateCache.NeedleActionFront.Count <= yInPe)
                    {
                        return false;
                    }

                    var frontNeedleActionBuffer      = stateCache.NeedleActionFront[yInPe].Skip(xPos).Take(testLength).ToArray();
                    var rearNeedleActionBuffer       = stateCache.NeedleActionRear[yInPe].Skip(xPos).Take(testLength).ToArray();
                    var frontJacquardBuffer          = stateCache.Jacquards[yInPe].Skip(xPos).Take(testLength).ToArray();
                    var frontKnittingElementBuffer   = stateCache.KnittingElements[yInPe].Skip(xPos).Take(testLength).ToArray();
                    var frontKnittingOffsetXBuffer   = stateCache.KnittingElementOffsetX[yInPe].Skip(xPos).Take(testLength).ToArray();
                    var frontKnittingOffsetYBuffer   = stateCache.KnittingElementOffsetY[yInPe].Skip(xPos).Take(testLength).ToArray();

                    // Only the needle actions and the two offset rows are copied, because only
                    // these are rewritten by the wildcard loop. Jacquard and knitting element rows
                    // are compared unchanged.
                    var frontNeedleActionBufferMine  = NeedleActionFront[yInPe].ToList();
                    var rearNeedleActionBufferMine   = NeedleActionRear[yInPe].ToList();
                    var knittingElementOffsetXMine   = KnittingElementOffsetX[yInPe].ToList();
                    var knittingElementOffsetYMine   = KnittingElementOffsetY[yInPe].ToList();

                    // Ist Suchmuster ein Musterelemnt, dann Nadelaktionen bei NeedleAction (0) ignorieren                          
                    if(IsPatternElement) 
                    {
                        // The loop is bounded by the search row and both action slices. If the
                        // search row is longer than a slice, the loop stops early and the
                        // SequenceEqual below rejects the lengths.
                        for(var i = 0; i < frontNeedleActionBufferMine.Count && i < frontNeedleActionBuffer.Length && i < rearNeedleActionBuffer.Length; i++)
                        {
                            // A needle action of 0 in the search row accepts the action found at
                            // that stitch.
                            if((byte)frontNeedleActionBufferMine[i] == 0) // 0 ist gleich überspringen, da das ein Musterelement mit vermutlich gleichen Maschenwerten ist
                            {
                                frontNeedleActionBufferMine[i] = frontNeedleActionBuffer[i];

                                // For a wildcard action, a zero offset in the search row also
                                // becomes the searched stitch's offset, so the offset comparison
                                // below cannot fail at that stitch. Non-zero offsets are still
                                // compared.
                                if(knittingElementOffsetXMine[i] == 0)
                                {
                                    knittingElementOffsetXMine[i] = frontKnittingOffsetXBuffer[i];
                                }

                                if(knittingElementOffsetYMine[i] == 0)
                                {
                                    knittingElementOffsetYMine[i] = frontKnittingOffsetYBuffer[i];
                                }
                            }

                            // The rear wildcard fills the offsets from the same offset slices as
                            // the front branch. If front and rear are both 0, the second pass
                            // finds the offsets already replaced unless the searched offset was 0.
                            if((byte)rearNeedleActionBufferMine[i] == 0) // 0 ist gleich überspringen, da das ein Musterelement mit vermutlich gleichen Maschenwerten ist
                            {
                                rearNeedleActionBufferMine[i] = rearNeedleActionBuffer[i];

                                if(knittingElementOffsetXMine[i] == 0)
                                {
                                    knittingElementOffsetXMine[i] = frontKnittingOffsetXBuffer[i];
                                }

                                if(knittingElementOffsetYMine[i] == 0)
                                {
                                    knittingElementOffsetYMine[i] = frontKnittingOffsetYBuffer[i];
                                }
                            }
                        }
                    }

                    // Jacquard keys and knitting element keys have no wildcard and must match
                    // exactly, even for a pattern element search.
                    if(!frontNeedleActionBuffer.SequenceEqual(frontNeedleActionBufferMine) ||
                       !rearNeedleActionBuffer.SequenceEqual(rearNeedleActionBufferMine) ||
                       !frontJacquardBuffer.SequenceEqual(Jacquards[yInPe]) ||
                       !frontKnittingElementBuffer.SequenceEqual(KnittingElements[yInPe]) ||
                       !frontKnittingOffsetXBuffer.SequenceEqual(knittingElementOffsetXMine) ||
                       !frontKnittingOffsetYBuffer.SequenceEqual(knittingElementOffsetYMine))
                    {
                        return false;
                    }
                }

                // Stitch lengths are compared without any wildcard handling, so a 0 in the search
                // row must also be 0 at the searched stitch.
                if(PatternElementOptions.IsOptionStitchLength)
                {
                    // Maschenlänge             
                    if(stateCache.StitchLengthFront.Count <= yInPe)
                    {
                        return false;
                    }

                    var frontStitchLengthBuffer = stateCache.StitchLengthFront[yInPe].Skip(xPos).Take(testLength).ToArray();
                    var rearStitchLengthBuffer  = stateCache.StitchLengthRear[yInPe].Skip(xPos).Take(testLength).ToArray();

                    if(!frontStitchLengthBuffer.SequenceEqual(StitchLengthFront[yInPe]) || !rearStitchLengthBuffer.SequenceEqual(StitchLengthRear[yInPe]))
                    {
                        return false;
                    }
                }

                // ShapeFlags, FormModuleKeys and Transparency are filled together, so the count
                // check on ShapeFlags covers all three lists.
                if(PatternElementOptions.IsOptionShapeForm)
                {      
                    // Formteileinstellungen
                    if(stateCache.ShapeFlags.Count <= yInPe)
                    {
                        return false;
                    }

                    var shapeFlagsBuffer        = stateCache.ShapeFlags[yInPe].Skip(xPos).Take(testLength).ToArray();       
                    var formModuleKeyBuffer     = stateCache.FormModuleKeys[yInPe].Skip(xPos).Take(testLength).ToArray();   
                    var transparencyBuffer      = stateCache.Transparency[yInPe].Skip(xPos).Take(testLength).ToArray();     

                    if(!shapeFlagsBuffer.SequenceEqual(ShapeFlags[yInPe]) ||
                       !formModuleKeyBuffer.SequenceEqual(FormModuleKeys[yInPe]) ||      
                       !transparencyBuffer.SequenceEqual(Transparency[yInPe]))
                    {
                        return false;
                    }
                }

                // Same check as the first stitch length group, but on the second stitch length
                // buffers. These buffers are filled only when IsOptionStitchLengthSecond is set.
                if(PatternElementOptions.IsOptionStitchLengthSecond)
                {
                    // Maschenlänge             
                    if(stateCache.StitchLengthSecondFront.Count <= yInPe)
                    {
                        return false;
                    }

                    var stitchLengthSecondFrontBuffer = stateCache.StitchLengthSecondFront[yInPe].Skip(xPos).Take(testLength).ToArray();
                    var stitchLengthSecondRearBuffer  = stateCache.StitchLengthSecondRear[yInPe].Skip(xPos).Take(testLength).ToArray();

                    if(!stitchLengthSecondFrontBuffer.SequenceEqual(StitchLengthSecondFront[yInPe]) || !stitchLengthSecondRearBuffer.SequenceEqual(StitchLengthSecondRear[yInPe]))
                    {
                        return false;
                    }
                }

                // System modifications are compared strictly, front and rear. The group runs last
                // among the option groups, although FillCacheRowByRow fills it before the shape
                // form group, and the order has no effect on the result.
                if(PatternElementOptions.IsOptionNotSunken)
                {
                    // Systemmodifikationen             
                    if(stateCache.SystemModificationFront.Count <= yInPe)
                    {
                        return false;
                    }

                    var systemModificationFrontBuffer   = stateCache.SystemModificationFront[yInPe].Skip(xPos).Take(testLength).ToArray();
                    var systemModificationRearBuffer    = stateCache.SystemModificationRear[yInPe].Skip(xPos).Take(testLength).ToArray();

                    if(!systemModificationFrontBuffer.SequenceEqual(SystemModificationFront[yInPe]) || !systemModificationRearBuffer.SequenceEqual(SystemModificationRear[yInPe]))
                    {
                        return false;
                    }
                }

                // Selections of stateCache are indexed without a count check. They exist only if
                // stateCache was filled with SearchInSelection set and IsPatternElement unset.
                if(SearchInSelection)
                {
                    var selectionRowBuffer = stateCache.Selections[yInPe].Skip(xPos).Take(testLength).ToArray();

                    // Every stitch in the window must be selected. If the row ends before
                    // testLength, the window does not match.
                    for(var i = 0; i < testLength; i++)
                    {
                        if(i >= selectionRowBuffer.Length || !selectionRowBuffer[i])
                        {
                            return false;
                        }
                    }
                }

                // Reached only when every enabled group matched and, during a selection search,
                // every stitch in the window is selected.
                return true;
            }
        }
    }
}
