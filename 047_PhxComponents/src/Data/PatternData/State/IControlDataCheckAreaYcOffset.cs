namespace Phx.Components.Data.PatternData.State;

using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Check area offset setting
/// </summary>
public interface IControlDataCheckAreaYcOffset : IControlDataBase
{
  /// <summary>
  /// Gets the list of given check area Yc offsets
  /// </summary>
  [CanBeNull]
  IReadOnlyCollection<CheckAreaYcOffsetData>? Values { get; }

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataCheckAreaYcOffsetRw GetWriteable();
}
