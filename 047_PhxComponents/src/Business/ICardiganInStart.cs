/*
 * Declares updates to the start of a knitting state for cardigan or for Mts, from the state data
 * and the top row of the start.
 */
namespace Phx.Components.Business
{
    using System;
    using System.Runtime.InteropServices;

    using Phx.Components.Data.PatternData.State;

    [Guid("76E222C4-F235-4214-95F4-A134AD03491A")]
    public interface ICardiganInStart
    {
        void UpdateStartForCardigan(IStateDataBase stateData, IRowData topRowOfStart);
        /// <summary>
        /// This overload also takes the first row that follows the start.
        /// </summary>
        void UpdateStartForCardigan(IStateDataBase stateData, IRowData topRowOfStart, IRowData firstRowAfterStart);
        void UpdateStartForMts(IStateDataBase stateData, IRowData topRowOfStart);
    }
}
