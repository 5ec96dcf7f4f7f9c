namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Set structure transfer sequence - read write
/// </summary>
[Guid("42CEF0F4-D45D-4590-87E7-6B70D18F62C9")]
public interface IControlDataKwStructureTransferSequenceRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets the structure transfer sequence instruction.
  /// </summary>
  [CanBeNull]
  IControlDataEnums.KwStructureTransferSequence? KwStructureTransferSequenceInstruction { get; }

  /// <summary>
  /// Sets the structure transfer sequence instruction
  /// </summary>
  /// <param name="value">Structure transfer sequence</param>
  void SetKwStructureTransferSequenceInstruction(IControlDataEnums.KwStructureTransferSequence value);
}
