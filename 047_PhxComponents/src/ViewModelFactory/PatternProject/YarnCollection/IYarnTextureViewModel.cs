/*
 * Declares the yarn texture view model, a yarn element with many editable settings such as scale,
 * brightness limit, smoothing, straightening, indentation, transparency, denoise, inversion, moire
 * suppression and color analysis. It nests a stitch geometry and a color collection view model and
 * holds color references with their points. Changes surface through separate events for the
 * texture data, for a color reference, for a single reference point and for additions or removals
 * in a reference's point list.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Common;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WMI = System.Windows.Media.Imaging;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

public interface IYarnTextureViewModel
    : IYarnElementViewModel
{
    event EventHandler<EventArgs<YarnTextureDataProperties>> Changed;
    event EventHandler<EventArgs<IYarnTextureColorReferenceViewModel, YarnTextureColorReferenceDataProperties>> YarnTextureColorReferenceChanged;
    event EventHandler<EventArgs<IYarnTextureColorReferencePointViewModel, YarnTextureColorReferencePointDataProperties>> YarnTextureColorReferencePointChanged;
    /// <summary>
    /// Arguments carry the owning reference, the kind of collection change and the affected point
    /// data.
    /// </summary>
    event EventHandler<EventArgs<IYarnTextureColorReferenceViewModel, YarnTextureColorReferenceDataReferencePointsCollectionChangeType, IYarnTextureColorReferencePointData>> ColorReferencePointCollectionChanged;

    event EventHandler<EventArgs> BitmapChanged;

    IYarnTextureData YarnTextureData { get; }
    IStitchGeometryViewModel StitchGeometryViewModel { get; }
    IYarnColorCollectionViewModel YarnColorCollectionViewModel { get; }
    YarnQualityUnit WeightUnit { get; set; }
    float CoreRadius { get; set; }
    double Weight { get; set; }
    float TextureScaleX { get; set; }
    float TextureScaleY { get; set; }
    float BrightnessLimit { get; set; }
    float Smoothen { get; set; }
    float Straighten { get; set; }
    float Indentation { get; set; }
    float Transparency { get; set; }
    float Denoise { get; set; }
    bool Invert { get; set; }
    bool SupressMoirePattern { get; set; }
    bool ColorAnalysis { get; set; }
    ColorDefinitionMode ColorDefinitionMode { get; set; }
    float YarnBitmapLenghtInCentimeter { get; set; }

    /// <summary>
    /// Get-only: the size of the original bitmap cannot be set through this view model.
    /// </summary>
    uint OriginalBitmapWidth { get; }
    uint OriginalBitmapHeight { get; }

    /// <summary>
    /// References appear twice: as read-only data and as a bindable list of view models.
    /// </summary>
    IReadOnlyList<IYarnTextureColorReferenceData> ReferencePoints { get; }
    ReadOnlyObservableCollection<IYarnTextureColorReferenceViewModel> ColorReferenceCollection { get; }

    float YarnWidth
    {
        get;
        set;
    }
    float MaxBrightnessLimit
    {
        get;
        set;
    }
    float YarnWidthInPercent
    {
        get;
        set;
    }

    float StitchLength
    {
        get;
        set;
    }
    bool FindBackgroundColor
    {
        get;
        set;
    }

    float[] HueValues
    {
        get;
        set;
    }
    float[] SaturationValues
    {
        get;
        set;
    }
    int ForceUpdate
    {
        get;
        set;
    }
    float TransparencyThreshold
    {
        get;
        set;
    }
}
