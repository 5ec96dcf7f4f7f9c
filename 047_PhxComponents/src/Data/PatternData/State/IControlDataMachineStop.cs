namespace Phx.Components.Data.PatternData.State;

using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Stop the knitting machine
/// </summary>
public interface IControlDataMachineStop : IControlDataBase
{
  /// <summary>
  /// Gets the machine knitting stop time in deziseconds
  /// </summary>
  [CanBeNull]
  byte? McStopDeziSec { get; }

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataMachineStopRw GetWriteable();
}
