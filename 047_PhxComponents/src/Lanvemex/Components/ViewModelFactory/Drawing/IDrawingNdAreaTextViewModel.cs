/*
 * Describes the text drawing tool: the text itself, font family, style, weight and size, bold and
 * italic flags, alignment, an angle with rotate commands, and an optional desired width and
 * height. Read-only result sizes report the outcome with and without rotation. A stitch density
 * can be picked from a read-only collection or taken from the active document window. A preview
 * element and a preview dialog let the text be checked before CreatePatternElement builds the
 * element.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.ViewModelFactory.Drawing;

public interface IDrawingNdAreaTextViewModel : IDrawingNdAreaBaseViewModel<IDrawing2Text>,
    IKwDrawingViewModel,
    IDrawingOptionKwLayerViewModel, IDrawingOptionOffsetViewModel, IDrawingScaleFactorYViewModel
{
    int Angle { get; set; }

    FontSpecification FontSpecificationProp { get; set; }

    Typeface FontTypeFace { get; set; }

    //FontSize
    double FontSize { get; set; }

    bool IsFontSizeEnabled { get; }

    TextAlignment HorizontalTextAlignment { get; set; }

    ActionRibbonCommand AddPatternElementToCollectionCommand { get; }

    ActionRibbonCommand OpenTextPreviewCommand { get; }

    bool IsBold { get; set; }

    bool IsDoublingWidth { get; set; }

    bool IsItalic { get; set; }

    bool IsKeepAspectRatio { get; set; }

    bool IsPreviewDialogOpen { get; }

    bool IsPreviewMode { get; }

    bool IsRenderMode2 { get; set; }

    /// <summary>
    /// Declared here directly, because IDrawingOptionStartOnViewModel is not among the base
    /// interfaces. StartOn holds the start point as a StartpointType.
    /// </summary>
    bool IsStartOnCenter { get; set; }

    bool IsTextAlignmentCenter { get; set; }

    bool IsTextAlignmentLeft { get; set; }
    bool IsTextAlignmentRight { get; set; }
    FontFamily SelectedFontFamily { get; set; }

    FontStyle SelectedFontStyle { get; set; }

    FontWeight SelectedFontWeight { get; set; }

    IPatternElementData PreviewPatternElement { get; set; }

    StartpointType StartOn { get; set; }


    //Using desired width and height
    string Text { get; set; }

    bool UseDesiredWidth { get; set; }

    bool UseDesiredHeight { get; set; }

    ushort DesiredWidth { get; set; }

    ushort DesiredHeight { get; set; }

    //Results
    ushort ResultWidth { get; }
    ushort ResultHeight { get; }
    /// <summary>
    /// These are the unrotated counterparts of ResultWidth and ResultHeight. All four sizes are
    /// read-only ushort values, so none can be negative.
    /// </summary>
    ushort ResultWidthWithoutRotation { get; }
    ushort ResultHeightWithoutRotation { get; }

    //Stitch Density
    ITableItemStitchDensityViewModel StitchDensityItem { get; set; }

    /// <summary>
    /// A read-only collection: a view observes it, and a choice is made through StitchDensityItem.
    /// </summary>
    ReadOnlyObservableCollection<ITableItemStitchDensityViewModel> StitchDensityItems { get; }

    bool IsConsiderStitchDensity { get; set; }

    ActionRibbonCommand TakeStitchDensityFromCurrentActiveDocumentWindowCommand { get; }

    ActionRibbonCommand RotateLeftCommand { get; }
    ActionRibbonCommand RotateRightCommand { get; }

    //Create PatternElement
    IPatternElementData CreatePatternElement();
}
