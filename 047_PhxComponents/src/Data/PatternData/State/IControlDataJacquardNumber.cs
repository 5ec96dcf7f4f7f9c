namespace Phx.Components.Data.PatternData.State;

using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Jacquard number
/// </summary>
public interface IControlDataJacquardNumber : IControlDataBase
{
  /// <summary>
  /// Gets the jacquard number
  /// </summary>
  [CanBeNull]
  int? Number { get; }

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataJacquardNumberRw GetWriteable();
}
