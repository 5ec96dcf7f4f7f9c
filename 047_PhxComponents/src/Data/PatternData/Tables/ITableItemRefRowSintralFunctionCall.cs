/*
 * Represents a Sintral function call entry belonging to an ITableRefRowSintralFunctionCall table,
 * which may be null. It holds a name, matching name, instruction code, additional instruction,
 * repeat text and execution definition, plus favorite, overwrite and firmware flags and a sort
 * index.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Phx.Components.Data.PatternData.Tables;

public interface ITableItemRefRowSintralFunctionCall : ITableItemRefBase {
  public event EventHandler<EventArgs<TableItemRefRowSintralFunctionCallProperties>>? TableItemChanged;

  ITableItemRefRowSintralFunctionCall PhxClone();

  bool IsFirmware { get; set; }

  ITableRefRowSintralFunctionCall? Table { get; }

  [DisallowNull] DataColor ItemColor { get; set; }

  bool IsFavorite { get; set; }
  bool IsOverwritable { get; set; }

  [DisallowNull] string Description { get; set; }
  [DisallowNull] string Name { get; set; }
  [DisallowNull] string MatchingName { get; set; }

  /// <summary>
  /// [DisallowNull] on these string setters tells nullable analysis that callers must not assign
  /// null.
  /// </summary>
  [DisallowNull] string InstructionCode { get; set; }
  [DisallowNull] string AdditionalInstruction { get; set; }
  [DisallowNull] string Repeat { get; set; }

  SintralExecutionDefinitionType ExecutionDefinition { get; set; }

  /// <summary>
  /// Read-only and non-null, so the keys object is reached through the item rather than replaced.
  /// </summary>
  [DisallowNull]
  ISintralUsedTableKeysData SintralUsedTableKeysData { get; }

  ushort SortIndex { get; set; }
}
