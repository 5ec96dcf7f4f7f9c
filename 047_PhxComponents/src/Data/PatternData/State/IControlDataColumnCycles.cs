namespace Phx.Components.Data.PatternData.State;

using Data;
using Data.PatternData;

/// <summary>
/// Set key cycle pattern data - used for columns
/// </summary>
public interface IControlDataColumnCycles : IControlDataBase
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
  IControlDataColumnCyclesRw GetWriteable();
}
