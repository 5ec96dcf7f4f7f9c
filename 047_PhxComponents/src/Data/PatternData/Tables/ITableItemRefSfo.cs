/*
 * Describes an Sfo parameter item with ITableItemRefNodeSfo nodes and a non-null MainNode, keyed
 * to a fournisseur index and group and flagged as used or not. Corrections, operation mode, REC
 * and PREC are read per single pattern, and all of them are nullable.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Phx.Components.Data.PatternData.Tables;

public interface ITableItemRefSfo : ITableItemRefParameterBase<ITableItemRefNodeSfo> {
  public event EventHandler<EventArgs<TableItemRefSfoProperties>>? TableItemChanged;

  ITableItemRefSfo PhxClone();

  bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData);
  bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData);


  Key16 TableFournisseurIndexKey { get; set; }

  Key16 FournisseurGroup { get; set; }

  bool IsUsed { get; set; }

  [DisallowNull] ITableItemRefNodeSfo MainNode { get; }

  /// <summary>
  /// Unlike the other getters here, this parameter carries no [DisallowNull] attribute.
  /// </summary>
  string GetDescription(ISinglePatternData singlePattern);
  short? GetWorkingCorrection([DisallowNull] ISinglePatternData singlePattern);
  short? GetLoweringCorrection([DisallowNull] ISinglePatternData singlePattern);
  short? GetCommuteCorrection([DisallowNull] ISinglePatternData singlePattern);
  /// <summary>
  /// Operation mode is a nullable OperationModeSfo, so a pattern may yield no mode at all.
  /// </summary>
  OperationModeSfo? GetOperationMode([DisallowNull] ISinglePatternData singlePattern);
  short? GetREC([DisallowNull] ISinglePatternData singlePattern);
  byte? GetPREC([DisallowNull] ISinglePatternData singlePattern);
}
