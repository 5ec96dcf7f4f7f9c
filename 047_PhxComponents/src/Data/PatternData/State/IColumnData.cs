namespace Phx.Components.Data.PatternData.State;

using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Column data
/// </summary>
public interface IColumnData : IDataContractRef, IDataContract
{
  /// <summary>
  /// Gets the state to  which this column belongs
  /// </summary>
  [NotNull]
  IStateDataBase State { get; }

  /// <summary>
  /// Gets or sets the column number, index+1
  /// </summary>
  int ColumnNumber { get; set; }

  /// <summary>
  /// Gets the column index (0 based)
  /// </summary>
  int ColumnIndex { get; }

  /// <summary>
  /// Gets or sets the column id
  /// </summary>
  uint ColumnId { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether the column is selected
  /// </summary>
  bool IsColumnSelected { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether the column is in needle bed center
  /// </summary>
  bool IsNeedleBedCenter { get; set; }

  /// <summary>
  /// Gets the column control data.
  /// </summary>
  /// <param name="kind">Kind of column control data</param>
  /// <returns> Column control data - If the value is missing, returns standard values. This can be tested using <see cref="IsDefault"/> </returns>
  /// <exception cref="ArgumentOutOfRangeException"><paramref name="kind"/> is undefined</exception>
  [NotNull]
  IControlDataBase GetOrDefault(ControlDataKind kind);

  /// <summary>
  /// Gets the column control data.
  /// </summary>
  /// <param name="kind">Kind of column control data</param>
  /// <typeparam name="T">Kind of control data</typeparam>
  /// <returns> Column control data - If the value is missing, returns standard values. This can be tested using <see cref="IsDefault"/> </returns>
  /// <exception cref="ArgumentOutOfRangeException"><paramref name="kind"/> is undefined</exception>
  [NotNull]
  T GetOrDefault<T>(ControlDataKind kind) where T : IControlDataBase;

  /// <summary>
  /// Gets the column control data.
  /// </summary>
  /// <param name="kind">Kind of column control data</param>
  /// <param name="value">Column control data - If the value is missing, returns standard values. This can be tested using <see cref="IsDefault"/> </param>
  /// <exception cref="ArgumentOutOfRangeException"><paramref name="kind"/> is undefined</exception>
  void Set(ControlDataKind kind, [CanBeNull] IControlDataBaseRw? value);

  /// <summary>
  /// Gets list of used control data types
  /// </summary>
  public ControlDataKind[] UsedControlData { get; }

  /// <summary>
  /// Removes a control data value for a column
  /// </summary>
  /// <param name="kind">Kind of column control data</param>
  /// <exception cref="ArgumentOutOfRangeException"><paramref name="kind"/> is undefined</exception>
  void Remove(ControlDataKind kind);

  /// <summary>
  /// Gets a value indicating whether column has only null value for control data
  /// </summary>
  /// <param name="kind">Kind of column control data</param>
  /// <returns>True if column control data kind only contains null objects</returns>
  /// <exception cref="ArgumentOutOfRangeException"><paramref name="kind"/> is undefined</exception>
  bool IsDefault(ControlDataKind kind);

  /// <summary>
  /// Copies column data to the <paramref name="targetColumn"/> (except column index and selection)
  /// </summary>
  /// <param name="targetColumn">Target column</param>
  public void CopyTo([NotNull] IColumnData targetColumn);
}
