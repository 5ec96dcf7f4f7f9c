namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// "Module array" pattern data for row "MA" - read write
/// </summary>
[Guid("C61AAFB1-D0DB-4B82-B1D0-ABDDD092A081")]
public interface IControlDataMaRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets the module arrangement instruction.
  /// </summary>
  [CanBeNull]
  ModuleArragementKind? ModuleArrangementInstruction { get; }

  /// <summary>
  /// Sets the module arrangement instruction
  /// </summary>
  /// <param name="value">Module arrangement</param>
  void SetModuleArrangementInstruction(ModuleArragementKind value);

  /// <summary>
  /// Gets the key
  /// </summary>
  [CanBeNull]
  Key16? Key { get; }

  /// <summary>
  /// Sets the key
  /// </summary>
  /// <param name="newKey">Key</param>
  public void SetKey(Key16 newKey);
}
