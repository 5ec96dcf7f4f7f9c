namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Column wise Intarsia colour assignment - read write
/// </summary>
[Guid("02AFBEA8-80C0-4680-99AD-320240B0D7AF")]
public interface IControlDataColumnKwLayerRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets the knitting layer
  /// <remarks>If the layer is null then the value is not used</remarks>
  /// <remarks>Otherwise layer 0 and 1 notices that the color change should be executed in the corresponding knitting layer.</remarks>
  /// </summary>
  [CanBeNull]
  KwLayer? KnittingLayer { get; }

  /// <summary>
  /// Sets the kw layer instruction
  /// </summary>
  /// <param name="value">Kw layer</param>
  void SetKnittingLayer(KwLayer value);
}
