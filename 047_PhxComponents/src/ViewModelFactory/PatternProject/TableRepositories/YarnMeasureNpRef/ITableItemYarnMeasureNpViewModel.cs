namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnMeasureNpRef;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

using System;


/// <summary>
/// The type interface of a <see cref="ITableItemRefYarnMeasureNp"/>.
/// </summary>
public interface ITableItemYarnMeasureNpViewModel
    : ITableItemRefParameterBaseViewModel<ITableItemRefYarnMeasureNp, ITableItemNodeYarnMeasureNpViewModel,
                                          ITableItemRefNodeYarnMeasureNp>
{
    /// <summary>
    /// An event that is invoked when any item of this table has changed.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefYarnMeasureNpProperties>>? ItemChanged;
}
