/*
 * Plain value holding a border position, a width change and a direction flag.
 */
using Phx.Components.Data;

namespace Phx.Components.Business
{
    public struct BorderDataExchangeRange
    {
        public Position<int> BorderPosition;
        public int ChangeWidth;
        public bool ToRight;
    }
}
