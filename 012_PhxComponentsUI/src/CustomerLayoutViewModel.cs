/*
 * Edits a customer print layout as three OutlinesOrderingPanel regions (header, content and
 * footer) that share one undo list and are sized from the page and the layout's stored heights.
 * The constructor builds the panels and Init then loads them from data. The height setters write
 * straight into the layout and set a local flag, so IsModified also reports height edits alongside
 * what the base class tracks.
 */
using Phx.Components.UI.BasicControls.Helpers;
using System.Windows;
using Phx.Components.Data.PatternData.PrintData;
using System;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.UserControls;

namespace Phx.Components.UI
{
    internal class CustomerLayoutViewModel : PrintViewModelViewBase
    {
        private readonly ICustomerLayout layout;

        private bool isModified;

        public ActionRibbonCommand RestoreLayout
        {
            get { return PrintingCommands.RestoreCustomerLayout; }
        }

        public CustomerLayoutViewModel(Size pageSize, ICustomerLayout customerLayout)
        {
            this.PageSize = pageSize;
            // This must be assigned before the panel sizes below, because HeaderHeight and
            // FooterHeight read from the layout.
            this.layout = customerLayout;

            var size = new Size(pageSize.Width, this.HeaderHeight);
            this.panelHeader = new OutlinesOrderingPanel(this.layout.PrintItemsHeader, this.undoList, PrintMode.CustomerLayout)
            {
                PageSize = size,
                Display = "Header"
            };

            // The content gets the height left between header and footer, less 4.0: a 1000-high
            // page with header 80 and footer 60 gives 856.
            size = new Size(pageSize.Width, this.PageSize.Height - this.HeaderHeight - this.FooterHeight - 4.0);
            this.panelContent = new OutlinesOrderingPanel(this.layout.PrintItems, this.undoList, PrintMode.CustomerLayout)
            {
                PageSize = size,
                Display = "Content"
            };

            size = new Size(pageSize.Width, this.FooterHeight);
            this.panelFooter = new OutlinesOrderingPanel(this.layout.PrintItemsFooter, this.undoList, PrintMode.CustomerLayout)
            {
                PageSize = size,
                Display = "Footer"
            };

            this.IsPrintEditMode = true;
            // This is set on the OutlinesOrderingPanel type itself, not on any one of the three
            // panels.
            OutlinesOrderingPanel.IsEditMode = true;
        }

        /// <summary>
        /// The control calls this right after making the view model its DataContext; it resets
        /// tablewidth and loads the header, footer and content panels in that order.
        /// </summary>
        public void Init()
        {
            this.tablewidth = 0;
            this.panelHeader.InitFromData();
            this.panelFooter.InitFromData();
            this.panelContent.InitFromData();
        }

        public override bool IsModified
        {
            get { return base.IsModified || this.isModified; }
        }

        public double HeaderHeight
        {
            get { return this.layout.HeaderHeight; }
            // Negative values clamp to 0, and an unchanged value neither sets the modified flag
            // nor raises a change notification.
            set
            {
                var valueLimited = Math.Max(0, value);

                if (!this.layout.HeaderHeight.Equals(valueLimited))
                {
                    this.layout.HeaderHeight = valueLimited;
                    this.isModified = true;
                    this.OnAutoPropertyChanged(Property.NameOf(() => this.HeaderHeight));
                }
            }
        }

        public double FooterHeight
        {
            get { return this.layout.FooterHeight; }
            set
            {
                var valueLimited = Math.Max(0, value);

                if (!this.layout.FooterHeight.Equals(valueLimited))
                {
                    this.layout.FooterHeight = valueLimited;
                    this.isModified = true;
                    this.OnAutoPropertyChanged(Property.NameOf(() => this.FooterHeight));
                }
            }
        }

        /// <summary>
        /// The local flag is cleared along with the base one, so earlier header or footer height
        /// edits stop counting as modifications.
        /// </summary>
        internal override void ResetModifiedFlag()
        {
            base.ResetModifiedFlag();
            this.isModified = false;
        }
    }
}
