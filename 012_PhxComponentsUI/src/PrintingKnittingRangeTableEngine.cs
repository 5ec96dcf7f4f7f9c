/*
 * Splits a list of knitting-range table rows into printable pages, first by height and then by
 * width, and wraps each row in a print view model that turns its data into cell strings.
 * CalculatePageCount cuts the rows into chunks that fit the printable height.
 * CalculatePageCountInWidth then measures each chunk's text to widen columns and spreads the
 * optional columns over as many pages as the width needs, each page repeating the key and
 * description columns. Column widths live in static fields and a static dictionary that every page
 * description reads and writes, so widening carries over to later chunks and later engines.
 * PrintableTableKnittingRangeEntries and PrintableSize must be set before the first
 * CalculatePageCount call, whose result is cached in PageDescriptions.
 */
using System.Collections.Generic;
using System.Windows;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Translation;

namespace Phx.Components.UI
{
    internal class PrintingKnittingRangeTableEngine
    {
        public PrintingKnittingRangeTableEngine(Printing printing)
        {
            this.Printing = printing;
        }

        public Printing Printing { get; }

        private List<ITableItemKnittingRangeViewModel> printableTableKnittingRangeEntries;

        public List<ITableItemKnittingRangeViewModel> PrintableTableKnittingRangeEntries
        {
            get { return printableTableKnittingRangeEntries; }
            set { printableTableKnittingRangeEntries = value; }
        }

        /// <summary>
        /// Printable page area; its height sets the rows per chunk and its width is compared
        /// directly with summed, measured column widths.
        /// </summary>
        public Size PrintableSize { get; set; }

        /// <summary>
        /// Null until CalculatePageCount has run; afterwards it holds pages in print order, with
        /// all width pages of one row chunk numbered consecutively before those of the next chunk.
        /// </summary>
        public IEnumerable<KnittingRangePageDescription> PageDescriptions
        {
            get
            {
                return pageDescriptions;
            }
        }

        private List<KnittingRangePageDescription> pageDescriptions;

        /// <summary>
        /// Builds the page list only on the first call and returns its count; later calls return
        /// the cached count even if the entries or PrintableSize changed since. The entries list
        /// must be set first, since the foreach dereferences it. With an empty list no page is
        /// produced and 0 is returned.
        /// </summary>
        public int CalculatePageCount()
        {
            if (pageDescriptions == null)
            {
                pageDescriptions = new List<KnittingRangePageDescription>();

                //active maximum page height => page height - reserved space footer etc.
                double pageHeight = (PrintableSize.Height - 150d);

                //max rows per page => page height / row height text is 12px high + 6px offset
                double maxRowPerPage = pageHeight / (12d + 6);

                // Rows per chunk follow from the height: a printable height of 1050 leaves 900,
                // and 900 / 18 gives 50 rows; a height of 1000 gives about 47.2, and because the
                // count is compared with that fractional limit a chunk closes once it holds 48
                // rows. At a height of 150 or less the limit is zero or negative, so each row
                // becomes its own chunk.
                List<ITableItemKnittingRangeViewModel> itemsInPage = new List<ITableItemKnittingRangeViewModel>();

                foreach (ITableItemKnittingRangeViewModel knittingRangeItem in printableTableKnittingRangeEntries)
                {
                    itemsInPage.Add(knittingRangeItem);

                    if (itemsInPage.Count >= maxRowPerPage)
                    {
                        //calculate width for this set of rows
                        CalculatePageCountInWidth(itemsInPage);

                        //generate next page 
                        itemsInPage = new List<ITableItemKnittingRangeViewModel>();
                    }
                }

                // Flushes the last, partial chunk; skipped when the rows divide evenly into full
                // chunks, so no page set is made for an empty chunk.
                if (itemsInPage.Count > 0)
                {
                    CalculatePageCountInWidth(itemsInPage);
                }
            }

            return pageDescriptions.Count;
        }

        /// <summary>
        /// Column width for knitting entries; separately calculated
        /// </summary>
        private static double columnWidthOfKey = 25;

        /// <summary>
        /// Column width for knitting description; separately calculated
        /// </summary>
        private static double columnWidthOfDescription = 150;

        /// <summary>
        /// Default minimum width of each optional column, keyed by kind, with one entry for each of
        /// the eleven enum values. It is static and SetAddionalColumnWidth writes into it, so a
        /// width raised for one row chunk stays raised for later chunks, for later engine instances
        /// and for page descriptions already recorded, which all read the same entry.
        /// </summary>
        private static readonly Dictionary<KnittingRangePageDescription.AdditionalColumnKind, double>
            widthOfColumns = new Dictionary<KnittingRangePageDescription.AdditionalColumnKind, double>()
            {
                { KnittingRangePageDescription.AdditionalColumnKind.YarnColor, 70},
                { KnittingRangePageDescription.AdditionalColumnKind.FillElement, 60},
                { KnittingRangePageDescription.AdditionalColumnKind.RoundedOnTours, 20},
                { KnittingRangePageDescription.AdditionalColumnKind.Factor, 40},
                { KnittingRangePageDescription.AdditionalColumnKind.Stitches, 30},
                { KnittingRangePageDescription.AdditionalColumnKind.Cm, 45},
                { KnittingRangePageDescription.AdditionalColumnKind.Measure, 20},
                { KnittingRangePageDescription.AdditionalColumnKind.KnittingRangeEnd, 50},
                { KnittingRangePageDescription.AdditionalColumnKind.Density, 20},
                { KnittingRangePageDescription.AdditionalColumnKind.SLFront, 30},
                { KnittingRangePageDescription.AdditionalColumnKind.SLRear, 30},
            };

        /// <summary>
        /// Turns one row chunk into one or more page descriptions that show the same rows. It
        /// widens columns to fit the chunk's text, then fills pages left to right with the optional
        /// columns in enum order until the next one would reach the printable width. Pages are
        /// appended to pageDescriptions with numbers continuing from those already there.
        /// </summary>
        private void CalculatePageCountInWidth(List<ITableItemKnittingRangeViewModel> itemsInPage)
        {
            // Wrapping the rows here supplies the print strings, such as KeName, Measurement and
            // StitchDensity, that are measured below.
            KnittingRangePageDescription twoPageDescription = new KnittingRangePageDescription(this);
            twoPageDescription.SetKnittingRangeEntriesOfPage(itemsInPage);
            // Each running width starts at the currently stored width, so a column can only grow
            // here, never shrink.
            double actualWidth = twoPageDescription.ColumnWidthOfDescription;

            // Only six of the eleven optional columns are measured; YarnColor, RoundedOnTours, Cm,
            // SLFront and SLRear keep their stored widths.
            double columnWidthOfFillingKnittingAction = twoPageDescription.GetAddionalColumnWidth(KnittingRangePageDescription.AdditionalColumnKind.FillElement);
            double columnWidthOfFactor = twoPageDescription.GetAddionalColumnWidth(KnittingRangePageDescription.AdditionalColumnKind.Factor);
            double columnWidthOfStitches = twoPageDescription.GetAddionalColumnWidth(KnittingRangePageDescription.AdditionalColumnKind.Stitches);
            double columnWidthOfMeasure = twoPageDescription.GetAddionalColumnWidth(KnittingRangePageDescription.AdditionalColumnKind.Measure);
            double columnWidthOfKnittingRangeEnd = twoPageDescription.GetAddionalColumnWidth(KnittingRangePageDescription.AdditionalColumnKind.KnittingRangeEnd);
            double columnWidthOfDensity = twoPageDescription.GetAddionalColumnWidth(KnittingRangePageDescription.AdditionalColumnKind.Density);

            #region CalculateMaxWidth
            // Each cell text gets 7 extra units of padding and the widest cell per column wins; a
            // description measuring 180 gives 187, which replaces the default 150.
            foreach (KnittingRangeItemPrintViewModel item in twoPageDescription.KnittingRangeEntriesOfPage)
            {
                actualWidth = System.Math.Max(actualWidth, TextMeasure.Measure(item.Item.Description) + 7);
                columnWidthOfFillingKnittingAction = System.Math.Max(columnWidthOfFillingKnittingAction, TextMeasure.Measure(item.KeName) + 7);
                columnWidthOfFactor = System.Math.Max(columnWidthOfFactor, TextMeasure.Measure(item.Item.Factor.ToString()) + 7);
                columnWidthOfStitches = System.Math.Max(columnWidthOfStitches, TextMeasure.Measure(item.Item.HeightInStitches.ToString()) + 7);
                columnWidthOfMeasure = System.Math.Max(columnWidthOfMeasure, TextMeasure.Measure(item.Measurement) + 7);
                columnWidthOfKnittingRangeEnd = System.Math.Max(columnWidthOfKnittingRangeEnd, TextMeasure.Measure(item.KnittingRangeEnd) + 7);
                columnWidthOfDensity = System.Math.Max(columnWidthOfDensity, TextMeasure.Measure(item.StitchDensity) + 7);
            }

            // ColumnWidthOfDescription only updated if actualWidth > ColumnWidthOfDescription
            if (actualWidth > twoPageDescription.ColumnWidthOfDescription)
            {
                twoPageDescription.ColumnWidthOfDescription = actualWidth;
            }

            // The header label is also measured, without padding, so the column is at least as
            // wide as its caption; the shared width is only written back when the result exceeds
            // it.
            columnWidthOfFillingKnittingAction = System.Math.Max(columnWidthOfFillingKnittingAction, TextMeasure.Measure(TranslationManager.Translation["SingleShapeTypePropertyControl_Label_FillElement"].ToString()));
            if (columnWidthOfFillingKnittingAction > twoPageDescription.GetAddionalColumnWidth(KnittingRangePageDescription.AdditionalColumnKind.FillElement))
            {
                twoPageDescription.SetAddionalColumnWidth(KnittingRangePageDescription.AdditionalColumnKind.FillElement, columnWidthOfFillingKnittingAction);
            }

            columnWidthOfFactor = System.Math.Max(columnWidthOfFactor, TextMeasure.Measure(TranslationManager.Translation["SingleShapeTypePropertyControl_Label_CountPiecesToKnit"].ToString()));
            if (columnWidthOfFactor > twoPageDescription.GetAddionalColumnWidth(KnittingRangePageDescription.AdditionalColumnKind.Factor))
            {
                twoPageDescription.SetAddionalColumnWidth(KnittingRangePageDescription.AdditionalColumnKind.Factor, columnWidthOfFactor);
            }

            columnWidthOfStitches = System.Math.Max(columnWidthOfStitches, TextMeasure.Measure(TranslationManager.Translation["Tables_PatternRangeTable_Column_HeightInStitches"].ToString() + 20.ToString()));
            if (columnWidthOfStitches > twoPageDescription.GetAddionalColumnWidth(KnittingRangePageDescription.AdditionalColumnKind.Stitches))
            {
                twoPageDescription.SetAddionalColumnWidth(KnittingRangePageDescription.AdditionalColumnKind.Stitches, columnWidthOfStitches);
            }

            // Measure, KnittingRangeEnd and Density are widened from their cell text alone, with
            // no header label measured.
            if (columnWidthOfMeasure > twoPageDescription.GetAddionalColumnWidth(KnittingRangePageDescription.AdditionalColumnKind.Measure))
            {
                twoPageDescription.SetAddionalColumnWidth(KnittingRangePageDescription.AdditionalColumnKind.Measure, columnWidthOfMeasure);
            }

            if (columnWidthOfKnittingRangeEnd > twoPageDescription.GetAddionalColumnWidth(KnittingRangePageDescription.AdditionalColumnKind.KnittingRangeEnd))
            {
                twoPageDescription.SetAddionalColumnWidth(KnittingRangePageDescription.AdditionalColumnKind.KnittingRangeEnd, columnWidthOfKnittingRangeEnd);
            }

            if (columnWidthOfDensity > twoPageDescription.GetAddionalColumnWidth(KnittingRangePageDescription.AdditionalColumnKind.Density))
            {
                twoPageDescription.SetAddionalColumnWidth(KnittingRangePageDescription.AdditionalColumnKind.Density, columnWidthOfDensity);
            }
        
            #endregion

            // set actual size of first page
            double actualPageWidth = twoPageDescription.ColumnWidthOfKey + twoPageDescription.ColumnWidthOfDescription;

            List<KnittingRangePageDescription.AdditionalColumnKind> columnKinds = new List<KnittingRangePageDescription.AdditionalColumnKind>();

            // iterate over all kinds of columns and add them until they exceed the page size, then split
            foreach (KnittingRangePageDescription.AdditionalColumnKind kind in System.Enum.GetValues(typeof(KnittingRangePageDescription.AdditionalColumnKind)))
            {
                // The test is strict, so a column that would end exactly at the printable width
                // starts a new page. With default widths and a printable width of 500: key 25 plus
                // description 150 gives 175, then YarnColor, FillElement, RoundedOnTours, Factor,
                // Stitches, Cm and Measure bring it to 460; KnittingRangeEnd would give 510, so
                // the first page closes at 460 and a second page starts at 225 and ends at 305
                // after Density, SLFront and SLRear.
                if (actualPageWidth + twoPageDescription.GetAddionalColumnWidth(kind) < PrintableSize.Width)
                {
                    columnKinds.Add(kind);
                    actualPageWidth += twoPageDescription.GetAddionalColumnWidth(kind);
                }
                else
                {
                    //finish actual page
                    twoPageDescription.ColumnKinds = columnKinds.ToArray();
                    twoPageDescription.RequiredWidth = actualPageWidth;
                    // Numbers count every page recorded so far across all chunks, giving 1, 2, 3
                    // and so on in print order.
                    twoPageDescription.KnittingRangePageNumber = pageDescriptions.Count + 1;
                    pageDescriptions.Add(twoPageDescription);

                    //generate next page 
                    twoPageDescription = new KnittingRangePageDescription(this);
                    // The next page gets its own wrappers for the same rows, so it repeats every
                    // row of the chunk with the key and description columns, and it starts already
                    // holding the column that did not fit.
                    twoPageDescription.SetKnittingRangeEntriesOfPage(itemsInPage);
                    actualPageWidth = twoPageDescription.ColumnWidthOfKey + twoPageDescription.ColumnWidthOfDescription + twoPageDescription.GetAddionalColumnWidth(kind);
                    columnKinds = new List<KnittingRangePageDescription.AdditionalColumnKind>() { kind };
                }
            }

            // After the loop the list holds at least the column that started the current page, so
            // this records the last page of the chunk.
            if (columnKinds.Count > 0)
            {
                twoPageDescription.ColumnKinds = columnKinds.ToArray();
                twoPageDescription.RequiredWidth = actualPageWidth;
                twoPageDescription.KnittingRangePageNumber = pageDescriptions.Count + 1;
                pageDescriptions.Add(twoPageDescription);
            }
        }

        /// <summary>
        /// Describes one printed page: the wrapped rows it shows, the optional columns to the right
        /// of key and description, its width and its number. Its width properties read and write
        /// the engine's static fields and dictionary, so every instance reports the same current
        /// widths.
        /// </summary>
        public class KnittingRangePageDescription : IPageDescription
        {
            internal enum AdditionalColumnKind
            {
                YarnColor,
                FillElement,
                RoundedOnTours,
                Factor,
                Stitches,
                Cm,
                Measure,
                KnittingRangeEnd,
                Density,
                SLFront,
                SLRear
            }

            /// <summary>
            /// Filled only through SetKnittingRangeEntriesOfPage; each call appends, so rows from
            /// repeated calls accumulate.
            /// </summary>
            private readonly List<KnittingRangeItemPrintViewModel> items = new List<KnittingRangeItemPrintViewModel>();

            public KnittingRangePageDescription(PrintingKnittingRangeTableEngine printingKnittingRangeTableEngine)
            {
                this.PrintingKnittingRangeTableEngine = printingKnittingRangeTableEngine;
            }

            public PrintingKnittingRangeTableEngine PrintingKnittingRangeTableEngine { get; set; }

            public int KnittingRangePageNumber { get; set; }

            public List<KnittingRangeItemPrintViewModel> KnittingRangeEntriesOfPage
            {
                get
                {
                    return items;
                }
            }

            public void SetKnittingRangeEntriesOfPage(List<ITableItemKnittingRangeViewModel> entries)
            {
                foreach (ITableItemKnittingRangeViewModel entry in entries)
                {
                    items.Add(new KnittingRangeItemPrintViewModel(entry));
                }
            }

            public int Entries
            {
                get
                {
                    return KnittingRangeEntriesOfPage?.Count ?? 0;
                }
            }

            /// <summary>
            /// Sum of key, description and this page's optional column widths, as added up while
            /// the page was filled.
            /// </summary>
            public double RequiredWidth { get; set; }

            /// <summary>
            /// Column width for knitting entries; separately calculated
            /// </summary>
            public double ColumnWidthOfKey
            {
                get { return columnWidthOfKey; }
                set { columnWidthOfKey = value; }
            }

            /// <summary>
            /// Column width for knitting description; separately calculated
            /// </summary>
            public double ColumnWidthOfDescription
            {
                get { return columnWidthOfDescription; }
                set { columnWidthOfDescription = value; }
            }

            /// <summary>
            /// Optional columns shown on this page, in enum order; null until the engine closes the
            /// page.
            /// </summary>
            internal AdditionalColumnKind[] ColumnKinds { get; set; }

            /// <summary>
            /// Reads the shared static dictionary; since every enum value has an entry, the lookup
            /// succeeds for any defined kind.
            /// </summary>
            internal double GetAddionalColumnWidth(AdditionalColumnKind kind)
            {
                return widthOfColumns[kind];
            }

            /// <summary>
            /// Overwrites the shared entry, changing the width seen by every page description,
            /// including ones already recorded.
            /// </summary>
            internal void SetAddionalColumnWidth(AdditionalColumnKind kind, double value)
            {
                widthOfColumns[kind] = value;
            }
        }
    }

    /// <summary>
    /// Wraps one table row and exposes the strings printed in its cells. Several cells stay empty
    /// on a main row that has sub-rows, so their values appear on the sub-rows, and the numeric
    /// height cells give way to Measurement when a measurement or formula height is set.
    /// </summary>
    internal class KnittingRangeItemPrintViewModel : BindingBase
    {
        public KnittingRangeItemPrintViewModel(ITableItemKnittingRangeViewModel item)
        {
            Item = item;
        }

        public ITableItemKnittingRangeViewModel Item { get; }

        public string KeName
        {
            get
            {
                // Shown for sub-rows and for main rows without sub-rows; a main row with sub-rows,
                // or a row with no knitting action, prints an empty cell.
                if (this.Item.FillingKnittingActionIdentifierViewModel.KnittingActionViewModel != null
                    && (this.Item.IsMainItem == false || this.Item.SubTableItemKnittingRangeCollection.Count == 0))
                {
                    return this.Item.FillingKnittingActionIdentifierViewModel.KnittingActionViewModel.Name;
                }
                return string.Empty;
            }
        }

        public string Factor
        {
            get
            {
                // A row whose height comes from a measurement or formula prints no factor, so this
                // cell is blank whenever Measurement is non-empty.
                if (string.IsNullOrEmpty(this.Measurement) == true)
                {
                    return this.Item.Factor.ToString();
                }
                return string.Empty;
            }
        }

        public string HeightInStitches
        {
            get
            {
                // Blank when Measurement is set or when no stitch height is stored.
                if (string.IsNullOrEmpty(this.Measurement) == true)
                {
                    if (this.Item.HeightInStitches != null)
                    {
                        return this.Item.HeightInStitches.ToString();
                    }
                }
                return string.Empty;
            }
        }

        public string LinearHeight
        {
            get
            {
                if (string.IsNullOrEmpty(this.Measurement) == true)
                {
                    if (this.Item.LinearHeightInCm != null)
                    {
                        // Invariant format with one decimal and group separators, right-aligned to
                        // at least three characters: 7 gives "7.0", 12.34 gives "12.3" and 1234.5
                        // gives "1,234.5".
                        return System.String.Format(
                            System.Globalization.NumberFormatInfo.InvariantInfo, "{0,3:N1}", this.Item.LinearHeightInCm.Value);
                    }
                }
                return string.Empty;
            }
        }

        public string DisplayIndex
        {
            get
            {
                // Main rows print their main index alone and sub-rows append the sub index: main
                // index 2 gives "2", and its sub-row with SubIndex 1 gives "2.1".
                return this.Item.MainIndex.ToString() + (this.Item.IsSubItem ? ("." + this.Item.SubIndex.ToString()) : string.Empty);
            }
        }

        public string YarnColor
        {
            get
            {
                // Same leaf-row rule as KeName: blank on a main row with sub-rows or when no yarn
                // color is set.
                if (this.Item.YarnColorViewModel != null
                    && (this.Item.IsMainItem == false || this.Item.SubTableItemKnittingRangeCollection.Count == 0))
                {
                    return this.Item.YarnColorViewModel.Description;
                }
                return string.Empty;
            }
        }

        public string RoundedOnTours
        {
            get
            {
                if (this.Item.IsRoundedOnTours == true)
                {
                    // Check mark only when IsRoundedOnTours equals true; any other value prints
                    // blank.
                    return "√";
                }
                return string.Empty;
            }
        }

        public string Measurement
        {
            get
            {
                // A height by measurement takes precedence over one by formula, and a key of 0
                // counts as not set. The text is the display index in brackets followed by the
                // description, so index 3 with description Back gives "[3] Back".
                if (this.Item.HeightByMeasurementViewModel != null && this.Item.HeightByMeasurementViewModel.Key.Key != 0)
                {
                    return "[" + this.Item.HeightByMeasurementViewModel.DisplayIndex + "] " + this.Item.HeightByMeasurementViewModel.Description;
                }

                if (this.Item.HeightByFormulaViewModel != null && this.Item.HeightByFormulaViewModel.Key.Key != 0)
                {
                    return "[" + this.Item.HeightByFormulaViewModel.DisplayIndex + "] " + this.Item.HeightByFormulaViewModel.Description;

                }
                return string.Empty;
            }
        }

        public string KnittingRangeEnd
        {
            get
            {
                // The end marker is printed only for rows whose height comes from a measurement or
                // formula; a value not listed in the switch prints nothing.
                if (this.Item.KnittingRangeEnd != null && !string.IsNullOrEmpty(this.Measurement))
                {
                    switch (this.Item.KnittingRangeEnd)
                    {
                        case Phx.Components.Data.PatternData.Tables.KnittingRangeEnd.CompleteRow:
                            return this.Translation["KnittingRangeEnd_CompleteRow_IndicatorText"].ToString();

                        case Phx.Components.Data.PatternData.Tables.KnittingRangeEnd.CompleteSubRow:
                            return this.Translation["KnittingRangeEnd_CompleteSubRow_IndicatorText"].ToString();

                        case Phx.Components.Data.PatternData.Tables.KnittingRangeEnd.Cut:
                            return this.Translation["KnittingRangeEnd_CutRow_IndicatorText"].ToString();

                        case Phx.Components.Data.PatternData.Tables.KnittingRangeEnd.RemoveRow:
                            return this.Translation["KnittingRangeEnd_RemoveRow_IndicatorText"].ToString();

                        case Phx.Components.Data.PatternData.Tables.KnittingRangeEnd.RemoveSubRow:
                            return this.Translation["KnittingRangeEnd_RemoveSubRow_IndicatorText"].ToString();
                    }
                }
                return string.Empty;
            }
        }

        public string StitchDensity
        {
            get
            {
                // Same leaf-row rule as KeName; unlike Measurement, the brackets hold the key
                // itself rather than a display index.
                if (this.Item.IsMainItem == false || this.Item.SubTableItemKnittingRangeCollection.Count == 0)
                {
                    if (this.Item.StitchDensityViewModel != null && this.Item.StitchDensityViewModel.Key.Key != 0)
                    {
                        return $"[{this.Item.StitchDensityViewModel.Key.Key}] {this.Item.StitchDensityViewModel.Description}";
                    }
                }
                return string.Empty;
            }
        }

        public string StitchLengthFront
        {
            get
            {
                // Same leaf-row rule; a key of 0 counts as no stitch length, and the indicator
                // text is printed as it is.
                if (this.Item.IsMainItem == false || this.Item.SubTableItemKnittingRangeCollection.Count == 0)
                {
                    if (this.Item.StitchLengthFrontViewModel != null && this.Item.StitchLengthFrontViewModel.Key.Key != 0)
                    {
                        return this.Item.StitchLengthFrontViewModel.IndicatorText;
                    }
                }
                return string.Empty;
            }
        }

        public string StitchLengthRear
        {
            get
            {
                if (this.Item.IsMainItem == false || this.Item.SubTableItemKnittingRangeCollection.Count == 0)
                {
                    if (this.Item.StitchLengthRearViewModel != null && this.Item.StitchLengthRearViewModel.Key.Key != 0)
                    {
                        return this.Item.StitchLengthRearViewModel.IndicatorText;
                    }
                }
                return string.Empty;
            }
        }
    }
}
