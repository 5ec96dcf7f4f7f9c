namespace Phx.Components.ViewModelFactory.Base;

using Phx.Components.Data.PatternData.State;

/// <summary>
/// Item view model that wraps one control data entry and is itself writable control data, so a list
/// entry can be edited directly. TControlData is covariant and only read back.
/// </summary>
public interface IControlDataRepositoryItem<out TControlData> : IIndicatorWithIconResourceAndValueAndDisplayTextViewModel,
                                                                IControlDataBaseRw where TControlData : IControlDataBaseRw
{
  /// <summary>
  /// Gets the control data.
  /// </summary>
  /// <value>The control data.</value>
  TControlData ControlData { get; }

  /// <summary>
  /// Gets the display text with value.
  /// </summary>
  /// <value>The display text with value.</value>
  string DisplayTextWithValue { get; }
}
