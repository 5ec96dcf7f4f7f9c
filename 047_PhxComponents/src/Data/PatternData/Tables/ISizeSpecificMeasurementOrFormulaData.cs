namespace Phx.Components.Data.PatternData.Tables;

using System;

/// <summary>
/// Length or formula value for one size.
/// </summary>
public interface ISizeSpecificMeasurementOrFormulaData : IDataContractRef
{
    event EventHandler<EventArgs<SizeSpecificMeasurementOrFormulaDataProperties>> Changed;

    void CopyTo(ISizeSpecificMeasurementOrFormulaData target);

    /// <summary>
    /// Ties the value to one size.
    /// </summary>
    Guid ShapeSizeId { get; set; }

    /// <summary>
    /// Depending on csg  settings the value first contains the input values
    /// </summary>
    double LengthInCm { get; set; }
}
