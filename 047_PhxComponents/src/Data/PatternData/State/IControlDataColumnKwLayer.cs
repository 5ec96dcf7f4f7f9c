namespace Phx.Components.Data.PatternData.State;

using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Column wise Intarsia color assignment
/// </summary>
public interface IControlDataColumnKwLayer : IControlDataBase
{
  /// <summary>
  /// Gets the knitting layer
  /// <remarks>If the layer is null then the value is not used</remarks>
  /// <remarks>Otherwise layer 0 and 1 notices that the color change should be executed in the corresponding knitting layer.</remarks>
  /// </summary>
  [CanBeNull]
  KwLayer? KnittingLayer { get; }

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataColumnKwLayerRw GetWriteable();
}
