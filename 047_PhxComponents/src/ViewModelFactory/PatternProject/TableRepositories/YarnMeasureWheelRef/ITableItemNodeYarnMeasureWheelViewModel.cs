namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnMeasureWheelRef;

using System;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.Node;


/// <summary>
/// The type interface of the table item node for the <see cref="ITableRefYarnMeasureWheel"/>
/// </summary>
public interface ITableItemNodeYarnMeasureWheelViewModel
    : ITableItemNodeBaseViewModel<ITableItemRefNodeYarnMeasureWheel>
{
    /// <summary>
    /// An event that happens if the underlying data have changed.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNodeYarnMeasureWheelProperties>>? NodeChanged;


    #region properties

    /// <summary>
    /// Key of the yarn carrier this wheel node is assigned to.
    /// </summary>
    Key16 YYarnCarrierKey { get; set; }

    byte YCUNumber { get; set; }

    /// <summary>
    /// Correction applied for this wheel, kept within the item's correction range.
    /// </summary>
    double Correction { get; set; }
    #endregion properties
}
