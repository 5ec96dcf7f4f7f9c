namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Slow down the knitting machine - read write
/// </summary>
[Guid("4866955C-C4B5-483D-A6AB-497E5B9D77EF")]
public interface IControlDataMachineSlowRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets a value indicating whether the machine shall be slowed down
  /// </summary>
  [CanBeNull]
  bool? IsSlow { get; }

  /// <summary>
  /// Sets the slow down flag
  /// </summary>
  /// <param name="value">True if the machine shall be slowed down</param>
  void SetIsSlow(bool value);
}
