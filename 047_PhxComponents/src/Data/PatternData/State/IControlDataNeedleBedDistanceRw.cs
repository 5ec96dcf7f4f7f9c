namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Needle bed distance (Gestrickdicke) - read write
/// </summary>
[Guid("C0E25EE9-0A77-416D-8592-FFFE2D3E84E8")]
public interface IControlDataNeedleBedDistanceRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets the key
  /// </summary>
  [CanBeNull]
  Key16? Key { get; }

  /// <summary>
  /// Sets the key
  /// </summary>
  /// <param name="newKey">Key</param>
  public void SetKey(Key16 newKey);
}
