/*
 * Shows a state-data preview inside a tooltip. Each time the tooltip opens, it builds a fresh
 * FullSizeRasterView with its view model, and on close it detaches both and cleans up the view
 * model. The presenter supplies the data to show. Assigning a different presenter while the
 * tooltip is open loads the view again right away.
 */
namespace Phx.Components.UI.RasterViews.Common.Resources.ToolTipControl
{
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.UI.RasterViews.ViewModels;
    using Phx.Components.UI.RasterViews.Views.RasterViews;

    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// The specific ToolTip control used to show the preview.
    /// </summary>
    /// <seealso cref="System.Windows.Controls.ToolTip" />
    internal class StateDataPreviewToolTip : ToolTip
    {
        #region private fields

        /// <summary>
        /// Source of the preview data. It is settable only through StateDataPreviewPresenter and is
        /// read on each load.
        /// </summary>
        private IStateDataPreviewPresenter stateDatePreviewPresenter;
        private FullSizeRasterView fullSizeRasterView;
        private FullSizeRasterViewViewModel fullSizeRasterViewViewModel;

        #endregion

        #region properties

        /// <summary>
        /// A write-only property. It compares presenters by reference, so assigning the same
        /// instance does nothing.
        /// </summary>
        public IStateDataPreviewPresenter StateDataPreviewPresenter
        {
            set
            {
                if (this.stateDatePreviewPresenter != value)
                {
                    this.stateDatePreviewPresenter = value;

                    if (base.IsOpen)
                    {
                        this.LoadRasterView();
                    }
                }
            }
        }

        #endregion

        #region functions

        /// <inheritdoc />
        protected override void OnOpened(RoutedEventArgs e)
        {
            base.OnOpened(e);
            this.LoadRasterView();
        }

        /// <inheritdoc />
        protected override void OnClosed(RoutedEventArgs e)
        {
            base.OnClosed(e);
            // Content is cleared only when a presenter is set. The view and view model are still
            // released in every case.
            if (this.stateDatePreviewPresenter != null)
            {
                base.Content = null;
            }
            this.ReleaseRasterView();
        }

        /// <summary>
        /// prepares the data for preview and loads the raster view.
        /// </summary>
        private void LoadRasterView()
        {
            // When the presenter or its returned data is null, nothing is created and Content is
            // left unchanged.
            IStateDataBase previewStateData = this.stateDatePreviewPresenter?.GetPreviewStateData();
            if (previewStateData != null)
            {
                this.fullSizeRasterView = new FullSizeRasterView();
                // The numeric argument is passed unchanged to the view model constructor.
                this.fullSizeRasterViewViewModel = new FullSizeRasterViewViewModel(previewStateData, 9.0);
                this.fullSizeRasterView.DataContext = this.fullSizeRasterViewViewModel;
                base.Content = this.fullSizeRasterView;
            }
        }

        /// <summary>
        /// Releases the loaded raster view.
        /// </summary>
        private void ReleaseRasterView()
        {
            if (this.fullSizeRasterView != null)
            {
                // The view's DataContext is cleared before the reference is dropped, so the view
                // no longer holds the view model that is cleaned up below.
                this.fullSizeRasterView.DataContext = null;
                this.fullSizeRasterView = null;
            }

            if (this.fullSizeRasterViewViewModel != null)
            {
                this.fullSizeRasterViewViewModel.Cleanup();
                this.fullSizeRasterViewViewModel = null;
            }
        }

        #endregion
    }
}
