/*
 * Declares the view model contract for the whole Ypi reference table, binding the shared
 * ref-parameter table base to the Ypi data, item and node types.
 */
using System;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;

public interface ITableYpiViewModel
    : ITableRefParameterBaseViewModel<ITableRefYpi, ITableItemRefYpi, ITableItemYpiViewModel, ITableItemRefNodeYpi, ITableItemNodeYpiViewModel>
{
    /// <summary>
    /// Unlike the item's own event, the arguments here also carry which item changed.
    /// </summary>
    event System.EventHandler<EventArgs<ITableItemYpiViewModel, TableItemRefYpiProperties>> ItemChanged;

}
