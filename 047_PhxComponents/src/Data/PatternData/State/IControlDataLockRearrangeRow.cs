namespace Phx.Components.Data.PatternData.State;

using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Rearrange a row
/// </summary>
public interface IControlDataLockRearrangeRow : IControlDataBase
{
  /// <summary>
  /// Gets the lock instruction.
  /// </summary>
  [CanBeNull]
  LockInstructionKind? LockInstruction { get; }

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataLockRearrangeRowRw GetWriteable();
}
