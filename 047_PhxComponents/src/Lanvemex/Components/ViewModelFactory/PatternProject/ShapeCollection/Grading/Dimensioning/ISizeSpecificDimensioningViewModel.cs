#nullable enable

using System.ComponentModel;

using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;

using Phx.Components.Data.PatternData.Tables;




namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;

#region interface ISizeSpecificDimensioningViewModel
/// <summary>
/// One instance per shape size of a dimensioning item, identified by ShapeSizeId. Changes to its
/// own fields are reported through ItemChanged as well as PropertyChanged, so listeners that track
/// single fields can subscribe to the narrower event.
/// </summary>
public interface ISizeSpecificDimensioningViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    #region properties
    /// <summary>
    /// Correction in centimeters
    /// </summary>
    double CorrectionInCm { get; set; }

    /// <summary>
    /// Correction in discrete stitches
    /// </summary>
    short CorrectionInStitches { get; set; }

    /// <summary>
    /// calculated in length the SizeSpecificDimensioning item contributes in centimeters 
    /// </summary>
    double LengthInCm { get; }

    /// <summary>
    /// Which shapes size is the current size.
    /// </summary>
    Guid ShapeSizeId { get; set; }

    /// <summary>
    /// ViewModel for <see cref="IShapeSizeDataViewModel"/>
    /// </summary>
    IShapeSizeDataViewModel ShapeSizeDataViewModel { get; }

    /// <summary>
    /// represents the model class
    /// </summary>
    ISizeSpecificDimensioningData SizeSpecificDimensioningData { get; }
    #endregion


    #region events
    /// <summary>
    /// Raised with the SizeSpecificDimensioningViewModelProperties member naming the field that
    /// changed.
    /// </summary>
    event EventHandler<EventArgs<SizeSpecificDimensioningViewModelProperties>>? ItemChanged;
    #endregion
}
#endregion


#region public enum SizeSpecificDimensioningViewModelProperties
/// <summary>
/// Names the fields that ItemChanged reports. LengthInCm is listed even though it has no setter,
/// because it changes when the corrections or the size change.
/// </summary>
public enum SizeSpecificDimensioningViewModelProperties
{
    ShapeSizeId,
    CorrectionInCm,
    CorrectionInStitches,
    LengthInCm,
}
#endregion
