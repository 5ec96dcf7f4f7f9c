using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

/// <summary>
/// Provides an abstraction for knitting module element types.
/// </summary>
public interface IKnittingElementViewModelBase : IKnittingActionViewModelBase, IComparable<IKnittingElementViewModelBase>, IDocumentContentInformation
{
    /// <summary>
    /// Gets interpreted <see cref="DataColor"/> value.
    /// </summary>
    /// <returns>
    /// The interpreted <see cref="DataColor"/> value.
    /// </returns>
    DataColor DataColor { get; }

    /// <summary>
    /// Gets a value that indicates whether the module is referenced in a project.
    /// </summary>
    /// <returns>
    /// A value that indicates whether the module is referenced in a project.
    /// </returns>
    bool IsReferenced { get; }

    /// <summary>
    /// Gets a value that indicates whether the module is in use.
    /// </summary>
    /// <returns>
    /// A value that indicates whether the module is in use.
    /// </returns>
    bool IsUsed { get; }

    /// <summary>
    /// Gets <see cref="KnittingElementTypes"/> value.
    /// </summary>
    /// <returns>
    /// The <see cref="KnittingElementTypes"/> value.
    /// </returns>
    KnittingElementTypes KnittingElementType { get; }

    /// <summary>
    /// Gets the state object.
    /// </summary>
    /// <returns>
    /// The state object.
    /// </returns>
    IStateDataBase StateData { get; }

    /// <summary>
    /// Gets thumbnail view model.
    /// </summary>
    /// <returns>
    /// The thumbnail view model.
    /// </returns>
    IThumbnailViewModel ThumbnailViewModel { get; }

    /// <summary>
    /// Gets width (total needles)of element.
    /// </summary>
    /// <returns>
    /// The width (total needles) of the linked target.
    /// </returns>
    int Width { get; }
}
