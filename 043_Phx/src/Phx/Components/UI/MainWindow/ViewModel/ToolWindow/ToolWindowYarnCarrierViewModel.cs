/*
 * Tool window for the yarn carrier control that keeps its floating geometry in InterProcessData.
 * The constructor reads a stored open position and uses it to choose a dock side or floating mode.
 * It also restores the stored floating size and point, and the two Save overrides write these
 * values back in the same form. Cleanup releases the content view model only if it is initialized.
 */
using Phx.Components.Data;
using Phx.Extensions.UI;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls;
using Phx.Components.UI.ApplicationService.Services;
using System.Windows;
using System;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    /// <summary>
    /// ToolWindow für die Garnträger-Footer
    /// </summary>
    public class ToolWindowYarnCarrierViewModel : ToolWindowViewModelBaseDefaultLayout<YarnCarrierControlViewModel>, IToolWindowYarnCarrierViewModel
    {
        /// <summary>
        /// Konstruktor des ToolWindow für die Garnträger-Footer
        /// </summary>
        /// <param name="mainWindowViewModel">MainWindowViewModel, das dieses ToolWindow erstellt hat.</param>
        /// <param name="viewModel">ViewModel der TableControl.</param>
        public ToolWindowYarnCarrierViewModel(MainWindowViewModelBase mainWindowViewModel, Func<YarnCarrierControlViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.YarnCarrier, viewModel)
        {
            // The stored display option is converted to a dock side. A null result means there is
            // no dock side, so the else branch opens the window floating instead.
            var openPosition = DocumentWindowLayoutConstants.ConvertOpenPositionToToolItemDockSide(InterProcessData.GetDisplayOptionYcViewProperties());
            if (openPosition.HasValue)
            {
                DefaultDockSide = openPosition.Value;
            }
            else
            {
                // With no dock side, the window always floats and uses the floating auto-hide
                // behavior.
                OpenFloating = true;
                IsAlwaysFloatingAutoHideBehavior = true;
            }

            // Position<double> serves as a size here, with X as the width and Y as the height, the
            // same order SaveInitialSize writes.
            Position<double> size = InterProcessData.GetToolWindowYarnCarrierInitialSize();
            InitialFloatingSize = new Size(size.X, size.Y);

            InitialFloatingPoint = InterProcessData.GetToolWindowYarnCarrierInitialFloatingPoint().ToPoint();
        }

        /// <inheritdoc />
        public override void Cleanup()
        {
            // The content view model is cleaned up only once it is initialized, and this happens
            // before the base cleanup.
            if (IsViewModelInitialized)
            {
                ToolWindowContentViewModel.Cleanup();
            }
            base.Cleanup();
        }

        /// <inheritdoc />
        protected override void SaveInitialFloatingPoint(double initialLeft, double initialTop)
        {
            // Left is stored as X and top as Y, and the constructor turns them back into a Point
            // with ToPoint.
            InterProcessData.SetToolWindowYarnCarrierInitialFloatingPoint(new Position<double>(initialLeft, initialTop));
        }

        /// <inheritdoc />
        protected override void SaveInitialSize(double initialHeight, double initialWidth)
        {
            // The parameters come in as height, width but are stored as (width, height), so X is
            // the width the constructor reads back.
            InterProcessData.SetToolWindowYarnCarrierInitialSize(new Position<double>(initialWidth, initialHeight));
        }
    }
}
