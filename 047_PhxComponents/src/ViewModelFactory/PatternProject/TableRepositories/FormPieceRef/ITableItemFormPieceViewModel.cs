using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.StaticRepositories.Symbol;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormPieceRef
{
	/// <summary>
	/// A form of piece repository item.
	///
	/// A sample instantiable model for a table repository item is implemented in Patterns.PatternProject.Repositories.SampleRepository.FormPieceRef.TableItemFormPieceViewModel .
	/// </summary>
	public interface ITableItemFormPieceViewModel: ITableItemRefBaseViewModel<ITableItemRefFormPiece>, IHighlightMouseOverInformation, IIndicatorViewModel
	{
		/// <summary>
		/// The color with which the shape is filled.
		/// </summary>
		[NotNull]
		DataColor ItemColor
		{
			get;
			set;
		}

		/// <summary>
		/// The view model for the single pattern selected to be showed in the current dialog.
		/// </summary>
		ISinglePatternDataViewModel SinglePatternDataViewModel
		{
			get;
		}

		/// <summary>
		/// The name of the entity
		/// </summary>
		[NotNull]
		new string Name
		{
			// Redeclared with new to add the NotNull rule, so null must not be assigned.
			get;
			set;
		}

		/// <summary>
		/// Form pieces possible target for merge result indication
		/// </summary>
		IEnumerable<ITableItemFormPieceViewModel> PossibleCombineableItems
		{
			// The form pieces this one could be merged with. Rebuild the list with
			// UpdateCombinableList.
			get;
		}

		/// <summary>
		/// Indicates whether the item is selected.
		/// </summary>
		bool IsSelected
		{
			get;
			set;
		}

		/// <summary>
		/// True while the name is being edited in place.
		/// </summary>
		bool IsRenamingActive
		{
			get;
			set;
		}

		/// <summary>
		/// Indicates whether the item is the default item.
		/// </summary>
		bool IsDefaultItem
		{
			// Read-only, so whether an item is the default cannot be changed through this view
			// model.
			get;
		}

		/// <summary>
		/// The symbol id of the form piece.
		/// </summary>
		byte CaFormPiece
		{
			get;
			set;
		}

		/// <summary>
		/// The view model for the symbol item taken from the static repository of the viewmodel with type of <see cref="ISymbolItemViewModel"/>.
		/// </summary>
		ISymbolItemViewModel SelectedCaFormPieceSymbolIdViewModel
		{
			get;
		}

		/// <summary>
		/// Validates the uniqueness of the name property to deny the create of a item with equally solid name of an existing item.
		/// </summary>
		Validator NameValidation
		{
			get;
		}


		/// <remarks>
		/// Accessible after initializing only.
		/// </remarks>
		void UpdateCombinableList();

		/// <summary>
		/// Will be risen, when any relevant property in the wrapped data object changes through an internal
		/// or an external change.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefFormPieceProperties>> ItemChanged;

		/// <summary>
		/// Raised with the item itself as the argument when IsSelected changes. It is separate from
		/// ItemChanged.
		/// </summary>
		event EventHandler<EventArgs<ITableItemFormPieceViewModel>> ItemIsSelectedChanged;

	}

}
