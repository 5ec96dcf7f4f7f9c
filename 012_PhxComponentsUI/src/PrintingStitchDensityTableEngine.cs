/*
 * Splits stitch density table entries into printed pages and sizes the columns of each page.
 * CalculatePageCount builds the page list once from PrintableTableStitchDensityEntries and
 * PrintableSize, so both must be set before its first call. Later calls return the cached count,
 * and PageDescriptions is null until that first call. Each full chunk of entries, and the final
 * partial one, goes to CalculatePageCountInWidth. That method measures the chunk's texts and
 * header captions, widens the page's columns, drops the knit check columns when they are unused,
 * and appends the page with a 1-based number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Translation;

namespace Phx.Components.UI
{
    internal class PrintingStitchDensityTableEngine
    {
        /// <summary>
        /// Null until the first CalculatePageCount call; once it is set, later calls do not
        /// paginate again.
        /// </summary>
        private List<StitchDensityPageDescription> pageDescriptions;
        private List<ITableItemStitchDensityViewModel> printableTableStitchDensityEntries;

        /// <summary>
        /// Property to access the stitch density entries to print.
        /// </summary>
        public List<ITableItemStitchDensityViewModel> PrintableTableStitchDensityEntries { get => this.printableTableStitchDensityEntries; set => printableTableStitchDensityEntries = value; }

        /// <summary>
        /// Only Height is read: 150 units are reserved and the rest is divided into rows 18 units
        /// high.
        /// </summary>
        public Size PrintableSize { get; set; }

        /// <summary>
        /// May be null; the height column header then uses the rows caption.
        /// </summary>
        public IShapeCollectionViewModel ShapeCollectionViewModel { get; set; }

        /// <summary>
        /// Gets the page descriptions.
        /// </summary>
        public IEnumerable<StitchDensityPageDescription> PageDescriptions => pageDescriptions;

        public int CalculatePageCount()
        {
            // Pagination runs only once, so changing the entries or PrintableSize afterwards does
            // not rebuild the pages while this list exists.
            if (this.pageDescriptions == null)
            {
                this.pageDescriptions = new List<StitchDensityPageDescription>();

                var printableViewHeightForEntries = this.PrintableSize.Height - 150.0D;
                var entryheight = 18;
                // This is a double, so a page is cut at the first whole count that reaches it. A
                // height of 1050 gives (1050 - 150) / 18 = 50 rows per page, and 1060 gives about
                // 50.6, so 51 rows. A height of 150 or less makes it zero or negative, so each
                // entry gets its own page.
                var entriesOnPage = printableViewHeightForEntries / entryheight;
                var entriesInPage = new List<ITableItemStitchDensityViewModel>();
                // The entry list must be set; an empty list yields zero pages.
                foreach (var tableEntryOfYarn in this.printableTableStitchDensityEntries)
                {
                    entriesInPage.Add(tableEntryOfYarn);
                    if (entriesInPage.Count >= entriesOnPage)
                    {
                        this.CalculatePageCountInWidth(entriesInPage);
                        entriesInPage = new List<ITableItemStitchDensityViewModel>();
                    }
                }

                // Flushes the remainder, e.g. 120 entries at 50 per page give pages of 50, 50 and
                // 20.
                if (entriesInPage.Count > 0)
                {
                    this.CalculatePageCountInWidth(entriesInPage);
                }
            }

            return this.pageDescriptions.Count;
        }

        private void CalculatePageCountInWidth(List<ITableItemStitchDensityViewModel> itemsInPage)
        {
            // The chunk list itself becomes the page's entries, which is why the caller starts a
            // new list after each call.
            var page = new StitchDensityPageDescription() { StitchDensityEntriesOfPage = itemsInPage };
            double columnWidthOfDescription = page.ColumnWidthOfDescription;
            double columnWidthOfWidth = page.ColumnWidthOfWidth;
            double columnWidthOfHeight = page.ColumnWidthOfHeight;

            foreach (var tableEntryOfStitchDensitySpec in itemsInPage)
            {
                // Each width becomes the widest text plus 7 units of padding, but never less than
                // the page default. Needles and Rows are formatted with up to two decimals, e.g.
                // 12.5 gives 12.5 and 3 gives 3.
                columnWidthOfDescription = Math.Max(columnWidthOfDescription, TextMeasure.Measure(tableEntryOfStitchDensitySpec.Description) + 7);
                columnWidthOfWidth = Math.Max(columnWidthOfWidth, TextMeasure.Measure(tableEntryOfStitchDensitySpec.Needles.ToString("###.##")) + 7);
                columnWidthOfHeight = Math.Max(columnWidthOfHeight, TextMeasure.Measure(tableEntryOfStitchDensitySpec.Rows.ToString("###.##")) + 7);
            }

            // The column widths are held per page description, so widening here affects only
            // this page.
            if (columnWidthOfDescription > page.ColumnWidthOfDescription)
            {
                page.ColumnWidthOfDescription = columnWidthOfDescription;
            }

            // The width and height columns must also fit their header captions; the description
            // column is measured against entries only.
            columnWidthOfWidth = Math.Max(columnWidthOfWidth, TextMeasure.Measure(Phx.Translation.TranslationManager.Translation["WidthStitchHeaderTables"].ToString()) + 7);
            columnWidthOfHeight = Math.Max(columnWidthOfHeight, TextMeasure.Measure(Phx.Translation.TranslationManager.Translation["HeightStitchHeaderTables"].ToString()) + 7);
            // The hand knitting caption is chosen only when the grading properties report that
            // method. A null ShapeCollectionViewModel makes the comparison false and selects the
            // rows caption. The height column must fit both this caption and the general height
            // caption.
            var heightTranslationTyp = this.ShapeCollectionViewModel?.GradingDataViewModel.GradingPropertiesDataViewModel.IsHandKnittingMethod == true ?
                Phx.Translation.TranslationManager.Translation["HeightinHandKnittingHeaderTables"].ToString() :
                Phx.Translation.TranslationManager.Translation["HeightInRowsHeaderTables"].ToString();
            columnWidthOfHeight = Math.Max(columnWidthOfHeight, TextMeasure.Measure(heightTranslationTyp) + 7);
            if (columnWidthOfWidth > page.ColumnWidthOfWidth)
            {
                page.ColumnWidthOfWidth = columnWidthOfWidth;
            }

            if (columnWidthOfHeight > page.ColumnWidthOfHeight)
            {
                page.ColumnWidthOfHeight = columnWidthOfHeight;
            }

            // The two knit check columns are dropped only when no entry on this page has a checked
            // needle or row value; setting them to 0 affects only this page.
            if (!itemsInPage.Any(m => m.NeedlesAfterKnitForChecking.HasValue || m.RowsAfterKnitForChecking.HasValue))
            {
                page.ColumnWidthOfKnitRows = page.ColumnWidthOfKnitNeedles = 0;
            }

            // Adds up all six columns, with dropped knit columns counting as 0; at the defaults
            // this is 25 + 150 + 40 + 40 + 110 + 150 = 515.
            page.RequiredWidth = page.ColumnWidthOfKey + page.ColumnWidthOfDescription +
                                 page.ColumnWidthOfWidth + page.ColumnWidthOfHeight +
                                 page.ColumnWidthOfKnitNeedles + page.ColumnWidthOfKnitRows;
            // Numbers follow the order of insertion, so the first page is 1.
            page.StitchDensityPageNumber = this.pageDescriptions.Count + 1;
            this.pageDescriptions.Add(page);
        }

        /// <summary>
        /// Holds the entries and column widths of one page; the widths are per instance and start
        /// at the defaults below.
        /// </summary>
        public class StitchDensityPageDescription : IPageDescription
        {
            public int StitchDensityPageNumber { get; set; }

            public List<ITableItemStitchDensityViewModel> StitchDensityEntriesOfPage { get; set; }

            /// <summary>
            /// Zero when no entry list is set.
            /// </summary>
            public int Entries => this.StitchDensityEntriesOfPage?.Count ?? 0;

            public double RequiredWidth { get; set; }

            private double columnWidthOfKey = 25.0D;

            public double ColumnWidthOfKey { get => columnWidthOfKey; set => columnWidthOfKey = value; }

            private double columnWidthOfDescription = 150.0D;

            public double ColumnWidthOfDescription { get => columnWidthOfDescription; set => columnWidthOfDescription = value; }

            private double columnWidthOfWidth = 40.0D;

            public double ColumnWidthOfWidth { get => columnWidthOfWidth; set => columnWidthOfWidth = value; }

            private double columnWidthOfHeight = 40.0D;

            public double ColumnWidthOfHeight { get => columnWidthOfHeight; set => columnWidthOfHeight = value; }

            private double columnWidthOfKnitNeedles = 110.0D;

            public double ColumnWidthOfKnitNeedles { get => columnWidthOfKnitNeedles; set => columnWidthOfKnitNeedles = value; }

            private double columnWidthOfKnitRows = 150.0D;

            public double ColumnWidthOfKnitRows { get => columnWidthOfKnitRows; set => columnWidthOfKnitRows = value; }
        }
    }
}
