namespace Phx.Components.ViewModelFactory.Base;

using System.Windows.Media;

/// <seealso cref="IRepositoryItem" />
public interface IIndicatorViewModel : IRepositoryItem
{
  /// <summary>
  /// Gets the color of the indicator.
  /// </summary>
  /// <value>The color of the indicator.</value>
  Color IndicatorColor { get; }

  /// <summary>
  /// Gets or sets the indicator text.
  /// </summary>
  /// <value>The indicator text.</value>
  string IndicatorText { get; }
}
