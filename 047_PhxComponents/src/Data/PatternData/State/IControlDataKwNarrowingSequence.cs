namespace Phx.Components.Data.PatternData.State;

using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Set narrowing sequence
/// </summary>
public interface IControlDataKwNarrowingSequence : IControlDataBase
{
  /// <summary>
  /// Gets the narrowing sequence instruction.
  /// </summary>
  [CanBeNull]
  IControlDataEnums.KwNarrowingSequence? KwNarrowingSequenceInstruction { get; }

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataKwNarrowingSequenceRw GetWriteable();
}
