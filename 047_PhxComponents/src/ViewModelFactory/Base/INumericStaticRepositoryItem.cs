namespace Phx.Components.ViewModelFactory.Base;

/// <seealso cref="IStaticRepositoryItem{TValue}" />
/// <seealso cref="IIndicatorWithIconResourceViewModel" />
public interface INumericStaticRepositoryItem<out TValue> : IStaticRepositoryItem<TValue>, IIndicatorWithIconResourceViewModel
{
  /// <summary>
  /// Gets or sets the numeric value.
  /// </summary>
  /// <value>The numeric value.</value>
  double NumericValue { get; set; }

  /// <summary>
  /// Gets the minimum value.
  /// </summary>
  /// <value>The minimum value.</value>
  double Minimum { get; set; }

  /// <summary>
  /// Gets the maximum value.
  /// </summary>
  /// <value>The maximum value.</value>
  double Maximum { get; set; }

  /// <summary>
  /// Gets the number of decimal places.
  /// </summary>
  /// <value>The number of decimal places.</value>
  int DecimalPlaces { get; set; }
}
