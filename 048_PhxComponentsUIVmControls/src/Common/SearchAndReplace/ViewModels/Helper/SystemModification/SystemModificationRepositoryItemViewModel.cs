using System.Windows.Media;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.SystemModification;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.SystemModification;

/// <summary>
/// Class to handle a SystemModificationRepositoryItem.
/// </summary>
/// <seealso cref="BindingBase" />
/// <seealso cref="IRepositoryItem" />
public class SystemModificationRepositoryItemViewModel : BindingBase, IRepositoryItem
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SystemModificationRepositoryItemViewModel"/> class.
    /// </summary>
    /// <param name="parentViewModel">The <see cref="SystemModificationRepositoryViewModel"/>.</param>
    /// <param name="systemModificationItemViewModel">The <see cref="ISystemModificationItemViewModel"/>.</param>
    public SystemModificationRepositoryItemViewModel(
        SystemModificationRepositoryViewModel parentViewModel,
        ISystemModificationItemViewModel systemModificationItemViewModel)
    {
        // Display values are copied once here, so later changes in the wrapped item do not show up
        // until a new item is made.
        this.ParentViewModel = parentViewModel;
        this.SystemModificationItemViewModel = systemModificationItemViewModel;

        this.DisplayText = this.SystemModificationItemViewModel.DisplayText;
        this.IndicatorIconResource = this.SystemModificationItemViewModel.IndicatorIconResource;
        this.IndicatorColor = this.SystemModificationItemViewModel.IndicatorColor;
        this.IndicatorText = this.SystemModificationItemViewModel.IndicatorText;
    }

    /// <summary>
    /// Gets the display text of this item.
    /// </summary>
    public string DisplayText { get; set; }

    /// <summary>
    /// Gets the colored indication bar in destination repository.
    /// </summary>
    public Color IndicatorColor { get; set; }

    /// <summary>
    /// Gets the indicator resource.
    /// </summary>
    public string IndicatorIconResource { get; set; }

    /// <summary>
    /// Gets the indicator text.
    /// </summary>
    public string IndicatorText { get; set; }

    /// <summary>
    /// Gets the parent view model.
    /// </summary>
    public SystemModificationRepositoryViewModel ParentViewModel { get; }

    /// <summary>
    /// Gets the SystemModificationItemViewModel
    /// </summary>
    public ISystemModificationItemViewModel SystemModificationItemViewModel { get; }

    /// <summary>
    /// Called when language has been changed.
    /// </summary>
    public void ChangeLanguage()
    {
    }
}
