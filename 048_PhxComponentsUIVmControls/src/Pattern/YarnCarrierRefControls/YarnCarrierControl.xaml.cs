/*
 * Keeps the configuration tab's YcControlHeight, held in its view model, in step with the layout.
 * Three sources drive it: dragging the splitter, scrolling the outer ScrollViewerControl, and
 * resizing this control. Each handler acts only while the selected tab content is a
 * YarnCarriersConfigurationControl, and branches on whether that tab's inner scroll viewer shows a
 * vertical scroll bar. The Loaded handler sets the first row from the stored height and then sets
 * _loadingComplete, which the scroll handler needs before it acts. Across handlers, row height and
 * control height differ by 85 and viewport and control height by 45.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.TabControls;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls
{
    public partial class YarnCarrierControl : UserControlBase
    {
        #region public YarnCarrierControl()

        /// <summary>
        /// Initializes a new instance of the <see cref="YarnCarrierControl"/> class.
        /// </summary>
		public YarnCarrierControl()
        {
            this.InitializeComponent();
        }

        #endregion

        #region private void OnDragDelta(object sender, DragDeltaEventArgs e)

    	/// <summary>
    	/// Detects the move of the height adjustment control and sets the new height of the control.
    	/// </summary>
    	private void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            // The first grid row is the resizable one; the splitter changes its size.
            var resizableRow = MainGrid.RowDefinitions.FirstOrDefault();
            var tabItem = TabControl.SelectedContent;
            // While the tab can scroll inside, drag changes go straight to the height, kept above
            // 50: from 60, a drag of -15 gives 45 and is ignored, while -5 gives 55 and is
            // applied.
            if (tabItem is YarnCarriersConfigurationControl ycControl && ycControl.ScrollViewerProperties.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible)
            {
                if (ycControl.ViewModel.YcControlHeight + e.VerticalChange > 50)
                    ycControl.ViewModel.YcControlHeight += e.VerticalChange;

                // Returning here keeps the row-size checks below from applying the same drag a
                // second time.
                return;
            }

            // Without an inner scroll bar, the drag is used only once the control height exceeds
            // the row height minus 85.
            if (!(tabItem is YarnCarriersConfigurationControl tab) || resizableRow == null ||
                tab.ScrollViewerProperties.ComputedVerticalScrollBarVisibility != System.Windows.Visibility.Collapsed ||
                tab.ViewModel.YcControlHeight <= resizableRow.ActualHeight - 85)
                return;

            // With more than 12 tracks, growth is capped by the domain control's actual height;
            // with 12 or fewer, by 700.
            if (tab.ViewModel.YcControlHeight + e.VerticalChange < tab.YcDomainControl.ActualHeight && tab.ViewModel.MachineDataViewModel.MachineData.Attrib.TrackYcConfig.TrackCount > 12)
                tab.ViewModel.YcControlHeight += e.VerticalChange;
            else if (tab.ViewModel.MachineDataViewModel.MachineData.Attrib.TrackYcConfig.TrackCount <= 12 && tab.ViewModel.YcControlHeight + e.VerticalChange < 700)
                tab.ViewModel.YcControlHeight += e.VerticalChange;
        }

        #endregion

        #region private void YarnCarrierControl_OnLoaded(object sender, RoutedEventArgs e)

        /// <summary>
        /// Sets the default height of the control.
        /// </summary>
        private void YarnCarrierControl_OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Without the expected view model there is no stored height to restore.
            if (!(DataContext is YarnCarrierControlViewModel viewModel))
                return;

            var resizableRow = MainGrid.RowDefinitions.FirstOrDefault();

            // A stored height of 400 gives a row of 485 pixels. Heights of 2000 or more leave the
            // row as it is.
            if (resizableRow != null && viewModel.YarnCarriersDataViewModel.YcControlHeight < 2000)
                resizableRow.Height = new System.Windows.GridLength(viewModel.YarnCarriersDataViewModel.YcControlHeight + 85);

            // Set before the height fix below, so later scroll events are processed.
            _loadingComplete = true;

            // Unless the outer viewer is scrolled to its end, the tab fills the viewport less 45:
            // a 600 viewport gives 555.
            if (TabControl.SelectedContent is YarnCarriersConfigurationControl ycControlTab && ycControlTab.ScrollViewerProperties.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Collapsed)
                if ((ScrollViewerControl.VerticalOffset != ScrollViewerControl.ScrollableHeight))
                    ycControlTab.ViewModel.YcControlHeight = ScrollViewerControl.ViewportHeight - 45;
        }

        #endregion

        #region private void ScrollViewerControl_OnScrollChanged(object sender, ScrollChangedEventArgs e)

        /// <summary>
        /// Sets the height of the YcConfigurationControl in the TabControl.
        /// </summary>
        private void ScrollViewerControl_OnScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            // Skips changes that only compensate a viewport change. If the viewport shrinks by 30
            // and the offset grows by 30, then 30 - 30 = 0 and nothing happens.
            if (_loadingComplete && e.VerticalChange > 0d && System.Math.Abs(((e.ViewportHeightChange * -1) - e.VerticalChange)) > 0.01)
            {
                var tabItem = TabControl.SelectedContent;
                // With no inner scroll bar, the tab follows the viewport as in the Loaded handler.
                if (tabItem is YarnCarriersConfigurationControl yccTab && yccTab.ScrollViewerProperties.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Collapsed)
                {
                    if ((ScrollViewerControl.VerticalOffset != ScrollViewerControl.ScrollableHeight))
                        yccTab.ViewModel.YcControlHeight = ScrollViewerControl.ViewportHeight - 45;
                }
                else if (tabItem is YarnCarriersConfigurationControl ycTab && ycTab.ScrollViewerProperties.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Collapsed && ScrollViewerControl.VerticalOffset == 0)
                    ycTab.ViewModel.YcControlHeight = ScrollViewerControl.ViewportHeight - 45;
                else if (tabItem is YarnCarriersConfigurationControl yccuTab && yccuTab.ScrollViewerProperties.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible)
                {
                    // With an inner scroll bar, only jumps above 1000 enlarge the height directly.
                    if (ScrollViewerControl.VerticalOffset != ScrollViewerControl.ScrollableHeight && e.VerticalChange > 1000)
                        yccuTab.ViewModel.YcControlHeight += e.VerticalChange;
                    else if ((ScrollViewerControl.VerticalOffset == ScrollViewerControl.ScrollableHeight) &&
                             (ScrollViewerControl.VerticalOffset == e.VerticalChange))
                    {
                        // The offset equals both the change and the end, so the viewer moved from
                        // the top straight to the bottom in one step.
                        yccuTab.ViewModel.YcControlHeight += e.VerticalChange;
                    }
                    else
                    {
                        var rowDefinition = MainGrid.RowDefinitions.FirstOrDefault();
                        // Otherwise the height snaps to the first row, but only once that row is
                        // at least as tall as the domain content.
                        if (rowDefinition != null && rowDefinition.ActualHeight >= YarnCarriersConfigurationControlTab.YcDomainControl.ActualHeight)
                            yccuTab.ViewModel.YcControlHeight = rowDefinition.ActualHeight;
                    }
                }
            }

            else if (_loadingComplete && e.VerticalChange < 0d && System.Math.Abs(((e.ViewportHeightChange * -1) - e.VerticalChange)) > 0.01)
            {
                var ycTab = TabControl.SelectedContent;
                // Upward jumps below -1000 shrink the height, as long as the result stays
                // positive.
                if (ycTab is YarnCarriersConfigurationControl ycControl &&
                    ycControl.ViewModel.YcControlHeight + e.VerticalChange > 0 && e.VerticalChange < -1000)
                {
                    ycControl.ViewModel.YcControlHeight += e.VerticalChange;
                }
            }
            // Marks the bubbling ScrollChanged event handled so ancestor elements do not react to
            // it.
            e.Handled = true;
        }

        #endregion

        #region private void YarnCarrierControl_OnSizeChanged(object sender, SizeChangedEventArgs e)

        /// <summary>
        /// Sets the new height of the control.
        /// </summary>
        private void YarnCarrierControl_OnSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // The first layout pass starts from a zero size; initial sizing is done in the Loaded
            // handlers.
            if (e.PreviousSize == new System.Windows.Size(0, 0))
                return;

            // No extra space is available while the scroll viewer and expander already exceed the
            // new height.
            if (ScrollViewerControl.ActualHeight + ExpanderColorParameter.ActualHeight > e.NewSize.Height)
                return;

            var resizableRow = MainGrid.RowDefinitions.FirstOrDefault();
            // Only growth with the configuration tab selected is passed on.
            if (!(e.PreviousSize.Height < e.NewSize.Height && resizableRow != null &&
                  TabControl.SelectedContent is YarnCarriersConfigurationControl))
                return;

            // Growing from 700 to 760 gives 60.
            double sizeCalculation = e.NewSize.Height - e.PreviousSize.Height;

            // Growth is added while the tab is still shorter than its domain content, or while
            // either viewer shows a horizontal scroll bar.
            if ((YarnCarriersConfigurationControlTab.ViewModel.YcControlHeight + sizeCalculation < YarnCarriersConfigurationControlTab.YcDomainControl.ActualHeight) ||
                    ScrollViewerControl.ComputedHorizontalScrollBarVisibility == System.Windows.Visibility.Visible ||
                    YarnCarriersConfigurationControlTab.ScrollViewerProperties.ComputedHorizontalScrollBarVisibility == System.Windows.Visibility.Visible)
            {
                YarnCarriersConfigurationControlTab.ViewModel.YcControlHeight += sizeCalculation;
            }
        }

        #endregion

        #region private void MainGrid_OnLoaded(object sender,RoutedEventArgs e)

        /// <summary>
        /// Sets the height of the control to control minimum value.
        /// </summary>
        private void MainGrid_OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var firstRow = MainGrid.RowDefinitions.FirstOrDefault();

            if (firstRow != null)
            {
                // Equal star weights on the first and last rows split the free space evenly.
                // Minimums of 150 and 200 keep both rows usable.
                firstRow.MinHeight = 150;
                firstRow.Height = new System.Windows.GridLength(50, System.Windows.GridUnitType.Star);
            }

            var lastRow = MainGrid.RowDefinitions.Last();

            if (lastRow == null || firstRow == null)
                return;

            lastRow.MinHeight = 200;
            lastRow.Height = new System.Windows.GridLength(50, System.Windows.GridUnitType.Star);
        }

        #endregion

        /// <summary>
        /// False until the Loaded handler has finished, so early scroll events during layout are
        /// ignored.
        /// </summary>
        private bool _loadingComplete;
    }
}
