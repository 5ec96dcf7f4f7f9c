/*
 * Splits yarn table entries into printed pages, builds the rows each page prints, and sizes the
 * columns. CalculatePageCount paginates once from PrintableTableYarnEntries and PrintableSize and
 * caches the page list. Each chunk goes to CalculatePageCountInWidth, which creates a
 * YarnPageDescription and has it wrap the entries as YarnItemPrintViewModel rows, with weights
 * taken from the yarn consumption of the Printing object. It then widens the columns to fit the
 * rows and header captions and appends the page. Column widths live in static fields of
 * YarnPageDescription, so every page and every later engine shares the widened values and keeps
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Translation;

namespace Phx.Components.UI
{
    internal class PrintingYarnTableEngine
    {
        /// <summary>
        /// Null until CalculatePageCount first runs; once it is set, later calls reuse it
        /// unchanged.
        /// </summary>
        private List<YarnPageDescription> pageDescriptions;
        private List<ITableItemYarnViewModel> printableTableYarnEntries;

        /// <summary>
        /// The Printing instance supplies the yarn consumption that each page reads when it builds
        /// its rows.
        /// </summary>
        public PrintingYarnTableEngine(Printing printing)
        {
            this.Printing = printing;
        }
        public Printing Printing { get; }

        /// <summary>
        /// Property to access the yarn entries to print.
        /// </summary>
        public List<ITableItemYarnViewModel> PrintableTableYarnEntries { get => this.printableTableYarnEntries; set => printableTableYarnEntries = value; }

        /// <summary>
        /// Only Height is read: 150 units are reserved for other content and the rest holds rows 18
        /// units high.
        /// </summary>
        public Size PrintableSize { get; set; }

        /// <summary>
        /// Gets the page descriptions.
        /// </summary>
        public IEnumerable<YarnPageDescription> PageDescriptions => pageDescriptions;

        public int CalculatePageCount()
        {
            if (this.pageDescriptions == null)
            {
                this.pageDescriptions = new List<YarnPageDescription>();

                var printableViewHeightForEntries = this.PrintableSize.Height - 150.0D;
                var entryheight = 18;
                // For a height of 1050 this gives (1050 - 150) / 18 = 50 entries per page. A sum
                // row that a page adds later is not counted in this split.
                var entriesOnPage = printableViewHeightForEntries / entryheight;
                var entriesInPage = new List<ITableItemYarnViewModel>();
                // The entry list must be set before the first call; an empty list gives zero pages
                // and no sum rows.
                foreach (var tableEntryOfYarn in this.printableTableYarnEntries)
                {
                    entriesInPage.Add(tableEntryOfYarn);
                    if (entriesInPage.Count >= entriesOnPage)
                    {
                        this.CalculatePageCountInWidth(entriesInPage);
                        entriesInPage = new List<ITableItemYarnViewModel>();
                    }
                }

                // Flushes the last partial chunk, e.g. 120 entries at 50 per page give pages of
                // 50, 50 and 20.
                if (entriesInPage.Count > 0)
                {
                    this.CalculatePageCountInWidth(entriesInPage);
                }
            }

            return this.pageDescriptions.Count;
        }

        private void CalculatePageCountInWidth(List<ITableItemYarnViewModel> itemsInPage)
        {
            // The page keeps a back reference so SetYarnEntriesOfPage can reach Printing. The rows
            // must be built before measuring, because the loop below reads them.
            var page = new YarnPageDescription(this);
            page.SetYarnEntriesOfPage(itemsInPage);
            // These start from the shared static widths, so on a later page they already include
            // any widening done for earlier pages.
            double columnWidthOfDescription = page.ColumnWidthOfDescription;
            double columnWidthOfQualityUnit = page.ColumnWidthOfQualityUnit;
            double columnWidthOfQuality = page.ColumnWidthOfQuality;
            double columnWidthOfThreadsInYarn = page.ColumnWidthOfThreadsInYarn;
            double columnWidthOfVendor = page.ColumnWidthOfVendor;
            double columnWidthOfWeight = page.ColumnWidthOfWeight;
            double columnWidthOfWeightPercent = page.ColumnWidthOfWeightPercent;


            // Iterates the built rows, including the sum row when one was added. That row's Item
            // is null, so its description and vendor lookups receive null.
            foreach (var tableEntryOfYarn in page.YarnEntriesOfPage)
            {
                // The description text is resolved through GetTextByGID before it is measured.
                // Each column grows to its widest text plus 7 units of padding.
                columnWidthOfDescription = Math.Max(columnWidthOfDescription, TextMeasure.Measure(TranslationManager.GetTextByGID.Invoke(tableEntryOfYarn.Item?.Description)) + 7);
                columnWidthOfQualityUnit = Math.Max(columnWidthOfQualityUnit, TextMeasure.Measure(tableEntryOfYarn.QualityUnit) + 7);
                columnWidthOfQuality = Math.Max(columnWidthOfQuality, TextMeasure.Measure(tableEntryOfYarn.Quality) + 7);
                columnWidthOfVendor = Math.Max(columnWidthOfVendor, TextMeasure.Measure(tableEntryOfYarn.Item?.Vendor) + 7);
                columnWidthOfWeight = Math.Max(columnWidthOfWeight, TextMeasure.Measure(tableEntryOfYarn.Weight) + 7);
                columnWidthOfWeightPercent = Math.Max(columnWidthOfWeightPercent, TextMeasure.Measure(tableEntryOfYarn.WeightPercent) + 7);
            }

            if (columnWidthOfDescription > page.ColumnWidthOfDescription)
            {
                page.ColumnWidthOfDescription = columnWidthOfDescription;
            }

            // The quality, quality unit, threads, vendor, weight and percent columns must also fit
            // their header captions; the description column is measured against rows only.
            columnWidthOfQuality = Math.Max(columnWidthOfQuality, TextMeasure.Measure(Phx.Translation.TranslationManager.Translation["Tables_YarnDefinition_Column_YarnQuality"].ToString()) + 7);
            if (columnWidthOfQuality > page.ColumnWidthOfQuality)
            {
                page.ColumnWidthOfQuality = columnWidthOfQuality;
            }

            columnWidthOfQualityUnit = Math.Max(columnWidthOfQualityUnit, TextMeasure.Measure(Phx.Translation.TranslationManager.Translation["Tables_YarnDefinition_Column_QualityUnity"].ToString()) + 7);

            if (columnWidthOfQualityUnit > page.ColumnWidthOfQualityUnit)
            {
                page.ColumnWidthOfQualityUnit = columnWidthOfQualityUnit;
            }

            // The threads-in-yarn column is sized from its caption alone, since no row value is
            // measured for it.
            columnWidthOfThreadsInYarn = Math.Max(columnWidthOfThreadsInYarn, TextMeasure.Measure(Phx.Translation.TranslationManager.Translation["Tables_YarnDefinition_Column_YarnThreadsNumber"].ToString()) + 7);
            if (columnWidthOfThreadsInYarn > page.ColumnWidthOfThreadsInYarn)
            {
                page.ColumnWidthOfThreadsInYarn = columnWidthOfThreadsInYarn;
            }

            columnWidthOfVendor = Math.Max(columnWidthOfVendor, TextMeasure.Measure(Phx.Translation.TranslationManager.Translation["Tables_YarnDefinition_Column_Material"].ToString()) + 7);
            if (columnWidthOfVendor > page.ColumnWidthOfVendor)
            {
                page.ColumnWidthOfVendor = columnWidthOfVendor;
            }

            columnWidthOfWeight = Math.Max(columnWidthOfWeight, TextMeasure.Measure(Phx.Translation.TranslationManager.Translation["WeightPatternPropsDiaTableHead"].ToString()) + 7);
            if (columnWidthOfWeight > page.ColumnWidthOfWeight)
            {
                page.ColumnWidthOfWeight = columnWidthOfWeight;
            }

            columnWidthOfWeightPercent = Math.Max(columnWidthOfWeightPercent, TextMeasure.Measure(Phx.Translation.TranslationManager.Translation["PercentPatternPropsDiaTableHead"].ToString()) + 7);
            if (columnWidthOfWeightPercent > page.ColumnWidthOfWeightPercent)
            {
                page.ColumnWidthOfWeightPercent = columnWidthOfWeightPercent;
            }
            // Adds up all eight columns; at the starting widths this is 25 + 150 + 50 + 50 + 50 +
            // 100 + 50 + 50 = 525.
            page.RequiredWidth = page.ColumnWidthOfYarnNumber + page.ColumnWidthOfDescription +
                                 page.ColumnWidthOfQualityUnit + page.ColumnWidthOfQuality +
                                 page.ColumnWidthOfThreadsInYarn + page.ColumnWidthOfVendor +
                                 page.ColumnWidthOfWeight + page.ColumnWidthOfWeightPercent;
            // Numbers follow the order of insertion, so the first page is 1.
            page.YarnPageNumber = this.pageDescriptions.Count + 1;
            this.pageDescriptions.Add(page);
        }

        /// <summary>
        /// One printed page: its rows, plus column widths that every instance shares through static
        /// fields.
        /// </summary>
        public class YarnPageDescription
        {
            public YarnPageDescription(PrintingYarnTableEngine printingYarnTableEngine)
            {
                PrintingYarnTableEngine = printingYarnTableEngine;
            }
            public PrintingYarnTableEngine PrintingYarnTableEngine { get; set; }
            public int YarnPageNumber { get; set; }
            /// <summary>
            /// Rows are only appended, so calling SetYarnEntriesOfPage twice adds the entries a
            /// second time.
            /// </summary>
            private readonly List<YarnItemPrintViewModel> items = new List<YarnItemPrintViewModel>();
            public List<YarnItemPrintViewModel> YarnEntriesOfPage => items;

            public void SetYarnEntriesOfPage(List<ITableItemYarnViewModel> entries)
            {
                // Total consumption for the printed shape size. A weight of exactly 0 leaves every
                // weight and percent unset and adds no sum row.
                var yarnConsumtion = this.PrintingYarnTableEngine.Printing.PrintingShapeSizeDataViewModel.YarnConsumption;

                foreach (var item in entries)
                {
                    var tableEntryOfYarn = item;
                    var yarnItem = new YarnItemPrintViewModel(item);

                    if (!yarnConsumtion.Weight.Equals(0.0))
                    {
                        // Looks up the entry's yarn in the consumption table by its Key.Key. A
                        // result whose Key.Key is 0 counts as not found and leaves Weight and
                        // WeightPercent null.
                        var result = yarnConsumtion.YarnNumbersAndValues.FirstOrDefault(p => p.Key.Key == ((ITableItemRefBaseViewModel)tableEntryOfYarn).Key.Key);
                        if (result.Key.Key != 0)
                        {
                            // The percent shows two decimals and is padded to at least three
                            // characters, e.g. 12.5 becomes 12.50. The weight is the total times
                            // the percent over 100, rounded to two places with halves away from
                            // zero, e.g. 200 and 12.5 give 25.
                            yarnItem.WeightPercent = $"{result.Value,3:N2}";
                            yarnItem.Weight = $"{Math.Round(yarnConsumtion.Weight * result.Value / 100, 2, MidpointRounding.AwayFromZero)}";
                        }
                    }

                    items.Add(yarnItem);
                }

                // Each page ends with its own sum row carrying the full total and 100.00 percent,
                // so a full page holds one row more than the split counted.
                if (!yarnConsumtion.Weight.Equals(0.0))
                {
                    var sumItem = new YarnItemPrintViewModel(null)
                    {
                        Weight = $"{yarnConsumtion.Weight,3:N2}",
                        WeightPercent = $"{100,3:N2}"
                    };
                    items.Add(sumItem);
                }
            }

            public int Entries => this.YarnEntriesOfPage?.Count ?? 0;

            public double RequiredWidth { get; set; }

            /// <summary>
            /// Static: assigning through any instance changes this width for all pages. Measuring
            /// starts from the current value, so the engine only ever widens it.
            /// </summary>
            private static double columnWidthOfYarnNumber = 25.0D;

            public double ColumnWidthOfYarnNumber { get => columnWidthOfYarnNumber; set => columnWidthOfYarnNumber = value; }

            private static double columnWidthOfDescription = 150.0D;

            public double ColumnWidthOfDescription { get => columnWidthOfDescription; set => columnWidthOfDescription = value; }

            private static double columnWidthOfQualityUnit = 50.0D;

            private static double columnWidthOfQuality = 50.0D;

            public double ColumnWidthOfQuality { get => columnWidthOfQuality; set => columnWidthOfQuality = value; }

            private static double columnWidthOfThreadsInYarn = 50.0D;

            public double ColumnWidthOfThreadsInYarn { get => columnWidthOfThreadsInYarn; set => columnWidthOfThreadsInYarn = value; }


            public double ColumnWidthOfQualityUnit { get => columnWidthOfQualityUnit; set => columnWidthOfQualityUnit = value; }

            private static double columnWidthOfVendor = 100.0D;

            public double ColumnWidthOfVendor { get => columnWidthOfVendor; set => columnWidthOfVendor = value; }

            private static double columnWidthOfWeight = 50.0D;

            public double ColumnWidthOfWeight { get => columnWidthOfWeight; set => columnWidthOfWeight = value; }

            private static double columnWidthOfWeightPercent = 50.0D;

            public double ColumnWidthOfWeightPercent { get => columnWidthOfWeightPercent; set => columnWidthOfWeightPercent = value; }
        }
    }

    /// <summary>
    /// Wraps one yarn entry as a printed row; a null item marks the sum row.
    /// </summary>
    internal class YarnItemPrintViewModel : BindingBase
    {
        public YarnItemPrintViewModel(ITableItemYarnViewModel item)
        {
            Item = item;
        }

        public ITableItemYarnViewModel Item { get; }

        /// <summary>
        /// The sum row shows the sigma sign as its description.
        /// </summary>
        public string Description => Item == null ? "Ʃ" : Item.Description;

        /// <summary>
        /// Null for the sum row.
        /// </summary>
        public string QualityUnit => Item?.QualityUnit.ToString();

        public string Quality
        {
            get
            {
                if (Item != null)
                {
                    // Whole qualities print without decimals, e.g. 3.0 gives 3; other values get
                    // one decimal, e.g. 2.5 gives 2.5. The sum row gets an empty string.
                    return Item.Quality.Equals((int)Item.Quality) ? ((int)Item.Quality).ToString() : $"{Item.Quality,3:N1}";
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Set only when the consumption lookup for the page succeeds, or on the sum row; otherwise
        /// null.
        /// </summary>
        public string Weight { get; set; }

        public string WeightPercent { get; set; }
    }
}
