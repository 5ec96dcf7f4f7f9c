namespace Phx.Components.Data.PatternData.State;

using Data;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Fournisseur
/// </summary>
public interface IControlDataFournisseur : IControlDataBase
{
  /// <summary>
  /// Gets the key
  /// </summary>
  [CanBeNull]
  Key16? Key { get; }

  /// <summary>
  /// Gets the fournisseur instruction
  /// </summary>
  FournisseurInstructionKind? Instruction { get; }

  /// <summary>
  /// Gets the CAL fournisseur group
  /// </summary>
  byte? CalFournisseurGroup { get; }

  /// <summary>
  /// Gets the CAL fournisseur type
  /// </summary>
  FournisseurTypeKind? CalFournisseurType { get; }

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataFournisseurRw GetWriteable();
}
