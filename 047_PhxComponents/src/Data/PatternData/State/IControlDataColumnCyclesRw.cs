namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data;
using Data.PatternData;

/// <summary>
/// Set key cycle pattern data - used for columns - read write
/// </summary>
[Guid("A167985C-BC72-4B3F-B23E-540F14A1A65F")]
public interface IControlDataColumnCyclesRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets the keys
  /// </summary>
  Key16[] Keys { get; }

  /// <summary>
  /// Adds a key
  /// </summary>
  /// <param name="key">Key to add</param>
  [ThreadSafe]
  void Add(Key16 key);

  /// <summary>
  /// Removes a key
  /// </summary>
  /// <param name="key">Key to remove</param>
  /// <returns>True if the key was removed, otherwise false</returns>
  bool Remove(Key16 key);

  /// <summary>
  /// Removes all keys
  /// </summary>
  void Clear();

  /// <summary>
  /// Returns the number of cycles
  /// </summary>
  /// <returns>Number of cycles</returns>
  int Count();
}
