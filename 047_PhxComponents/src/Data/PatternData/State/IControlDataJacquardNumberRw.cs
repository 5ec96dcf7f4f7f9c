namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Jacquard number - read write
/// </summary>
[Guid("8E282E8F-0C1E-40BE-B839-0755D3824EB5")]
public interface IControlDataJacquardNumberRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets the jacquard number
  /// </summary>
  [CanBeNull]
  int? Number { get; }

  /// <summary>
  /// Sets the jacquard number
  /// </summary>
  /// <param name="value">Jacquard number</param>
  void SetNumber(int value);
}
