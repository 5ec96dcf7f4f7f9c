/*
 * Describes one page of the printed yarn table: the items and caption come from a
 * YarnPageDescription, and Init fills a TableView with columns whose widths that description
 * supplies. Six columns are always added, for yarn number, designation, quality unit, quality,
 * threads in yarn and vendor. Two weight columns follow only when the printed yarn consumption has
 * a nonzero weight. Cells bind to properties of each YarnItemPrintViewModel, some of them on its
 * Item.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Phx.Components.UI.BasicControls.Helpers;
using TableView;
using Phx.Translation;

namespace Phx.Components.UI
{
    internal class YarnTableGridViewModel : PrintViewModelBase
    {
        private readonly PrintingYarnTableEngine.YarnPageDescription pageDescription;

        public YarnTableGridViewModel(PrintingYarnTableEngine.YarnPageDescription pageDescription)
        {
            this.pageDescription = pageDescription;
        }

        [Bindable(true)]
        public IEnumerable<YarnItemPrintViewModel> TableItems
        {
            // This returns the page's entries directly, so the table lists only the yarns assigned
            // to this page.
            get { return pageDescription.YarnEntriesOfPage; }
        }

        [Bindable(true)]
        public string Caption
        {
            // This joins the translated table title with the page number; for page 2 it gives the
            // title followed by "  - 2 -".
            get { return $"{TranslationManager.Translation["Printing_TableYarns"]}  - {this.pageDescription.YarnPageNumber} -"; }
        }

        public void Init(TableView.TableView tableView)
        {
            // The first entry only serves as a typed instance from which Property.NameOf builds
            // binding paths, but indexing it means Init throws when the page has no entries.
            var dummy = this.pageDescription.YarnEntriesOfPage[0];

            // add the columns
            tableView.Columns.Add(new TableViewColumn
            {
                Title = string.Empty,
                Width = this.pageDescription.ColumnWidthOfYarnNumber,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                ContextBindingPath = Property.NameOf(() => dummy.Item.YarnNumber)
            });
            // Columns are appended in display order, so calling Init twice on the same table would
            // add them again; text columns align left and numeric ones align right.
            tableView.Columns.Add(new TableViewColumn
            {
                Title = this.Translation["Designation_HeaderTables"].ToString(),
                Width = this.pageDescription.ColumnWidthOfDescription,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                ContextBindingPath = Property.NameOf(() => dummy.Description)
            });
            tableView.Columns.Add(new TableViewColumn
            {
                Title = this.Translation["Tables_YarnDefinition_Column_QualityUnity"].ToString(),
                Width = this.pageDescription.ColumnWidthOfQualityUnit,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                ContextBindingPath = Property.NameOf(() => dummy.QualityUnit)
            });
            tableView.Columns.Add(new TableViewColumn
            {
                Title = this.Translation["Tables_YarnDefinition_Column_YarnQuality"].ToString(),
                Width = this.pageDescription.ColumnWidthOfQuality,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                ContextBindingPath = Property.NameOf(() => dummy.Quality)
            });
            // Threads in yarn, yarn number and vendor are read through the entry's Item, while the
            // other columns bind to the entry itself.
            tableView.Columns.Add(new TableViewColumn
            {
                Title = this.Translation["Tables_YarnDefinition_Column_YarnThreadsNumber"].ToString(),
                Width = this.pageDescription.ColumnWidthOfThreadsInYarn,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                ContextBindingPath = Property.NameOf(() => dummy.Item.ThreadsInYarn)
            });
            tableView.Columns.Add(new TableViewColumn
            {
                Title = this.Translation["Tables_YarnDefinition_Column_Vendor"].ToString(),
                Width = this.pageDescription.ColumnWidthOfVendor,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                ContextBindingPath = Property.NameOf(() => dummy.Item.Vendor)
            });

            // The comparison with 0.0 is exact: a weight of 0.0 leaves the table at six columns,
            // while 12.5 adds Weight and WeightPercent for eight.
            if (!this.pageDescription.PrintingYarnTableEngine.Printing.PrintingShapeSizeDataViewModel.
                YarnConsumption.Weight.Equals(0.0))
            {
                tableView.Columns.Add(new TableViewColumn
                {
                    Title = this.Translation["WeightPatternPropsDiaTableHead"].ToString(),
                    Width = this.pageDescription.ColumnWidthOfWeight,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                    ContextBindingPath = Property.NameOf(() => dummy.Weight)
                });
                tableView.Columns.Add(new TableViewColumn
                {
                    Title = this.Translation["PercentPatternPropsDiaTableHead"].ToString(),
                    Width = this.pageDescription.ColumnWidthOfWeightPercent,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                    ContextBindingPath = Property.NameOf(() => dummy.WeightPercent)
                });
            }
        }
    }
}
