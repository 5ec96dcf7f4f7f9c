/*
 * Splits the measurement table into printable pages: rows are cut into chunks that fit the
 * printable height, and each chunk gets key and description columns plus, when a shape size is
 * set, that size's value column and optionally its two correction columns. Sub-lines, the rows
 * with Dimensioning set, and the correction columns are included only when the static flags
 * IsPrintTableMeasurement_WithSublines and IsPrintTableMeasurement_WithCorrection are true, and
 * these flags apply to every engine. Column widths are static fields that page descriptions read
 * and write, so widening persists beyond one chunk or engine. PrintableTableMeasurementEntries,
 * PrintableSize and ShapeCollectionViewModel must be set before CalculatePageCount produces a
 * page; the result is cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Translation;

namespace Phx.Components.UI
{
    internal class PrintingMeasurementTableEngine
    {
        /// <summary>
        /// Null until CalculatePageCount runs; PageDescriptions returns it as it is, so it yields
        /// null before that.
        /// </summary>
        private List<PrintingMeasurementTableEngine.MeasurementPageDescription> pageDescriptions;

        private List<Printing.PrintableMeasurementItem> printableTableMeasurementEntries;

        public List<Printing.PrintableMeasurementItem> PrintableTableMeasurementEntries
        {
            get { return printableTableMeasurementEntries; }
            set { printableTableMeasurementEntries = value; }
        }

        public System.Windows.Size PrintableSize { get; set; }

        public IShapeSizeData PrintingShapeSize { get; set; }

        public IShapeCollectionViewModel ShapeCollectionViewModel { get; set; }

        /// <summary>
        /// Static, so the setting applies to all instances and must be set before pages are
        /// calculated.
        /// </summary>
        public static bool IsPrintTableMeasurement_WithSublines { get; set; }

        public static bool IsPrintTableMeasurement_WithCorrection { get; set; }

        public IEnumerable<MeasurementPageDescription> PageDescriptions
        {
            get
            {
                return pageDescriptions;
            }
        }

        /// <summary>
        /// Builds pages once and returns the cached count on later calls. Rows with Dimensioning
        /// set are left out unless IsPrintTableMeasurement_WithSublines is true; the flag is read
        /// while iterating, so the value at the first call decides.
        /// </summary>
        public int CalculatePageCount()
        {
            if (pageDescriptions == null)
            {
                pageDescriptions = new List<MeasurementPageDescription>();
                //active maximum page height => page height - reserved space footer etc.
                double pageHeight = PrintableSize.Height - 150d;

                //max rows per page => page height / row height text is 12px high + 6px spacing
                double maxRowPerPage = pageHeight / (12 + 6);
                // With a printable height of 1050 the limit is 900 / 18 = 50 rows per chunk; a
                // fractional limit such as 47.2 closes a chunk at 48 rows.
                var itemsInPage = new List<Printing.PrintableMeasurementItem>();

                foreach (Printing.PrintableMeasurementItem measurementItem in this.printableTableMeasurementEntries.Where(i => i.Dimensioning == null || PrintingMeasurementTableEngine.IsPrintTableMeasurement_WithSublines))
                {
                    itemsInPage.Add(measurementItem);

                    if (itemsInPage.Count >= maxRowPerPage)
                    {
                        this.CalculatePageCountInWidth(itemsInPage);
                        // A new list is needed rather than clearing this one, because the page
                        // description just built keeps this very instance as its
                        // MeasurementEntriesOfPage.
                        itemsInPage = new List<Printing.PrintableMeasurementItem>();
                    }
                }

                // Flushes the final, partial chunk; skipped when the rows fill whole chunks
                // exactly.
                if (itemsInPage.Count > 0)
                {
                    this.CalculatePageCountInWidth(itemsInPage);
                }
            }

            return this.pageDescriptions.Count;
        }

        /// <summary>
        /// Column width for measurement key;
        /// </summary>
        private static double columnWidthOfKey = 25;

        /// <summary>
        /// Column width for measurement description;
        /// </summary>
        private static double columnWidthOfDescription = 150;

        /// <summary>
        /// Column width for group values per shape
        /// </summary>
        private static double columnWidthOfGroupValue = 25;

        /// <summary>
        /// Column width for correction value per shape in linear unit
        /// </summary>
        private static double columnWidthOfCorrectionInLinearUnit = 40;

        /// <summary>
        /// Column width for correction value per shape in stitch unit
        /// </summary>
        private static double columnWidthOfCorrectionInStitchUnit = 40;

        /// <summary>
        /// Builds the page or pages for one row chunk. The description column grows to the widest
        /// description plus 7, and the value and correction columns grow to one common width taken
        /// from the shape size name plus 7 and the unit label. With a shape size, key, description
        /// and shape area must stay strictly under the printable width to share a page; otherwise a
        /// page without shape columns is recorded first and a second page with the same rows
        /// carries the shape size.
        /// </summary>
        private void CalculatePageCountInWidth(List<Printing.PrintableMeasurementItem> itemsInPage)
        {
            // UnitName reads the grading settings of ShapeCollectionViewModel, which must be set
            // by this point.
            var twoPageDescription = new MeasurementPageDescription
            {
                MeasurementEntriesOfPage = itemsInPage,
                UnitName = this.UnitName
            };

            double actualWidth = twoPageDescription.ColumnWidthOfDescription;

            foreach (Printing.PrintableMeasurementItem item in itemsInPage)
            {
                actualWidth = System.Math.Max(actualWidth, TextMeasure.Measure(item.MeasurementItem.Description) + 7);
            }

            //measurement description has min column width
            if (actualWidth > twoPageDescription.ColumnWidthOfDescription)
            {
                twoPageDescription.ColumnWidthOfDescription = actualWidth;
            }

            // Only this single shape size is laid out; a null size gives a page of key and
            // description only.
            var shapeSize = this.PrintingShapeSize;

            // Measured from zero rather than from the stored widths; the same value then raises
            // whichever of the three shape columns is narrower.
            actualWidth = System.Math.Max(0, TextMeasure.Measure(shapeSize?.Name ?? string.Empty) + 7);
            actualWidth = System.Math.Max(actualWidth, TextMeasure.Measure("+/- " + this.UnitName + 7));
            
            if (actualWidth > twoPageDescription.ColumnWidthOfGroupValue)
            {
                twoPageDescription.ColumnWidthOfGroupValue = actualWidth;
            }

            if (actualWidth > twoPageDescription.ColumnWidthOfCorrectionInStitchUnit)
            {
                twoPageDescription.ColumnWidthOfCorrectionInStitchUnit = actualWidth;
            }

            if (actualWidth > twoPageDescription.ColumnWidthOfCorrectionInLinearUnit)
            {
                twoPageDescription.ColumnWidthOfCorrectionInLinearUnit = actualWidth;
            }

            // set actual page size with one shape size
            double actualPageWidth = twoPageDescription.ColumnWidthOfKey + twoPageDescription.ColumnWidthOfDescription;
            var shapeSizes = new List<IShapeSizeData>();
            // At default widths with corrections on, the shape area is 25 + 40 + 40 = 105, so key
            // 25 plus description 150 needs a printable width above 280 to fit all on one page.
            double shapeAreaWidth = twoPageDescription.ColumnWidthOfGroupValue;
            
            if (IsPrintTableMeasurement_WithCorrection)
            {
                shapeAreaWidth += twoPageDescription.ColumnWidthOfCorrectionInLinearUnit + twoPageDescription.ColumnWidthOfCorrectionInStitchUnit;
            }

            // iterate over all shape size until they exceed the page size, then split
            if (shapeSize != null)
            {
                if (actualPageWidth + shapeAreaWidth < this.PrintableSize.Width)
                {
                    shapeSizes.Add(shapeSize);
                    actualPageWidth += shapeAreaWidth;
                }
                else
                {
                    //finish actual page
                    twoPageDescription.ShapeSizesOfPage = shapeSizes;
                    twoPageDescription.RequiredWidth = actualPageWidth;
                    twoPageDescription.MeasurementPageNumber = pageDescriptions.Count + 1;
                    pageDescriptions.Add(twoPageDescription);

                    //generate next page 
                    twoPageDescription = new MeasurementPageDescription
                    {
                        MeasurementEntriesOfPage = itemsInPage,
                        UnitName = this.UnitName,
                    };
                    actualPageWidth = twoPageDescription.ColumnWidthOfKey + twoPageDescription.ColumnWidthOfDescription;
                    shapeSizes = new List<IShapeSizeData>();
                    shapeSizes.Add(shapeSize);
                    actualPageWidth += shapeAreaWidth;
                }

                // Both branches above put the shape size in the list, so this always records the
                // last page.
                if (shapeSizes.Count > 0)
                {
                    twoPageDescription.ShapeSizesOfPage = shapeSizes;
                    twoPageDescription.RequiredWidth = actualPageWidth;
                    twoPageDescription.MeasurementPageNumber = this.pageDescriptions.Count + 1;
                    this.pageDescriptions.Add(twoPageDescription);
                }
            }
            else
            {
                // Without a shape size, ShapeSizesOfPage is null rather than an empty list.
                twoPageDescription.ShapeSizesOfPage = null;
                twoPageDescription.RequiredWidth = actualPageWidth;
                twoPageDescription.MeasurementPageNumber = this.pageDescriptions.Count + 1;
                this.pageDescriptions.Add(twoPageDescription);
            }
        }

        private string UnitName
        {
            get
            {
                // Only cm maps to the cm label; any other input unit prints the inch label.
                if (this.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.UserInputUnit == ShapeInputUnit.cm)
                {
                    return TranslationManager.Translation["cmUnitItem"].ToString();
                }
                else
                {
                    return TranslationManager.Translation["InchUnitItem"].ToString();
                }
            }
        }

        /// <summary>
        /// Page record for one chunk of rows; its width properties are views onto the engine's
        /// static fields, so all instances share them.
        /// </summary>
        public class MeasurementPageDescription : IPageDescription
        {
            public int MeasurementPageNumber { get; set; }

            /// <summary>
            /// The same list instance built in CalculatePageCount; two pages made from one chunk
            /// share it.
            /// </summary>
            public List<Printing.PrintableMeasurementItem> MeasurementEntriesOfPage { get; set; }

            public int Entries
            {
                get
                {
                    return MeasurementEntriesOfPage?.Count ?? 0;
                }
            }

            public string UnitName { get; set; }

            public List<IShapeSizeData> ShapeSizesOfPage { get; set; }

            public double RequiredWidth { get; set; }

            /// <summary>
            /// Column width for measurement key; separately calculated
            /// </summary>
            public double ColumnWidthOfKey
            {
                get { return columnWidthOfKey; }
                set { columnWidthOfKey = value; }
            }

            /// <summary>
            /// Column width for measurement description; separately calculated
            /// </summary>
            public double ColumnWidthOfDescription
            {
                get { return columnWidthOfDescription; }
                set { columnWidthOfDescription = value; }
            }

            /// <summary>
            /// Column width for group values for each shape; separately calculated
            /// </summary>
            public double ColumnWidthOfGroupValue
            {
                get { return columnWidthOfGroupValue; }
                set { columnWidthOfGroupValue = value; }
            }

            /// <summary>
            /// Column width for all correction values in linear unit of each shape; separately calculated
            /// </summary>
            public double ColumnWidthOfCorrectionInLinearUnit
            {
                get { return columnWidthOfCorrectionInLinearUnit; }
                set { columnWidthOfCorrectionInLinearUnit = value; }
            }

            /// <summary>
            /// Column width for all correction values in stitch unit of each shape; separately calculated
            /// </summary>
            public double ColumnWidthOfCorrectionInStitchUnit
            {
                get { return columnWidthOfCorrectionInStitchUnit; }
                set { columnWidthOfCorrectionInStitchUnit = value; }
            }
        }
    }
}
