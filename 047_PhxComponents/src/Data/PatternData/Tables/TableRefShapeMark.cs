/*
 * Stores the shape marks of one single shape in a Key16 table and keeps usage bookkeeping in step
 * with it. Add records each mark's knitting element, pattern element and knitting ranges as used,
 * gives an unnamed mark a generated name, and then inserts it. Remove releases the same references
 * before deleting the entry, and the mark is passed as owner on both sides.
 */
using Phx.Components.Data.PatternData.Shape;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// The SingleShapeData given to the constructor becomes the presenter, which SingleShape casts
    /// back and which Add asks for the number used in generated mark names.
    /// </summary>
    internal class TableRefShapeMark : TableRefBase<ITableItemRefShapeMark>, ITableRefShapeMark
    {
        #region ctor

        public TableRefShapeMark([JetBrains.Annotations.NotNull] SingleShapeData singleShape)
            : base(singleShape)
        {
        }

        #endregion ctor

        #region Properties

        ISingleShapeData ITableRefShapeMark.SingleShape => SingleShape;

        [JetBrains.Annotations.NotNull]
        internal SingleShapeData SingleShape => (SingleShapeData)Presenter;

        #endregion

        #region methods

        public override ITableItemRefShapeMark CreateItem()
        {
            return new TableItemRefShapeMark(null);
        }

        public override TableKind Kind => TableKind.ShapeMark;

        #region IEnumerator

        public IEnumerable<TableItemRefShapeMark> Items
        {
            get
            {
                lock (items)
                {
                    return items.Values.Cast<TableItemRefShapeMark>().ToList();
                }
            }
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Only an exactly empty name is replaced; a null name is kept. The generated name is "P"
        /// followed by the count from GetNextUniqueMarkCount, for example "P4" when that call
        /// returns 4.
        /// </summary>
        public override bool Add(ITableItemRefShapeMark item)
        {
            AddToUsedInformation(item);

            // Name not set
            if (item.Name == string.Empty)
            {
                item.Name = "P" + SingleShape.GetNextUniqueMarkCount();
            }

            return base.Add(item);
        }

        internal void AddToUsedInformation(ITableItemRefShapeMark item)
        {
            if (item.KnittingElement.Key.Key != 0)
            {
                UpdateModuleUsed(UnionKeKeyOrId.Empty, item.KnittingElement, item);
            }

            if (item.PatternElement.Key.Key != 0)
            {
                // The pattern element's key is cast to UnionKeyOrId so it can go through the same
                // pattern element bookkeeping the shape lines use.
                UpdatePatternElementUsed(UnionKeyOrId.Empty, (UnionKeyOrId)item.PatternElement.Key, item);
            }

            foreach (IKnittingRangePlacementData kre in item.KnittingRangePlacementCollection)
            {
                if (kre.KnittingRangeTableItemKey.Key != 0)
                {
                    UpdateTableUsed(Key16.Empty, kre.KnittingRangeTableItemKey, TableKind.KnittingRangeType, item);
                }
            }
        }

        /// <summary>
        /// An absent key returns false without calling base.Remove. The shape line table, by
        /// contrast, always calls base.Remove.
        /// </summary>
        public override bool Remove(Key16 key, bool setModified)
        {
            if (ContainsKey(key))
            {
                ITableItemRefShapeMark shapMark = this[key];
                RemoveFromUsedInformation(shapMark);
                return base.Remove(key, setModified);
            }

            return false;
        }

        internal void RemoveFromUsedInformation(ITableItemRefShapeMark item)
        {
            if (item.KnittingElement.Key.Key != 0)
            {
                // Releases pass the item as owner, as AddToUsedInformation does, so each release
                // matches a registration made on add.
                UpdateModuleUsed(item.KnittingElement, UnionKeKeyOrId.Empty, item);
            }

            if (item.PatternElement.Key.Key != 0)
            {
                UpdatePatternElementUsed((UnionKeyOrId)item.PatternElement.Key, UnionKeyOrId.Empty, item);
            }

            foreach (IKnittingRangePlacementData kre in item.KnittingRangePlacementCollection)
            {
                if (kre.KnittingRangeTableItemKey.Key != 0)
                {
                    UpdateTableUsed(kre.KnittingRangeTableItemKey, Key16.Empty, TableKind.KnittingRangeType, item);
                }
            }
        }

        #endregion protected methods

        #endregion
    }
}
