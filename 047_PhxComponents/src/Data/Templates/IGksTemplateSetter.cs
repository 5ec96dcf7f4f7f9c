using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Data.Templates
{
  /// <summary>
  /// The setter receives the shape collection as is; the interface gives no rule on null input.
  /// </summary>
  public interface IGksTemplateSetter
  {
    /// <summary>
    /// Sets data from a template to the destinated GKS.
    /// </summary>
    /// <param name="shapeData">The shape data to set.</param>
    void SetTemplateData(IShapeCollection shapeData);
  }
}
