/*
 * Document window that hosts a PredefinedDistortionFabricViewViewModel, created once in the
 * constructor from the open parameter and kept for the window's lifetime.
 */
using Phx.Components.Business.Plot2d;
using Phx.Components.UI.FabricView.ViewModels;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.FabricView2
{
  public class DocumentWindowFabricViewPredefinedDistortionViewModel : DocumentWindowViewModelBase
  {
    #region Constructors

    public DocumentWindowFabricViewPredefinedDistortionViewModel(MainWindowViewModelBase mainWindowViewModel, OpenFabricViewPredefinedDistortionModeParameter openTestFabricViewParameter)
      : base(mainWindowViewModel, DocumentWindowType.FabricViewPredefinedDistortion)
    {
      // Shares the expanded fabric view icon key.
      Icon16 = "FabricViewColExp16";
      // Built once here; the content methods below neither recreate nor release it on activation
      // changes.
      FabricViewViewModel = new PredefinedDistortionFabricViewViewModel(openTestFabricViewParameter);
    }

    #endregion Constructors

    #region Properties
    
    /// <summary>
    /// Get-only, so the hosted view model cannot be swapped after construction.
    /// </summary>
    public PredefinedDistortionFabricViewViewModel FabricViewViewModel { get; }

    #region IHasOpenViewParameter

    // IIDHintOpenViewParameter
    public new OpenFabricViewPredefinedDistortionModeParameter OpenViewParameter => (OpenFabricViewPredefinedDistortionModeParameter)base.OpenViewParameter;

    #endregion IHasOpenViewParameter

    #endregion Properties

    #region Methods

    internal override void SetActiveAndCreateContent()
    {

    }

    internal override void SetInactiveAndCleanContent()
    {

    }

    #endregion Methods
  }
}
