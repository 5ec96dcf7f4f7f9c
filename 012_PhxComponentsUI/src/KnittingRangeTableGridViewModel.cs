/*
 * Supplies one page of the knitting range table for printing. The page's rows and a numbered
 * caption are exposed for binding, and Init builds the table's columns. Init reads the key and
 * description widths from the page description, then walks its ordered ColumnKinds and adds one
 * TableViewColumn per kind, with the width taken from GetAddionalColumnWidth. Every column binds
 * to a row property whose path Property.NameOf takes from a lambda over the page's first entry, so
 * Init needs a page with at least one entry. KnittingRangeTableGrid.SetViewModel calls Init right
 * after making this model its DataContext.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Phx.Components.Data.PatternData.Shape;
using Property = Phx.Components.UI.BasicControls.Helpers.Property;
using TableView;
using Phx.Components.UI;

namespace Phx.Components.UI
{
    /// <summary>
    /// Holds no state beyond the page description. TableItems and Caption read from it on every
    /// get, so they show the description's current values.
    /// </summary>
    class KnittingRangeTableGridViewModel : PrintViewModelBase
    {
        /// <summary>
        /// Set once in the constructor. Rows, page number, column widths and column kinds all come
        /// from here, and none of the members checks it for null.
        /// </summary>
        readonly PrintingKnittingRangeTableEngine.KnittingRangePageDescription pageDescription;

        public KnittingRangeTableGridViewModel(PrintingKnittingRangeTableEngine.KnittingRangePageDescription pageDescription)
        {
            this.pageDescription = pageDescription;
        }

        /// <summary>
        /// Returns the page's entry collection itself as the table rows; the columns built by Init
        /// bind to properties of these entries.
        /// </summary>
        [Bindable(true)]
        public IEnumerable<KnittingRangeItemPrintViewModel> TableItems { get { return this.pageDescription.KnittingRangeEntriesOfPage; } }

        [Bindable(true)]
        public string Caption
        {
            // Translated title, two spaces, then the page number between dashes. On page 3 this
            // reads as the title followed by "  - 3 -".
            get { return $"{Phx.Translation.TranslationManager.Translation["Printing_TableKnittingRange"]}  - {this.pageDescription.KnittingRangePageNumber} -"; }
        }

        /// <summary>
        /// Adds columns to tableView without clearing it first, so a second call on the same table
        /// adds every column again.
        /// </summary>
        internal void Init(TableView.TableView tableView)
        {
            // Serves only as the target of the Property.NameOf lambdas below. Indexing fails when
            // the page has no entries, so this line is the point where an empty page breaks Init.
            var dummy = this.pageDescription.KnittingRangeEntriesOfPage[0];

            // Key and description columns are always added first, in this order, so the additional
            // columns appear to their right in ColumnKinds order. The key column has an empty
            // title and centres each entry's DisplayIndex.
            tableView.Columns.Add(new TableViewColumn()
            {
                Title = string.Empty,
                Width = this.pageDescription.ColumnWidthOfKey,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                ContextBindingPath = Property.NameOf(() => dummy.DisplayIndex)
            });


            // Binds through the entry's nested Item to its Description. It is the only column here
            // whose path goes one level below the entry.
            tableView.Columns.Add(new TableViewColumn()
            {
                Title = this.Translation["Designation_HeaderTables"].ToString(),
                Width = this.pageDescription.ColumnWidthOfDescription,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                ContextBindingPath = Property.NameOf(() => dummy.Item.Description)
            });


            // A kind listed twice adds its column twice. The switch has no default, so a kind
            // without a case below adds nothing.
            foreach (var additionalColumn in this.pageDescription.ColumnKinds)
            {
                switch (additionalColumn)
                {
                    // The header shows only the yarn type icon, with no title text, over
                    // left-aligned values.
                    case PrintingKnittingRangeTableEngine.KnittingRangePageDescription.AdditionalColumnKind.YarnColor:
                    {
                        var column = new TableViewColumn
                        {
                            Image = Phx.ImageLibrary.LoadDrawingBrush("YarnTypeTable16", false),
                            Width = this.pageDescription.GetAddionalColumnWidth(additionalColumn),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                            ContextBindingPath = Property.NameOf(() => dummy.YarnColor)
                        };

                        tableView.Columns.Add(column);
                        break;
                    }

                    // Text-only header with a translated title; each entry's KeName is shown
                    // left-aligned.
                    case PrintingKnittingRangeTableEngine.KnittingRangePageDescription.AdditionalColumnKind.FillElement:
                    {
                        var column = new TableViewColumn()
                        {
                            Title = this.Translation["SingleShapeTypePropertyControl_Label_FillElement"].ToString(),
                            Width = this.pageDescription.GetAddionalColumnWidth(additionalColumn),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                            ContextBindingPath = Property.NameOf(() => dummy.KeName)
                        };

                        tableView.Columns.Add(column);
                        break;
                    }

                    // Icon-only header. The value is centred, unlike every other additional
                    // column.
                    case PrintingKnittingRangeTableEngine.KnittingRangePageDescription.AdditionalColumnKind.RoundedOnTours:
                    {
                        var column = new TableViewColumn()
                        {
                            Image = Phx.ImageLibrary.LoadDrawingBrush("RoundedEvenHight16", false),
                            Width = this.pageDescription.GetAddionalColumnWidth(additionalColumn),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                            ContextBindingPath = Property.NameOf(() => dummy.RoundedOnTours)
                        };

                        tableView.Columns.Add(column);
                        break;
                    }

                    // Right-aligned count under a centred header. HeaderAlignment is left at its
                    // default for YarnColor, FillElement, RoundedOnTours, Stitches and Cm.
                    case PrintingKnittingRangeTableEngine.KnittingRangePageDescription.AdditionalColumnKind.Factor:
                    {
                        var column = new TableViewColumn()
                        {
                            Title = this.Translation["SingleShapeTypePropertyControl_Label_CountPiecesToKnit"].ToString(),
                            Width = this.pageDescription.GetAddionalColumnWidth(additionalColumn),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                            HeaderAlignment = System.Windows.HorizontalAlignment.Center,
                            ContextBindingPath = Property.NameOf(() => dummy.Factor)
                        };

                        tableView.Columns.Add(column);
                        break;
                    }

                    // Carries both an icon and a translated title, right-aligned like Factor and
                    // Cm.
                    case PrintingKnittingRangeTableEngine.KnittingRangePageDescription.AdditionalColumnKind.Stitches:
                    {
                        var column = new TableViewColumn()
                        {
                            Image = Phx.ImageLibrary.LoadDrawingBrush("StepRiserPerStroke16", false),
                            Title = this.Translation["Tables_PatternRangeTable_Column_HeightInStitches"].ToString(),
                            Width = this.pageDescription.GetAddionalColumnWidth(additionalColumn),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                            ContextBindingPath = Property.NameOf(() => dummy.HeightInStitches)
                        };

                        tableView.Columns.Add(column);
                        break;
                    }

                    // Reuses the Stitches icon but shows a literal "cm" title, and binds the
                    // entry's LinearHeight rather than HeightInStitches.
                    case PrintingKnittingRangeTableEngine.KnittingRangePageDescription.AdditionalColumnKind.Cm:
                    {
                        var column = new TableViewColumn()
                        {
                            Image = Phx.ImageLibrary.LoadDrawingBrush("StepRiserPerStroke16", false),
                            Title = "cm",
                            Width = this.pageDescription.GetAddionalColumnWidth(additionalColumn),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                            ContextBindingPath = Property.NameOf(() => dummy.LinearHeight)
                        };

                        tableView.Columns.Add(column);
                        break;
                    }

                    // Icon-only header centred over left-aligned measurement values.
                    case PrintingKnittingRangeTableEngine.KnittingRangePageDescription.AdditionalColumnKind.Measure:
                    {
                        var column = new TableViewColumn()
                        {
                            Image = Phx.ImageLibrary.LoadDrawingBrush("Measurement16", false),
                            Width = this.pageDescription.GetAddionalColumnWidth(additionalColumn),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                            HeaderAlignment = System.Windows.HorizontalAlignment.Center,
                            ContextBindingPath = Property.NameOf(() => dummy.Measurement)
                        };

                        tableView.Columns.Add(column);
                        break;
                    }

                    // Text header with no icon, centred over left-aligned values, binding the
                    // entry's KnittingRangeEnd.
                    case PrintingKnittingRangeTableEngine.KnittingRangePageDescription.AdditionalColumnKind.KnittingRangeEnd:
                    {
                        var column = new TableViewColumn()
                        {
                            Title = this.Translation["Tables_KnittingRangeTable_Column_KnittingRangeEnd"].ToString(),
                            Width = this.pageDescription.GetAddionalColumnWidth(additionalColumn),

                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                            HeaderAlignment = System.Windows.HorizontalAlignment.Center,
                            ContextBindingPath = Property.NameOf(() => dummy.KnittingRangeEnd)
                        };

                        tableView.Columns.Add(column);
                        break;
                    }

                    // Density, SLFront and SLRear share one layout: an icon-only header centred
                    // over left-aligned values. They differ only in the icon and the bound
                    // property.
                    case PrintingKnittingRangeTableEngine.KnittingRangePageDescription.AdditionalColumnKind.Density:
                    {
                        var column = new TableViewColumn()
                        {
                            Image = Phx.ImageLibrary.LoadDrawingBrush("StitchDensity16", false),
                            Width = this.pageDescription.GetAddionalColumnWidth(additionalColumn),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                            HeaderAlignment = System.Windows.HorizontalAlignment.Center,
                            ContextBindingPath = Property.NameOf(() => dummy.StitchDensity)
                        };

                        tableView.Columns.Add(column);
                        break;
                    }

                    // Front and rear stitch length columns differ only in their icon and in the
                    // side of the stitch length they bind.
                    case PrintingKnittingRangeTableEngine.KnittingRangePageDescription.AdditionalColumnKind.SLFront:
                    {
                        var column = new TableViewColumn
                        {
                            Image = Phx.ImageLibrary.LoadDrawingBrush("StitchLengthFront16", false),
                            Width = this.pageDescription.GetAddionalColumnWidth(additionalColumn),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                            HeaderAlignment = System.Windows.HorizontalAlignment.Center,
                            ContextBindingPath = Property.NameOf(() => dummy.StitchLengthFront)
                        };

                        tableView.Columns.Add(column);
                        break;
                    }

                    case PrintingKnittingRangeTableEngine.KnittingRangePageDescription.AdditionalColumnKind.SLRear:
                    {
                        var column = new TableViewColumn
                        {
                            Image = Phx.ImageLibrary.LoadDrawingBrush("StitchLengthRear16", false),
                            Width = this.pageDescription.GetAddionalColumnWidth(additionalColumn),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                            HeaderAlignment = System.Windows.HorizontalAlignment.Center,
                            ContextBindingPath = Property.NameOf(() => dummy.StitchLengthRear)
                        };

                        tableView.Columns.Add(column);
                        break;
                    }
                }
            }
        }
    }
}
