/*
 * Keeps finishing state data aligned when needles or rows are inserted or removed. As the method
 * names state, data is moved after an insert and before a removal.
 */
namespace Phx.Components.Business
{
    using System.Runtime.InteropServices;

    using Phx.Components.Data.PatternData.State;

    [Guid("D98F6DBD-11AB-4E43-9E60-105288D12FDC")]
    public interface IFinishingStateBusiness
    {
        void MoveNeedleDataInFinishingStateAfterInsertOfNeedles(IFinishingStateData finishingState, int insertNeedleIndex, int insertWidth);

        void MoveNeedleDataInFinishingStateBeforeRemovingNeedles(IFinishingStateData finishingState, int removeNeedleIndex, int width);

        /// <summary>
        /// isInsertAbove tells on which side of the insert index the new rows go.
        /// </summary>
        void MoveRowsInFinishingStateAfterInsertOfRows(IFinishingStateData finishingState, int insertRowIndex, int insertHeight, bool isInsertAbove);

        void MoveRowsInFinishingStateBeforeRemovingRows(IFinishingStateData finishingState, int removeRowIndex, int height);
    }
}
