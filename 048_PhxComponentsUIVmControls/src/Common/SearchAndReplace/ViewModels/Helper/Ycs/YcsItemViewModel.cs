using System.Windows.Media;
using JetBrains.Annotations;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Ycs;

/// <summary>
/// Class to handle a YCS item.
/// </summary>
/// <seealso cref="BindingBase" />
/// <seealso cref="IRepositoryItem" />
public class YcsItemViewModel : BindingBase, IRepositoryItem
{
    /// <summary>
    /// Set from outside by the owning repository; only YcsRepositoryViewModel.UpdateUsedItems
    /// writes it in the code shown.
    /// </summary>
    private bool isUsedInPattern;

    /// <summary>
    /// Initializes a new instance of the <see cref="YcsItemViewModel"/> class.
    /// </summary>
    /// <param name="tableItemColorViewModel">The <see cref="ITableItemColorViewModel"/>.</param>
    public YcsItemViewModel(ITableItemColorViewModel tableItemColorViewModel)
    {
        this.InnerTableItemColorViewModel = tableItemColorViewModel;
    }

    /// <summary>
    /// Gets the inner colors set item.
    /// </summary>
    public ITableItemColorViewModel InnerTableItemColorViewModel { get; }

    /// <summary>
    /// Gets or sets value indicating whether this instance is used in pattern.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is used in pattern; otherwise, <c>false</c>.
    /// </value>
    public bool IsUsedInPattern
    {
        get => this.isUsedInPattern;
        set
        {
            // The event is raised only when the value really changes, so updating all items again
            // does not refresh items whose flag is the same.
            if (this.IsUsedInPattern != value)
            {
                this.isUsedInPattern = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets the display text.
    /// </summary>
    public string DisplayText => this.InnerTableItemColorViewModel.Description;

    /// <summary>
    /// Gets the color of the indicator.
    /// </summary>
    public Color IndicatorColor => this.InnerTableItemColorViewModel.IndicatorColor;

    /// <summary>
    /// Gets the indicator text.
    /// </summary>
    public string IndicatorText => this.InnerTableItemColorViewModel.IndicatorText;

    /// <summary>
    /// Gets the brush.
    /// </summary>
    [UsedImplicitly]
    public Brush Brush => this.InnerTableItemColorViewModel.Brush;

    /// <summary>
    /// Changes the language.
    /// </summary>
    public void ChangeLanguage()
    {
    }
}
