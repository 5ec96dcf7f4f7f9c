/*
 * Creates a TableYciControl whose data context is a new TableYciControlViewModel, and tears both
 * down again. Init has to run before View or Cleanup.
 */
using System.Windows;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;

namespace Phx.Components.UI.VmControls.Common.Tables.Yci
{
  public class TableYciController
  {
    #region Fields

    private TableYciControl view;

    private TableYciControlViewModel viewModel;

    #endregion

    #region Properties

    public FrameworkElement View => view;

    #endregion

    #region Methods

    public void Init(ITableYciViewModel tableYciViewModel)
    {
      view = new();
      viewModel = new(tableYciViewModel);
      view.DataContext = viewModel;
    }

    /// <summary>
    /// After cleanup, View returns null until Init is called again.
    /// </summary>
    public void Cleanup()
    {
      viewModel.Cleanup();
      viewModel = null;
      view = null;
    }

    #endregion
  }
}
