namespace Phx.Components.Data.PatternData.State;

using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Knitting in racking
/// </summary>
public interface IControlDataKnittingInRacking : IControlDataBase
{
  /// <summary>
  /// Gets a value indicating whether v-bed knitting over racking starts with triple step and needle out
  /// </summary>
  [CanBeNull]
  bool? IsVjaV { get; }

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataKnittingInRackingRw GetWriteable();
}
