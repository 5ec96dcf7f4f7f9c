namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;

using System;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;


/// <summary>
/// The type interface of the table <see cref="ITableRefTakeDownMain"/>.
/// </summary>
public interface ITableTakeDownMainViewModel
    : ITableRefParameterBaseViewModel<ITableRefTakeDownMain, ITableItemRefTakeDownMain, ITableItemTakeDownMainViewModel,
                                      ITableItemRefNodeTakeDownMain, ITableItemNodeTakeDownMainViewModel>
{
    #region properties

    /// <summary>
    /// The index that will be used to check for duplicate and mark duplicate red.
    /// </summary>
    Validator IndexDirectValidation { get; }

    /// <summary>
    /// Whether the WMF data of the table are shown in the editor.
    /// </summary>
    bool IsShowWMFData { get; set; }

    /// <summary>
    /// Whether the WBF data of the table are shown in the editor.
    /// </summary>
    bool IsShowWBFData { get; set; }

    /// <summary>
    /// The resource key of the table's display name, kept apart from the item values.
    /// </summary>
    string DisplayNameResource { get; }

    #endregion properties

    #region events

    /// <summary>
    /// An event that is invoked when any item of this table has changed.
    /// </summary>
    event EventHandler<EventArgs<ITableItemTakeDownMainViewModel, TableItemRefTakeDownMainProperties>>? ItemChanged;

    /// <summary>
    /// An event that is invoked when any table property has changed.
    /// </summary>
    event EventHandler<EventArgs<TableRefTakeDownMainProperties>>? TablePropertyChanged;

    #endregion events
}
