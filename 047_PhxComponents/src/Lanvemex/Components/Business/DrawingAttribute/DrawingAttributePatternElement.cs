/*
 * Holds the source pattern element for a drawing tool and exposes it as the active element. It
 * also keeps an optional transformed element, and HasTransformatedElement reports whether one is
 * set. Here ActivePatternElementData just returns SourcePatternElementData; the repetition
 * subclass overrides both so the active element becomes a repetition-expanded copy. The obsolete
 * insert mode is created lazily on first read, and SetViewMode only records that it has run once.
 */
using JetBrains.Annotations;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.StaticRepositories;
using System;
using System.Linq;
using RasterImageForegroundMode = Phx.Components.ViewModelFactory.StaticRepositories.RasterImageForegroundMode;

namespace Phx.Components.Business.DrawingAttribute;

internal class DrawingAttributePatternElement : ViewModelBase, IDrawingAttributePatternElement
{
    #region Fields

    private IDrawingAttributeInsertMode drawingAttributeInsertMode;

    /// <summary>
    /// Gets or sets the pattern element with transformations like repetitions or additional decorations
    /// </summary>
    [CanBeNull]
    private IPatternElementData patternElementDataWithTransformation;

    /// <summary>
    /// Set by the first SetViewMode call; after that, every call returns at once without doing
    /// anything.
    /// </summary>
    private bool wasViewModeInitialized;

    #endregion Fields

    #region Properties


    /// <summary>
    /// Gets or sets the pattern element with transformations like repetitions or additional decorations
    /// </summary>
    [CanBeNull]
    public IPatternElementData PatternElementDataWithTransformation
    {
        get => this.patternElementDataWithTransformation;
        set => this.patternElementDataWithTransformation = value;
    }

    /// <summary>
    /// True exactly when a transformed element has been assigned; the property above stores it with
    /// no change notification.
    /// </summary>
    public bool HasTransformatedElement => this.patternElementDataWithTransformation != null;

    /// <summary>
    /// Base data for this drawing tool. It will not be transformed, e.g. by repetition tools.
    /// </summary>
    public virtual IPatternElementData SourcePatternElementData { get; set; }

    /// <inheritdoc />
    [Obsolete]
    public IDrawingAttributeInsertMode DrawingAttributeInsertMode
    {
        // Creates a DrawingAttributeInsertMode on first read, so the getter never returns null;
        // assigning null makes the next read create a fresh instance.
        get => this.drawingAttributeInsertMode ?? (this.drawingAttributeInsertMode = new DrawingAttributeInsertMode());
        set => this.drawingAttributeInsertMode = value;
    }

    /// <inheritdoc />
    public void SetViewMode([CanBeNull] RasterImageForegroundMode.RasterViewImageForegroundMode? foreground, [CanBeNull] RasterImageBackgroundMode? background, [CanBeNull] RasterImageControlDataKind? middleHorizontal)
    {
        if (this.wasViewModeInitialized)
        {
            return;
        }

        this.wasViewModeInitialized = true;
    }

    /// <inheritdoc />
    public virtual IPatternElementData ActivePatternElementData => this.SourcePatternElementData;

    /// <inheritdoc />
    public void RefreshInsertControlProperties(bool silent = true)
    {

    }

    /// <summary>
    /// Walks every ControlDataKind value in the source element's default control data and returns
    /// true at the first entry that is both non-transparent and not automatic, or false when none
    /// is. SourcePatternElementData and its StateData must be set before calling.
    /// </summary>
    private bool HasUsedDefaultControlData()
    {
        var controlDataKindValues = Enum.GetValues(typeof(ControlDataKind)).Cast<ControlDataKind>();

        foreach (var controlDataKind in controlDataKindValues)
        {
            var controlData = this.SourcePatternElementData.StateData.DefaultControlData.Get(controlDataKind);
            // Transparent entries are skipped whatever their auto flag is.
            if (!controlData.IsTransparent)
            {
                if (false /* other version: controlDataKind == ControlDataKind.BackYarnDecoration (no such kind here) */ || !controlData.IsAuto)
                {
                    return true;
                }
            }
        }

        return false;
    }

    #endregion
}
