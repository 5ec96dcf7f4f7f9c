namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Carriage speed - read write
/// </summary>
[Guid("5735B6CE-F5A6-4F4A-90DE-0ECC6D576552")]
public interface IControlDataCarriageSpeedRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets the key
  /// </summary>
  [CanBeNull]
  Key16? Key { get; }

  /// <summary>
  /// Sets the key
  /// </summary>
  /// <param name="newKey">New key</param>
  void SetKey(Key16 newKey);
}
