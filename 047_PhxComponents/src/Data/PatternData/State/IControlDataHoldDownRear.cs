namespace Phx.Components.Data.PatternData.State;

using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Hold down rear
/// </summary>
public interface IControlDataHoldDownRear : IControlDataBase
{
  /// <summary>
  /// Gets the hold down top position in deziseconds (1 dsec = 0.1 s)
  /// </summary>
  [CanBeNull]
  sbyte? Value { get; }

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataHoldDownRearRw GetWriteable();
}
