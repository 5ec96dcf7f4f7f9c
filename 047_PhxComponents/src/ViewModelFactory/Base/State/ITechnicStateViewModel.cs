namespace Phx.Components.ViewModelFactory.Base.State;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ycs;

/// <summary>
/// The base state data ViewModel definition.
/// </summary>
public interface ITechnicStateViewModel : ISinglePatternStateViewModelBase
{
  /// <summary>
  /// Gets or sets the first needle.
  /// </summary>
  /// <value>The first needle.</value>
  int FirstNeedle { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether this instance is complete and valid.
  /// </summary>
  /// <value><c>true</c> if this instance is complete and valid; otherwise, <c>false</c>.</value>
  bool IsCompleteAndValid { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether this instance is error.
  /// </summary>
  /// <value><c>true</c> if this instance is error; otherwise, <c>false</c>.</value>
  bool IsError { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether this instance is modified by user.
  /// </summary>
  /// <value><c>true</c> if this instance is modified by user; otherwise, <c>false</c>.</value>
  bool IsModifiedByUser { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether this instance is out of date.
  /// </summary>
  /// <value><c>true</c> if this instance is out of date; otherwise, <c>false</c>.</value>
  bool IsOutOfDate { get; set; }

  /// <summary>
  /// Gets or sets the used yarn carriers.
  /// </summary>
  /// <value>The used yarn carriers.</value>
  [NotNull]
  Key16[] UsedYarnCarriers { get; set; }

  /// <summary>
  /// Gets or sets the width reduced comb hook.
  /// </summary>
  /// <value>The width reduced comb hook.</value>
  int WidthReducedCombHook { get; set; }

  /// <summary>
  /// Gets the row Ycs ToolTip ViewModel.
  /// </summary>
  /// <param name="rowData">The row data.</param>
  /// <returns>Returns the ToolTip ViewModel.</returns>
  IControlDataYcsToolTipViewModel GetYcsToolTipViewModel(IRowData rowData);
}
