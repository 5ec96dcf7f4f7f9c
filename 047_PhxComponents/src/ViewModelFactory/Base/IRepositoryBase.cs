namespace Phx.Components.ViewModelFactory.Base;

using System.Windows.Media;

/// <summary>
/// The read only repository base interface.
/// </summary>
public interface IRepositoryBase : IRepositoryDisplayName
{
  /// <summary>
  /// Gets the background color for this repository.
  /// </summary>
  /// <value>The background color.</value>
  Color BackgroundColor { get; }

  /// <summary>
  /// Gets or sets the black resource string for the icon.
  /// </summary>
  /// <value>The icon resource string.</value>
  string IconResource { get; }

  /// <summary>
  /// Gets the white resource string for the icon.
  /// </summary>
  /// <value>The icon resource string.</value>
  string IconWhiteResource { get; }
}
