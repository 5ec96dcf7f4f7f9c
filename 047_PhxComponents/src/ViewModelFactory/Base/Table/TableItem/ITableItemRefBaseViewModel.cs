namespace Phx.Components.ViewModelFactory.Base.Table.TableItem;

using System;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;

/// <summary>
/// The table item reference base ViewModel interface.
/// </summary>
public interface ITableItemRefBaseViewModel : IRepositoryItem, IComparable,
                                              IHighlightMouseOverInformation
{
  /// <summary>
  /// Gets a value indicating whether is used.
  /// </summary>
  /// <value><c>true</c> if this this table is used by other structural data; otherwise, <c>false</c>.</value>
  bool IsUsed { get; }

  /// <summary>
  /// Gets a value indicating whether is referenced.
  /// </summary>
  /// <value><c>true</c> if this table is referenced by controls data or used by other structural data; otherwise, <c>false</c>.</value>
  bool IsReferenced { get; }

  /// <summary>
  /// Gets the data.
  /// </summary>
  /// <value>The data.</value>
  ITableItemRefBase DataItem { get; }

  /// <summary>
  /// Gets or sets the key.
  /// </summary>
  /// <value>The key.</value>
  Key16 Key { get; set; }

  /// <summary>
  /// Gets the key as an unsigned short value.
  /// </summary>
  /// <value>The key as unsigned short value.</value>
  ushort KeyAsUshort { get; }

  /// <summary>
  /// Gets the kind.
  /// </summary>
  /// <value>The kind.</value>
  TableKind Kind { get; }
}
