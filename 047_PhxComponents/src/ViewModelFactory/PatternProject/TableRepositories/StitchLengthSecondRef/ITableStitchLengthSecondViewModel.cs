namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;

using System;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;


/// <summary>
/// The interface for the special second stitch length table. Note that this actually has two types of table items.
/// </summary>
public interface ITableStitchLengthSecondViewModel
    : ITableRefParameterBaseViewModel<ITableRefStitchLengthSecond, ITableItemRefStitchLengthSecond,
                                      ITableItemStitchLengthSecondViewModel, ITableItemRefNodeStitchLengthSecond,
                                      ITableItemNodeStitchLengthSecondViewModel>
{
    /// <summary>
    /// An event that is invoked when any item of this table has changed.
    /// </summary>
    public event EventHandler<EventArgs<ITableItemStitchLengthSecondViewModel, TableItemRefStitchLengthSecondProperties>>? ItemChanged;


    /// <summary>
    /// Gets the validation for the index.
    /// </summary>
    Validator IndexDirectValidation { get; }
}
