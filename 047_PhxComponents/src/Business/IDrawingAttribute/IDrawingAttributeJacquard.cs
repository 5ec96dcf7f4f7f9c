using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.KnittingElements;
namespace Phx.Components.Business.IDrawingAttribute;

/// <summary>
/// Jacquard drawing attribute, which adds the picture side to show to the knitting element data.
/// </summary>
[Guid("05BA3E90-F3D7-44B8-85DE-729F7E09C6FE")]
public interface IDrawingAttributeJacquard : IDrawingAttributeKnittingElement
{
   /// <summary>
   /// Gets or sets the picture side to show.
   /// </summary>
   /// <value>
   /// The picture side.
   /// </value>
   JacquardPictureSide PictureSide { get; set; }
}
