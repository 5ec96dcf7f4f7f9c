/*
 * Describes a presser foot correction parameter item built on
 * ITableItemRefNodePresserFootCorrection nodes, with one MainNode. Its description and the W and E
 * down and up correction values are read per single pattern, and both equality checks with nodes
 * also take a single pattern.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Phx.Components.Data.PatternData.Tables;

public interface ITableItemRefPresserFootCorrection : ITableItemRefParameterBase<ITableItemRefNodePresserFootCorrection> {
  public event EventHandler<EventArgs<TableItemRefPresserFootCorrectionProperties>>? TableItemChanged;

  ITableItemRefPresserFootCorrection PhxClone();
  /// <summary>
  /// Both checks compare against a base item in the context of a given single pattern; one of them
  /// ignores the description.
  /// </summary>
  bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData);
  bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData);

  TableItemPresserFootCorrectionType ItemType { get; set; }

  /// <summary>
  /// Nullable, so an item may carry no Esci index.
  /// </summary>
  ushort? EsciIndex { get; set; }

  ITableItemRefNodePresserFootCorrection MainNode { get; }



  string GetDescription([DisallowNull] ISinglePatternData singlePattern);
  /// <summary>
  /// Each getter takes a single pattern marked [DisallowNull] and returns a plain short rather than
  /// a nullable value.
  /// </summary>
  short GetWPresserFootDownCorrectionNic32([DisallowNull] ISinglePatternData singlePattern);
  short GetWPresserFootUpCorrectionNic32([DisallowNull] ISinglePatternData singlePattern);
  short GetEPresserFootDownCorrectionNic32([DisallowNull] ISinglePatternData singlePattern);
  short GetEPresserFootUpCorrectionNic32([DisallowNull] ISinglePatternData singlePattern);
}
