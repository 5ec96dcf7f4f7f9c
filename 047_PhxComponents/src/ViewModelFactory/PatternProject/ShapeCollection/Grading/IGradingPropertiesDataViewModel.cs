using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeInputUnit;

using System;
using System.Windows;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;

/// <summary>
/// Interface for grading properties item view model object.
/// </summary>
public interface IGradingPropertiesDataViewModel : IRepositoryBindingBase
{
    /// <summary>
    /// Item changed event.
    /// </summary>
    event EventHandler<EventArgs<GradingPropertiesDataProperties>> ItemChanged;

    /// <summary>
    /// Returns the <see cref="IGradingDataViewModel"/> containing all sizes of the gradings.
    /// </summary>
    IGradingDataViewModel GradingDataViewModel { get; }

    /// <summary>
    /// Data object itself.
    /// </summary>
    IGradingPropertiesData GradingPropertiesData { get; }

    /// <summary>
    /// Default shape line values data object.
    /// </summary>
    IDefaultShapeLineValueData DefaultShapeLineValues { get; }

    /// <summary>
    /// View model for static repository <see cref="IShapeInputUnitViewModel"/> which holds the possible input units for the user.
    /// </summary>
    IShapeInputUnitViewModel ShapeInputUnitViewModel { get; }

    /// <summary>
    /// Property gets and sets what input unit the user wants to use in the GUI.
    /// </summary>
    ShapeInputUnit UserInputUnit { get; set; }

    /// <summary>
    /// The selected item of <see cref="ShapeInputUnitViewModel"/>.
    /// </summary>
    IShapeInputUnitItemViewModel SelectedUserInputUnitItemViewModel { get; set; }

    /// <summary>
    /// Returns the view model object which is bound to the GUI.
    /// </summary>
    IDefaultShapeLineValuesViewModel DefaultShapeLineValuesViewModel { get; }

    /// <summary>
    /// Gives information whether all values are in cm or not.
    /// </summary>
    bool IsInputInCm { get; }

    /// <summary>
    /// Property determines if deviation should be observed via measuring unit (Messeinheit) or by shape size.
    /// </summary>
    DeviationMeasuringUnitMonitoring DeviationMeasuringUnitMonitoring { get; set; }

    /// <summary>
    /// Maximum deviation width between width of all sub parts of a pattern and shape size in width.
    /// </summary>
    double MaximumDeviationWidth { get; set; }

    /// <summary>
    /// Maximum deviation length between height of all sub parts of a pattern  and shape size in height.
    /// </summary>
    double MaximumDeviationLength { get; set; }

    /// <summary>
    /// Stitch density when knitting with pusher device.
    /// </summary>
    double StitchDensityTo { get; set; }

    /// <summary>
    /// Indicator gives information whether knitting with hand tool should be applied or not.
    /// </summary>
    bool IsHandKnittingMethod { get; set; }

    /// <summary>
    /// Computation logic after start stepping.
    /// </summary>
    FirstWideningAfterStartSteppingLogic FirstWideningAfterStartSteppingLogic { get; set; }

    /// <summary>
    /// Size type which gives information whether there are fixed width sizes or whether is relative width sizes in grading.
    /// </summary>
    ShapeSizeType SizeType { get; set; }
}
