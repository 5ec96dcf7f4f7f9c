/*
 * Declares RefreshCaSubColors, which takes a source design state and the IColorArrangementData to
 * act on.
 */
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    [Guid("A51C7B20-1AEA-44C2-9B3A-B6E2B70FF807")]
    public interface IUpdateColorArrangements
    {
        void RefreshCaSubColors(IDesignStateData sourceDesignStateData, IColorArrangementData colorArrangementData);
    }
}
