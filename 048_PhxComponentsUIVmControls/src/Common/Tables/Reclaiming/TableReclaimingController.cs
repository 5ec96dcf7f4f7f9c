/*
 * Creates the reclaiming table control and its view model as a pair, connects them through
 * DataContext, and releases both in Cleanup.
 */
using System.Windows;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;

namespace Phx.Components.UI.VmControls.Common.Tables.Reclaiming
{
  public class TableReclaimingController
  {
    #region Fields

    private TableReclaimingControl view;
    private TableReclaimingControlViewModel viewModel;

    #endregion

    #region Public Properties

    public FrameworkElement View
    {
      get
      {
        return view;
      }
    }


    #endregion

    #region Public Methoden

    /// <summary>
    /// Each call builds a new view and view model and replaces any earlier pair. View returns null
    /// until Init has run.
    /// </summary>
    public void Init(ITableReclaimingViewModel tableReclaimingViewModel)
    {
      view = new TableReclaimingControl();
      viewModel = new TableReclaimingControlViewModel(tableReclaimingViewModel);
      view.DataContext = viewModel;
    }

    public void Cleanup()
    {
      // The view model is cleaned up before both references are dropped, and View returns null
      // afterwards.
      viewModel.Cleanup();
      viewModel = null;
      view = null;
    }
    #endregion
  }
}
