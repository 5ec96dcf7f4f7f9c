namespace Phx.Components.Data.PatternData;

/// <summary>
/// Reading a recorded undo step back with the value type that was queued for its property.
/// </summary>
public static class DataTaskRefExtensions
{
    /// <summary>
    /// The step as the typed task that holds the old and new value; throws if the step was queued
    /// with another value type.
    /// </summary>
    public static Phx.Components.Data.IDataTaskRef<T> CastDataTaskRef<T>(this IDataTaskRef dataTaskRef)
        => (Phx.Components.Data.IDataTaskRef<T>)dataTaskRef;
}
