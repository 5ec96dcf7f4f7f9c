using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node
{
    /// <summary>
    /// View model of a <see cref="ICurveParameterRef"/>
    /// </summary>
    public interface ICurveParameterRefViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// See <see cref="ITableItemCurveParameterRefViewModel.PropertyChangedAction"/>
        /// </summary>
        event EventHandler<EventArgs<CurveParameterRefProperties>> ItemChanged;

        /// <summary>
        /// Gets the minimum width of a bind off.
        /// </summary>
        int BindOffWidthInStitches { get; set; }

        /// <summary>
        /// Gets the number of step marks for fair isle.
        /// </summary>
        int CountStepMarksFairIsle { get; set; }

        /// <summary>
        /// Defines the number steps that takes place to produce the required perimeter enlargement/reduction
        /// when the <see cref="ICurveParameterRef.CountTypeFairIsle"/> is equal <see cref="ShapeMultiStepCountType.ByRowCount"/>.
        /// </summary>
        int CountStepsFairIsle { get; set; }

        /// <summary>
        /// Gets the count type of <see cref="ICurveParameterRef.CountStepsFairIsle"/>.
        /// </summary>
        ShapeMultiStepCountType CountTypeFairIsle { get; set; }

        /// <summary>
        /// Gets the <see cref="HeightCalculationKind"/> for narrowing and widening row.
        /// </summary>
        HeightCalculationKind HeightCalculationKind { get; set; }

        /// <summary>
        /// Gets the height factor.
        /// </summary>
        /// <remarks>
        /// The HeightFactor field in the original Access database has an invalid data type in the database. It
        /// should be a maximum of 0..255. Therefore, the new data type is changed to byte.
        /// </remarks>
        byte HeightFactor { get; set; }

        /// <summary>
        /// Gets the height offset.
        /// </summary>
        /// <remarks>
        /// The HeightOffset field in the original Access database has an invalid data type in the database. It
        /// should be a maximum of 0..255. Therefore, the new data type is changed to byte.
        /// </remarks>
        byte HeightOffset { get; set; }

        /// <summary>
        /// Gets the flag determining whether bindoff and narrowing row are placed in the same row.
        /// </summary>
        bool IsBindOffAndNarrowingInOneRow { get; set; }

        /// <summary>
        /// Gets the flag determining whether on the curve bind off is allowed.
        /// </summary>
        bool IsCurveBindOffAllowed { get; set; }

        /// <summary>
        /// Gets the flag determining whether the minimum width <see cref="ICurveParameterRef.BindOffWidthInStitches"/>
        /// is fixed, even if a wider bind off row is generated inside a narrowing.
        /// </summary>
        bool IsFixedBindOffWidthInStitches { get; set; }

        /// <summary>
        /// Gets the minimum step height at row end or start.
        /// </summary>
        /// <remarks>
        /// Differs from <see cref="IStepCalcRef.MinStepHeightAtEnd"/> by not considering <see cref="INarrowingRef.RowHeightInCourses"/> right now.
        /// </remarks>
        int MinStepHeightAtEnd { get; set; }

        /// <summary>
        /// Gets the minimum step height of narrowing.
        /// </summary>
        /// <remarks>
        /// Differs from <see cref="IStepCalcRef.MinStepHeightNarrowing"/> in two ways at the moment.
        /// Right now, it is not considering <see cref="INarrowingRef.RowHeightInCourses"/> or <see cref="IWideningRef.RowHeightInCourses"/>
        /// and in case of <see cref="ShapeNarrowingLook.Inside"/>, it returns MinStepHeightAtEnd
        /// </remarks>
        int MinStepHeightNarrowing { get; set; }

        /// <summary>
        /// Gets the minimum step height of widening.
        /// </summary>
        /// <remarks>
        /// Differs from <see cref="IStepCalcRef.MinStepHeightWidening"/> by not considering <see cref="IWideningRef.RowHeightInCourses"/> right now
        /// </remarks>
        int MinStepHeightWidening { get; set; }

        /// <summary>
        /// Gets the percentual width of a bind off compared to the width of set of needles.
        /// </summary>
        /// <seealso cref="ICurveParameterRef.IsFixedBindOffWidthInStitches"/>
        double PercentualBindOffWidth { get; set; }

        /// <summary>
        /// Defines the predefined steps of a multi step narrowing.
        /// </summary>
        Position<int>[] PredefinedStepsBasePoints { get; set; }

        /// <summary>
        /// Gets the type of rib.
        /// </summary>
        RibType RibType { get; set; }

        /// <summary>
        /// Gets the rib width in stitches. If rib width is invalid the value 0 is returned.
        /// </summary>
        int RibWidth { get; }

        /// <summary>
        /// Gets a value indicating the method used to generate the height of narrowing/widening rows.
        /// </summary>
        SteppingHeight SteppingHeightOption { get; set; }

        /// <summary>
        /// Gets the step width for narrowing.
        /// </summary>
        int StepWidthNarrowing { get; set; }

        /// <summary>
        /// Gets the maximum step distance for narrowing.
        /// </summary>
        int StepWidthNarrowingMax { get; set; }

        /// <summary>
        /// Gets the upper limit of narrowing step.
        /// </summary>
        int StepWidthNarrowingUpperLimit { get; set; }

        /// <summary>
        /// Gets the step width for widening.
        /// </summary>
        int StepWidthWidening { get; set; }

        /// <summary>
        /// Gets the maximum step distance for widening.
        /// </summary>
        int StepWidthWideningMax { get; set; }

        /// <summary>
        /// Gets the upper limit of widening step.
        /// </summary>
        int StepWidthWideningUpperLimit { get; set; }
    }
}
