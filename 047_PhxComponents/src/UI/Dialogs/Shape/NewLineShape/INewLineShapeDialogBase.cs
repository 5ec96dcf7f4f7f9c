using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Shape.NewLineShape;

/// <summary> An interface to create a new shape in the project </summary>
public interface INewLineShapeDialogBase : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary> Gets the comment for the shape </summary>
  /// <value> The comment for the shape </value>
  string Comment { get; }

  /// <summary>True if the shape is created from an image.
  /// </summary>
  /// <value>The value.
  /// </value>
  bool IsCreateShapeFromImage { get; }

  /// <summary>True if the first part of the shape is widen.
  /// </summary>
  /// <value>The value.
  /// </value>
  bool IsFirstWiden { get; }

  /// <summary>Gets the image file path.
  /// </summary>
  /// <value>The image file path.
  /// </value>
  string ImageFilePath { get; }

  /// <summary>
  /// Gets the shape input type.
  /// </summary>
  /// <value>The shape input type.</value>
  ShapeInputType SelectedInputType { get; }

  /// <summary>
  /// Gets the shape input unit.
  /// </summary>
  /// <value>The shape input unit.</value>
  ShapeInputUnit SelectedUnit { get; }

  /// <summary> Gets the project name </summary>
  /// <value> The name of the project </value>
  string ProjectName { get; }

  /// <summary> Gets the shape name </summary>
  /// <value> The shape name </value>
  string LineShapeName { get; }

  /// <summary> Gets a value indicating whether the line shape is created in manual mode or with gks. </summary>
  bool IsManualMode { get; }

  /// <summary> Gets the predefined colors for outside shape . </summary>
  ObservableCollection<Color> ColorsForOutsideShape { get; }

  /// <summary> Gets the bitmap </summary>
  WriteableBitmap? Bitmap { get; }

  /// <summary> Initializes the specified shape data </summary>
  /// <param name="shapeData"> The shape data </param>
  void Init(IShapeCollection shapeData);
}
