namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data;
using Data.PatternData;

/// <summary>
/// Set key cycle pattern data - used for rows - read write
/// </summary>
[Guid("4E951802-DFC2-4814-B7CC-1064A38C0C54")]
public interface IControlDataCyclesRw : IControlDataBaseRw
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
