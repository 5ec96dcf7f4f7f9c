namespace Phx.Components.Data.PatternData.State;

using Data;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// "Module array" pattern data for row "MA"
/// </summary>
public interface IControlDataMa : IControlDataBase
{
  /// <summary>
  /// Gets the module arrangement instruction.
  /// </summary>
  [CanBeNull]
  ModuleArragementKind? ModuleArrangementInstruction { get; }

  /// <summary>
  /// Gets the key
  /// </summary>
  [CanBeNull]
  Key16? Key { get; }

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataMaRw GetWriteable();
}
