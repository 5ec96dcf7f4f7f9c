using System;

namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// What a view is opened with: the view manager picks the view by the parameter type and restores its options by SerializationId.
/// </summary>
public abstract class OpenViewParameterBase
{
    /// <summary>
    /// Identifies the open view; Guid.Empty until the view manager gives it one.
    /// </summary>
    public Guid SerializationId { get; set; }

    /// <summary>
    /// Opens a further view even when one is open already for the same content.
    /// </summary>
    public bool OpenDuplicate { get; set; }

    /// <summary>
    /// Opens the view in a floating window.
    /// </summary>
    public bool OpenFloating { get; set; }

    /// <summary>
    /// Set by the view manager when no view options for this view exist yet.
    /// </summary>
    public bool IsInitialOpening { get; set; }

    /// <summary>
    /// False for views of temporary data (the rasterform and search and replace previews) that a
    /// saved view configuration could not open again.
    /// </summary>
    public bool CanBeSerialized { get; set; } = true;
}
