using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Business.IDrawingAttribute;

/// <summary>
/// Holds the colour arrangement element that is currently being drawn.
/// </summary>
[Guid("AED862CD-7988-4550-96FA-D9A094C3AEC1")]
public interface IDrawingAttributeColorArrangeElement
{
   /// <summary>
   /// The color arrange element.
   /// </summary>
   /// <value>The color arrange element.</value>
   IColorArrangementData ColorArrangeElement { get; set; }
}
