/*
 * Wraps one OverviewViewModel that the constructor sets up with zoom value 3, a white raster
 * foreground, hidden row separators and no control data, and shuts it down in Cleanup. Nothing
 * else is shared, so the window depends on this constructor for its whole display setup.
 */
#region allowed using

using System;
using System.Linq;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.ViewModels;

#endregion allowed using

namespace Phx.Components.UI.MainWindow.ViewModel.OverviewWindows
{
    public class OverviewWindowViewModel : ViewModelBase
    {
        #region Constructors

        public OverviewWindowViewModel()
        {
            OverviewViewViewModel = new OverviewViewModel
                                    {
                                        ZoomValue = 3,
                                        RasterImage =
                                        {
                                            ForegroundMode = RasterImageForegroundMode.White
                                        },
                                        IsRasterImageRowSeparatorVisible = false
                                    };

            // An empty list makes the overview show none of the raster control data kinds.
            OverviewViewViewModel.SetVisibleControlData(Enumerable.Empty<RasterImageControlDataKind>().ToList());
        }

        #endregion

        #region Object Interface

        public override void Cleanup()
        {
            // The inner view model is cleaned first, then the base. The setter is public, so this
            // cleans whichever instance is assigned when Cleanup runs.
            OverviewViewViewModel.Cleanup();
            base.Cleanup();
        }

        public OverviewViewModel OverviewViewViewModel { get; set; }

        #endregion
    }
}
