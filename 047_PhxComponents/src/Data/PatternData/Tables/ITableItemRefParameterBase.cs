/*
 * Describes a parameter table item's settings: color, its Table (which may be null), a set of
 * flags, a sort index and a matching name, plus a copy that leaves single-pattern nodes out.
 */
using Phx.Components.Data;
using System.Diagnostics.CodeAnalysis;

namespace Phx.Components.Data.PatternData.Tables;

public interface ITableItemRefParameterBase : ITableItemRefBase {
  DataColor ItemColor { get; set; }
  ITableRefParameterBase? Table { get; }

  bool IsFavorite { get; set; }
  bool IsOverwritable { get; set; }
  
  bool IsInSetup { get; set; }
  bool IsFirmware { get; set; }
  bool IsUsedInSintralFunction { get; set; }

  ushort SortIndex { get; set; }

  bool IsDirectValue { get; }

  [DisallowNull]
  string MatchingName { get; set; }

  /// <summary>
  /// The target is typed as the base item, and withKey is passed separately.
  /// </summary>
  void CopyToWithoutSinglePatternNodes(ITableItemRefBase item, bool withKey);
}
