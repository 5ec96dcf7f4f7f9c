/*
 * Clears or writes per-needle form module keys on grouped rows, in both layer 0 and layer 1.
 * DataMovingDeleting handles attribute groups and also edits the matching form flag arrays.
 * DataMovingDeletingBinding handles needle ranges and edits only the keys. Both methods share the
 * same pattern. Each group gets one target row, chosen by hasDelete. They fetch writeable key and
 * flag objects from that row, edit them column by column, and store back through Set only those
 * objects that changed.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    /// General declaration how to handle shape-borders.
    internal partial class ShapeBorder : IShapeBorder
    {
        /// <summary>
        /// Clears or writes the form module keys and form flags of the grouped rows.
        /// </summary>
        private static void DataMovingDeleting(List<IGrouping<IRowData, KAFormModAttrib>> groupedBy, bool hasDelete)
        {
            // Each group is processed on its own, with its own target row, writeable objects and
            // change flags. An edit in one group therefore never leaks into another.
            foreach (IGrouping<IRowData, KAFormModAttrib> grouping in groupedBy)
            {
                // Stays null until an attribute in this group yields a row. The block below is
                // then skipped for the rest of the group.
                IRowData nextRow = null;
                INeedleDataFormModuleKeyRw myKe = null;
                INeedleDataFormModuleKeyL1Rw myKeL1 = null;
                INeedleDataFormFlagsRw myKeFlags = null;
                INeedleDataFormFlagsL1Rw myKeL1Flags = null;
                // These four flags record which of the four objects were modified. Only those
                // objects are written back to the row after the group is done.
                bool hasChangeKeRowCopy = false;
                bool hasChangeKeL1RowCopy = false;
                bool hasChangeKeFlagRowCopy = false;
                bool hasChangeKeFlagL1RowCopy = false;
                // hasDelete picks the source of the row: IRow when deleting, IRowInsert when
                // writing. If the first attributes return null, later attributes in the group are
                // tried until one returns a row. From then on, all attributes in the group edit
                // that same row's data.
                foreach (KAFormModAttrib formModAttrib in grouping)
                {
                    // Find row
                    if (nextRow == null)
                    {
                        // Get the needle data
                        nextRow = hasDelete ? formModAttrib.IRow : formModAttrib.IRowInsert;
                        // Null if already pasted data
                        if (nextRow != null)
                        {
                            // Writeable key and flag objects are fetched once per row, for layer 0
                            // and layer 1. All edits in this group go through them until they are
                            // stored back at the end.
                            myKe = nextRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                            myKeL1 = nextRow.GetOrDefault<INeedleDataFormModuleKeyL1>(NeedleDataKind.FormModuleKeyL1).GetWriteable();
                            myKeFlags = nextRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
                            myKeL1Flags = nextRow.GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1).GetWriteable();
                        }
                    }
                    // With no row found, myKe stays null and the whole layer 0 pass is skipped for
                    // this attribute.
                    if (myKe != null)
                    {
                        // Every sub-attribute is checked, but only those on layer 0 are handled in
                        // this loop. Layer 1 entries are picked up by the second loop further
                        // down.
                        for (int j = 0; j < formModAttrib.ListModSubAttribs.Count; j++)
                        {
                            // A sub-attribute counts as layer 0 if its Layer equals KwLayer.L0 or
                            // its raw byte value is 0.
                            if (KwLayer.L0 == formModAttrib.ListModSubAttribs[j].Layer || (byte)formModAttrib.ListModSubAttribs[j].Layer == 0)
                            {
                                // Reset
                                if (hasDelete && KeKey16.Empty.Key != myKe[formModAttrib.ListModSubAttribs[j].ColumnMark].Key)
                                {
                                    // In delete mode a column is reset only if its key is not
                                    // already empty. A column that is already empty keeps both its
                                    // key and its flags unchanged.
                                    myKe[formModAttrib.ListModSubAttribs[j].ColumnMark] = KeKey16.Empty;
                                    // Three basic flags are read before the flag word is zeroed:
                                    // knit-through-neck left, knit-through-neck right and
                                    // separation. They can then be restored afterwards.
                                    bool hasKnitThroughNeckLeft = (myKeFlags[formModAttrib.ListModSubAttribs[j].ColumnMark] & FormFlags.BasicKnitThroughNeckLeft) != (FormFlags)0;
                                    bool hasKnitThroughNeckRight = (myKeFlags[formModAttrib.ListModSubAttribs[j].ColumnMark] & FormFlags.BasicKnitThroughNeckRight) != (FormFlags)0;
                                    bool hasSeparation = (myKeFlags[formModAttrib.ListModSubAttribs[j].ColumnMark] & FormFlags.BasicSeparation) != (FormFlags)0;
                                    // Zeroing removes every flag on the column, including the
                                    // narrowing and widening settings written by the insert
                                    // branch. The Add calls that follow put back only the three
                                    // basic flags that were set before.
                                    myKeFlags[formModAttrib.ListModSubAttribs[j].ColumnMark] = (FormFlags)0;
                                    if (hasKnitThroughNeckLeft)
                                    {
                                        myKeFlags.AddKnitThroughNeckLeft(formModAttrib.ListModSubAttribs[j].ColumnMark);
                                    }
                                    if (hasKnitThroughNeckRight)
                                    {
                                        myKeFlags.AddKnitThroughNeckRight(formModAttrib.ListModSubAttribs[j].ColumnMark);
                                    }
                                    if (hasSeparation)
                                    {
                                        myKeFlags.AddSeparation(formModAttrib.ListModSubAttribs[j].ColumnMark);
                                    }
                                    // Key and flags of layer 0 are both marked as changed, because
                                    // both were written for this column.
                                    hasChangeKeRowCopy = true;
                                    hasChangeKeFlagRowCopy = true;
                                }
                                if (!hasDelete)
                                {
                                    // In write mode the key is stored without checking what was
                                    // there before. The flag settings below are then encoded on
                                    // top of the column's existing flags rather than replacing
                                    // them.
                                    myKe[formModAttrib.ListModSubAttribs[j].ColumnMark] = formModAttrib.ListModSubAttribs[j].FModulKey;
                                    // A sub-attribute whose FormModKeyKind is Undefined is encoded
                                    // with the narrowing setters. Every other kind uses the
                                    // widening setters. CoverWidth is cast to the overlap-width
                                    // type that matches the chosen branch.
                                    if (false /* other version: ModuleTypes.SchedulerBorderLeft == formModAttrib.ListModSubAttribs[j].FormModKeyKind */ ||
                                    false /* other version: ModuleTypes.SchedulerBorderRight == formModAttrib.ListModSubAttribs[j].FormModKeyKind */ ||
                                    formModAttrib.ListModSubAttribs[j].FormModKeyKind == ModuleTypes.Undefined)
                                    {
                                        // Each FormFlagsEncoder call takes the current flag value
                                        // and returns an updated one. The three calls therefore
                                        // build on each other, writing overlap width, then look,
                                        // then stepping direction.
                                        myKeFlags[formModAttrib.ListModSubAttribs[j].ColumnMark] = FormFlagsEncoder.SetNarrowingOverlapWidth(
                                                myKeFlags[formModAttrib.ListModSubAttribs[j].ColumnMark],
                                                (ShapeOverlapWidthNarrowing)formModAttrib.ListModSubAttribs[j].CoverWidth);
                                        myKeFlags[formModAttrib.ListModSubAttribs[j].ColumnMark] = FormFlagsEncoder.SetNarrowingLook(
                                                myKeFlags[formModAttrib.ListModSubAttribs[j].ColumnMark],
                                                formModAttrib.ListModSubAttribs[j].LyingType);
                                        myKeFlags[formModAttrib.ListModSubAttribs[j].ColumnMark] = FormFlagsEncoder.SetNarrowingSteppingDirection(
                                                myKeFlags[formModAttrib.ListModSubAttribs[j].ColumnMark],
                                                formModAttrib.ListModSubAttribs[j].ShapeStepDirection);
                                    }
                                    else
                                    {
                                        myKeFlags[formModAttrib.ListModSubAttribs[j].ColumnMark] = FormFlagsEncoder.SetWideningOverlapWidth(
                                                myKeFlags[formModAttrib.ListModSubAttribs[j].ColumnMark],
                                                (ShapeOverlapWidthWidening)formModAttrib.ListModSubAttribs[j].CoverWidth);
                                        // The look is encoded with SetNarrowingLook in this
                                        // widening branch too, so LyingType is stored through the
                                        // same setter in both branches.
                                        myKeFlags[formModAttrib.ListModSubAttribs[j].ColumnMark] = FormFlagsEncoder.SetNarrowingLook(
                                                myKeFlags[formModAttrib.ListModSubAttribs[j].ColumnMark],
                                                formModAttrib.ListModSubAttribs[j].LyingType);
                                        myKeFlags[formModAttrib.ListModSubAttribs[j].ColumnMark] = FormFlagsEncoder.SetWideningSteppingDirection(
                                                 myKeFlags[formModAttrib.ListModSubAttribs[j].ColumnMark],
                                                formModAttrib.ListModSubAttribs[j].ShapeStepDirection);
                                    }
                                    // Writing always marks both layer 0 objects as changed, even
                                    // when the new values equal the old ones.
                                    hasChangeKeRowCopy = true;
                                    hasChangeKeFlagRowCopy = true;
                                }
                            }
                        }
                    }
                    // The layer 1 pass mirrors the layer 0 pass but works on the L1 key and flag
                    // objects. It accepts only sub-attributes whose Layer is exactly KwLayer.L1. A
                    // raw value of 0 never lands here.
                    if (myKeL1 != null)
                    {
                        for (int j = 0; j < formModAttrib.ListModSubAttribs.Count; j++)
                        {
                            // Unlike the layer 0 test, there is no raw-byte alternative here, so
                            // only an exact KwLayer.L1 match is handled.
                            if (KwLayer.L1 == formModAttrib.ListModSubAttribs[j].Layer)
                            {
                                // Reset
                                if (hasDelete && KeKey16.Empty.Key != myKeL1[formModAttrib.ListModSubAttribs[j].ColumnMark].Key)
                                {
                                    // Same reset rule as layer 0. The key is emptied only if it
                                    // holds a key, and the three basic flags survive the zeroing
                                    // of the flag word.
                                    myKeL1[formModAttrib.ListModSubAttribs[j].ColumnMark] = KeKey16.Empty;
                                    bool hasKnitThroughNeckLeft = (myKeL1Flags[formModAttrib.ListModSubAttribs[j].ColumnMark] & FormFlags.BasicKnitThroughNeckLeft) != (FormFlags)0;
                                    bool hasKnitThroughNeckRight = (myKeL1Flags[formModAttrib.ListModSubAttribs[j].ColumnMark] & FormFlags.BasicKnitThroughNeckRight) != (FormFlags)0;
                                    bool hasSeparation = (myKeL1Flags[formModAttrib.ListModSubAttribs[j].ColumnMark] & FormFlags.BasicSeparation) != (FormFlags)0;
                                    myKeL1Flags[formModAttrib.ListModSubAttribs[j].ColumnMark] = (FormFlags)0;
                                    if (hasKnitThroughNeckLeft)
                                    {
                                        myKeL1Flags.AddKnitThroughNeckLeft(formModAttrib.ListModSubAttribs[j].ColumnMark);
                                    }
                                    if (hasKnitThroughNeckRight)
                                    {
                                        myKeL1Flags.AddKnitThroughNeckRight(formModAttrib.ListModSubAttribs[j].ColumnMark);
                                    }
                                    if (hasSeparation)
                                    {
                                        myKeL1Flags.AddSeparation(formModAttrib.ListModSubAttribs[j].ColumnMark);
                                    }
                                    hasChangeKeL1RowCopy = true;
                                    hasChangeKeFlagL1RowCopy = true;
                                }
                                if (!hasDelete)
                                {
                                    // In write mode the L1 key is written unconditionally. The L1
                                    // flags receive the same narrowing or widening encoding as
                                    // layer 0, again chosen by FormModKeyKind.
                                    myKeL1[formModAttrib.ListModSubAttribs[j].ColumnMark] = formModAttrib.ListModSubAttribs[j].FModulKey;
                                    if (false /* other version: ModuleTypes.SchedulerBorderLeft == formModAttrib.ListModSubAttribs[j].FormModKeyKind */ ||
                                        false /* other version: ModuleTypes.SchedulerBorderRight == formModAttrib.ListModSubAttribs[j].FormModKeyKind */ ||
                                        formModAttrib.ListModSubAttribs[j].FormModKeyKind == ModuleTypes.Undefined)
                                    {
                                        myKeL1Flags[formModAttrib.ListModSubAttribs[j].ColumnMark] = FormFlagsEncoder.SetNarrowingOverlapWidth(
                                                myKeL1Flags[formModAttrib.ListModSubAttribs[j].ColumnMark],
                                                (ShapeOverlapWidthNarrowing)formModAttrib.ListModSubAttribs[j].CoverWidth);
                                        myKeL1Flags[formModAttrib.ListModSubAttribs[j].ColumnMark] = FormFlagsEncoder.SetNarrowingLook(
                                                 myKeL1Flags[formModAttrib.ListModSubAttribs[j].ColumnMark],
                                                formModAttrib.ListModSubAttribs[j].LyingType);
                                        myKeL1Flags[formModAttrib.ListModSubAttribs[j].ColumnMark] = FormFlagsEncoder.SetNarrowingSteppingDirection(
                                                 myKeL1Flags[formModAttrib.ListModSubAttribs[j].ColumnMark],
                                                formModAttrib.ListModSubAttribs[j].ShapeStepDirection);
                                    }
                                    else
                                    {
                                        myKeL1Flags[formModAttrib.ListModSubAttribs[j].ColumnMark] = FormFlagsEncoder.SetWideningOverlapWidth(
                                                myKeL1Flags[formModAttrib.ListModSubAttribs[j].ColumnMark],
                                                (ShapeOverlapWidthWidening)formModAttrib.ListModSubAttribs[j].CoverWidth);
                                        myKeL1Flags[formModAttrib.ListModSubAttribs[j].ColumnMark] = FormFlagsEncoder.SetNarrowingLook(
                                                myKeL1Flags[formModAttrib.ListModSubAttribs[j].ColumnMark],
                                                formModAttrib.ListModSubAttribs[j].LyingType);
                                        myKeL1Flags[formModAttrib.ListModSubAttribs[j].ColumnMark] = FormFlagsEncoder.SetWideningSteppingDirection(
                                                myKeL1Flags[formModAttrib.ListModSubAttribs[j].ColumnMark],
                                                formModAttrib.ListModSubAttribs[j].ShapeStepDirection);
                                    }
                                    hasChangeKeL1RowCopy = true;
                                    hasChangeKeFlagL1RowCopy = true;
                                }
                            }
                        }
                    }
                }
                // Objects are stored back under their own NeedleDataKind only if the matching
                // change flag is set. A group whose row stayed null writes nothing.
                if (nextRow != null)
                {
                    if (hasChangeKeRowCopy)
                    {
                        nextRow.Set(NeedleDataKind.FormModuleKey, myKe);
                    }
                    if (hasChangeKeL1RowCopy)
                    {
                        nextRow.Set(NeedleDataKind.FormModuleKeyL1, myKeL1);
                    }
                    if (hasChangeKeFlagRowCopy)
                    {
                        nextRow.Set(NeedleDataKind.FormFlags, myKeFlags);
                    }
                    if (hasChangeKeFlagL1RowCopy)
                    {
                        nextRow.Set(NeedleDataKind.FormFlagsL1, myKeL1Flags);
                    }
                }
            }
        }
        /// <summary>
        /// Works like DataMovingDeleting, but each item is a needle range carrying a single key.
        /// hasDelete picks Row for deleting or RowMoveSymbols for writing. Only the layer 0 and
        /// layer 1 module keys are touched, and form flags are never changed.
        /// </summary>
        private static void DataMovingDeletingBinding(List<IGrouping<IRowData, RangeInfo>> groupedBy, bool hasDelete)
        {
            foreach (IGrouping<IRowData, RangeInfo> grouping in groupedBy)
            {
                IRowData nextRow = null;
                INeedleDataFormModuleKeyRw myKe = null;
                INeedleDataFormModuleKeyL1Rw myKeL1 = null;
                bool hasChangeKeRowCopy = false;
                bool hasChangeKeL1RowCopy = false;
                int nrOfNeedles = 0;
                // As in DataMovingDeleting, the row comes from the first range in the group that
                // yields one. All later ranges in the group edit that row.
                foreach (RangeInfo rangeInfo in grouping)
                {
                    // Find row
                    if (nextRow == null)
                    {
                        // Get the needle data
                        nextRow = hasDelete ? rangeInfo.Row : rangeInfo.RowMoveSymbols;
                        // Null if already pasted data
                        if (nextRow != null)
                        {
                            // The needle count is read from the row's state. It caps every range
                            // loop below, so a range reaching past the row end is cut short.
                            nrOfNeedles = nextRow.State.NrOfNeedles;
                            myKe = nextRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                            myKeL1 = nextRow.GetOrDefault<INeedleDataFormModuleKeyL1>(NeedleDataKind.FormModuleKeyL1).GetWriteable();
                        }
                    }

                    // Ranges on layer 0 match either KwLayer.L0 or a raw Layer byte of 0. While no
                    // row has been found, myKe is null and the range is skipped.
                    if (myKe != null && (KwLayer.L0 == rangeInfo.Layer || (byte)rangeInfo.Layer == 0))
                    {
                        // The range is inclusive at both ends and cut at the needle count. For
                        // example, FromNeedle 5, ToNeedle 10 and NrOfNeedles 8 touch needles 5, 6
                        // and 7. If FromNeedle is greater than ToNeedle, nothing is touched.
                        for (int j = rangeInfo.FromNeedle; j <= rangeInfo.ToNeedle && j < nrOfNeedles; j++)
                        {
                            // The delete test looks at the range's own KeKey, not at the key
                            // currently stored on the needle. A range whose key is empty clears
                            // nothing and marks nothing as changed.
                            if (hasDelete && KeKey16.Empty.Key != rangeInfo.KeKey.Key)
                            {
                                myKe[j] = KeKey16.Empty;
                                hasChangeKeRowCopy = true;
                            }
                            if (!hasDelete)
                            {
                                // Writing puts the same range key on every needle in the clipped
                                // span, overwriting whatever was there.
                                myKe[j] = rangeInfo.KeKey;
                                hasChangeKeRowCopy = true;
                            }
                        }
                    }
                    // Layer 1 accepts only an exact KwLayer.L1 match. It applies the same
                    // clipping, delete test and write behaviour to the L1 key object.
                    if (myKeL1 != null && KwLayer.L1 == rangeInfo.Layer)
                    {
                        for (int j = rangeInfo.FromNeedle; j <= rangeInfo.ToNeedle && j < nrOfNeedles; j++)
                        {
                            if (hasDelete && KeKey16.Empty.Key != rangeInfo.KeKey.Key)
                            {
                                myKeL1[j] = KeKey16.Empty;
                                hasChangeKeL1RowCopy = true;
                            }
                            if (!hasDelete)
                            {
                                myKeL1[j] = rangeInfo.KeKey;
                                hasChangeKeL1RowCopy = true;
                            }
                        }
                    }
                }
                // Only key objects whose change flag is set are stored back. This happens once per
                // group, after all of its ranges have been applied.
                if (nextRow != null)
                {
                    if (hasChangeKeRowCopy)
                    {
                        nextRow.Set(NeedleDataKind.FormModuleKey, myKe);
                    }
                    if (hasChangeKeL1RowCopy)
                    {
                        nextRow.Set(NeedleDataKind.FormModuleKeyL1, myKeL1);
                    }
                }
            }
        }
    }
}
