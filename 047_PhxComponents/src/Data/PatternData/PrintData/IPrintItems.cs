/*
 * Holds the print items of one layout area: the full list, typed views that each yield only one
 * item kind, factory methods that return writable items, and Set and Remove to commit or drop
 * items.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.PrintData
{
    public interface IPrintItems : IDataContract
    {
        [NotNull]
        IReadOnlyList<IPrintItemBase> Items
        {
            get;
        }


        [NotNull]
        IEnumerable<IPrintItemText> TextItems
        {
            get;
        }

        [NotNull]
        IEnumerable<IPrintItemImage> ImageItems
        {
            get;
        }

        [NotNull]
        IEnumerable<IPrintItemTable> TableItems
        {
            get;
        }

        [NotNull]
        IEnumerable<IPrintItemSingleShape> SingleShapeItems
        {
            get;
        }

        [NotNull]
        IEnumerable<IPrintItemArrow> ArrowItems
        {
            get;
        }

        /// <summary>
        /// Each factory takes isCustomized, false by default, to mark a new item as differing from
        /// the reference layout.
        /// </summary>
        IPrintItemTextRw CreateNewText(bool isCustomized = false);
        IPrintItemImageRw CreateNewImage(bool isCustomized = false);
        IPrintItemTableRw CreateNewTable(bool isCustomized = false);
        IPrintItemSingleShapeRw CreateNewSingleShape(bool isCustomized = false);
        IPrintItemArrowRw CreateArrow(bool isCustomized = false);

        /// <summary>
        /// Set takes a writable item and returns a read-only one, so edits run through a Create or
        /// GetWritable call, then changes, then Set.
        /// </summary>
        IPrintItemBase Set(IPrintItemBaseRw item);
        void Remove(IPrintItemBase item);
    }
}
