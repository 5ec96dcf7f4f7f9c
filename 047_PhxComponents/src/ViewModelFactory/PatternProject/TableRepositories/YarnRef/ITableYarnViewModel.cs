namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef;

using System;

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;

/// <summary>
/// The type interface of the table <see cref="ITableRefYarn"/>.
/// </summary>
public interface ITableYarnViewModel
    : ITableRefBaseViewModel<ITableRefYarn, ITableItemRefYarn, ITableItemYarnViewModel>
{

    #region events

    /// <summary>
    /// An event that is invoked when any item of this table has changed.
    /// </summary>
    event EventHandler<EventArgs<ITableItemYarnViewModel, TableItemRefYarnProperties>>? ItemChanged;
    #endregion events
}
