/*
 * Holds a row index, a Key16 color index and the row's data together.
 */
namespace Phx.Components.Data.PatternData.State
{
    public class JacquardRowInfo
    {
        public int index;
        public Key16 colorIndex;
        public IRowData row;
    }
}
