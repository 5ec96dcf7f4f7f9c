using System.Collections.ObjectModel;
using Phx.Components.Data;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

/// <summary>
/// Provides an abstraction for a region module repository item (pre 4.0 edition).
/// </summary>
public partial interface IRegionizedModuleViewModel
{
    /// <summary>
    /// Gets <see cref="IPatternElementUnionKeyOrIdViewModel"/> object.
    /// </summary>
    /// <returns>
    /// The <see cref="PatternElementUnionKeyOrIdViewModel"/> object.
    /// </returns>
    IPatternElementUnionKeyOrIdViewModel PatternElementUnionKeyOrIdViewModel { get; }

    /// <summary>
    /// Gets <see cref="ReadOnlyObservableCollection{T}"/> collection with <see cref="IModifierRegionizedModuleItemViewModel"/> objects.
    /// </summary>
    /// <returns>
    /// The <see cref="ReadOnlyObservableCollection{T}"/> collection with <see cref="IModifierRegionizedModuleItemViewModel"/> objects.
    /// </returns>
    ReadOnlyObservableCollection<IModifierRegionizedModuleItemViewModel> ModifierRegionizedModuleItemViewModelCollection { get; }

    /// <summary>
    /// Compose and return a view-binding redirect for a <see cref="ModifierItemKind"/> is inherited, manually omitted, or set to be included.
    /// </summary>
    ModifierItemKind GetModifierItemKind(IModifierItemViewModel rootModifierViewModel);

    /// <summary>
    /// Set the view-binding redirect for a <see cref="ModifierItemKind"/> to be inherited, manually omitted, or included set.
    /// </summary>
    void SetModifierItemKind(IModifierItemViewModel rootModifierViewModel, ModifierItemKind modifierItemKind);
}
