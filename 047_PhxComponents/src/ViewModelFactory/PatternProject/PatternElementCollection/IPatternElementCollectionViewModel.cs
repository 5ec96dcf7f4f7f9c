using System.Collections.ObjectModel;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;

using PatternElementCollectionData = Phx.Components.Data.PatternData.KnittingElements.IPatternElementCollection;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;

/// <summary>
/// Provides an abstraction for a pattern element collection allowing for view binding to a collection of pattern
/// elements.
/// </summary>
///
/// <remarks>
/// In addition to it's specific <see cref="PatternElementCollectionData"/> collection type, the collection also
/// contains a transient <i>InEditModeCollection</i> of <see cref="PatternElementLocalTemporaryViewModel"/> objects.
/// </remarks>
public interface IPatternElementCollectionViewModel : IRepositoryBindingBase
{
    /// <summary>
    /// Gets the view-bindable copy of <see cref="PatternElementCollectionData"/> container.
    /// </summary>
    /// <returns>
    /// The <see cref="ReadOnlyObservableCollection{T}"/> collection of <see cref="PatternElementLocalViewModel"/> objects.
    /// </returns>
    ReadOnlyObservableCollection<IPatternElementLocalViewModel> Collection { get; }

    /// <summary>
    /// Gets the view-bindable transient collection of <see cref="PatternElementLocalTemporaryViewModel"/> container.
    /// </summary>
    /// <returns>
    /// The <see cref="ReadOnlyObservableCollection{T}"/> collection of <see cref="PatternElementLocalTemporaryViewModel"/> objects.
    /// </returns>
    ReadOnlyObservableCollection<IPatternElementLocalTemporaryViewModel> InEditModeCollection { get; }

    /// <summary>
    /// Gets the view-bindable transient collection of <see cref="IPatternElementMcJacquardLocalTemporaryViewModel"/> container.
    /// </summary>
    /// <returns>
    /// The <see cref="ReadOnlyObservableCollection{T}"/> collection of <see cref="IPatternElementMcJacquardLocalTemporaryViewModel"/> objects.
    /// </returns>
    ReadOnlyObservableCollection<IPatternElementMcJacquardLocalTemporaryViewModel> InEditModeMcJacquardCollection { get; }

    /// <summary>
    /// Gets the specific <see cref="PatternElementCollectionData"/> container.
    /// </summary>
    /// <returns>
    /// The <see cref="PatternElementCollectionData"/> container.
    /// </returns>
    [NotNull]
    PatternElementCollectionData PatternElementCollection { get; }

    /// <summary>
    /// Gets the <see cref="IPatternProjectDataViewModel"/> object.
    /// </summary>
    /// <returns>
    /// The <see cref="IPatternProjectDataViewModel"/> object.
    /// </returns>
    [NotNull]
    IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

    /// <summary>
    /// Adds the <see cref="IPatternElementData"/> object.
    /// </summary>
    bool AddPatternElement(IPatternElementData patternElementData);

    /// <summary>
    /// Returns <see cref="IPatternElementLocalViewModel"/> object for the given <see cref="IPatternElementData"/> object.
    /// </summary>
    /// <returns>
    /// The <see cref="IPatternElementLocalViewModel"/> object; <b>null</b> if none.
    /// </returns>
    IPatternElementLocalViewModel GetPatternElementLocalViewModel(IPatternElementData patternElementData);

    /// <summary>
    /// Returns <see cref="IPatternElementMcJacquardLocalViewModel"/> object for the given <see cref="IMcJacquardPatternElementData"/> object.
    /// </summary>
    /// <returns>
    /// The <see cref="IPatternElementMcJacquardLocalViewModel"/> object; <b>null</b> if none.
    /// </returns>
    IPatternElementMcJacquardLocalViewModel GetPatternElementMcJacquardLocalViewModel(IMcJacquardPatternElementData mcJacquardPatternElementData);

    /// <summary>
    /// Finds and returns <see cref="IPatternElementLocalViewModel"/> object for the given <see cref="Key16"/> object.
    /// </summary>
    /// <returns>
    /// The <see cref="IPatternElementLocalViewModel"/> object; <b>null</b> if none.
    /// </returns>
    IPatternElementLocalViewModel GetPatternElementLocalViewModel(Key16 key);

    /// <summary>
    /// Returns <see cref="IPatternElementLocalTemporaryViewModel"/> object for the given <see cref="IPatternElementData"/> object if it is tracked and already and in "edit" mode.
    /// </summary>
    /// <returns>
    /// The <see cref="IPatternElementLocalTemporaryViewModel"/> object; <b>null</b> if none.
    /// </returns>
    [CanBeNull]
    IPatternElementLocalViewModel GetPatternElementInEditModeViewModel(IPatternElementData patternElementData);

    /// <summary>
    /// Creates an "unmanaged" <see cref="IPatternElementLocalTemporaryViewModel"/> object for the given <see cref="IPatternElementData"/> object.
    /// </summary>
    /// <returns>
    /// The <see cref="IPatternElementLocalTemporaryViewModel"/> object.
    /// </returns>
    IPatternElementLocalTemporaryViewModel CreatePatternElementUnmanagedViewModel(IPatternElementData patternElementData);

    /// <summary>
    /// Returns <see cref="IPatternElementMcJacquardLocalTemporaryViewModel"/> object for the given <see cref="IMcJacquardPatternElementData"/> object if it is tracked and already and in "edit" mode.
    /// </summary>
    /// <returns>
    /// The <see cref="IPatternElementMcJacquardLocalTemporaryViewModel"/> object; <b>null</b> if none.
    /// </returns>
    [CanBeNull]
    IPatternElementMcJacquardLocalTemporaryViewModel GetPatternElementMcJacquardLocalInEditModeViewModel(IMcJacquardPatternElementData patternElementData);

    /// <summary>
    /// Creates an "unmanaged" <see cref="IPatternElementLocalTemporaryViewModel"/> object for the given <see cref="IPatternElementData"/> object.
    /// </summary>
    /// <returns>
    /// The <see cref="IPatternElementLocalTemporaryViewModel"/> object.
    /// </returns>
    IPatternElementMcJacquardLocalTemporaryViewModel CreatePatternElementMcJacquardUnmanagedViewModel(IMcJacquardPatternElementData patternElementData);

    /// <summary>
    /// Removes the <see cref="IPatternElementData"/> object.
    /// </summary>
    void RemovePatternElement(IPatternElementData patternElementData);

    /// <summary>
    /// If the view-model is unmanaged throw it away (called from a view).
    /// </summary>
    void CleanupUnmanagedPatternElementViewModel(IPatternElementLocalTemporaryViewModel patternElementLocalViewModel);

    /// <summary>
    /// If the view-model is unmanaged throw it away (called from a view).
    /// </summary>
    void CleanupUnmanagedPatternElementViewModel(IPatternElementMcJacquardLocalTemporaryViewModel patternElementMcJacquardLocalTemporaryViewModel);
}
