/*
 * Builds the view for a print mode, attaches a new view model as its DataContext and initializes
 * it, then forwards cleanup, unload and closing to that view model. InitViewModel must run first,
 * since every other member dereferences view or viewModel.
 */
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Helpers;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.UserControls;

using static ImageLibrary;

public class PrintPropertiesController : IPrintProperties, ICleanup, IDisposable
{
    private UserControl view;
    private PrintPropertiesControlViewModel viewModel;

    #region ICleanup

    public void Cleanup() => viewModel.Cleanup();

    #endregion

    #region IDisposable

    public void Dispose() => Cleanup();

    #endregion

    #region Properties

    public FrameworkElement View => view;

    #endregion

    #region Methods

    public void InitViewModel(PrintMode mode, Window parent)
    {
        // Other modes (the print page panels' modes) leave view as null, and the DataContext
        // assignment below would then throw.
        switch (mode)
        {
            // CustomerLayout gets its own control, while DefaultLayout and PrintPreview share
            // PrintPropertiesControl.
            case PrintMode.CustomerLayout: /* was Print */
                view = new CustomerLayoutControl();
                break;

            case PrintMode.DefaultLayout:
            case PrintMode.PrintPreview: /* was PrintMeasurement */
                view = new PrintPropertiesControl();
                break;
        }

        viewModel = new PrintPropertiesControlViewModel(mode, parent);
        view.DataContext = viewModel;
        viewModel.Init();
    }

    public void Unload()
    {
        // Detaches the view model before cleaning it up; a later Dispose runs Cleanup on it again.
        view.DataContext = null;
        viewModel.Cleanup();
    }

    public void OnClosing(CancelEventArgs cancelEventArgs) => viewModel.OnClosing(cancelEventArgs);

    #endregion
}
