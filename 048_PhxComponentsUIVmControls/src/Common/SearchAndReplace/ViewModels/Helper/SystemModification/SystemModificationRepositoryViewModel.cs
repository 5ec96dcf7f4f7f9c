using System.Collections.ObjectModel;
using System.Windows.Media;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.StaticRepositories.SystemModification;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.SystemModification;

/// <summary>
/// Class to handle SystemModificationRepository.
/// </summary>
/// <seealso cref="BindingBase" />
/// <seealso cref="IRepository{TItem}" />
public class SystemModificationRepositoryViewModel : BindingBase, IRepository<SystemModificationRepositoryItemViewModel>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SystemModificationRepositoryViewModel"/> class.
    /// </summary>
    /// <param name="parentViewModel">The <see cref="SearchOrReplaceCategoryViewModel"/>.</param>
    /// <param name="patternProjectDataViewModel">The <see cref="IPatternProjectDataViewModel"/>.</param>
    /// <param name="systemModificationViewModel">The <see cref="ISystemModificationViewModel"/>.</param>
    /// <param name="isSearchOption">Identifier, if is a search option.</param>
    public SystemModificationRepositoryViewModel(
        SearchOrReplaceCategoryViewModel parentViewModel,
        IPatternProjectDataViewModel patternProjectDataViewModel,
        ISystemModificationViewModel systemModificationViewModel,
        bool isSearchOption)
    {
        // IsSearchOption and PatternProjectDataViewModel are only stored here; they are not used
        // in this class.
        this.ParentViewModel = parentViewModel;
        this.PatternProjectDataViewModel = patternProjectDataViewModel;
        this.IsSearchOption = isSearchOption;

        this.InternalItems = [];

        // The name is translated once at build time; nothing here translates it again when the
        // language changes.
        this.DisplayName = this.Translation[nameof(ResKeys.SystemModification_NeedleDataFindReplaceDialog)].ToString();

        // Every system modification is listed, in the order of the source; nothing is filtered
        // out.
        foreach (ISystemModificationItemViewModel vm in systemModificationViewModel.Items)
        {
            this.InternalItems.Add(new SystemModificationRepositoryItemViewModel(this, vm));
        }

        // The read-only view follows InternalItems, so items added later still appear.
        this.Items = new ReadOnlyObservableCollection<SystemModificationRepositoryItemViewModel>(this.InternalItems);
    }

    /// <summary>
    /// Gets the background color.
    /// </summary>
    public Color BackgroundColor { get; } = Colors.Transparent;

    /// <summary>
    /// Gets the parent view model.
    /// </summary>
    public SearchOrReplaceCategoryViewModel ParentViewModel { get; }

    /// <summary>
    /// Gets the display name.
    /// </summary>
    public string DisplayName { get; set; }

    /// <summary>
    /// Gets the icon resource.
    /// </summary>
    public string IconResource => "Dummy16";

    /// <summary>
    /// Gets the icon resource white.
    /// </summary>
    public string IconWhiteResource => "Dummy16_White";

    /// <summary>
    /// Gets the InternalItems.
    /// </summary>
    public ObservableCollection<SystemModificationRepositoryItemViewModel> InternalItems { get; }

    /// <summary>
    /// Gets a value indicating, if this setting is a search option.
    /// </summary>
    public bool IsSearchOption { get; }

    /// <summary>
    /// Gets the Items.
    /// </summary>
    public ReadOnlyObservableCollection<SystemModificationRepositoryItemViewModel> Items { get; }

    /// <summary>
    /// Gets the PatternProjectDataViewModel.
    /// </summary>
    public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }
}
