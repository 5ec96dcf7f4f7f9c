namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Intarsia binds - read write
/// </summary>
[Guid("2533C680-B8ED-4288-812A-59FA16F66865")]
public interface IControlDataIntarsiaBindingRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets the intarsia bind instruction value
  /// <remarks>If the value is true then the selected columns are bind together</remarks>
  /// </summary>
  [CanBeNull]
  bool? IsIntarsiaBinding { get; }

  /// <summary>
  /// Sets the intarsia binds instruction
  /// </summary>
  /// <param name="value">Intarsia binds value</param>
  void SetIsIntarsiaBinding(bool value);
}
