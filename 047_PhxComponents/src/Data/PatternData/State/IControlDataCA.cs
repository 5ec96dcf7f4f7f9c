namespace Phx.Components.Data.PatternData.State;

using Data;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Set "Center 32" pattern data for row "CA"
/// </summary>
public interface IControlDataCA : IControlDataBase
{
  /// <summary>
  /// Gets the key
  /// </summary>
  [CanBeNull]
  Key16? Key { get; }

  /// <summary>
  /// Gets a value indicating whether this row is the start of a CA block, i.e. the pattern shall only be switched on the first run through a CA block.
  /// </summary>
  bool IsStart { get; }

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataCARw GetWriteable();
}
