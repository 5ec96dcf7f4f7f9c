using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnMeasureWheelRef;
using System;

namespace Phx.Components.ViewModelFactory.DefaultItems;

/// <summary>
/// TableItemYarnMeasureWheelViewModel
/// </summary>
public class DefaultTableItemYarnMeasureWheelViewModel
    : DefaultTableItemRefParameterBaseViewModel<ITableItemRefYarnMeasureWheel, ITableItemNodeYarnMeasureWheelViewModel, ITableItemRefNodeYarnMeasureWheel>,
    ITableItemYarnMeasureWheelViewModel
{
    /// <summary>
    /// Event that occurs after changes has been seen in one of the children.
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefYarnMeasureWheelProperties>> ItemChanged;

    /// <summary>
    /// The correction <see cref="ITableItemRefYarnMeasureWheel.Correction"/> of the yarn measure wheel.
    /// </summary>
    public double Correction { get; set; }

    /// <summary>
    /// The left side of the machine assigned to the yarn measure wheel.
    /// </summary>
    public bool IsLeft { get; set; }

    /// <summary>
    /// The right side of the machine assigned to the yarn measure wheel.
    /// </summary>
    public bool IsRight { get; set; }

    /// <summary>
    /// The number of the yarn measure wheel.
    /// </summary>
    public byte YarnMeasureWheelNumber { get; set; }

    /// <summary>
    /// The description <see cref="ITableItemRefYarnMeasureWheel.Description" /> of the table item.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// The yarn carrier key.
    /// </summary>
    public Key16 YarnCarrierKey { get; set; }

    /// <summary>
    /// The maximum value that should not exceed for the input value <see cref="ITableItemRefYarnMeasureWheelProperties.Correction"/>.
    /// </summary>
    public double ValueRangeMaximumCorrection => ValueRanges.Table_YarnMeasureWheel_Correction_MaxValue;

    /// <summary>
    /// The minimum value that should not exceed for the input value <see cref="ITableItemRefYarnMeasureWheelProperties.Correction"/>.
    /// </summary>
    public double ValueRangeMinimumCorrection => ValueRanges.Table_YarnMeasureWheel_Correction_MinValue;

    /// <summary>
    /// Executes the item changed event.
    /// </summary>
    /// <param name="e">The event data holding an updated <see cref="TableItemRefYarnMeasureWheelProperties">TableItemRefYarnMeasureWheelProperties</see>.</param>
    protected virtual void OnItemChanged(EventArgs<TableItemRefYarnMeasureWheelProperties> e)
    {
        // Raises ItemChanged synchronously when subscribers exist, otherwise nothing happens.
        // Correction is not clamped here to ValueRangeMinimumCorrection or
        // ValueRangeMaximumCorrection, so handlers may see values outside that range.
        ItemChanged?.Invoke(this, e);
    }
}
