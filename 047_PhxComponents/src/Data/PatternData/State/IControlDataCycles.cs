namespace Phx.Components.Data.PatternData.State;

using Data;
using Data.PatternData;

/// <summary>
/// Set key cycle pattern data - used for rows
/// </summary>
public interface IControlDataCycles : IControlDataBase
{
  /// <summary>
  /// Gets the keys
  /// </summary>
  Key16[] Keys { get; }

  /// <summary>
  /// Returns the number of cycles
  /// </summary>
  /// <returns>Number of cycles</returns>
  int Count();

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataCyclesRw GetWriteable();
}
