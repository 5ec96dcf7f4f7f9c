/*
 * Declares a write of a carriage direction, given a selected system number and a starting
 * CarriageDirection.
 */
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    [Guid("FEC6743A-EF55-4CBA-895D-2C4E845E1CA8")]
    public interface ISystemDirectionBasedCarriageDirection
    {
        void WriteCarriageDirection(int selectedSystemNumber, CarriageDirection startDirection);
    }
}
