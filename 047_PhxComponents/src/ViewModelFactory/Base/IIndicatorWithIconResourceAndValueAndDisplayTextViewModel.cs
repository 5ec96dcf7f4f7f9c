namespace Phx.Components.ViewModelFactory.Base;

/// <seealso cref="IIndicatorWithIconResourceViewModel" />
public interface IIndicatorWithIconResourceAndValueAndDisplayTextViewModel : IIndicatorWithIconResourceViewModel
{
  /// <summary>
  /// Gets the value of the indicator.
  /// </summary>
  /// <value>The value of the indicator.</value>
  string IndicatorValue { get; }

  /// <summary>
  /// Gets the display text.
  /// </summary>
  /// <value>The text.</value>
  string DisplayText { get; }
}
