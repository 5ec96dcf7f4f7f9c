/*
 * Declares the view model contract for one entry of the Ypi reference table, adding to the shared
 * ref-parameter table-item base a change event, a lookup of per-pattern values and an optional
 * index with its validator.
 */
using System;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
public interface ITableItemYpiViewModel
	: ITableItemRefParameterBaseViewModel<ITableItemRefYpi, ITableItemNodeYpiViewModel, ITableItemRefNodeYpi>
{
	event EventHandler<EventArgs<TableItemRefYpiProperties>> ItemChanged;

	ITableItemSinglePatternValueYpiViewModel GetSinglePatternValueYpi(ISinglePatternDataViewModel singlePatternDataViewModel);

	[CanBeNull]
	ushort? YpiIndex { get; set; }

	Validator IndexValidation { get; }
}
