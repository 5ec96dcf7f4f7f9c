namespace Phx.Components.Data.PatternData.State;

using KnittingElements;

/// <summary>
/// Color arrangement data
/// </summary>
public interface IColorArrangementStateData : IStateDataBase, IUsedInformationPresenter, IFilter<IRowData>
{
  /// <summary>
  /// Color arrangement
  /// </summary>
  IColorArrangementData ColorArrangement { get; }
}
