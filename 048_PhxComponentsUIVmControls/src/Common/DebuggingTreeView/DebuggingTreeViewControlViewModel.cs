using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.PatternProject;
namespace Phx.Components.UI.VmControls.Common.DebuggingTreeView;

/// <summary>
/// ViewModel for .xaml.
/// </summary>
public class DebuggingTreeViewControlViewModel : ToolWindowContentViewModelBase
{
    #region Constructors and Destructors

    /// <summary>
    ///     Initializes a new instance of the <see cref="DebuggingTreeViewControlViewModel" /> class.
    /// </summary>
    public DebuggingTreeViewControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
    {
        this.PatternProjectDataViewModel = patternProjectDataViewModel;
        this.OptionManagementViewModel = Phx.Components.ViewModelFactory.ViewModel.Factory.GetOptionManagementViewModel();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the option management view model
    /// </summary>
    public IOptionManagementViewModel OptionManagementViewModel { get; }

    /// <summary>
    /// Gets the pattern project data view model
    /// </summary>
    public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }
    #endregion

    #region Methods

    /// <summary>
    ///     Updates the debugging tree view.
    /// </summary>
    public void Update()
    {
        // Raising change notifications for all properties makes bindings read the view models
        // again and rebuild the property tree.
        this.OnAllPropertiesChanged();
    }
    #endregion
}
