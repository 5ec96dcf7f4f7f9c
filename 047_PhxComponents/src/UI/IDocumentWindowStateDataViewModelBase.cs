using System.Windows;
using System.Windows.Ink;
using Phx.Components.Data.PatternData.State;
using JetBrains.Annotations;

namespace Phx.Components.UI
{
	/// <summary>
	/// Interface for document window StateData view base.
	/// </summary>
	public interface IDocumentWindowStateDataViewModelBase : IDocumentWindowViewModelBase
	{
		/// <summary>
		/// Gets the state data.
		/// </summary>
		/// <value>The state data.</value>
		[CanBeNull]
		IStateDataBase? StateData { get; }

		/// <summary>
		/// Sets center of the view to a specific column and row.
		/// </summary>
		/// <param name="columnIndex">Index of the column to center.</param>
		/// <param name="rowId">The row Id to center.</param>
		void CenterView(int columnIndex, uint rowId);

		/// <summary>
		/// Syncs view parameter (mouse position) regarding a mouse cursor position in another view.
		/// </summary>
		/// <param name="columnIndex">Index of the column to sync.</param>
		/// <param name="rowId">The row id to sync.</param>
		void SyncMousePosition(int columnIndex, uint rowId);

		/// <summary>
		/// Receives the mouse position as state position (column index, row id) to sync view.
		/// </summary>
		/// <param name="columnIndex">Index of the column.</param>
		/// <param name="rowId">The row id.</param>
		/// <returns><c>false</c> if mouse position is outside the view (mouse position invalid);
		/// <c>true</c> otherwise.</returns>
		bool GetMouseOverStatePosition(out int columnIndex, out uint rowId);
	}
}
