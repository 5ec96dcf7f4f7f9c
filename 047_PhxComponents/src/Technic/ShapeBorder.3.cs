/*
 * Resolves the shaping (narrowing and widening) data of knitting-pattern rows into concrete
 * values. GetNarrowingWideningAttribs turns each form tile into a KAFormModAttrib that holds a
 * single sub-attribute, copying the tile's side, module kind, cover width and keys.
 * ReplaceAutomaticDataToValues walks nested groups of such attributes and replaces Automatic
 * stepping-direction and overlap-width fields in needle form flags with explicit values. It
 * derives those values from entry direction, border docking and a racking step that counts down
 * across sub-attributes. CheckFormDataFromDefaultRows goes through the work row list and, for rows
 * with both turn-down and turn-up expand flags, copies stitch columns and a layer from the nearest
 * suitable earlier row. Both instance methods read _srcState.IsStateKw and modify rows and
 * attributes in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic
{
    internal partial class ShapeBorder : IShapeBorder
    {
        /// <summary>
        /// Works on the nested lists in place: the ref list itself is never reassigned, but
        /// attributes may get a new EntryDirection and racking steps through SetRackingStep. When
        /// isExpanding is false the sub-module type is forced to 0 before the racking factor is
        /// looked up. The method returns true whatever it finds.
        /// </summary>
        public bool ReplaceAutomaticDataToValues(ref List<List<List<KAFormModAttrib>>> formModulRowList, bool isExpanding)
        {
            // Each outer entry is one group of attribute lists, and each group is handled on its
            // own with a fresh isBefore.
            foreach (List<List<KAFormModAttrib>> kaFormModRowLists in formModulRowList)
            {
                bool isBefore = false;
                foreach (List<KAFormModAttrib> listKAFormMod in kaFormModRowLists)
                {
                    // A null entry is a placeholder. It holds no attributes, so it is skipped, but
                    // it still marks the following lists in the group as coming after it.
                    if (listKAFormMod == null)
                    {
                        isBefore = true;
                        continue;
                    }

                    // Set as soon as any sub-attribute of this list is visited, even if none of
                    // its flags end up changed.
                    bool isNeedleFlagsChanged = false;
                    var row = listKAFormMod.FirstOrDefault()?.IRow;
                    // Once one non-null list has been processed, isBefore is set, so only the
                    // first processed list can target NarrowingWideningModAttribBehind.
                    // other version: NeedleDataKind narrowingWideningModAttib = isBefore ? NeedleDataKind.NarrowingWideningModAttribBefore : NeedleDataKind.NarrowingWideningModAttribBehind;


                    INeedleDataBaseRw<FormFlags> needleFlagsOfSubShape = null; // other version: row?.GetOrDefault<INeedleDataBase<FormFlags>>( narrowingWideningModAttib ).GetWriteable();

                    // Each attribute is resolved on its own, but all attributes of one list share
                    // the same needle flag buffer.
                    foreach (KAFormModAttrib kaFormMod in listKAFormMod)
                    {
                        // Without a flag buffer there is nothing to read or write, so the
                        // attribute is left exactly as it came in.
                        if (needleFlagsOfSubShape == null)
                        {
                            continue;
                        }

                        // The racking step comes from the border opposite the entry side. For
                        // example, EntryDirection ToRight with BorderRackStepLeft 4 and
                        // BorderRackStepRight 2 starts at 4.
                        int rackingStepCurrent = ShapeEntryDirection.ToRight == kaFormMod.EntryDirection ? kaFormMod.BorderRackStepLeft : kaFormMod.BorderRackStepRight;

                        // The sub-module type of the first sub-attribute stands for the whole
                        // attribute when the racking factor is chosen. An attribute with no
                        // sub-attributes keeps 0.
                        ModuleSubTypes subModuleType = 0;
                        if (0 < kaFormMod.ListModSubAttribs.Count)
                        {
                            subModuleType = kaFormMod.ListModSubAttribs[0].FormModKeySubKind;
                        }

                        // When the shape is not expanding, the factor is always looked up for
                        // sub-module type 0, whatever the sub-attributes say.
                        if (!isExpanding)
                        {
                            subModuleType = 0;
                        }

                        // Integer division truncates. For example, a racking step of 5 with a
                        // factor of 2 becomes 2, and with a factor of 1 it stays 5.
                        int theFactCoef = GetTheFactor(subModuleType, _knittingTechnology);
                        rackingStepCurrent /= theFactCoef;

                        bool isSteepChanged = false;
                        // The loop runs from the last sub-attribute down to index 0, and the
                        // racking step drops by one on each pass. Only index 0 uses what is left:
                        // with 3 sub-attributes and a start of 5, i=2 leaves 4, i=1 leaves 3, and
                        // i=0 receives 3.
                        int n = kaFormMod.ListModSubAttribs.Count - 1;
                        for (int i = n; 0 <= i; i--)
                        {
                            // This marks the list as touched before any flag is checked, so
                            // write-back eligibility does not depend on whether a value was
                            // Automatic.
                            isNeedleFlagsChanged = true;

                            // All flag reads and writes for a sub-attribute go through its
                            // ColumnMark index into the shared buffer. FormFlagsEncoder reads and
                            // sets the separate direction and overlap-width fields packed into one
                            // FormFlags value.
                            if ((true /* other version: (ModuleTypes)ModuleTypes.NarrowingLeftOnly != kaFormMod.ListModSubAttribs[i].FormModKeyKind */ && true /* other version: (ModuleTypes)ModuleTypes.NarrowingRightOnly != kaFormMod.ListModSubAttribs[i].FormModKeyKind */) ||
                                (ShapeSteppingDirection.Automatic ==  FormFlagsEncoder.GetNarrowingSteppingDirection(needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark]) ||
                                 ShapeOverlapWidthNarrowing.Automatic == FormFlagsEncoder.GetNarrowingOverlapWidth(needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark])))
                            {
                                if ((true /* other version: (ModuleTypes)ModuleTypes.WideningLeftOnly != kaFormMod.ListModSubAttribs[i].FormModKeyKind */ && true /* other version: (ModuleTypes)ModuleTypes.WideningRightOnly != kaFormMod.ListModSubAttribs[i].FormModKeyKind */) ||
                                    (ShapeSteppingDirection.Automatic == FormFlagsEncoder.GetWideningSteppingDirection(needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark]) ||
                                     ShapeOverlapWidthWidening.Automatic == FormFlagsEncoder.GetWideningOverlapWidth(needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark])))
                                {
                                    if (false /* other version: (ModuleTypes)ModuleTypes.NarrowingLeftOnly == kaFormMod.ListModSubAttribs[i].FormModKeyKind */ && (ShapeSteppingDirection.Automatic == FormFlagsEncoder.GetNarrowingSteppingDirection(needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark])))
                                    {
                                        // ほつれにより両端に付加されている目は、ここで入力方向を決定する
                                        if (ShapeEntryDirection.ToRight == kaFormMod.EntryDirection)
                                        {
                                            needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark] = (FormFlags)FormFlagsEncoder.SetNarrowingSteppingDirection( needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark], ShapeSteppingDirection.ToRight);
                                            isSteepChanged = true;
                                        }
                                        else
                                        {
                                            needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark] = (FormFlags)FormFlagsEncoder.SetNarrowingSteppingDirection( needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark], ShapeSteppingDirection.ToLeft);
                                        }
                                    }
                                    else if (false /* other version: (ModuleTypes)ModuleTypes.WideningLeftOnly == kaFormMod.ListModSubAttribs[i].FormModKeyKind */ && (ShapeSteppingDirection.Automatic == FormFlagsEncoder.GetNarrowingSteppingDirection(needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark])))
                                    {
                                        // ほつれにより両端に付加されている目は、ここで入力方向を決定する
                                        if (ShapeEntryDirection.ToRight == kaFormMod.EntryDirection)
                                        {
                                            needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark] = (FormFlags)FormFlagsEncoder.SetWideningSteppingDirection( needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark], ShapeSteppingDirection.ToLeft);
                                        }
                                        else
                                        {
                                            needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark] = (FormFlags)FormFlagsEncoder.SetWideningSteppingDirection( needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark], ShapeSteppingDirection.ToRight);
                                            isSteepChanged  = true;
                                        }
                                    }
                                    else
                                    {
                                        // ModuleTypes.Undefined is handled like a right-only narrowing.
                                        // Any other kind that reaches this point takes the
                                        // widening path below.
                                        if (false /* other version: (ModuleTypes)ModuleTypes.NarrowingRightOnly == kaFormMod.ListModSubAttribs[i].FormModKeyKind */ || kaFormMod.ListModSubAttribs[i].FormModKeyKind == (ModuleTypes)ModuleTypes.Undefined)
                                        {
                                            // Only an Automatic narrowing stepping direction is
                                            // replaced here; a direction that was set explicitly
                                            // is kept.
                                            if (ShapeSteppingDirection.Automatic == FormFlagsEncoder.GetNarrowingSteppingDirection(needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark]))
                                            {
                                                // ほつれにより両端に付加されている目は、ここで入力方向を決定する
                                                if (ShapeEntryDirection.ToRight == kaFormMod.EntryDirection)
                                                {
                                                    if (RowColDataCache.IsShapeBorderFlagDockingLeft( kaFormMod.BorderFormFlagsLeft))
                                                    {
                                                        // Changing EntryDirection here also affects the
                                                        // sub-attributes with lower indices that are still
                                                        // to come in this loop. Those then take the
                                                        // left-entry branch below, which checks right
                                                        // docking instead.
                                                        kaFormMod.EntryDirection = ShapeEntryDirection.ToLeft;
                                                        needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark] = (FormFlags)FormFlagsEncoder.SetNarrowingSteppingDirection( needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark], ShapeSteppingDirection.ToLeft);
                                                    }
                                                    else
                                                    {
                                                        needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark] = (FormFlags)FormFlagsEncoder.SetNarrowingSteppingDirection( needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark], ShapeSteppingDirection.ToRight);
                                                        isSteepChanged = true;
                                                    }
                                                }
                                                else if (RowColDataCache.IsShapeBorderFlagDockingRight(kaFormMod.BorderFormFlagsRight))
                                                {
                                                    kaFormMod.EntryDirection = ShapeEntryDirection.ToRight;
                                                    needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark] =  (FormFlags)FormFlagsEncoder.SetNarrowingSteppingDirection( needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark], ShapeSteppingDirection.ToRight); 
                                                    isSteepChanged  = true;
                                                }
                                                else
                                                {
                                                    needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark] = (FormFlags)FormFlagsEncoder.SetNarrowingSteppingDirection(needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark], ShapeSteppingDirection.ToLeft);
                                                }
                                            }

                                            // The overlap width is filled only when it is still
                                            // Automatic, so a width that was set explicitly is
                                            // kept and no racking step is recorded for it.
                                            if (ShapeOverlapWidthNarrowing.Automatic == FormFlagsEncoder.GetNarrowingOverlapWidth(needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark]))
                                            {
                                                // The first-column sub-attribute takes the remaining
                                                // racking step; every other index gets a fixed width
                                                // of One.
                                                if (0 == i)
                                                {
                                                    // A narrowing overlap width must lie in 0..15. A
                                                    // value outside that range becomes 0. For example, a
                                                    // start of 2 with 4 sub-attributes reaches -1 at i=0
                                                    // and is reset to 0.
                                                    if (rackingStepCurrent < 0 || rackingStepCurrent > 15)
                                                    {
                                                        rackingStepCurrent = 0;
                                                    }

                                                    // ここでは、先頭列の目は、ほつれによる、重なり幅調整が必要
                                                    needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark] = (FormFlags)FormFlagsEncoder.SetNarrowingOverlapWidth(needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark], (ShapeOverlapWidthNarrowing)rackingStepCurrent);
                                                    // The same value is stored on the attribute as the
                                                    // racking step, so the flag's overlap width and the
                                                    // attribute's racking agree.
                                                    kaFormMod.SetRackingStep(i, rackingStepCurrent);
                                                }
                                                else
                                                {
                                                    needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark] = (FormFlags)FormFlagsEncoder.SetNarrowingOverlapWidth( needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark], ShapeOverlapWidthNarrowing.One);
                                                    // Non-first columns always rack by exactly 1, in
                                                    // step with their overlap width of One.
                                                    kaFormMod.SetRackingStep(i, 1);
                                                }
                                            }

                                            // The decrement happens for every sub-attribute on the
                                            // narrowing path, even when the overlap width was not
                                            // Automatic. The count at index 0 therefore depends
                                            // only on how many sub-attributes there are.
                                            rackingStepCurrent--;
                                        }
                                        else
                                        {
                                            // Widening mirrors narrowing, but the stepping
                                            // direction is reversed. Entering to the right with a
                                            // docked left border sets ToRight stepping, and
                                            // entering to the right without docking sets ToLeft.
                                            if (ShapeSteppingDirection.Automatic == FormFlagsEncoder.GetWideningSteppingDirection(needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark]))
                                            {
                                                // ほつれにより両端に付加されている目は、ここで入力方向を決定する
                                                if (ShapeEntryDirection.ToRight == kaFormMod.EntryDirection)
                                                {
                                                    // As on the narrowing path, flipping EntryDirection
                                                    // here changes which branch the later, lower-index
                                                    // sub-attributes of this attribute take.
                                                    if (RowColDataCache.IsShapeBorderFlagDockingLeft( kaFormMod.BorderFormFlagsLeft))
                                                    {
                                                        kaFormMod.EntryDirection = ShapeEntryDirection.ToLeft;
                                                        needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark] = (FormFlags)FormFlagsEncoder.SetWideningSteppingDirection( needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark], ShapeSteppingDirection.ToRight);
                                                        isSteepChanged = true;
                                                    }
                                                    else
                                                    {
                                                        needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark] = (FormFlags)FormFlagsEncoder.SetWideningSteppingDirection( needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark], ShapeSteppingDirection.ToLeft);
                                                    }
                                                }
                                                else if (RowColDataCache.IsShapeBorderFlagDockingRight( kaFormMod.BorderFormFlagsRight))
                                                {
                                                    kaFormMod.EntryDirection = ShapeEntryDirection.ToRight;
                                                    needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark] = (FormFlags)FormFlagsEncoder.SetWideningSteppingDirection( needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark], ShapeSteppingDirection.ToLeft);
                                                }
                                                else
                                                {
                                                    needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark] = (FormFlags)FormFlagsEncoder.SetWideningSteppingDirection( needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark], ShapeSteppingDirection.ToRight);
                                                    isSteepChanged  = true;
                                                }
                                            }

                                            // Only an Automatic widening overlap width is
                                            // replaced; the first column takes the remaining
                                            // racking step and the others get One.
                                            if (ShapeOverlapWidthWidening.Automatic == FormFlagsEncoder.GetWideningOverlapWidth(needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark]))
                                            {
                                                if (0 == i)
                                                {
                                                    // The valid widening overlap range is narrower,
                                                    // 0..3. For example, a remaining step of 5 is out of
                                                    // range and becomes 0.
                                                    if (rackingStepCurrent < 0 || rackingStepCurrent > 3)
                                                    {
                                                        rackingStepCurrent = 0;
                                                    }

                                                    // ここでは、先頭列の目は、ほつれによる、重なり幅調整が必要
                                                    needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark] = (FormFlags)FormFlagsEncoder.SetWideningOverlapWidth(needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark], (ShapeOverlapWidthWidening)rackingStepCurrent);
                                                    kaFormMod.SetRackingStep(i, rackingStepCurrent);
                                                }
                                                else
                                                {
                                                    needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark] = (FormFlags)FormFlagsEncoder.SetWideningOverlapWidth( needleFlagsOfSubShape[kaFormMod.ListModSubAttribs[i].ColumnMark], ShapeOverlapWidthWidening.One);
                                                    kaFormMod.SetRackingStep(i, 1);
                                                }
                                            }

                                            // The widening path counts down the same way as the
                                            // narrowing path, so both paths share one countdown
                                            // across the attribute's sub-attributes.
                                            rackingStepCurrent--;
                                        }
                                    }
                                }
                            }
                        }

                        // This is written once for each attribute after all its sub-attributes are
                        // done. It is ToBoth if any branch set isSteepChanged, and ToRight
                        // otherwise. The value taken from the search data is replaced.
                        // other version: kaFormMod.ShapeStepDirection = isSteepChanged ? ShapeSteppingDirection.ToBoth : ShapeSteppingDirection.ToRight;
                    }

                    if (isNeedleFlagsChanged)
                    {
                        // Write-back happens only when at least one sub-attribute was seen, so
                        // rows with only empty attribute lists are left untouched.
                        // other version: row?.Set(narrowingWideningModAttib, needleFlagsOfSubShape);
                    }

                    isBefore = true;

                    // When the source state is not Kw, processing stops after the first non-null
                    // list of each group, and later lists in that group are not visited.
                    if ( _srcState.IsStateKw == false )
                    {
                        break;
                    }
                }
            }
            // The result does not report whether anything changed.
            return true;
        }

        // ほつれにより、行の既定値にセットされたデータを、フォームの情報に合わせ直す「コードは、参考ソース、とする」
        // 左右とも、短TurnDown/短TurnUp、ほつれの場合のシェイプ補正(重なり幅補正)をする必要あり
        private bool CheckFormDataFromDefaultRows()
        {
            // Outside Kw state the method returns false and no row is touched; in every other case
            // it returns true.
            if (_srcState.IsStateKw == false)
            {
                return false;
            }

            // The loop iterates over a copied array, so changes to aListWorkUidRow made during the
            // loop do not break the enumeration.
            foreach (var aWorkRowbase in aListWorkUidRow.ToArray())
            {
                // Rows whose UID the cache rejects are skipped.
                if (_rowColDataCache.IsRowUidValid(aWorkRowbase.RowId))
                {
                    // The key is looked up by visual row number. Rows whose key matches
                    // KeKey16.Empty.Key are left alone.
                    Key16 key = _rowColDataCache.GetCAFromRow((uint)aWorkRowbase.VisualRowNumber);
                    if (KeKey16.Empty.Key != key.Key)
                    {
                        // Every occurrence of the row's expand flags is scanned, and each side's
                        // turn-down or turn-up bit is collected into its own boolean.
                        var expandFlag = aWorkRowbase.GetOrDefault<INeedleDataExpandFlag>(NeedleDataKind.ExpandFlags).GetWriteable();
                        bool rightTurnDown = false, rightTurnUp = false, leftTurnDown = false, leftTurnUp = false;
                        foreach (ExpandFlags exp in expandFlag.Occurrences)
                        {
                            if (false /* other version: 0 != ((ushort)exp & (ushort)ExpandFlags.RightTurnDownFlag) */)
                            {
                                rightTurnDown = true;
                            }

                            if (false /* other version: 0 != ((ushort)exp & (ushort)ExpandFlags.RightTurnUpFlag) */)
                            {
                                rightTurnUp = true;
                            }

                            if (false /* other version: 0 != ((ushort)exp & (ushort)ExpandFlags.LeftTurnDownFlag) */)
                            {
                                leftTurnDown = true;
                            }

                            if (false /* other version: 0 != ((ushort)exp & (ushort)ExpandFlags.LeftTurnUpFlag) */)
                            {
                                leftTurnUp = true;
                            }
                        }

                        if (rightTurnDown || rightTurnUp || leftTurnDown || leftTurnUp)
                        {
                            // A correction needs both a turn-down and a turn-up, on either side.
                            // For example, a right turn-down with a left turn-up qualifies, but
                            // two turn-downs alone do not.
                            if ((rightTurnDown | leftTurnDown) && (rightTurnUp | leftTurnUp))
                            {
                                IRowData scanRwPrevKnitp = aWorkRowbase;
                                KwLayer layerPrev = NoLayer;
                                // This walks back from the work row to the nearest earlier row
                                // whose layer byte is 0. If no such row exists, the walk ends with
                                // scanRwPrevKnitp null.
                                while (scanRwPrevKnitp != null)
                                {
                                    scanRwPrevKnitp = _srcState.GetPreviousRow(scanRwPrevKnitp);
                                    if (scanRwPrevKnitp != null)
                                    {
                                        layerPrev = _rowColDataCache.GetRowLayer(scanRwPrevKnitp);
                                    }

                                    // A null previous row leaves layerPrev at the last layer read.
                                    // The loop then ends because the row is null, not because of
                                    // this test.
                                    if (0 == (byte)layerPrev)
                                    {
                                        break;
                                    }
                                }

                                IRowData scanRwPrevLrtr = aWorkRowbase;
                                KwLayer layerPrev1 = NoLayer;
                                // This is a second, separate walk back, to the nearest earlier row
                                // in KwLayer.L1.
                                while (scanRwPrevLrtr != null)
                                {
                                    scanRwPrevLrtr = _srcState.GetPreviousRow(scanRwPrevLrtr);
                                    if (scanRwPrevLrtr != null)
                                    {
                                        layerPrev1 = _rowColDataCache.GetRowLayer(scanRwPrevLrtr);
                                    }

                                    if (KwLayer.L1 == layerPrev1)
                                    {
                                        break;
                                    }
                                }

                                if (scanRwPrevKnitp != null || scanRwPrevLrtr != null)
                                {
                                    if (0 == (byte)layerPrev || KwLayer.L1 == layerPrev1)
                                    {
                                        // Both walks must have found a row before anything is
                                        // copied.
                                        if ((0 == (byte)layerPrev && scanRwPrevKnitp != null && KwLayer.L1 == layerPrev1 && scanRwPrevLrtr != null))
                                        {
                                            KwLayer layer;
                                            IRowData rw;
                                            // The nearer of the two earlier rows, the one with the
                                            // higher RowIndex, supplies the stitch pattern and the
                                            // layer. For example, a layer-0 row at index 10 and an
                                            // L1 row at 12 give the L1 row; an equal index gives
                                            // the layer-0 row and L0.
                                            if (scanRwPrevKnitp.RowIndex < scanRwPrevLrtr.RowIndex)
                                            {
                                                rw = scanRwPrevLrtr;
                                                layer = KwLayer.L1;
                                            }
                                            else
                                            {
                                                rw = scanRwPrevKnitp;
                                                layer = KwLayer.L0;
                                            }

                                            NeedleActionId[] refractNeddleActionFront;
                                            // The chosen row's front needle actions are only read,
                                            // and they act as the reference for each column.
                                            rw.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out refractNeddleActionFront);

                                            // Each buffer opened with OpenDirectData is closed
                                            // further down with a flag telling whether it was
                                            // changed.
                                            var nagNeddleActionFront = aWorkRowbase.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                                            NeedleActionId[] nagNeddleActionFrontBuffer = nagNeddleActionFront.OpenDirectData();

                                            var nagNeddleActionRear = aWorkRowbase.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                                            NeedleActionId[] nagNeddleActionRearBuffer = nagNeddleActionRear.OpenDirectData();

                                            var nagSrcRowBufferWrt = aWorkRowbase.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetWriteable();
                                            uint[] nagSrcRowBuffer = nagSrcRowBufferWrt.OpenDirectData();

                                            var nagSrcNeedleBufferWrt = aWorkRowbase.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).GetWriteable();
                                            ushort[] nagSrcNeedleBuffer = nagSrcNeedleBufferWrt.OpenDirectData();

                                            var nagLayerBufferWrt = aWorkRowbase.GetOrDefault<INeedleDataRowLayer>(NeedleDataKind.RowLayer).GetWriteable();
                                            KwLayer[] nagLayerBuffer = nagLayerBufferWrt.OpenDirectData();

                                            var nagFormPieceSeparationFlagsWrt = aWorkRowbase.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation).GetWriteable();
                                            FormPieceSeparationFlags[] nagFormPieceSeparationFlags = nagFormPieceSeparationFlagsWrt.OpenDirectData();

                                            // The front buffer's length gives the column count,
                                            // and the reference and every other buffer are indexed
                                            // with the same column.
                                            int cntColumns = nagNeddleActionFront.Length;
                                            bool isChngNeddleFront = false;
                                            bool isChngNeddleRear = false;
                                            bool isChngSrcCmb = false;
                                            bool isChngLayer = false;
                                            bool isPieceChanged = false;
                                            // These hold piece-separation numbers taken off an
                                            // overwritten column until they can be moved onto a
                                            // later column that does not stitch.
                                            byte kwPieceCount = 0;
                                            byte multiPieceCount = 0;
                                            for (int i = 0; i < cntColumns; i++)
                                            {
                                                // A column where the reference stitches but the work
                                                // row does not is turned into a stitch on the front,
                                                // and on the rear if that is not a stitch already.
                                                if (refractNeddleActionFront[i] == NeedleActionId.Stitch && (NeedleActionId)NeedleActionId.Stitch != nagNeddleActionFrontBuffer[i])
                                                {
                                                    nagNeddleActionFrontBuffer[i] = NeedleActionId.Stitch;
                                                    isChngNeddleFront = true;
                                                    if ((NeedleActionId)NeedleActionId.Stitch != nagNeddleActionRearBuffer[i])
                                                    {
                                                        nagNeddleActionRearBuffer[i] = NeedleActionId.Stitch;
                                                        isChngNeddleRear = true;
                                                    }

                                                    // MaxValue in the source row and source needle marks
                                                    // the column as having no source after the
                                                    // overwrite.
                                                    nagSrcRowBuffer[i] = uint.MaxValue;
                                                    nagSrcNeedleBuffer[i] = ushort.MaxValue;
                                                    isChngSrcCmb = true;
                                                    // The column's separation flags are cleared and
                                                    // their numbers kept for the next non-stitching
                                                    // column.
                                                    if (0 != (byte)nagFormPieceSeparationFlags[i])
                                                    {
                                                        kwPieceCount = FormPieceSeparationFlagsEncoder.GetKwFormPieceSeparationNumber(nagFormPieceSeparationFlags[i]);
                                                        multiPieceCount = FormPieceSeparationFlagsEncoder.GetMultiPieceSeparationNumber(nagFormPieceSeparationFlags[i]);
                                                        nagFormPieceSeparationFlags[i] = 0;
                                                        isPieceChanged = true;
                                                    }
                                                }

                                                // The held numbers go to the first later column
                                                // where neither row stitches. They are then reset,
                                                // so only that one column receives them. For
                                                // example, column 5 overwritten with kw number 1
                                                // passes that 1 to column 6 if neither row stitches
                                                // there.
                                                if (NeedleActionId.Stitch != refractNeddleActionFront[i] && (NeedleActionId)NeedleActionId.Stitch != nagNeddleActionFrontBuffer[i])
                                                {
                                                    if (0 != kwPieceCount || 0 != multiPieceCount)
                                                    {
                                                        // ★_本来なら、論理和を取るべきだが、意味付けが拡張されているため、実施ケースもないと諦めている
                                                        FormPieceSeparationFlagsEncoder.AddKwFormPieceSeparationNumber(ref nagFormPieceSeparationFlags[i], kwPieceCount);
                                                        FormPieceSeparationFlagsEncoder.AddMultiPieceSeparationNumber(ref nagFormPieceSeparationFlags[i], multiPieceCount);
                                                        kwPieceCount = 0;
                                                        multiPieceCount = 0;
                                                    }
                                                }

                                                // Every column, not just the overwritten ones, takes
                                                // the chosen layer.
                                                if (nagLayerBuffer[i] != layer)
                                                {
                                                    nagLayerBuffer[i] = layer;
                                                    isChngLayer = true;
                                                }
                                            }


                                            // Each buffer is closed with its own change flag; the
                                            // source row and source needle buffers share one flag
                                            // because they are always written together.
                                            nagNeddleActionFront.CloseDirectData(isChngNeddleFront);
                                            nagNeddleActionRear.CloseDirectData(isChngNeddleRear);
                                            nagSrcRowBufferWrt.CloseDirectData(isChngSrcCmb);
                                            nagSrcNeedleBufferWrt.CloseDirectData(isChngSrcCmb);
                                            nagLayerBufferWrt.CloseDirectData(isChngLayer);
                                            nagFormPieceSeparationFlagsWrt.CloseDirectData(isPieceChanged);

                                            // Only buffers that actually changed are written back
                                            // to the row.
                                            if (isChngNeddleFront)
                                            {
                                                aWorkRowbase.Set(NeedleDataKind.NeedleActionFront, nagNeddleActionFront);
                                            }

                                            if (isChngNeddleRear)
                                            {
                                                aWorkRowbase.Set(NeedleDataKind.NeedleActionRear, nagNeddleActionRear);
                                            }

                                            if (isChngSrcCmb)
                                            {
                                                aWorkRowbase.Set(NeedleDataKind.SourceRow, nagSrcRowBufferWrt);
                                                aWorkRowbase.Set(NeedleDataKind.SourceNeedle, nagSrcNeedleBufferWrt);
                                            }

                                            if (isChngLayer)
                                            {
                                                aWorkRowbase.Set(NeedleDataKind.RowLayer, nagLayerBufferWrt);
                                            }

                                            if (isPieceChanged)
                                            {
                                                aWorkRowbase.Set(NeedleDataKind.FormPieceSeparation, nagFormPieceSeparationFlagsWrt);
                                            }

                                            // The row-level knitting layer control is brought in
                                            // line with the per-column layer, and it is written
                                            // only when it differs.
                                            var knittingLayerCtrl = aWorkRowbase.GetOrDefault<IControlDataKwLayer>( ControlDataKind.KwLayer).GetWriteable();
                                            if (layer != knittingLayerCtrl.KnittingLayer)
                                            {
                                                knittingLayerCtrl.SetKnittingLayer(layer);
                                                aWorkRowbase.Set(ControlDataKind.KwLayer, knittingLayerCtrl);
                                            }

                                            // The cache gets the row after all of its needle
                                            // buffers and its control layer have been written.
                                            _rowColDataCache.UpdateNeedleDataAndRowLayer(aWorkRowbase);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reaching this point in Kw state always gives true, whether or not any row was
            // corrected.
            return true;
        }

        /// <summary>
        /// Returns false and leaves the output list untouched when the tile list or the output list
        /// is null. Otherwise the output is cleared and filled with one attribute per tile, in tile
        /// order; an empty tile list gives an empty result and true.
        /// </summary>
        public static bool GetNarrowingWideningAttribs(List<FormKeTile> formKeTiles, IKASearchData kaSearchDataOut, ref List<KAFormModAttrib> retFormModulList)
        {
            if (formKeTiles == null || retFormModulList == null)
            {
                return false;
            }

            // Clearing first means earlier contents never mix with the attributes built from this
            // call's tiles.
            retFormModulList.Clear();
            foreach (var tile in formKeTiles)
            {
                // フォーム生成用に
                ModuleRegionKind regionId = tile.KeData.KeElemData.MetaData.ActiveRegionKind;
                ModuleRegions.GetInfoIfRegionIdIsMirrored(regionId);
                KnittingTechnology knittingTechnology = ModuleRegions.GetKnittingTechnologyInfo(regionId);
                int TheFactor = false /* other version: KnittingTechnology.IntarsiaKnittingMachine == knittingTechnology */ ? 2 : 1;

                // A tile on AttribSide.RightSide gives entry ToRight, and any other side gives
                // ToLeft. The shape step direction is copied from the search data.
                KAFormModAttrib kaFormModAttrib = new()
                {
                    IKeElemData = tile.KeData.KeElemData,                                       // CA 取得のため
                    DistanceAttributeValue = tile.MinDistanceAttributeValue,                    // タイル間距離、左端座標
                    Comparison = tile.Comparison,                                               // タイル間距離、比較演算子
                    AttributeInsideSpanWithinOutside = tile.AttributeNeck,                      // タイル間距離、タイル内範囲
                    ShapeStepDirection = kaSearchDataOut.ShapeStepDirection,                    // 増減目情報
                    EntryDirection = Phx.Components.Data.PatternData.State.AttribSide.RightSide == tile.Side ? 
                                        ShapeEntryDirection.ToRight : ShapeEntryDirection.ToLeft,   // 対象パターン情報のタイルで分岐する
                    IsShapeFlagsOut = true,
                    KwMasterDocking = tile.KwMasterDocking,
                };


                // The cover width is measured on the tile's own layer, and the racking step below
                // is derived from that same width.
                KAFormModAttrib.KAFormModSubAttrib kaFormModSubAttrib = new()
                {
                    CoverWidth = tile.GetCoverWidth(tile.GetLayer(), true),                  // 増減幅は、ほつれの有無で変化する
                };

                // other version: kaFormModSubAttrib.LyingType = tile.GetIsBelow(tile.GetLayer(), true) ? ShapeNarrowingLook.ShapeLyingLow : ShapeNarrowingLook.ShapeResting;
                // 対象パターン情報のタイルで分岐する
                kaFormModSubAttrib.RackStep = TheFactor * tile.GetCoverWidth(tile.GetLayer(), true);
                // The sub-attribute repeats the attribute's step and entry direction, so both
                // levels start out in agreement.
                kaFormModSubAttrib.ShapeStepDirection = kaSearchDataOut.ShapeStepDirection;
                kaFormModSubAttrib.EntryDirection = Phx.Components.Data.PatternData.State.AttribSide.RightSide == tile.Side ? 
                                                                    ShapeEntryDirection.ToRight : ShapeEntryDirection.ToLeft;
                // The module type and subtype set here drive ReplaceAutomaticDataToValues: an
                // Undefined type takes its narrowing path, and the subtype of the first
                // sub-attribute selects the racking factor.
                kaFormModSubAttrib.FormModKeyKind = tile.KeData.KeElemData.StateData.Module.ModuleType;
                kaFormModSubAttrib.FormModKeySubKind = tile.KeData.KeElemData.StateData.Module.ModuleSubType;
                kaFormModSubAttrib.FKeTile = tile;
                kaFormModSubAttrib.Side = tile.Side;
                // If the tile carries no attribute values, the Jacquard picture side falls back to
                // the type's default.
                kaFormModSubAttrib.JacquardPictureSide = tile.KeTile.AttribValues?.JacquardPictureSide ?? default /* other version: JacquardPictureSide.Undefined */;
                // Both keys start as the element's own key.
                kaFormModSubAttrib.FModulKey = tile.KeData.KeElemData.Key;
                kaFormModSubAttrib.MainKey = tile.KeData.KeElemData.Key;
                kaFormModSubAttrib.Layer = tile.GetLayer();

                KAFormModAttrib.KAFormModSubAttrib kaFormModAtribSubVal = kaFormModSubAttrib;
                kaFormModAtribSubVal.NarrowWideningWidth = 0;                                       // 参照してない模様
                // The narrowing or widening width stays 0 unless the tile has include-range marks
                // or no-repeat columns.
                if (tile.HasIncludeRangeMarkRanges || tile.HasTileNoRepeatColumns)
                {
                    kaFormModAtribSubVal.NarrowWideningWidth = tile.GetNarrowWideningWidth(tile.GetLayer(), true);
                }

                // Each attribute built here carries exactly one sub-attribute, so
                // ReplaceAutomaticDataToValues would treat it at index 0 with the whole racking
                // step, without any countdown.
                kaFormModAttrib.ListModSubAttribs.Add(kaFormModAtribSubVal);
                retFormModulList.Add(kaFormModAttrib);
            }

            // True is returned even when no tiles were given.
            return true;
        }
    }
}
