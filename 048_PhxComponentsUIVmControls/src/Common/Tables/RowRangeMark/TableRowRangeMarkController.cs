/*
 * Builds and tears down a row-range-mark table: Init creates a fresh control and a
 * TableRowRangeMarkControlViewModel around the given source view model and binds them through
 * DataContext, and Cleanup cleans that view model and drops both references.
 */
using System.Windows;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;

namespace Phx.Components.UI.VmControls.Common.Tables.RowRangeMark;

public class TableRowRangeMarkController
{
    #region PublicVariables

    /// <summary>
    /// Null until Init runs and again after Cleanup.
    /// </summary>
    public FrameworkElement View => view;

    #endregion

    #region PublicFunctions

    public void Init(ITableRowRangeMarkViewModel tableRowRangeMarkViewModel)
    {
        view = new TableRowRangeMarkControl();
        viewModel = new TableRowRangeMarkControlViewModel(tableRowRangeMarkViewModel);
        view.DataContext = viewModel;
    }
    
    /// <summary>
    /// Must follow Init; if it is called first, viewModel is null and the call throws.
    /// </summary>
    public void Cleanup()
    {
        viewModel.Cleanup();
        viewModel = null;
        view = null;
    }

    #endregion

    #region PrivateVariables

    private TableRowRangeMarkControl view;
    private TableRowRangeMarkControlViewModel viewModel;

    #endregion
}
