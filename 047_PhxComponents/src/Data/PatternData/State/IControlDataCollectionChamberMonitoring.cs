namespace Phx.Components.Data.PatternData.State;

using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Collection chamber monitoring
/// </summary>
public interface IControlDataCollectionChamberMonitoring : IControlDataBase
{
  /// <summary>
  /// Gets the collection chamber monitoring instruction.
  /// </summary>
  [CanBeNull]
  CollectionChamberMonitoring? CollectionChamberMonitoringInstruction { get; }

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataCollectionChamberMonitoringRw GetWriteable();
}
