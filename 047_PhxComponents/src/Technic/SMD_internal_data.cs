/*
 * Plain data holders for fair isle doubling: per layer, the mark, insert-after and stepping rows,
 * the layer, and left and right border positions, with FairIsleDoublingRowInfo pairing layers L0
 * and L1.
 */
using System.Collections.Concurrent;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{  
    /// <summary>
    /// The state of a fair isle doubling row.
    /// </summary>
    public class FairIsleDoublingLayerRowInfo
    {
        public IRowData markRow;
        public IRowData insertAfterRow;
        public IRowData steppingRow;
        public KwLayer kwLayer;
        public int borderPosLeft;
        public int borderPosRight;

    }

    public class FairIsleDoublingRowInfo
    {
        public FairIsleDoublingLayerRowInfo layerFairIsleDoublingInfoL0;
        public FairIsleDoublingLayerRowInfo layerFairIsleDoublingInfoL1;
    }  


}
