namespace Phx.Components.ViewModelFactory.Base;

/// <summary>
/// The data repository item interface for the read only data collection.
/// </summary>
/// <seealso cref="IStaticRepositoryItem" />
public interface IStaticRepositoryItem<out TValue> : IStaticRepositoryItem
{
  /// <summary>
  /// Gets the value.
  /// </summary>
  /// <value>The value.</value>
  TValue Value { get; }
}
