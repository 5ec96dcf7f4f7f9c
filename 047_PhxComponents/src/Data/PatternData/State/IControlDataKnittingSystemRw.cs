namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Knitting system - read write
/// </summary>
[Guid("0AFCD796-5DCB-40C8-BF5C-CCAA1F1609B8")]
public interface IControlDataKnittingSystemRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets the knitting system instruction.
  /// </summary>
  [CanBeNull]
  IControlDataEnums.KnittingSystem? KnittingSystemInstruction { get; }

  /// <summary>
  /// Sets the knitting system instruction
  /// </summary>
  /// <param name="value">Knitting system</param>
  void SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem value);
}
