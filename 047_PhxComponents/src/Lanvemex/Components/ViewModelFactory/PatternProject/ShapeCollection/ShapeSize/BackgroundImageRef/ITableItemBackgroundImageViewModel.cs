#nullable enable

using System;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.BackgroundImageRef;

public interface ITableItemBackgroundImageViewModel : ITableItemRefBaseViewModel<ITableItemRefBackgroundImage>,
    IHighlightMouseOverInformation
{
    #region event

    /// <summary>
    /// Raised with the TableItemRefBackgroundImageProperties member naming the changed field.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefBackgroundImageProperties>>? ItemChanged;

    #endregion

    #region properites

    /// <summary>
    /// Foreign key to the background image.
    /// </summary>
    Key16 ImageKey { get; set; }

    /// <summary>
    /// Position of the top left corner of an unscaled background image
    /// </summary>
    Position<double> Position { get; set; }

    /// <summary>
    /// Scales the <see cref="ImageKey"/>
    /// </summary>
    double ScaleX { get; set; }

    /// <summary>
    /// Scales the <see cref="ImageKey"/>
    /// </summary>
    double ScaleY { get; set; }
    
    /// <summary>
    /// Rotation of the image, in whole degrees.
    /// </summary>
    int RotationAngle { get; set; }

    /// <summary>
    /// Opacity used when the image is drawn behind the shape.
    /// </summary>
    double Opacity { get; set; }

    /// <summary>
    /// Key of the single shape the background image belongs to.
    /// </summary>
    Key16 SingleShapeKey { get; set; }

    /// <summary>
    /// For background image the stitch density is used to calculate the size of the image as image dimensions are given in pixel.
    /// Alternatively image width in cm can be given.
    /// </summary>
   Key16 StitchDensityKey { get; set; }

    /// <summary>
    /// Gets the table item stitch density
    /// </summary>
   ITableItemStitchDensityViewModel StitchDensityItemViewModel { get; }
   
   /// <summary>
   /// Offset of the image's bottom-center point from the origin point of the single shape it
   /// belongs to.
   /// </summary>
   Position<double> MidBottomOffsetToSingleShapeOriginPoint { get; set; }
    #endregion
}
