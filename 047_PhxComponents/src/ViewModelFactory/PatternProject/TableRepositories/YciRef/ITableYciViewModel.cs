using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;

/// <summary>
/// Contract for the table 'Yci'.
/// </summary>
public interface ITableYciViewModel : ITableRefParameterBaseViewModel<ITableRefYci, ITableItemRefYci,
    ITableItemYciViewModel, ITableItemRefNodeYci, ITableItemNodeYciViewModel>
{
    /// <summary>
    /// Occurs when [item changed].
    /// </summary>
    event EventHandler<EventArgs<ITableItemYciViewModel, TableItemRefYciProperties>> ItemChanged;
}
