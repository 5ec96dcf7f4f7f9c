namespace Phx.Components.Data.PatternData.State;

using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Set structure transfer sequence
/// </summary>
public interface IControlDataKwStructureTransferSequence : IControlDataBase
{
  /// <summary>
  /// Gets the structure transfer sequence instruction.
  /// </summary>
  [CanBeNull]
  IControlDataEnums.KwStructureTransferSequence? KwStructureTransferSequenceInstruction { get; }

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataKwStructureTransferSequenceRw GetWriteable();
}
