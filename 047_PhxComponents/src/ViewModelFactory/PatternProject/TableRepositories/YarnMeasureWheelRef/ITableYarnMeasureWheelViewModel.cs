namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnMeasureWheelRef;

using System;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;


/// <summary>
/// The type interface of the table <see cref="ITableRefYarnMeasureWheel"/>
/// </summary>
public interface ITableYarnMeasureWheelViewModel
    : ITableRefParameterBaseViewModel<ITableRefYarnMeasureWheel, ITableItemRefYarnMeasureWheel, ITableItemYarnMeasureWheelViewModel,
                                      ITableItemRefNodeYarnMeasureWheel, ITableItemNodeYarnMeasureWheelViewModel>
{
    /// <summary>
    /// An event that is fired whenever a value of the tableitem is changed.
    /// </summary>
    event EventHandler<EventArgs<ITableItemYarnMeasureWheelViewModel, TableItemRefYarnMeasureWheelProperties>>? ItemChanged;
}
