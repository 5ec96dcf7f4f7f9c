namespace Phx.Components.Data.PatternData.State;

using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Intarsia binds
/// </summary>
public interface IControlDataIntarsiaBinding : IControlDataBase
{
  /// <summary>
  /// Gets the intarsia bind instruction value
  /// <remarks>If the value is true then the selected columns are bind together</remarks>
  /// </summary>
  [CanBeNull]
  bool? IsIntarsiaBinding { get; }

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataIntarsiaBindingRw GetWriteable();
}
