namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;

using System;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;


/// <summary>
/// The type interface of the table <see cref="ITableRefTakeDownAuxiliary"/>.
/// </summary>
public interface ITableTakeDownAuxiliaryViewModel
    : ITableRefParameterBaseViewModel<ITableRefTakeDownAuxiliary, ITableItemRefTakeDownAuxiliary,
                                      ITableItemTakeDownAuxiliaryViewModel, ITableItemRefNodeTakeDownAuxiliary,
                                      ITableItemNodeTakeDownAuxiliaryViewModel>
{
    #region properties

    /// <summary>
    /// The index that will be used to check for duplicates and<br/>
    /// mark duplicates red.
    /// </summary>
    Validator IndexDirectValidation { get; }

    #endregion properties


    #region events

    /// <summary>
    /// An event that is invoked when any item of this table has changed.
    /// </summary>
    event EventHandler<EventArgs<ITableItemTakeDownAuxiliaryViewModel, TableItemRefTakeDownAuxiliaryProperties>>? ItemChanged;

    #endregion events
}
