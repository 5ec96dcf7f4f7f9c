/*
 * Supplies one page of the stitch density table for printing and exposes its rows and a numbered
 * caption for binding. Init adds key, description, width and height columns, binding each to a
 * property named from the page's first row. It adds two check columns as well when the page gives
 * the knit-needles column a positive width. Numeric columns go through DoubleFormatConverter with
 * N2. Height headers switch to hand-knitting wording when the shape collection's grading says the
 * hand knitting method is used.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Property = Phx.Components.UI.BasicControls.Helpers.Property;
using TableView;
using Phx.Components.UI;

namespace Phx.Components.UI
{
    class StitchDensityTableGridViewModel : PrintViewModelBase
    {
        readonly PrintingStitchDensityTableEngine.StitchDensityPageDescription pageDescription;

        public StitchDensityTableGridViewModel(PrintingStitchDensityTableEngine.StitchDensityPageDescription pageDescription)
        {
            this.pageDescription = pageDescription;
        }

        [Bindable(true)]
        public IEnumerable<ITableItemStitchDensityViewModel> TableItems { get { return this.pageDescription.StitchDensityEntriesOfPage; } }

        [Bindable(true)]
        public string Caption
        {
            // Translated title, two spaces, then the page number between dashes, for example "  -
            // 2 -" after the title.
            get { return $"{Phx.Translation.TranslationManager.Translation["Printing_TableStitchDensity"].ToString()}  - {this.pageDescription.StitchDensityPageNumber} -"; }
        }

        public void Init(TableView.TableView tableView)
        {
            // Gives the lambdas a target for naming bound properties. Indexing fails when the page
            // has no entries.
            ITableItemStitchDensityViewModel dummy = this.pageDescription.StitchDensityEntriesOfPage[0];

            // When ShapeCollectionViewModel is null this is false, and the headers use the rows
            // wording.
            var isHand = this.ShapeCollectionViewModel != null && this.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsHandKnittingMethod;
          
            tableView.Columns.Add(new TableViewColumn()
            {
                Title = this.Translation["NumberHeaderTables"].ToString(),
                Width = this.pageDescription.ColumnWidthOfKey,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                ContextBindingPath = Property.NameOf(() => dummy.Key)
            });
            tableView.Columns.Add(new TableViewColumn()
            {
                Title = this.Translation["Designation_HeaderTables"].ToString(),
                Width = this.pageDescription.ColumnWidthOfDescription,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                ContextBindingPath = Property.NameOf(() => dummy.Description)
            });
            // The converter returns an empty string for any value that is not a boxed double, so
            // such a value prints as a blank cell.
            tableView.Columns.Add(new TableViewColumn()
            {
                Title = this.Translation["WidthStitchHeaderTables"].ToString(),
                Width = this.pageDescription.ColumnWidthOfWidth,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                ContextBindingPath = Property.NameOf(() => dummy.Needles),
                ContextConverter = new DoubleFormatConverter("N2")
            });
            // The header text depends on isHand. The cell value goes through the same N2 converter
            // as the width column.
            tableView.Columns.Add(new TableViewColumn()
            {
              
                Title = isHand ? this.Translation["HeightinHandKnittingHeaderTables"].ToString() : this.Translation["HeightInRowsHeaderTables"].ToString(),
                Width = this.pageDescription.ColumnWidthOfHeight,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                ContentStringFormat = "##.##",
                ContextBindingPath = Property.NameOf(() => dummy.Rows),
                ContextConverter = new DoubleFormatConverter("N2")
            });

            // Only the knit-needles width is checked. The knit-rows column is added with it
            // whenever this test passes, even if its own width is zero.
            if (this.pageDescription.ColumnWidthOfKnitNeedles > 0)
            {
                tableView.Columns.Add(new TableViewColumn()
                {
                    Title = this.Translation["Tables_StitchTable_Column_NeedlesAfterKnit"].ToString(),
                    Width = this.pageDescription.ColumnWidthOfKnitNeedles,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                    ContextBindingPath = Property.NameOf(() => dummy.NeedlesAfterKnitForChecking),
                    ContextConverter = new DoubleFormatConverter("N2")
                });

                // As with the height column, hand knitting switches the header from rows to tours.
                tableView.Columns.Add(new TableViewColumn()
                {
                   
                    Title = isHand ? this.Translation["Tables_StitchTable_Column_ToursAfterKnit"].ToString() : this.Translation["Tables_StitchTable_Column_RowsAfterKnit"].ToString(),
                    Width = this.pageDescription.ColumnWidthOfKnitRows,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                    ContentStringFormat = "##.##",
                    ContextBindingPath = Property.NameOf(() => dummy.RowsAfterKnitForChecking),
                    ContextConverter = new DoubleFormatConverter("N2")
                });
            }
        }
    }
}
