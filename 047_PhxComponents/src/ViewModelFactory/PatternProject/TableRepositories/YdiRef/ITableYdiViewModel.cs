using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;

/// <summary>
/// Contract for the table 'Ydi'.
/// </summary>
public interface ITableYdiViewModel : ITableRefParameterBaseViewModel<ITableRefYdi, ITableItemRefYdi,
    ITableItemYdiViewModel, ITableItemRefNodeYdi, ITableItemNodeYdiViewModel>
{
    /// <summary>
    /// Occurs when [item changed].
    /// </summary>
    event EventHandler<EventArgs<ITableItemYdiViewModel, TableItemRefYdiProperties>> ItemChanged;
}
