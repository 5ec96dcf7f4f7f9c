namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Collection chamber monitoring - read write
/// </summary>
[Guid("11BD4B1A-E732-4969-8287-A9E9FD8799B3")]
public interface IControlDataCollectionChamberMonitoringRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets the collection chamber monitoring instruction.
  /// </summary>
  [CanBeNull]
  CollectionChamberMonitoring? CollectionChamberMonitoringInstruction { get; }

  /// <summary>
  /// Sets the collection chamber monitoring instruction
  /// </summary>
  /// <param name="value">Collection chamber monitoring value</param>
  void SetCollectionChamberMonitoringInstruction(CollectionChamberMonitoring value);
}
