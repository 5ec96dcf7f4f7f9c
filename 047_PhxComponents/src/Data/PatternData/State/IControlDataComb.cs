namespace Phx.Components.Data.PatternData.State;

using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Comb
/// </summary>
public interface IControlDataComb : IControlDataBase
{
  /// <summary>
  /// Gets the comb top position in deziseconds (1 dsec = 0.1 s)
  /// </summary>
  [CanBeNull]
  sbyte? TopPosition { get; }

  /// <summary>
  /// Gets the comb instruction.
  /// </summary>
  [CanBeNull]
  CombInstruction? CombInstruction { get; }

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataCombRw GetWriteable();
}
