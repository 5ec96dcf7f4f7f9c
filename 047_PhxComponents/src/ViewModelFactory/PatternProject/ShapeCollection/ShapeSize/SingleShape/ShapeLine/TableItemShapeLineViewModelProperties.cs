using System.Windows.Input;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Components.ViewModelFactory.StaticRepositories;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine
{
    /// <summary>
    /// Identifier for properties of a Line of a shape.
    /// See <see cref="ITableItemShapeLineViewModelNoTypeParameter.PropertyChangedAction"/>
    /// </summary>
    public enum TableItemShapeLineViewModelProperties
    {
        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.Key"/>
        /// </summary>
        Key,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsMarkedAsError"/>
        /// </summary>
        IsMarkedAsError,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.GradingPointKey"/>
        /// </summary>
        GradingPointKey,

        /// <summary>
        /// Valid only if no fixpoint operation is in use.
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.AbsolutePositionInCm"/>
        /// </summary>
        AbsolutePositionInCm,

        /// <summary>
        /// This property is used to control the behaviour of the <see cref="ControlElement"/>
        /// in 'AbsolutPosition' mode.
        ///
        /// It has two purposes:
        /// a). When not in view mode, we restrict the 'AbsolutPosition' changes to the
        /// ShapeWidth/Height within the ControlElement and report all other changes
        /// via the <see cref="AbsolutePositionInCm"/> property.
        /// b). During view mode we accept all values and also do not report back any
        /// change via the <see cref="AbsolutePositionInCm"/>.
        /// </summary>
        AbsolutePositionInternalInCm,

        /// <summary>
        /// This property is used to store the last <see cref="AbsolutePositionInCm"/>
        /// even it was invalid.
        /// </summary>
        LastAbsolutePositionInCm,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.TargetPositionInCm"/>
        /// </summary>
        TargetPositionInCm,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.AbsolutePositionInStitches"/>
        /// </summary>
        AbsolutePositionInStitches,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsAbsolutePositionXFixedAllSizes"/>
        /// </summary>
        IsAbsolutePositionXFixedAllSizes,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsAbsolutePositionYFixedAllSizes"/>
        /// </summary>
        IsAbsolutePositionYFixedAllSizes,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsAbsolutePositionXMovedInternal"/>
        /// </summary>
        IsAbsolutePositionXMovedInternal,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsAbsolutePositionYMovedInternal"/>
        /// </summary>
        IsAbsolutePositionYMovedInternal,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsAbsolutePositionXFixedForGroupMove"/>
        /// </summary>
        IsAbsolutePositionXFixedForGroupMove,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsAbsolutePositionYFixedForGroupMove"/>
        /// </summary>
        IsAbsolutePositionYFixedForGroupMove,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.GroupPositionInPercentage"/>
        /// </summary>
        GroupPositionInPercentage,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsStartGeometry"/>
        /// </summary>
        IsStartGeometry,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.DeviationPositionInStitches"/>
        /// </summary>
        DeviationPositionInStitches,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.EffectiveCurveLengthInCm"/>
        /// </summary>
        EffectiveCurveLengthInCm,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsMonitoringDistanceExceed"/>
        /// </summary>
        IsMonitoringDistanceExceed,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.ErrorState"/>
        /// </summary>
        ErrorState,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.TargetPositionInStitches"/>
        /// </summary>
        TargetPositionInStitches,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.ItemColor"/>
        /// </summary>
        ItemColor,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.BindOffKnittingElement"/>
        /// </summary>
        BindOffKnittingElement,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.LineHandKnittingXInStitches"/>
        /// </summary>
        LineHandKnittingXInStitches,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.LineHandKnittingYInCourses"/>
        /// </summary>
        LineHandKnittingYInCourses,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.LineSizeXInCm"/>
        /// </summary>
        LineSizeXInCm,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.LineSizeYInCm"/>
        /// </summary>
        LineSizeYInCm,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.LineSteppingXInStitches"/>
        /// </summary>
        LineSteppingXInStitches,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.LineSteppingYInStitches"/>
        /// </summary>
        LineSteppingYInStitches,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.LineSizeXInStitches"/>
        /// </summary>
        LineSizeXInStitches,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.LineSizeYInStitches"/>
        /// </summary>
        LineSizeYInStitches,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.ShapeCurveTypeForMainLine"/>
        /// </summary>
        ShapeCurveTypeForMainLine,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.SteppingFactor"/>
        /// </summary>
        SteppingFactor,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.SteppingFactorHandKnitting"/>
        /// </summary>
        SteppingFactorHandKnitting,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.CurveParameterForMainLine"/>
        /// </summary>
        CurveParameterForMainLine,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.GroupFactor"/>
        /// </summary>
        GroupFactor,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.GroupFactorId"/>
        /// </summary>
        GroupFactorId,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.GoreDataForMainLine"/>
        /// </summary>
        GoreDataForMainLine,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsSteppingFactorFixedForSubLine"/>
        /// </summary>
        IsSteppingFactorFixedForSubLine,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsGoreKnitting"/>
        /// </summary>
        IsGoreKnitting,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsEndRowCompensationRow"/>
        /// </summary>
        IsEndRowCompensationRow,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsHandKnittingSuppressFirstYForSubLine"/>
        /// </summary>
        IsHandKnittingSuppressFirstYForSubLine,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsHandKnittingSubstitutionRowForSubLine"/>
        /// </summary>
        IsHandKnittingSubstitutionRowForSubLine,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsHorizontalAlwaysToOriginForMainLine"/>
        /// </summary>
        IsHorizontalAlwaysToOriginForMainLine,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsInsertedByBindOffForSubLine"/>
        /// </summary>
        IsInsertedByBindOffForSubLine,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsDynamicLineFunction"/>
        /// </summary>
        IsDynamicLineFunction,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsStartForMainLine"/>
        /// </summary>
        IsStartForMainLine,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsStitchDensityTransitionForSubLine"/>
        /// </summary>
        IsStitchDensityTransitionForSubLine,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsRowForOddNumberedWidthForMainLine"/>
        /// </summary>
        IsRowForOddNumberedWidthForMainLine,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsVerticalAlwaysToOriginForMainLine"/>
        /// </summary>
        IsVerticalAlwaysToOriginForMainLine,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.LineLocationForMainLine"/>
        /// </summary>
        LineLocationForMainLine,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.ShapeLineFunctionType"/>
        /// </summary>
        ShapeLineFunctionType,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.LineSteppingRemainingXInStitches"/>
        /// </summary>
        LineSteppingRemainingXInStitches,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.LineSteppingRemainingYInStitches"/>
        /// </summary>
        LineSteppingRemainingYInStitches,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.ShapeLineMirroredKey"/>
        /// </summary>
        ShapeLineMirroredKey,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.ShapeMarkKeys"/>
        /// </summary>
        ShapeMarkKeys,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.StitchDensityKey"/>
        /// </summary>
        StitchDensityKey,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.StitchLengthBorderWidthFront"/>
        /// </summary>
        StitchLengthBorderWidthFront,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.StitchLengthBorderWidthRear"/>
        /// </summary>
        StitchLengthBorderWidthRear,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.StitchLengthBorderKeyFront"/>
        /// </summary>
        StitchLengthBorderKeyFront,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.StitchLengthBorderKeyRear"/>
        /// </summary>
        StitchLengthBorderKeyRear,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.FadeOut"/>
        /// </summary>
        FadeOut,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.Narrowing"/>
        /// </summary>
        Narrowing,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.Widening"/>
        /// </summary>
        Widening,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.SteppingPreset"/>
        /// </summary>
        SteppingPreset,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.MultiStepNarrowing"/>
        /// </summary>
        MultiStepNarrowing,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.MultiStepWidening"/>
        /// </summary>
        MultiStepWidening,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.MultiStepNarrowingForCalculation"/>
        /// </summary>
        MultiStepNarrowingForCalculation,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.MultiStepWideningForCalculation"/>
        /// </summary>
        MultiStepWideningForCalculation,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsMultiStep"/>
        /// </summary>
        IsMultiStep,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.IsCompletionLine"/>
        /// </summary>
        IsCompletionLine,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.SortIndex"/>
        /// </summary>
        SortIndex,

        /// <summary>
        /// see <see cref="ITableItemShapeLineViewModelNoTypeParameter.Description"/>
        /// </summary>
        Description,
    }
}
