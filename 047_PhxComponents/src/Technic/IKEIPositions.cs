/*
 * Pairs a from and to position with a span length; IKEIStruct keeps lists of them.
 */
using System.Runtime.InteropServices;
using Phx.Components.Data;

namespace Phx.Components.Technic
{
	[Guid("3C6D20C0-1131-4EA8-80CC-FA5143392C0F")]
    public interface IKEIPositions
    {
        Position<int> XYFrom { get; set; }
        Position<int> XYTo { get; set; }
        int SpanLength { get; set; }
    }
}
