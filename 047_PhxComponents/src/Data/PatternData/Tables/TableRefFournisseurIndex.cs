/*
 * Keeps the table of yarn-feeder index entries and, when it is constructed empty, fills it with
 * fifty default entries. The constructor raises IoStatus.IsLoadingOrCloningActive around the
 * seeding and clears it again only if it raised it, so a caller that is already loading or cloning
 * keeps its flag. InitDefaults builds each entry from a blank object returned by CreateItem, fills
 * in the key, index and color, and passes it to Add. If the table already holds items, it is left
 * untouched.
 */
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    ///     Manages tables for yarn feeders.
    /// </summary>
    internal class TableRefFournisseurIndex : TableRefBase<ITableItemRefFournisseurIndex>, ITableRefFournisseurIndex
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="TableRefFournisseurIndex" /> class.
        /// </summary>
        public TableRefFournisseurIndex([NotNull] PatternProjectData patternProject)
            : base(patternProject)
        {
            // Records whether a load or clone is already under way, so the constructor clears only
            // a flag it raised itself. Clearing a flag that an outer caller set would end that
            // caller's loading state early.
            bool isLoadingOrCloningActive = IoStatus.IsLoadingOrCloningActive;
            if (!isLoadingOrCloningActive)
            {
                IoStatus.IsLoadingOrCloningActive = true;
            }

            // The default entries are added while the flag is raised.
            InitDefaults();
            // Restores the earlier state. If the flag was already set on entry, it stays set.
            if (!isLoadingOrCloningActive)
            {
                IoStatus.IsLoadingOrCloningActive = false;
            }
        }

        /// <summary>
        ///     Gets the type of the table.
        /// </summary>
        public override TableKind Kind => TableKind.FournisseurIndex;

        /// <summary>
        ///     Initializes this table with default entries.
        /// </summary>
        private void InitDefaults()
        {
            // Local helper that gives an entry the same number as both its Key16 and its
            // SfoiIndex. For example, Create(3, ...) yields Key16(3) with SfoiIndex 3. The WPF
            // color is wrapped in a DataColor before the item is added.
            void Create(ushort index, System.Windows.Media.Color color)
            {
                var item = CreateItem();
                item.Key = new Key16(index);
                item.SfoiIndex = index;
                item.ItemColor = new DataColor(color);
                Add(item);
            }

            // Seeding happens only into an empty table. Any existing item, such as one already
            // present when the table is built, skips all fifty defaults.
            if (Items.Any())
            {
                //Only do this, if this is an empty table
                return;
            }

            // Keys run from 1 to 50, one per call, so no duplicates are created. Entries 1 to 20
            // use distinct base colors. Entries 21 to 30 are tints of red: the green and blue
            // channels climb in steps of about 23, from 23 up to 230. Entries 31 to 40 are the
            // same kind of tints for green, and entries 41 to 50 for blue.
            Create(1, System.Windows.Media.Color.FromRgb(255, 0, 0));
            Create(2, System.Windows.Media.Color.FromRgb(0, 255, 0));
            Create(3, System.Windows.Media.Color.FromRgb(0, 0, 255));
            Create(4, System.Windows.Media.Color.FromRgb(0, 0, 0));
            Create(5, System.Windows.Media.Color.FromRgb(255, 255, 0));
            Create(6, System.Windows.Media.Color.FromRgb(255, 128, 128));
            Create(7, System.Windows.Media.Color.FromRgb(128, 255, 128));
            Create(8, System.Windows.Media.Color.FromRgb(128, 128, 255));
            Create(9, System.Windows.Media.Color.FromRgb(100, 100, 100));
            Create(10, System.Windows.Media.Color.FromRgb(255, 255, 128));
            Create(11, System.Windows.Media.Color.FromRgb(128, 128, 0));
            Create(12, System.Windows.Media.Color.FromRgb(140, 0, 0));
            Create(13, System.Windows.Media.Color.FromRgb(0, 140, 0));
            Create(14, System.Windows.Media.Color.FromRgb(0, 0, 140));
            Create(15, System.Windows.Media.Color.FromRgb(170, 170, 170));
            Create(16, System.Windows.Media.Color.FromRgb(255, 127, 0));
            Create(17, System.Windows.Media.Color.FromRgb(0, 255, 255));
            Create(18, System.Windows.Media.Color.FromRgb(255, 0, 255));
            Create(19, System.Windows.Media.Color.FromRgb(0, 127, 127));
            Create(20, System.Windows.Media.Color.FromRgb(127, 0, 55));
            Create(21, System.Windows.Media.Color.FromRgb(255, 23, 23));
            Create(22, System.Windows.Media.Color.FromRgb(255, 46, 46));
            Create(23, System.Windows.Media.Color.FromRgb(255, 69, 69));
            Create(24, System.Windows.Media.Color.FromRgb(255, 92, 92));
            Create(25, System.Windows.Media.Color.FromRgb(255, 115, 115));
            Create(26, System.Windows.Media.Color.FromRgb(255, 138, 138));
            Create(27, System.Windows.Media.Color.FromRgb(255, 161, 161));
            Create(28, System.Windows.Media.Color.FromRgb(255, 184, 185));
            Create(29, System.Windows.Media.Color.FromRgb(255, 207, 207));
            Create(30, System.Windows.Media.Color.FromRgb(255, 230, 230));
            Create(31, System.Windows.Media.Color.FromRgb(23, 255, 23));
            Create(32, System.Windows.Media.Color.FromRgb(46, 255, 46));
            Create(33, System.Windows.Media.Color.FromRgb(69, 255, 69));
            Create(34, System.Windows.Media.Color.FromRgb(92, 255, 92));
            Create(35, System.Windows.Media.Color.FromRgb(115, 255, 115));
            Create(36, System.Windows.Media.Color.FromRgb(138, 255, 138));
            Create(37, System.Windows.Media.Color.FromRgb(161, 255, 161));
            Create(38, System.Windows.Media.Color.FromRgb(184, 255, 184));
            Create(39, System.Windows.Media.Color.FromRgb(207, 255, 207));
            Create(40, System.Windows.Media.Color.FromRgb(230, 255, 230));
            Create(41, System.Windows.Media.Color.FromRgb(23, 23, 255));
            Create(42, System.Windows.Media.Color.FromRgb(46, 46, 255));
            Create(43, System.Windows.Media.Color.FromRgb(69, 69, 255));
            Create(44, System.Windows.Media.Color.FromRgb(92, 92, 255));
            Create(45, System.Windows.Media.Color.FromRgb(115, 115, 255));
            Create(46, System.Windows.Media.Color.FromRgb(138, 138, 255));
            Create(47, System.Windows.Media.Color.FromRgb(161, 161, 255));
            Create(48, System.Windows.Media.Color.FromRgb(184, 184, 255));
            Create(49, System.Windows.Media.Color.FromRgb(207, 207, 255));
            Create(50, System.Windows.Media.Color.FromRgb(230, 230, 255));
        }

        /// <summary>
        ///     Creates a new object, that is suitable for this collection.
        /// </summary>
        public override ITableItemRefFournisseurIndex CreateItem()
        {
            // Returns an unfilled item. The caller, such as InitDefaults, must set its key and
            // other values before adding it.
            return new TableItemRefFournisseurIndex(null);
        }
    }
}
