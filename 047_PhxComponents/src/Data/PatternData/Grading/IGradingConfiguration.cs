#region Using Directives

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;


#endregion

namespace Phx.Components.Data.PatternData.Grading;

/// <summary>
/// Links a grading to a shape and records which control value was chosen for each shape type
/// control.
/// </summary>
public interface IGradingConfiguration : IDataContractRef
{
    event EventHandler<EventArgs<GradingConfigurationProperties>> Changed;

    /// <summary>
    /// Gets the grading data.
    /// </summary>
    [NotNull]
    IGradingData Grading { get; }


    /// <summary>Gets or sets the fabric type.</summary>
    FabricType FabricType { get; set; }

    /// <summary>Gets or sets the shape id.</summary>
    Guid ShapeId { get; set; }


    /// <summary>Gets a list of all ShapeTypeControlId and ControlValueId values used in the GradingProperties.Table.ShapeLine.</summary>
    [NotNull]
    IEnumerable<KeyValuePair<Guid, Guid>> ShapeTypeControlValues { get; }
    /// <summary>
    /// Returns null when no value is set for the control, so an unset control can be told apart
    /// from an empty Guid.
    /// </summary>
    Guid? GetShapeTypeControlValue(Guid shapeTypeControlId);
    /// <summary>
    /// Each control id holds exactly one value; setting it again replaces the old value.
    /// </summary>
    void SetShapeTypeControlValue(Guid shapeTypeControlId, Guid controlValueId);
    void RemoveShapeTypeControlValue(Guid shapeTypeControlId);
    /// <summary>
    /// Copies this configuration into the target instance, overwriting what the target held.
    /// </summary>
    void CopyTo(IGradingConfiguration targetGradingConfiguration);
}
