namespace Phx.Components.Data.PatternData.State;

using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Slow down the knitting machine
/// </summary>
public interface IControlDataMachineSlow : IControlDataBase
{
  /// <summary>
  /// Gets a value indicating whether the machine shall be slowed down
  /// </summary>
  [CanBeNull]
  bool? IsSlow { get; }

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataMachineSlowRw GetWriteable();
}
