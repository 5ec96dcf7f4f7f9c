namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;

using System;

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;


/// <summary>
/// The type interface of a <see cref="ITableItemRefTakeDownMain"/>.
/// </summary>
public interface ITableItemTakeDownMainViewModel
    : ITableItemRefParameterBaseViewModel<ITableItemRefTakeDownMain, ITableItemNodeTakeDownMainViewModel,
                                          ITableItemRefNodeTakeDownMain>
{
    #region properties

    /// <summary>
    /// The different take down WMN and WM modes. Also indicates WM-Mode.<para/>
    /// <see langword="Display Name: "/>Type<br/>
    /// Editable via <see cref="ITableItemRefBaseViewModel.ItemChanged"/>.
    /// </summary>
    TableItemTakeDownMainType ItemType { get; set; }

    /// <summary>
    /// The validation of the take down WMF index (0..3).<para/>
    /// <see langword="Display Name: "/>Index [0..3]
    /// </summary>
    Validator IndexValidation { get; }

    /// <summary>
    /// The sortable index.
    /// </summary>
    ushort? WMFIndex { get; set; }

    /// <summary>
    /// The editable index.
    /// </summary>
    string? WMFIndexEditable { get; set; }
    #endregion properties

    #region events

    /// <summary>
    /// An event that is invoked when any item of this table has changed.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefTakeDownMainProperties>>? ItemChanged;

    #endregion events


    #region functions

    /// <summary>
    /// Gets the special view on WM/WMN options dependent on a single pattern.
    /// </summary>
    /// <param name="singlePatternDataViewModel">
    /// The view model of the dynamic Cloud/Xml/DB tables and<br/>
    /// pictures for a single pattern.
    /// </param>
    /// <returns>
    /// The special view on WM/WMN options dependent on a single pattern.
    /// </returns>
    ITableItemSinglePatternValueTakeDownMainViewModel GetSinglePatternValueTakeDownMain(ISinglePatternDataViewModel singlePatternDataViewModel);

    #endregion functions
}
