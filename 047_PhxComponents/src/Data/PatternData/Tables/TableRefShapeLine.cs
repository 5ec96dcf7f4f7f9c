/*
 * Stores the shape lines of one single shape in a table keyed by Key16, where each key combines a
 * main line number with a sub line number and main line keys are built with sub number 0. The
 * free-key methods scan these numbers upward from 1 against the shared items dictionary and return
 * the lowest unused keys, so callers can add new main lines or new sub lines under an existing
 * main line. Add and Remove keep usage bookkeeping in step with the table: the elements, tables
 * and ranges a line refers to are registered before it is inserted and released before it is
 * deleted. FindWideningInformation reads widening settings from the line first, then from its main
 * line, then from the grading defaults of the owning shape collection.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// The base keeps the SingleShapeData passed to the constructor as Presenter, and SingleShape
    /// casts it back, so both the interface property and FindWideningInformation reach the owning
    /// shape through it.
    /// </summary>
    internal class TableRefShapeLine : TableRefBase<ITableItemRefShapeLine>, ITableRefShapeLine
    {
        /// <summary>
        /// Highest main line number that GetFreeMainKey and GetFreeMainKeys try; the search starts
        /// at 1, so main numbers above this bound are never handed out by them.
        /// </summary>
        private const ushort MaxMainNumber = 654;
        /// <summary>
        /// Highest sub line number that GetFreeSubKey and GetFreeSubKeys try under one main number,
        /// again counting from 1.
        /// </summary>
        private const ushort MaxSubNumber = 99;

        #region ctor

        public TableRefShapeLine([JetBrains.Annotations.NotNull] SingleShapeData singleShape)
            : base(singleShape)
        {
        }

        #endregion ctor

        #region Properties

        /// <summary>
        /// The explicit interface member returns the same object as the internal property, typed as
        /// the interface.
        /// </summary>
        ISingleShapeData ITableRefShapeLine.SingleShape => SingleShape;

        [JetBrains.Annotations.NotNull]
        internal SingleShapeData SingleShape => (SingleShapeData)Presenter;

        #endregion

        #region Methods

        public override ITableItemRefShapeLine CreateItem()
        {
            // The new item is not part of the table; it joins only through Add, which also records
            // its uses.
            return new TableItemRefShapeLine(null);
        }

        public override TableKind Kind => TableKind.ShapeLine;

        /// <summary>
        /// Check if a ShapeLine has second line
        /// </summary>
        /// <param name="key">a mainLine key</param>
        /// <returns>true , if has subItems</returns>
        public bool HasSubItems(Key16 key)
        {
            // get the line
            ITableItemRefShapeLine line = this[key];

            // The scan runs under the same lock on items that Items takes to copy the values.
            // Example: if the given line has MainIndex 5, the result is true as soon as any line
            // with MainIndex 5 and IsSubItem set is found, and false otherwise.
            lock (items)
            {
                // test it all lines if part of it
                ushort mainLineNumber = line.MainIndex;
                foreach (ITableItemRefShapeLine l in this)
                {
                    if (l.MainIndex == mainLineNumber && l.IsSubItem)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Check if a ShapeLine has second line
        /// </summary>
        /// <param name="item">a mainLine</param>
        /// <returns>true , if has subItems</returns>
        public bool HasSubItems(ITableItemRefShapeLine item)
        {
            // Delegates to the key-based overload, so the item is looked up again in this table by
            // its key.
            return HasSubItems(item.Key);
        }

        /// <summary>
        /// Returns a main line unchanged. For a sub line, the main line is the first non-sub line
        /// with the same MainIndex. The result is null when no such line exists, and also when the
        /// sub line's key is not in this table.
        /// </summary>
        public ITableItemRefShapeLine GetMainLine(ITableItemRefShapeLine subLine)
        {
            if (!subLine.IsSubItem)
            {
                return subLine;
            }

            if (this.ContainsKey(subLine.Key))
            {
                return this.FirstOrDefault(item => !item.IsSubItem && item.MainIndex == subLine.MainIndex);
            }
            else
            {
                return null;
            }
        }

        public Key16 GetFreeMainKey()
        {
            Key16 key = Key16.Empty;

            for (ushort i = 1; i <= MaxMainNumber; i++)
            {
                if (!items.ContainsKey(key = ShapeLineTableKeyExtension.CreateShapeLineKey(key, i, 0)))
                {
                    return key;
                }
            }
            return Key16.Empty;
        }

        /// <summary>
        /// Runs the same scan as GetFreeMainKey but collects the two lowest free main numbers,
        /// which need not be adjacent. Example: with mains 1 and 3 used, key1 gets main 2 and key2
        /// gets main 4. It returns true only when both are found. Otherwise key2 stays empty and
        /// key1 holds the single free key, if there is one.
        /// </summary>
        public bool GetFreeMainKeys(out Key16 key1, out Key16 key2)
        {
            Key16 key = Key16.Empty;
            key1 = Key16.Empty;
            key2 = Key16.Empty;

            for (ushort i = 1; i <= MaxMainNumber; i++)
            {
                if (!items.ContainsKey(key = ShapeLineTableKeyExtension.CreateShapeLineKey(key, i, 0)))
                {
                    // While key1 still equals Key16.Empty, the free number just found is the first
                    // one; the next free number fills key2 and ends the search.
                    if (key1.Key == Key16.Empty.Key)
                    {
                        key1 = key;
                    }
                    else
                    {
                        key2 = key;
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Takes the main number out of mainKey and tries sub numbers from 1 to MaxSubNumber under
        /// it, returning the first unused key or Key16.Empty when all are used. Only the main
        /// number is read, so mainKey itself does not have to be in the table. Sub number 0 is
        /// never returned because the loop starts at 1.
        /// </summary>
        public Key16 GetFreeSubKey(Key16 mainKey)
        {
            Key16 key = Key16.Empty;
            ushort mainLineNumber = ShapeLineTableKeyExtension.GetShapeLineMainNumber(mainKey);

            for (ushort i = 1; i <= MaxSubNumber; i++)
            {
                if (!items.ContainsKey(key = ShapeLineTableKeyExtension.CreateShapeLineKey(key, mainLineNumber, i)))
                {
                    return key;
                }
            }
            return Key16.Empty;
        }

        /// <summary>
        /// Two-key form of GetFreeSubKey with the same result rules as GetFreeMainKeys. It returns
        /// true only when at least two sub numbers are free under the main number taken from
        /// mainKey.
        /// </summary>
        public bool GetFreeSubKeys(Key16 mainKey, out Key16 key1, out Key16 key2)
        {
            Key16 key = Key16.Empty;
            key1 = Key16.Empty;
            key2 = Key16.Empty;
            ushort mainLineNumber = ShapeLineTableKeyExtension.GetShapeLineMainNumber(mainKey);

            for (ushort i = 1; i <= MaxSubNumber; i++)
            {
                if (!items.ContainsKey(key = ShapeLineTableKeyExtension.CreateShapeLineKey(key, mainLineNumber, i)))
                {
                    if (key1.Key == Key16.Empty.Key)
                    {
                        key1 = key;
                    }
                    else
                    {
                        key2 = key;
                        return true;
                    }
                }
            }
            return false;
        }

        #region IEnumerator

        /// <summary>
        /// Cast converts to the concrete TableItemRefShapeLine type, so it throws
        /// InvalidCastException if the table holds another implementation of the interface. Callers
        /// receive a list, not a live view, and later Add or Remove calls do not change it.
        /// </summary>
        public IEnumerable<TableItemRefShapeLine> Items
        {
            get
            {
                lock (items)
                {
                    // A copy is taken under the lock, so it can be enumerated after the lock is
                    // released.
                    return items.Values.Cast<TableItemRefShapeLine>().ToList();
                }
            }
        }

        /// <summary>
        /// subShapeLine is set to the line found by shapeLineKey before any check, so it is
        /// assigned on every return. The method returns false in four cases: the line has no main
        /// line in this table, the grading has no default shape line values, neither the line nor
        /// its main line is a widening line, or no filling element is found. wideningKey, formFlags
        /// and wideningWidth are written only on the path that returns true; otherwise they keep
        /// the values the caller passed in.
        /// </summary>
        public bool FindWideningInformation(Key16 shapeLineKey, KnittingTechnology targetKnittingTechnology, ref KeKey16 wideningKey, ref FormFlags formFlags, ref ushort wideningWidth, ref bool isMultiStepWidening, out ITableItemRefShapeLine subShapeLine)
        {
            ITableItemRefShapeLine sline = this[shapeLineKey];
            subShapeLine = sline;
            ITableItemRefShapeLine mline = GetMainLine(subShapeLine);
            if (mline == null)
            {
                return false;
            }

            // A presenter that is not a SingleShapeData makes singleShape null, and the
            // null-conditional chain then gives a null defaultShapeLineValue, which leads to the
            // false return below.
            SingleShapeData singleShape = Presenter as SingleShapeData;
            IDefaultShapeLineValueData defaultShapeLineValue = singleShape?.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues;

            if (defaultShapeLineValue == null)
            {
                return false;
            }

            // The widening function may be set on either the line or its main line. For a main
            // line, GetMainLine returned the same item, so both tests read the same value.
            if (subShapeLine.ShapeLineFunctionType != ShapeLineFunctionType.Widening && mline.ShapeLineFunctionType != ShapeLineFunctionType.Widening)
            {
                return false;
            }

            // get knittingElement
            UnionKeKeyOrId uik =
                  subShapeLine.Widening.FillingUnionKeyOrId != null && !subShapeLine.Widening.FillingUnionKeyOrId.Value.IsEmpty
                ? subShapeLine.Widening.FillingUnionKeyOrId.Value
                : mline.Widening.FillingUnionKeyOrId != null && !mline.Widening.FillingUnionKeyOrId.Value.IsEmpty
                ? mline.Widening.FillingUnionKeyOrId.Value
                : !defaultShapeLineValue.WideningFillingUnionKeyOrId.IsEmpty
                ? defaultShapeLineValue.WideningFillingUnionKeyOrId
                : UnionKeKeyOrId.Empty;
            // uik was taken in order from the line's own non-empty filling, then the main line's,
            // then the grading default. Example: a sub line with no filling under a main line that
            // has one uses the main line's filling. Empty at every level ends the lookup with
            // false.
            if (uik.IsEmpty)
            {
                return false;
            }

            IModuleRegionHost m = singleShape.ShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(uik.Key);
            if (m == null || m.Module.MetaData.ValidOfVersion < 0 || true /* m.Module.ModuleType != ModuleTypes.Shape: other version, no such module type here */)
            {
                return false;
            }

            IRegionizedModuleData z = GetRegionizedKnittingElementDataByRule(
                m,
                uik,
                false /* targetKnittingTechnology == KnittingTechnology.Shape1x1: other version, no such member here */,
                subShapeLine.LineLocationForMainLine == LineLocation.RightHalf);
            if (z == null)
            {
                return false;
            }

            wideningKey = z.Key;
            // The overlap width follows the same order as the filling, from the line to the main
            // line to the grading default. The chosen value is written into formFlags through
            // FormFlagsEncoder, and the result replaces the caller's formFlags.
            if (subShapeLine.Widening.ShapeOverlapWidthWidening.HasValue)
            {
                formFlags = FormFlagsEncoder.SetWideningOverlapWidth(formFlags, subShapeLine.Widening.ShapeOverlapWidthWidening.Value);
            }
            else if (mline.Widening.ShapeOverlapWidthWidening.HasValue)
            {
                formFlags = FormFlagsEncoder.SetWideningOverlapWidth(formFlags, mline.Widening.ShapeOverlapWidthWidening.Value);
            }
            else
            {
                formFlags = FormFlagsEncoder.SetWideningOverlapWidth(formFlags, defaultShapeLineValue.WideningShapeOverlapWidthWidening);
            }

            // The widening width uses the same order again, so a value set on the line overrides
            // the main line's, and the grading default applies only when neither has one.
            if (subShapeLine.Widening.Width.HasValue)
            {
                wideningWidth = subShapeLine.Widening.Width.Value;
            }
            else if (mline.Widening.Width.HasValue)
            {
                wideningWidth = mline.Widening.Width.Value;
            }
            else
            {
                wideningWidth = defaultShapeLineValue.WideningWidth;
            }

            return true;
        }

        /// <summary>
        /// Get Overlap regionized knitting element
        /// </summary>
        /// <param name="moduleRegionHost">module region host</param>
        /// <param name="uik">is used to detect Knittingtechnology, that is the primary distinction (if it is present).</param>
        /// <param name="isShape1x1">is used if knitting technology (1x1) is available.</param>
        /// <param name="isRightLine">rapport is used if mirroring indicator is available.</param>
        /// <returns></returns>
        private IRegionizedModuleData GetRegionizedKnittingElementDataByRule(IModuleRegionHost moduleRegionHost, UnionKeKeyOrId uik, bool isShape1x1, bool isRightLine)
        {
            // Picks the form region of the module. A technology set on uik is strict and yields
            // null if its regions are missing. The requested technology, by contrast, falls back
            // to the other one. Mirroring comes from uik if set, otherwise from whether the line
            // is in the right half.
            // Other version: every arm of this rule names a shape knitting technology (Shape1x1,
            // Shape2x2) or a form region kind (KnittingForm, ShapeForm, Form1x1Pocket, TransferForm1x1)
            // that this version does not have, so no region of a module matches.
            // KnittingTechnology kt = isShape1x1 ? KnittingTechnology.Shape1x1 : KnittingTechnology.Shape2x2;
            // MirrorKind mirror = isRightLine ? MirrorKind.Mirrored : MirrorKind.NotMirrored;

            // // primary knittingtechnology
            // if (uik.KnittingTechnology.HasValue)
            // {
            //     switch (uik.KnittingTechnology.Value)
            //     {
            //         case KnittingTechnology.Shape2x2:
            //             if (!moduleRegionHost.IsRegionAvailable(ModuleRegionKind.KnittingForm) && !moduleRegionHost.IsRegionAvailable(ModuleRegionKind.ShapeForm))
            //             {
            //                 return null;
            //             }

            //             break;

            //         case KnittingTechnology.Shape1x1:
            //             if (!moduleRegionHost.IsRegionAvailable(ModuleRegionKind.Form1x1Pocket) && !moduleRegionHost.IsRegionAvailable(ModuleRegionKind.TransferForm1x1))
            //             {
            //                 return null;
            //             }

            //             break;
            //     }

            //     // An explicit technology on the element overrides the requested one.
            //     kt = uik.KnittingTechnology.Value;
            // }

            // // secondary knittingtechnology
            // else
            // {
            //     switch (kt)
            //     {
            //         case KnittingTechnology.Shape2x2:
            //             if (!moduleRegionHost.IsRegionAvailable(ModuleRegionKind.KnittingForm) && !moduleRegionHost.IsRegionAvailable(ModuleRegionKind.ShapeForm))
            //             {
            //                 // Fallback only swaps technology; if neither technology has its
            //                 // regions, the later GetRegionizedModule call decides the result.
            //                 kt = KnittingTechnology.Shape1x1;
            //             }

            //             break;

            //         case KnittingTechnology.Shape1x1:
            //             if (!moduleRegionHost.IsRegionAvailable(ModuleRegionKind.Form1x1Pocket) && !moduleRegionHost.IsRegionAvailable(ModuleRegionKind.TransferForm1x1))
            //             {
            //                 kt = KnittingTechnology.Shape2x2;
            //             }

            //             break;
            //     }
            // }

            // // primary mirrorkind
            // if (uik.MirrorKind.HasValue)
            // {
            //     mirror = uik.MirrorKind.Value;
            // }

            // // secondary mirrorkind
            // // default: alwaysNotMirrored is allways available in KnittingElement, for compatibility description, see CPSPower (MachineColoring)
            // // else: always take right overlap if left one not exists, and vice versa.

            // switch (kt)
            // {
            //     case KnittingTechnology.Shape2x2:
            //         if (mirror == MirrorKind.NotMirrored)
            //         {
            //             // Each technology prefers one region per mirror side and falls back to the
            //             // other region of the same technology.
            //             return moduleRegionHost.IsRegionAvailable(ModuleRegionKind.KnittingForm)
            //                 ? moduleRegionHost.GetRegionizedModule(ModuleRegionKind.KnittingForm)
            //                 : moduleRegionHost.GetRegionizedModule(ModuleRegionKind.ShapeForm);
            //         }

            //         return moduleRegionHost.IsRegionAvailable(ModuleRegionKind.ShapeForm)
            //             ? moduleRegionHost.GetRegionizedModule(ModuleRegionKind.ShapeForm)
            //             : moduleRegionHost.GetRegionizedModule(ModuleRegionKind.KnittingForm);

            //     case KnittingTechnology.Shape1x1:
            //         if (mirror == MirrorKind.NotMirrored)
            //         {
            //             return moduleRegionHost.IsRegionAvailable(ModuleRegionKind.Form1x1Pocket)
            //                 ? moduleRegionHost.GetRegionizedModule(ModuleRegionKind.Form1x1Pocket)
            //                 : moduleRegionHost.GetRegionizedModule(ModuleRegionKind.TransferForm1x1);
            //         }

            //         return moduleRegionHost.IsRegionAvailable(ModuleRegionKind.TransferForm1x1)
            //             ? moduleRegionHost.GetRegionizedModule(ModuleRegionKind.TransferForm1x1)
            //             : moduleRegionHost.GetRegionizedModule(ModuleRegionKind.Form1x1Pocket);

            //     default:
            //         return null;
            // }
            return null;
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Uses are recorded before the base insertion, so the referenced modules, pattern elements
        /// and tables already count this item as a user when it appears in the table.
        /// </summary>
        public override bool Add(ITableItemRefShapeLine item)
        {
            this.AddToUsedInformation(item);
            return base.Add(item);
        }

        /// <summary>
        /// Each reference on the line that has a value and a nonzero key is registered with an
        /// empty old value, the reference as the new value and the item as owner. This covers the
        /// bind-off element, the front and rear stitch length borders, the three fade-out fillings,
        /// the four narrowing and widening fillings, and the knitting range of each placement.
        /// RemoveFromUsedInformation walks the same references with old and new swapped.
        /// </summary>
        internal void AddToUsedInformation(ITableItemRefShapeLine item)
        {
            if (item.BindOffKnittingElement.HasValue)
            {
                if (item.BindOffKnittingElement.Value.Key.Key != 0)
                {
                    UpdateModuleUsed(UnionKeKeyOrId.Empty, item.BindOffKnittingElement.Value, item);
                }
            }

            // The front and rear borders are registered separately, so a line that uses the same
            // stitch length entry for both registers it twice.
            if ((item.StitchLengthBorderKeyFront != null) && (item.StitchLengthBorderKeyFront.Value.Key > 0))
            {
                this.UpdateTableUsed(Key16.Empty, item.StitchLengthBorderKeyFront.Value, TableKind.StitchLength, item);
            }

            if ((item.StitchLengthBorderKeyRear != null) && (item.StitchLengthBorderKeyRear.Value.Key > 0))
            {
                this.UpdateTableUsed(Key16.Empty, item.StitchLengthBorderKeyRear.Value, TableKind.StitchLength, item);
            }

            if (item.FadeOut.FillingKnittingElementKeyOrId.HasValue)
            {
                if (item.FadeOut.FillingKnittingElementKeyOrId.Value.Key.Key != 0)
                {
                    UpdateModuleUsed(UnionKeKeyOrId.Empty, item.FadeOut.FillingKnittingElementKeyOrId.Value, item);
                }
            }

            if (item.FadeOut.JacquardFillingKnittingElementKeyOrId.HasValue)
            {
                if (item.FadeOut.JacquardFillingKnittingElementKeyOrId.Value.Key.Key != 0)
                {
                    UpdateModuleUsed(UnionKeKeyOrId.Empty, item.FadeOut.JacquardFillingKnittingElementKeyOrId.Value, item);
                }
            }

            if (item.FadeOut.FillingPatternElementKeyOrId.HasValue)
            {
                if (item.FadeOut.FillingPatternElementKeyOrId.Value.Key.Key != 0)
                {
                    // The fade-out pattern element filling goes through UpdatePatternElementUsed
                    // with UnionKeyOrId values. The knitting element fillings go through
                    // UpdateModuleUsed with UnionKeKeyOrId instead.
                    UpdatePatternElementUsed(UnionKeyOrId.Empty, item.FadeOut.FillingPatternElementKeyOrId.Value, item);
                }
            }

            if (item.Narrowing.FillingUnionKeyOrId.HasValue)
            {
                if (item.Narrowing.FillingUnionKeyOrId.Value.Key.Key != 0)
                {
                    UpdateModuleUsed(UnionKeKeyOrId.Empty, item.Narrowing.FillingUnionKeyOrId.Value, item);
                }
            }

            if (item.Widening.FillingUnionKeyOrId.HasValue)
            {
                if (item.Widening.FillingUnionKeyOrId.Value.Key.Key != 0)
                {
                    UpdateModuleUsed(UnionKeKeyOrId.Empty, item.Widening.FillingUnionKeyOrId.Value, item);
                }
            }

            if (item.MultiStepNarrowing.FillingUnionKeyOrId.HasValue)
            {
                if (item.MultiStepNarrowing.FillingUnionKeyOrId.Value.Key.Key != 0)
                {
                    UpdateModuleUsed(UnionKeKeyOrId.Empty, item.MultiStepNarrowing.FillingUnionKeyOrId.Value, item);
                }
            }

            if (item.MultiStepWidening.FillingUnionKeyOrId.HasValue)
            {
                if (item.MultiStepWidening.FillingUnionKeyOrId.Value.Key.Key != 0)
                {
                    UpdateModuleUsed(UnionKeKeyOrId.Empty, item.MultiStepWidening.FillingUnionKeyOrId.Value, item);
                }
            }

            // Each placement is registered on its own, so two placements that name the same
            // knitting range entry register it twice.
            foreach (IKnittingRangePlacementData a in item.KnittingRangePlacementCollection)
            {
                if (a.KnittingRangeTableItemKey.Key != 0)
                {
                    UpdateTableUsed(Key16.Empty, a.KnittingRangeTableItemKey, TableKind.KnittingRangeType, item);
                }
            }
        }

        /// <summary>
        /// Uses are released only when the key is present, but base.Remove runs either way, and its
        /// result is what the caller receives.
        /// </summary>
        public override bool Remove(Key16 key, bool setModified)
        {
            if (this.items.ContainsKey(key))
            {
                // The line is read before base.Remove drops it, because its references are needed
                // to release the uses recorded for it.
                ITableItemRefShapeLine shapeLine = this[key];
                this.RemoveFromUsedInformation(shapeLine);
            }

            return base.Remove(key, setModified);
        }

        /// <summary>
        /// Releases the uses recorded by AddToUsedInformation. The owner passed is this table
        /// rather than the item, except for stitch length borders and knitting ranges.
        /// </summary>
        internal void RemoveFromUsedInformation(ITableItemRefShapeLine item)
        {
            // The bind-off element and all fillings are released with this table as owner,
            // matching the summary above. The stitch length and knitting range entries further
            // down pass the item.
            if (item.BindOffKnittingElement.HasValue)
            {
                if (item.BindOffKnittingElement.Value.Key.Key != 0)
                {
                    UpdateModuleUsed(item.BindOffKnittingElement.Value, UnionKeKeyOrId.Empty, this);
                }
            }

            if ((item.StitchLengthBorderKeyFront != null) && (item.StitchLengthBorderKeyFront.Value.Key > 0))
            {
                // Each border is released separately, mirroring the two registrations made on add.
                this.UpdateTableUsed(item.StitchLengthBorderKeyFront.Value, Key16.Empty, TableKind.StitchLength, item);
            }

            if ((item.StitchLengthBorderKeyRear != null) && (item.StitchLengthBorderKeyRear.Value.Key > 0))
            {
                this.UpdateTableUsed(item.StitchLengthBorderKeyRear.Value, Key16.Empty, TableKind.StitchLength, item);
            }

            if (item.FadeOut.FillingKnittingElementKeyOrId.HasValue)
            {
                if (item.FadeOut.FillingKnittingElementKeyOrId.Value.Key.Key != 0)
                {
                    UpdateModuleUsed(item.FadeOut.FillingKnittingElementKeyOrId.Value, UnionKeKeyOrId.Empty, this);
                }
            }

            if (item.FadeOut.JacquardFillingKnittingElementKeyOrId.HasValue)
            {
                if (item.FadeOut.JacquardFillingKnittingElementKeyOrId.Value.Key.Key != 0)
                {
                    UpdateModuleUsed(item.FadeOut.JacquardFillingKnittingElementKeyOrId.Value, UnionKeKeyOrId.Empty, this);
                }
            }

            if (item.FadeOut.FillingPatternElementKeyOrId.HasValue)
            {
                if (item.FadeOut.FillingPatternElementKeyOrId.Value.Key.Key != 0)
                {
                    UpdatePatternElementUsed(item.FadeOut.FillingPatternElementKeyOrId.Value, UnionKeyOrId.Empty, this);
                }
            }

            if (item.Narrowing.FillingUnionKeyOrId.HasValue)
            {
                if (item.Narrowing.FillingUnionKeyOrId.Value.Key.Key != 0)
                {
                    UpdateModuleUsed(item.Narrowing.FillingUnionKeyOrId.Value, UnionKeKeyOrId.Empty, this);
                }
            }

            if (item.Widening.FillingUnionKeyOrId.HasValue)
            {
                if (item.Widening.FillingUnionKeyOrId.Value.Key.Key != 0)
                {
                    UpdateModuleUsed(item.Widening.FillingUnionKeyOrId.Value, UnionKeKeyOrId.Empty, this);
                }
            }

            if (item.MultiStepNarrowing.FillingUnionKeyOrId.HasValue)
            {
                if (item.MultiStepNarrowing.FillingUnionKeyOrId.Value.Key.Key != 0)
                {
                    UpdateModuleUsed(item.MultiStepNarrowing.FillingUnionKeyOrId.Value, UnionKeKeyOrId.Empty, this);
                }
            }

            if (item.MultiStepWidening.FillingUnionKeyOrId.HasValue)
            {
                if (item.MultiStepWidening.FillingUnionKeyOrId.Value.Key.Key != 0)
                {
                    UpdateModuleUsed(item.MultiStepWidening.FillingUnionKeyOrId.Value, UnionKeKeyOrId.Empty, this);
                }
            }

            foreach (IKnittingRangePlacementData a in item.KnittingRangePlacementCollection)
            {
                if (a.KnittingRangeTableItemKey.Key != 0)
                {
                    // Each placement releases its knitting range with the item as owner, the same
                    // owner AddToUsedInformation passed for it.
                    UpdateTableUsed(a.KnittingRangeTableItemKey, Key16.Empty, TableKind.KnittingRangeType, item);
                }
            }
        }

        #endregion protected methods

        #endregion
    }
}
