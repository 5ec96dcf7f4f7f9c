using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormPieceRef
{
	/// <summary>
	/// The form of piece repository.
	/// </summary>
	public interface ITableFormPieceViewModel: ITableRefBaseViewModel<ITableRefFormPiece, ITableItemRefFormPiece, ITableItemFormPieceViewModel>
	{
		/// <summary>
		/// Will be risen, when any relevant property in the wrapped data object changes through an internal
		/// or an external change.
		/// </summary>
		event EventHandler<EventArgs<ITableItemFormPieceViewModel, TableItemRefFormPieceProperties>> ItemChanged;

	}

}
