using System;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData;

/// <summary>
/// Common interface for all reference undo tasks
/// </summary>
public interface IDataTaskRef
{
    /// <summary>
    /// The object to be affected by a change
    /// </summary>
    IDataContractRef Object { get; }

    /// <summary>
    /// The property concerned. This may be the primary key that has changed or the removed node of a collection
    /// </summary>
    Enum Property { get; }

    /// <summary>
    /// unique kind of <see cref="Type" /> for not triggered cross references
    /// </summary>
    Type GetTypeOf();
}
