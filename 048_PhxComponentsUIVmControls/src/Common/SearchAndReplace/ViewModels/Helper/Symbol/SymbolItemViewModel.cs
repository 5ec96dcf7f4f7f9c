using System.Windows.Media;
using JetBrains.Annotations;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.Symbol;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Symbol;

/// <summary>
/// Class to handle a symbol item.
/// </summary>
/// <seealso cref="BindingBase" />
/// <seealso cref="IRepositoryItem" />
public class SymbolItemViewModel : BindingBase, IRepositoryItem
{
    /// <summary>
    /// Set from outside to mark symbols used in the current pattern; the setter only notifies on a
    /// real change.
    /// </summary>
    private bool isUsedInPattern;

    /// <summary>
    /// Initializes a new instance of the <see cref="SymbolItemViewModel"/> class.
    /// </summary>
    /// <param name="needleActionItemViewModel">The <see cref="ISymbolItemViewModel"/>.</param>
    public SymbolItemViewModel(ISymbolItemViewModel needleActionItemViewModel)
    {
        // All display values are read through from the wrapped symbol at each access, so they
        // follow its changes.
        this.InnerSymbolItemViewModel = needleActionItemViewModel;
    }

    /// <summary>
    /// Gets the inner SymbolItemViewModel.
    /// </summary>
    public ISymbolItemViewModel InnerSymbolItemViewModel { get; }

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
            // Raising the event only on a change avoids needless binding updates when the used
            // flags are refreshed in bulk.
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
    public string DisplayText => this.InnerSymbolItemViewModel.DisplayText;

    /// <summary>
    /// Gets the color of the indicator.
    /// </summary>
    public Color IndicatorColor => this.InnerSymbolItemViewModel.IndicatorColor;

    /// <summary>
    /// Gets the indicator icon resource.
    /// </summary>
    public string IndicatorIconResource => this.InnerSymbolItemViewModel.IndicatorIconResource;

    /// <summary>
    /// Gets the indicator text.
    /// </summary>
    public string IndicatorText => this.InnerSymbolItemViewModel.IndicatorText;

    /// <summary>
    /// Gets the symbol brush.
    /// </summary>
    [UsedImplicitly]
    public Brush SymbolBrush => this.InnerSymbolItemViewModel.SymbolBrush;

    /// <summary>
    /// Changes language.
    /// </summary>
    public void ChangeLanguage()
    {
    }
}
