namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnMeasureWheelRef;

using System;
using System.ComponentModel;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;


/// <summary>
/// The type interface of a <see cref="ITableItemRefYarnMeasureWheel"/>.
/// </summary>
public interface ITableItemYarnMeasureWheelViewModel
    : ITableItemRefParameterBaseViewModel<ITableItemRefYarnMeasureWheel, ITableItemNodeYarnMeasureWheelViewModel,
                                          ITableItemRefNodeYarnMeasureWheel>
{
    /// <summary>
    /// An event that is invoked when any item of this table has changed.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefYarnMeasureWheelProperties>>? ItemChanged;

    #region properties

    /// <summary>
    /// True when the wheel sits on the left side; read-only.
    /// </summary>
    bool IsLeft { get; }

    /// <summary>
    /// True when the wheel sits on the right side; read-only.
    /// </summary>
    bool IsRight { get; }

    /// <summary>
    /// The number of the yarn measuring wheel.
    /// </summary>
    byte YarnMeasureWheelNumber { get; set; }

    /// <summary>
    /// A string that describes the wheel; never null.
    /// </summary>
    [NotNull]
    string Description { get; set; }

    /// <summary>
    /// The maximum value of the custom data range for the node correction.
    /// </summary>
    double ValueRangeMaximumCorrection { get; }

    /// <summary>
    /// The minimum value of the custom data range for the node correction.
    /// </summary>
    double ValueRangeMinimumCorrection { get; }

    #endregion properties
}
