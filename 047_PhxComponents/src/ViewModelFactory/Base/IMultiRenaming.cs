namespace Phx.Components.ViewModelFactory.Base;

/// <summary>
/// Item whose name can be changed together with others. Firmware items report IsFirmware and may
/// need to be treated apart when renaming.
/// </summary>
public interface IMultiRenaming
{
  /// <summary>
  /// Gets or sets the name.
  /// </summary>
  /// <value>The name.</value>
  string Name { get; set; }

  /// <summary>
  /// Gets a value indicating whether this instance is firmware.
  /// </summary>
  /// <value><c>true</c> if this instance is firmware; otherwise, <c>false</c>.</value>
  bool IsFirmware { get; }
}
