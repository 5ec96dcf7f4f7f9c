using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
	/// <summary>
	/// Helper for shape borders that works per row and per needle.
	/// </summary>
	public interface IBorderHelper
	{
		/// <summary>
		/// Calculate from row info 
		/// </summary>
		/// <param name="row">row</param>
		/// <param name="needle">needle</param>
		bool? IsShapeMiddleOpen(IRowData row, int needle);

		/// <summary>
		/// Calculate from row info and lowerBorderRow
		/// </summary>
		/// <param name="row">row</param>
		/// <param name="lowerBorderRow">lowerBorderRow</param>
		/// <param name="needle">needle</param>
		/// <param name="side">the shape side</param>
		bool? IsBorderOpen(IRowData row, IRowData lowerBorderRow, int needle, AttribSide side);

		/// <summary>
		/// Gets the border (Shape open or closed) step with the left border resp. with the right border.
		/// </summary>
		/// <param name="row">row</param>
		/// <param name="needle">needle</param>
		/// <param name="side">the shape side</param>
		/// <param name="isUp">up or down</param>
		/// <param name="considerLayer">true consider layer, else ignore</param>
		/// <returns>the border (Shape open or closed) step with the left border resp. with the right border, else -1</returns>
		int GetBorderStep(IRowData row, int needle, AttribSide side, bool isUp, bool considerLayer);

		/// <summary>
		/// Get lower border from row
		/// </summary>
		/// <param name="row">row</param>
		/// <param name="borderPos">the current border position</param>
		/// <param name="side">shape side</param>
		IRowData GetLowerBorder(IRowData row, int borderPos, AttribSide side);

		/// <summary>
		/// Returns the last InsideFormPosition, meaning last inside the shape
		/// </summary>
		/// <param name="needleActionIds">the needle action ids</param>
		/// <param name="formPieces">formPieces for IsShapeMiddleOpen.</param>
		/// <param name="nx">the position to start.</param>
		/// <param name="isRightToLeft"> right to left -> left border position</param>
		/// <returns>Returns -1 if no position inside the shape</returns>
		int GetLastInsideFormPositionInDir(NeedleActionId[] needleActionIds, FormPieceSeparationFlags[] formPieces, int nx, bool isRightToLeft);

		/// <summary>
		/// Updates the FormPieceSeparationFlags.
		/// </summary>
		void UpdateArrays(IRowData row);
	}
}
