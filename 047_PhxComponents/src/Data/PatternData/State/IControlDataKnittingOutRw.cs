namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Knitting out - read write
/// </summary>
[Guid("169A0941-A62D-4339-8054-B1015D89968C")]
public interface IControlDataKnittingOutRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets a value indicating whether v-bed knitting out starts with triple step and needle out
  /// </summary>
  [CanBeNull]
  bool? IsKnittingOut { get; }

  /// <summary>
  /// Sets the knitting out flag
  /// </summary>
  /// <param name="value">Knitting out value</param>
  void SetIsKnittingOut(bool value);
}
