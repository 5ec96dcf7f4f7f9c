#region Using Directives

using System;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

#endregion

namespace Phx.Components.Data.PatternData.Grading;

/// <summary>
/// A fixed COM GUID for this contract; keep it unchanged.
/// </summary>
[Guid("377CBFE1-0AD5-4178-B3A7-D92266875564")]
public interface IGradingPropertiesData : IDataContractRef
{
    /// <summary>
    /// Reports property changes by name; the reference to DefaultShapeLineValues does not change.
    /// </summary>
    event EventHandler<EventArgs<GradingPropertiesDataProperties>> Changed;


    /// <summary>
    /// Gets the grading instance.
    /// </summary>
    [CanBeNull]
    IGradingData Grading { get; }

    /// <summary>
    /// Gets or sets the user input unit in case of shape and grading data creation and editing.
    /// </summary>
    ShapeInputUnit UserInputUnit { get; set; }


    /// <summary>
    /// Gets or sets the stitch density to.
    /// </summary>
    double StitchDensityTo { get; set; }


    /// <summary>Gets or sets the handknitting methode.</summary>
    bool IsHandKnittingMethod { get; set; }


    /// <summary>Gets or sets the first widening after start stepping logic.</summary>
    FirstWideningAfterStartSteppingLogic FirstWideningAfterStartSteppingLogic { get; set; }


    /// <summary>Gets or sets the DeviationMeasuringUnitMonitoring.</summary>
    DeviationMeasuringUnitMonitoring DeviationMeasuringUnitMonitoring { get; set; }


    /// <summary>Gets or sets the maximum deviation length if DeviationMeasuringUnitMonitoring monitoring with stitches.</summary>
    double MaximumDeviationLength { get; set; }


    /// <summary>Gets or sets the maximum deviation width if DeviationMeasuringUnitMonitoring monitoring with fancy stitches.</summary>
    double MaximumDeviationWidth { get; set; }


    /// <summary>Gets or sets the shape size type</summary>
    ShapeSizeType SizeType { get; set; }




    /// <summary>Gets the table default shape line values instance.</summary>
    [NotNull]
    IDefaultShapeLineValueData DefaultShapeLineValues { get; }


    /// <summary>
    /// Copies these properties into the target, which must not be null.
    /// </summary>
    void CopyTo([NotNull] IGradingPropertiesData targetGradingProperties);
}
