namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Hold down front - read write
/// </summary>
[Guid("0F8574CC-A726-4144-BC3E-910D01DBBD3D")]
public interface IControlDataHoldDownFrontRw : IControlDataBaseRw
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
