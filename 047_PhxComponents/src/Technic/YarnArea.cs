/*
 * Holds the data of one yarn area: its index, the carrier area it belongs to, its design color and
 * carrier keys, its first-row knitting direction and row, its equivalent area in another part, and
 * its spans. The defaults -1, Key16.Empty, Undefined and null mark fields that have not been set,
 * and ToString prints the indices and keys.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    internal class YarnArea
    {
        internal int YaIndex = -1;
        internal int YcAreaIndex = -1;
        internal Key16 DesignColorKey = Key16.Empty;
        internal Key16 ycKey = Key16.Empty;
        internal KnittingDirection knittingDirectionInFirstRow = KnittingDirection.Undefined;
        internal int firstRowOfYarnAreaInRecolorSlimState = -1;
        internal YarnArea EquivalentYarnAreaInOtherPart = null;

        internal LinkedYarnSegmentSpan[] Spans = null;
        internal YarnArea(int yaIndex)
        {
            this.YaIndex = yaIndex;
        }
        public override string ToString()
        {
            return "YA " + YaIndex.ToString() + " YcArea:" + YcAreaIndex.ToString() + " DC:" + DesignColorKey.Key.ToString() + " YC:" + ycKey.Key.ToString() ;
        }
    }
}
