namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Rearrange a row - read write
/// </summary>
[Guid("81D21E41-CCAF-4ACB-BC97-BC0B1478FA68")]
public interface IControlDataLockRearrangeRowRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets the lock instruction.
  /// </summary>
  [CanBeNull]
  LockInstructionKind? LockInstruction { get; }

  /// <summary>
  /// Sets the lock rearrange instruction
  /// </summary>
  /// <param name="instruction">Lock rearrange</param>
  void SetInstruction(LockInstructionKind instruction);
}
