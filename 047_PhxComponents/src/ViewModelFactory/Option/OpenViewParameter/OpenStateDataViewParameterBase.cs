using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using System;

namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// A view over a state: its options are kept per state (SerializationStateId) and per view (SerializationId).
/// </summary>
public abstract class OpenStateDataViewParameterBase : OpenViewParameterBase
{
    /// <summary>
    /// The state the view shows.
    /// </summary>
    public IStateDataBase StateData { get; set; }

    /// <summary>
    /// The Id of the state the view shows, as stored with the view options.
    /// </summary>
    public Guid SerializationStateId { get; set; }

    /// <summary>
    /// The stitch position the view is centred on when it opens; null leaves the view where it is
    /// (the raster views' parameters set it; the document window reads it here).
    /// </summary>
    public Position<ushort>? Offset { get; set; }
}
