using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Native.Drawing
{
    /// <summary>
    /// An <see cref="IDrawing2" /> to draw text.
    /// </summary>
    [Guid("5EB4B589-108E-473D-8E4C-65B62291C649")]
    // ReSharper disable once InconsistentNaming
    public interface IDrawing2Text : IDrawing2, IDisposable, INotifyPropertyChanged, IKwDrawing2
    {
        #region Variables

        /// <summary>
        /// Gets or sets the <see cref="FontSpecification" />.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        FontSpecification FontSpecificationProp { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the font typeface.
        /// </summary>
        Typeface FontTypeFace { get; set; }

        /// <summary>
        /// Gets or sets the size of the font for text.
        /// <para>
        /// Valid values are 7, 9, 11, 13, 15, 19, 21, 23, 25, 27, 29 and 31.
        /// </para>
        /// </summary>
        double FontSize { get; set; }

        /// <summary>
        /// Gets or sets the horizontal alignment of the text.
        /// </summary>
        TextAlignment HorizontalTextAlignment { get; set; }

        /// <summary>
        /// Gets or sets the start position of the text.
        /// </summary>
        StartpointType StartOn { get; set; }

        /// <summary>
        /// Gets or sets the string to use.
        /// </summary>
        /// <exception cref="ArgumentException">Throws an exception with value kind <see cref="ArgumentExceptionKind.PropertyIsNullOrEmpty" /> if the string is <see langword="null" /> or empty and <see cref="Table" /> is <see cref="TableKind.None" />.</exception>
        string Text { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether width doubling is active.
        /// </summary>
        bool IsDoublingWidth { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the aspect ratio should be keep one to one.
        /// </summary>
        bool IsKeepAspectRatio { get; set; }

        /// <summary>
        /// Gets or sets the extra border space i.e. free space at each border of  bounding box /> surrounding the text.
        /// </summary>
        Dimension<int> Offset { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether use the desired width on calculating.
        /// </summary>
        bool UseDesiredWidth { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether use the desired height on calculating.
        /// </summary>
        bool UseDesiredHeight { get; set; }

        /// <summary>
        /// Gets or sets the desired width.
        /// <para>
        /// The value is ignored when <see cref="UseDesiredWidth" /> is <see langword="false" />.
        /// </para>
        /// </summary>
        ushort DesiredWidth { get; set; }

        /// <summary>
        /// Gets or sets the desired height.
        /// <para>
        /// The value is ignored when <see cref="UseDesiredHeight" /> is <see langword="false" />.
        /// </para>
        /// </summary>
        ushort DesiredHeight { get; set; }

        /// <summary>
        /// Gets the result width which represents the width of the drawing element.
        /// </summary>
        ushort ResultWidth { get; }

        /// <summary>
        /// Gets the result height which represents the height of the drawing element.
        /// </summary>
        ushort ResultHeight { get; }

        /// <summary>
        /// Gets result width without rotation which represents the width of the drawing element.
        /// </summary>
        ushort ResultWidthWithoutRotation { get; }

        /// <summary>
        /// Gets result height without rotation which represents the height of the drawing element.
        /// </summary>
        ushort ResultHeightWithoutRotation { get; }

        /// <summary>
        /// Gets or sets the vertical resolution of the pattern.<br />
        /// This is needed for a perfect scaling in Y direction.
        /// </summary>
        double ScaleFactorY { get; set; }

        /// <summary>
        /// Gets or sets the angle.
        /// <para>
        /// Valid values: 0, 90, 180 and 270.
        /// </para>
        /// </summary>
        int Angle { get; set; }

        /// <summary>
        /// Gets or sets a value indicating weather the stitch density is considered.
        /// </summary>
        bool IsConsiderStitchDensity { get; set; }

        /// <summary>
        /// Gets or sets the stitch density item.
        /// </summary>
        [CanBeNull]
        ITableItemRefStitchDensity StitchDensityItem { get; set; }

        /// <summary>
        /// Gets a value indicating whether is the preview mode active.
        /// </summary>
        bool IsPreviewMode { get; }

        /// <summary>
        /// Gets or sets debug mode where '0' is off else on.
        /// </summary>
        int IsDebugMode { get; set; }

        /// <summary>
        /// Gets or sets the render mode 0 == 1x1, 1 == KnittingElement
        /// </summary>
        int RenderMode { get; set; }

        /// <summary>
        /// Gets or sets the preview pattern element.
        /// </summary>
        IPatternElementData? PreviewPatternElement { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the preview as <see cref="IPatternElementData" />.
        /// </summary>
        /// <returns>A <see cref="IPatternElementData" /> representing the preview.</returns>
        IPatternElementData? CreatePatternElement();
        #endregion
    }
}
