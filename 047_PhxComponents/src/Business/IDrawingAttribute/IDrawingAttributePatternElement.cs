using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageForegroundMode;
using JetBrains.Annotations;
namespace Phx.Components.Business.IDrawingAttribute;

/// <summary>
/// Pattern element to draw. When a transformation exists, ActivePatternElementData returns the
/// transformed data, and otherwise it returns the source.
/// </summary>
[Guid("66367941-AE1C-430B-820A-34A05A091591")]
public interface IDrawingAttributePatternElement
{
   /// <summary>
   /// The source pattern element data. The mode has to be selected mode before.
   /// </summary>
   /// <value>The source pattern element data.</value>
   IPatternElementData SourcePatternElementData { get; set; }

   /// <summary>
   /// Gets or sets the drawing attribute insert mode.
   /// </summary>
   /// <value>The drawing attribute insert mode.</value>
   [Obsolete]
   IDrawingAttributeInsertMode DrawingAttributeInsertMode { get; set; }

   /// <summary>
   /// The pattern element data, if any transformation was usesd to create it.
   /// </summary>
   /// <value>The pattern element data with transformation.</value>
   [CanBeNull]
   IPatternElementData PatternElementDataWithTransformation { get; set; }

   /// <summary>
   /// If there any modification occured to the SourcePatternElementData.
   /// </summary>
   /// <value><c>true</c> if this instance has transformated element; otherwise, <c>false</c>.</value>
   bool HasTransformatedElement { get; }

   /// <summary>
   /// Sets the view mode.
   /// </summary>
   /// <param name="foreground">The foreground.</param>
   /// <param name="background">The background.</param>
   /// <param name="middleHorizontal">The middle horizontal.</param>
   void SetViewMode(RasterViewImageForegroundMode? foreground, RasterImageBackgroundMode? background, RasterImageControlDataKind? middleHorizontal);

   /// <summary>
   /// The pattern element data, if any transformation was usesd to create it. Otherwise it is the just the SourcePatternElementData.
   /// </summary>
   /// <value>The pattern element data with transformation.</value>
   IPatternElementData ActivePatternElementData { get; }
}
