/*
 * Holds an optional start element key-or-id, a list of start tube kinds, and a minimal waist
 * height that starts at 1.
 */
namespace Phx.Components.Business
{
    using System.Collections.Generic;
    using Phx.Components.Data.PatternData;
	
    public class KwStartType
    {
        public UnionKeKeyOrId? StartElementKeyOrId;
        public List<KwStartTubeKind> StartTubeKindList;

        public ushort MinimalWaistHeight = 1;
    }
}
