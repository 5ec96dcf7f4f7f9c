/*
 * Holds the autarc position range read from the machine JSON; having no user data, it ignores
 * Process, writes nothing on Save and accepts any node on Load.
 */
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Machine
{
    class McAttribValueRanges : IMcAttribValueRanges
    {
        readonly DalranixMcData dalranixData = new DalranixMcData();

        public McAttribValueRanges()
        {

        }

        public McAttribValueRanges(JsonMcDbReader jsonMcDb)
        {
            JsonValueRanges jsonValueRanges = jsonMcDb.Stollmachine.ValueRanges;

            // Without a ValueRanges section both positions stay 0.
            if (jsonValueRanges != null)
            {
                dalranixData.AutarcLowestPosition = jsonValueRanges.AutarcLowestPosition;
                dalranixData.AutarcHighestPosition = jsonValueRanges.AutarcHighestPosition;
            }
        }

        public double AutarcLowestPosition => dalranixData.AutarcLowestPosition;

        public double AutarcHighestPosition => dalranixData.AutarcHighestPosition;

        public void CopyTo(IMcAttribValueRanges destination)
        {
            if (destination == null)
                return;

            // Throws InvalidCastException for any other IMcAttribValueRanges implementation; both
            // positions of the target are overwritten.
            McAttribValueRanges target = (McAttribValueRanges)destination;
            dalranixData.CopyTo(target.dalranixData);
        }

        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
        }

        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // Returning null means no node is written for this part.
            return null;
        }

        public bool Load(YElement node)
        {
            // Reports success without reading the node, so any content is accepted without a
            // warning.
            return true;
        }

        class DalranixMcData
        {
            public double AutarcLowestPosition { get; set; }
            public double AutarcHighestPosition { get; set; }

            public void CopyTo(DalranixMcData target)
            {
                target.AutarcLowestPosition = this.AutarcLowestPosition;
                target.AutarcHighestPosition = this.AutarcHighestPosition;
            }
        }
    }
}
