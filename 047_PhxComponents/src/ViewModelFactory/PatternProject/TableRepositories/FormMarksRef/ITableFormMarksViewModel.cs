using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef
{
	/// <summary>
	/// The shape marks that can be placed directly left, right and/or inside the shapes repository.
	/// </summary>
	public interface ITableFormMarksViewModel: ITableRefBaseViewModel<ITableRefFormMarks, ITableItemRefFormMarks, ITableItemFormMarksViewModel>
	{
		/// <summary>
		/// Will be risen, when any relevant property in the wrapped data object changes through an internal
		/// or an external change.
		/// </summary>
		event EventHandler<EventArgs<ITableItemFormMarksViewModel, TableItemRefFormMarksProperties>> ItemChanged;

	}

}
