namespace Phx.Components.Data.PatternData.State;

using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Knitting system
/// </summary>
public interface IControlDataKnittingSystem : IControlDataBase
{
  /// <summary>
  /// Gets the knitting system instruction.
  /// </summary>
  [CanBeNull]
  IControlDataEnums.KnittingSystem? KnittingSystemInstruction { get; }

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataKnittingSystemRw GetWriteable();
}
