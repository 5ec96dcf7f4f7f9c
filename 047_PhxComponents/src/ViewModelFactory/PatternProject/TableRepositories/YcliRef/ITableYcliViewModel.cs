using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;

/// <summary>
/// Contract for the table 'Ycli'.
/// </summary>
public interface ITableYcliViewModel : ITableRefParameterBaseViewModel<ITableRefYcli, ITableItemRefYcli,
    ITableItemYcliViewModel, ITableItemRefNodeYcli, ITableItemNodeYcliViewModel>
{
    /// <summary>
    /// Occurs when [item changed].
    /// </summary>
    event EventHandler<EventArgs<ITableItemYcliViewModel, TableItemRefYcliProperties>> ItemChanged;
}
