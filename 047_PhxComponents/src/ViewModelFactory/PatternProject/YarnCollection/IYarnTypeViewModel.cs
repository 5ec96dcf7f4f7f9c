/*
 * Declares the yarn type view model, a yarn element built from plies. It exposes the plies as a
 * bindable read-only list, the plie order model, nested color collection and stitch geometry view
 * models, and editable preview color, rotation, weight and core radius settings. The list is
 * read-only to callers, so AddNewPlie and RemovePlie are the way to change it.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.ViewModelFactory.Base;
using System;
using System.Collections.ObjectModel;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;
using WMI = System.Windows.Media.Imaging;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

public interface IYarnTypeViewModel
    : IYarnElementViewModel
{
    /// <summary>
    /// Arguments name the changed yarn type data property.
    /// </summary>
    event EventHandler<EventArgs<YarnTypeDataProperties>> Changed;
    event EventHandler<EventArgs> BitmapChanged;

    IYarnTypeData YarnTypeData { get; }

    PlieOrderModel PlieOrderModel { get; set; }

    ReadOnlyObservableCollection<IYarnPlieViewModel> PlieCollection { get; }

    IYarnColorCollectionViewModel YarnColorCollectionViewModel { get; }

    IStitchGeometryViewModel StitchGeometryViewModel { get; }

    DataColor PreviewColor { get; set; }

    int YarnRotation { get; set; }

    bool UsePreviewColorTable { get; set; }

    YarnRotationModel YarnRotationModel { get; set; }

    YarnQualityUnit WeightUnit { get; set; }

    double Weight { get; set; }

    float CoreRadius { get; set; }

    bool InvertRotationDirection { get; set; }

    void AddNewPlie();

    void RemovePlie(IYarnPlieViewModel yarnPlieViewModel);
}
