/*
 * Backs a print page that combines header and footer panels with up to three table views, placed
 * as a main, a left and a bottom view. The constructor sizes the panels from the page width and
 * the layout's stored heights. Init then passes the shape collection to the panels and loads their
 * data. ColumnSeparator depends on whether a left view is present.
 */
using Phx.Components.Data.PatternData.PrintData;
using System.Windows;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.UserControls;

namespace Phx.Components.UI
{
    internal class TablePrintViewModel : PrintViewModelViewBase
    {
        private FrameworkElement view;
        private FrameworkElement view_left;
        private FrameworkElement view_bottom;
        private Thickness view_bottom_separator;

        public TablePrintViewModel(Size pageSize, IDefaultLayout layout)
        {
            Size size = new Size(pageSize.Width, layout.HeaderHeight);

            // Each panel binds to this view model and takes its layout height both as its PageSize
            // height and as its own Height: a header of 80 on a 600-wide page gives a 600 by 80
            // panel.
            this.panelHeader =
                new OutlinesOrderingPanel(layout.PrintItemsHeader, this.undoList, PrintMode.PatternProperty)
                {
                    PageSize = size,
                    Display = "Header",
                    DataContext = this,
                    Height = layout.HeaderHeight
                };

            size = new Size(pageSize.Width, layout.FooterHeight);

            this.panelFooter =
                new OutlinesOrderingPanel(layout.PrintItemsFooter, this.undoList, PrintMode.PatternProperty)
                {
                    PageSize = size,
                    Display = "Footer",
                    DataContext = this,
                    Height = layout.FooterHeight
                };
        }

        /// <summary>
        /// ShapeCollectionViewModel must be set before this call, because each panel receives it
        /// ahead of InitFromData.
        /// </summary>
        public void Init()
        {
            this.panelHeader.ShapeCollectionViewModel = this.ShapeCollectionViewModel;
            this.panelFooter.ShapeCollectionViewModel = this.ShapeCollectionViewModel;

            this.panelHeader.InitFromData();
            this.panelFooter.InitFromData();
        }

        public FrameworkElement View
        {
            get { return this.view; }
            set
            {
                this.view = value;
                this.OnAutoPropertyChanged(Property.NameOf(() => this.View));
            }
        }

        /// <summary>
        /// This reads and writes the same field as View, so setting either one changes what both
        /// return.
        /// </summary>
        public FrameworkElement MeasurementView
        {
            get { return this.view; }
            set
            {
                this.view = value;
                this.OnAutoPropertyChanged(Property.NameOf(() => this.MeasurementView));
            }
        }

        public FrameworkElement StitchDensityView
        {
            get { return this.view_left; }
            set
            {
                this.view_left = value;
                this.OnAutoPropertyChanged(Property.NameOf(() => this.StitchDensityView));
                // ColumnSeparator is computed from the left view, so its binding is refreshed
                // whenever the left view changes.
                this.OnPropertyChanged(Property.NameOf(() => this.ColumnSeparator));
            }
        }

        public FrameworkElement KnittingRangeView
        {
            get { return this.view_bottom; }
            set
            {
                this.view_bottom = value;
                this.OnAutoPropertyChanged(Property.NameOf(() => this.KnittingRangeView));
            }
        }
        
        public Thickness KnittingRangeViewSeparator
        {
            get { return this.view_bottom_separator; }
            set
            {
                this.view_bottom_separator = value;
                this.OnAutoPropertyChanged(Property.NameOf(() => this.KnittingRangeViewSeparator));
            }
        }

        public int ColumnSeparator
        {
            // Without a stitch density view no gap is left; with one, the gap is
            // Printing.SeparatorBetweenTables.
            get { return this.view_left == null ? 0 : Printing.SeparatorBetweenTables; }
        }
    }
}
