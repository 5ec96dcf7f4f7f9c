namespace Phx.Components.ViewModelFactory.Base;

/// <seealso cref="IIndicatorViewModel" />
public interface IIndicatorWithIconResourceViewModel : IIndicatorViewModel
{
  /// <summary>
  /// Gets or sets the indicator icon.
  /// </summary>
  /// <value>The indicator icon.</value>
  string IndicatorIconResource { get; }

  /// <summary>
  /// Gets the indicator white icon resource.
  /// </summary>
  /// <value>The indicator white icon resource.</value>
  string IndicatorWhiteIconResource { get; }
}
