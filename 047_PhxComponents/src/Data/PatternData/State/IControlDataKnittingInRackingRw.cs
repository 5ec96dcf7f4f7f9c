namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Knitting in racking - read write
/// </summary>
[Guid("8DE363F3-27AC-49EB-8B2E-76A78093C4B7")]
public interface IControlDataKnittingInRackingRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets a value indicating whether v-bed knitting over racking starts with triple step and needle out
  /// </summary>
  [CanBeNull]
  bool? IsVjaV { get; }

  /// <summary>
  /// Sets the knitting in racking flag
  /// </summary>
  /// <param name="value">Knitting in racking value</param>
  void SetIsVjaV(bool value);
}
