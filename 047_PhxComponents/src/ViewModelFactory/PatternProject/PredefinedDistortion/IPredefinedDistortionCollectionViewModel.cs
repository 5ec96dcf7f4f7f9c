using System;
using System.Collections.ObjectModel;
using Phx.Components.Data.PatternData.KnittingElements.PredefinedDistortion;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PredefinedDistortion;

/// <summary>
/// Provides an abstraction for a predefined distortion collection allowing for view binding to a collection of predefined distortions.
/// </summary>
public interface IPredefinedDistortionCollectionViewModel : IRepositoryBindingBase
{
    /// <summary>
    /// Gets the specific <see cref="IPredefinedDistortionCollection"/> container.
    /// </summary>
    /// <returns>
    /// The <see cref="IPredefinedDistortionCollection"/> container.
    /// </returns>
    IPredefinedDistortionCollection PredefinedDistortionCollectionData { get; }

    /// <summary>
    /// Gets the view-bindable copy of <see cref="PredefinedDistortionCollectionData"/> container.
    /// </summary>
    /// <returns>
    /// The <see cref="ReadOnlyObservableCollection{T}"/> collection of <see cref="IPredefinedDistortionViewModel"/> objects.
    /// </returns>
    ReadOnlyObservableCollection<IPredefinedDistortionViewModel> PredefinedDistortionCollection { get; }
}

/// <summary>
/// Provides an abstraction for a predefined distortion which usage is restricted to the Pattern/PatternProject inheritance
/// tree and does not belong to the collection of shared repository items because the item is only valid within a
/// single specific context/instance.
/// </summary>
///
/// <remarks>
/// Basically it's a meta data entry containing id, name, thumbnail and description.
/// </remarks>
public interface IPredefinedDistortionViewModel : IRepositoryBindingBase
{
    /// <summary>
    /// Gets the unique identifier.
    /// </summary>
    /// <returns>
    /// The unique identifier.
    /// </returns>
    Guid Id { get; }

    /// <summary>
    /// Gets the object with data container the pattern element is base don.
    /// </summary>
    /// <returns>
    /// The object with data container.
    /// </returns>
    IPredefinedDistortionData PredefinedDistortionData { get; }

    /// <summary>
    /// Gets the thumbnail data.
    /// </summary>
    /// <returns>
    /// The thumbnail data.
    /// </returns>
    byte[] Thumbnail { get; }
}
