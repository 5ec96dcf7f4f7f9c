namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Fournisseur - read write
/// </summary>
[Guid("77CEC052-E993-4482-8962-6F1C55DB6C46")]
public interface IControlDataFournisseurRw : IControlDataBaseRw
{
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
  /// Sets the CAL fournisseur
  /// </summary>
  /// <param name="type">Fournisseur type</param>
  /// <param name="group">Group</param>
  void SetCal(FournisseurTypeKind type, byte group);
}
