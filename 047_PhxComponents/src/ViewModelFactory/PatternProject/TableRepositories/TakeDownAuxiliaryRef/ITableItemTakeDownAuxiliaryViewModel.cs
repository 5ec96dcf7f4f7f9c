namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;

using System;

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;


/// <summary>
/// The type interface of a <see cref="ITableItemRefTakeDownAuxiliary"/>.
/// </summary>
public interface ITableItemTakeDownAuxiliaryViewModel
    : ITableItemRefParameterBaseViewModel<ITableItemRefTakeDownAuxiliary, ITableItemNodeTakeDownAuxiliaryViewModel,
                                          ITableItemRefNodeTakeDownAuxiliary>
{
    #region properties

    /// <summary>
    /// The different take down auxiliary modes.<para/>
    /// <see langword="Display Name: "/>Type<br/>
    /// Editable via <see cref="ITableItemRefBaseViewModel.ItemChanged"/>.
    /// </summary>
    TableItemTakeDownAuxiliaryType ItemType { get; set; }

    /// <summary>
    /// The validation of the take down auxiliary index (0..3).<para/>
    /// <see langword="Display Name: "/>Index [0..3]
    /// </summary>
    Validator IndexValidation { get; }

    /// <summary>
    /// The sortable index.
    /// </summary>
    ushort? WPFIndex { get; set; }

    /// <summary>
    /// The editable index.
    /// </summary>
    string? WPFIndexEditable { get; set; }
    #endregion properties

    #region events

    /// <summary>
    /// An event that is invoked when any item of this table has changed.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefTakeDownAuxiliaryProperties>>? ItemChanged;

    #endregion events


    #region functions

    /// <summary>
    /// Gets the special view on take down auxiliary options dependent on a single pattern.
    /// </summary>
    /// <param name="singlePatternDataViewModel">
    /// The view model of the dynamic Cloud/Xml/DB tables and<br/>
    /// pictures for a single pattern.
    /// </param>
    /// <returns>
    /// The special view on take down auxiliary options dependent on a single pattern.
    /// </returns>
    ITableItemSinglePatternValueTakeDownAuxiliaryViewModel GetSinglePatternValueTakeDownAuxiliary(ISinglePatternDataViewModel singlePatternDataViewModel);

    #endregion functions
}
