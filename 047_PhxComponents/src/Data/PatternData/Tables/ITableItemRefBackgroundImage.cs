namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;

/// <summary>
/// A background image table entry with its place, scale, rotation and opacity.
/// </summary>
public interface ITableItemRefBackgroundImage : ITableItemRefBase
{
    event EventHandler<EventArgs<TableItemRefBackgroundImageProperties>> TableItemChanged;

    /// <summary>
    /// Hides the base PhxClone so that callers get this type without a cast.
    /// </summary>
    [NotNull]
    new ITableItemRefBackgroundImage PhxClone();

    #region Properties

    /// <summary>
    /// Key of the image that is shown.
    /// </summary>
    Key16 ImageKey { get; set; }

    /// <summary>
    /// Referenzpunkt des Hintergrundbilds (oben links) in Pattern Units
    /// </summary>
    Position<double> Position { get; set; }

    /// <summary>
    /// Stretch in x-Dimension
    /// </summary>
    double ScaleX { get; set; }

    /// <summary>
    /// Stretch in y-Dimension
    /// </summary>
    double ScaleY { get; set; }

    /// <summary>
    /// Drehung des Bildes (im Uhrzeigersinn, in ganzen Grad von -179 bis 180)
    /// </summary>
    int RotationAngle { get; set; }

    /// <summary>
    /// Transparenz des Bildes (0.0 ... 1.0)
    /// </summary>
    double Opacity { get; set; }

    /// <summary>
    /// SingleShape, dem das Hintergrundbild zugeordnet ist.
    /// </summary>
    Key16 SingleShapeKey { get; set; }

    // Stickdichtekomponente, in dessen BoundingBox das Hintergrundbild eingefügt wird.
    Key16 StitchDensityKey { get; set; }

    /// <summary>
    /// Offset of the bottom middle of the image from the origin of the single shape.
    /// </summary>
    Position<double> MidBottomOffsetToSingleShapeOriginPoint { get; set; }
    #endregion
}
