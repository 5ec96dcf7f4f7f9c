namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Hold down rear - read write
/// </summary>
[Guid("BFDEFC25-62F4-4376-A764-3B3CAACF4092")]
public interface IControlDataHoldDownRearRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets the hold down top position in deziseconds (1 dsec = 0.1 s)
  /// </summary>
  [CanBeNull]
  sbyte? Value { get; }

  /// <summary>
  /// Sets the hold down top position in deziseconds (1 dsec = 0.1 s)
  /// </summary>
  /// <param name="newValue">New hold down top position in deziseconds</param>
  void SetValue(sbyte newValue);
}
