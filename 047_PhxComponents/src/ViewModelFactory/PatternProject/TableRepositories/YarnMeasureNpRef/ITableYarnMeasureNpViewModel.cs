namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnMeasureNpRef;

using System;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;


/// <summary>
/// The type interface of the table <see cref="ITableRefYarnMeasureNp"/>
/// </summary>
public interface ITableYarnMeasureNpViewModel
    : ITableRefParameterBaseViewModel<ITableRefYarnMeasureNp, ITableItemRefYarnMeasureNp, ITableItemYarnMeasureNpViewModel,
                                      ITableItemRefNodeYarnMeasureNp, ITableItemNodeYarnMeasureNpViewModel>
{
    /// <summary>
    /// An event that is invoked when any item of this table has changed.
    /// </summary>
    event EventHandler<EventArgs<ITableItemYarnMeasureNpViewModel, TableItemRefYarnMeasureNpProperties>>? ItemChanged;
}
