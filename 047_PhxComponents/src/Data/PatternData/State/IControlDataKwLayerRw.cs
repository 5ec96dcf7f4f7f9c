namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Mark single stitches intarsia relevant - read write
/// </summary>
[Guid("25B19246-71C0-4C16-8F9E-3496DFC01B2C")]
public interface IControlDataKwLayerRw : IControlDataBaseRw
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
