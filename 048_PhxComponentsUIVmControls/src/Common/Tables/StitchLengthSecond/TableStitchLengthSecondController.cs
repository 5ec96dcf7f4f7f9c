/*
 * Builds the stitch length second table: Init creates the control and its view model and binds
 * them through DataContext, and Cleanup lets the view model release its state before both
 * references are dropped.
 */
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
using System.Windows;

namespace Phx.Components.UI.VmControls.Common.Tables.StitchLengthSecond;

/// <summary>
/// Controller that creates the stitch length second table.
/// </summary>
public class TableStitchLengthSecondController
{
    #region Properties

    /// <summary>
    /// Null until Init runs, and null again after Cleanup.
    /// </summary>
    public FrameworkElement? View => view;

    #endregion Properties

    #region Fields

    private TableStitchLengthSecondControl? view;
    private TableStitchLengthSecondControlViewModel? viewModel;

    #endregion Fields

    #region Construction

    /// <summary>
    /// A second Init replaces both references without cleaning up the earlier view model.
    /// </summary>
    public void Init(ITableStitchLengthSecondViewModel tableStitchLengthSecondViewModel)
    {
        view = new TableStitchLengthSecondControl();
        viewModel = new TableStitchLengthSecondControlViewModel(tableStitchLengthSecondViewModel);
        view.DataContext = viewModel;
    }

    public void Cleanup()
    {
        viewModel?.Cleanup();
        viewModel = null;
        view = null;
    }

    #endregion Construction
}
