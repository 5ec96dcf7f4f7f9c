namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Comb - read write
/// </summary>
[Guid("3030F69A-5991-4E6F-8B28-B4CBCFB3A94C")]
public interface IControlDataCombRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets the comb top position in deziseconds (1 dsec = 0.1 s)
  /// </summary>
  [CanBeNull]
  sbyte? TopPosition { get; }

  /// <summary>
  /// Sets the comb top position in deziseconds (1 dsec = 0.1 s)
  /// </summary>
  /// <param name="value">Comb top position in deziseconds</param>
  void SetTopPosition(sbyte value);

  /// <summary>
  /// Gets the comb instruction.
  /// </summary>
  [CanBeNull]
  CombInstruction? CombInstruction { get; }

  /// <summary>
  /// Sets the comb instruction
  /// </summary>
  /// <param name="value">Comb instruction</param>
  void SetCombInstruction(CombInstruction value);
}
