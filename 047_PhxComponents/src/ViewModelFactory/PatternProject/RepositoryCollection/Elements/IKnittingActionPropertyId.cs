using System;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

/// <summary>
/// Defines id property.
/// </summary>
public interface IKnittingActionPropertyId
{
    /// <summary>
    /// Gets ID property value.
    /// </summary>
    Guid Id { get; }
}
