namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Set narrowing sequence - read write
/// </summary>
[Guid("25DEDE5D-9C75-4C96-9A5F-1084962D8792")]
public interface IControlDataKwNarrowingSequenceRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets the narrowing sequence instruction.
  /// </summary>
  [CanBeNull]
  IControlDataEnums.KwNarrowingSequence? KwNarrowingSequenceInstruction { get; }

  /// <summary>
  /// Sets the narrowing sequence instruction
  /// </summary>
  /// <param name="value">Narrowing sequence</param>
  void SetKwNarrowingSequenceInstruction(IControlDataEnums.KwNarrowingSequence value);
}
