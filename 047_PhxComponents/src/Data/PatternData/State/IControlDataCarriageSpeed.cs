namespace Phx.Components.Data.PatternData.State;

using Data;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Carriage speed
/// </summary>
public interface IControlDataCarriageSpeed : IControlDataBase
{
  /// <summary>
  /// Gets the key
  /// </summary>
  [CanBeNull]
  Key16? Key { get; }

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataCarriageSpeedRw GetWriteable();
}
