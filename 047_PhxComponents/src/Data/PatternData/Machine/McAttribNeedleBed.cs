/*
 * Carries a machine's needle bed description, copied field by field from a JSON machine database
 * reader into a DalranixMcData holder and exposed through read-only properties. There is no user
 * selection here, so there are no setters, no transaction tasks and no change event. CopyTo
 * overwrites every field of another McAttribNeedleBed. Load accepts any node and Save returns
 * null, so no needle bed values are persisted.
 */
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Machine
{
    internal class McAttribNeedleBed : IMcAttribNeedleBed, IDataContract
    {              
        #region Fields
        
        private readonly DalranixMcData _dalranixData = new();
        #endregion
        #region ctors

        /// <summary>
        /// Leaves every value at its default of 0 or false; real values arrive only through CopyTo.
        /// </summary>
        public McAttribNeedleBed()
        {
            
        }

        /// <summary>
        /// Reads only the NeedleBed section and stores each value unchanged. ABSeparated becomes
        /// IsAdditionalBedDivisible, SysMiddleRackingID becomes SysMiddleRackingType, and
        /// RRTransferRacking becomes HasRRTransferRacking.
        /// </summary>
        public McAttribNeedleBed(JsonMcDbReader jsonMcDb)
        {
            var needleBed = jsonMcDb.Stollmachine.NeedleBed;
            
            _dalranixData.Count = needleBed.NBCount;
            _dalranixData.Width = needleBed.NBWidth;
            _dalranixData.IsAdditionalBedDivisible = needleBed.ABSeparated;
            _dalranixData.IsHoldingDownSinkerAvailable = needleBed.HoldingDownSinkerAvailable;
            _dalranixData.IsHoldingDownSinkerToControl = needleBed.HoldingDownSinkerToControl;
            _dalranixData.IsHoldingDownSinkerToControlWithVector = needleBed.HoldingDownSinkerToControlWithVector;
            _dalranixData.PscType = needleBed.PscType;
            _dalranixData.MaxRackFront = needleBed.MaxRackingFront;
            _dalranixData.MaxRackRear = needleBed.MaxRackingRear;
            _dalranixData.MaxRackAdditionalBedFront = needleBed.MaxRackingAddFront;
            _dalranixData.MaxRackAdditionalBedRear = needleBed.MaxRackingAddRear;
            _dalranixData.SysMiddleRackingType = needleBed.SysMiddleRackingID;
            _dalranixData.SysMiddleRackingMinDistance = needleBed.SysMiddleRackingMinDistance;
            _dalranixData.HasRRTransferRacking = needleBed.RRTransferRacking;

        }
        #endregion

        /// <summary>
        /// Each property reads straight from _dalranixData, so values change only when CopyTo
        /// overwrites them.
        /// </summary>
        public int Count => _dalranixData.Count;
        public double Width => _dalranixData.Width;
        public bool IsAdditionalBedDivisible => _dalranixData.IsAdditionalBedDivisible;
        public bool IsHoldingDownSinkerAvailable => _dalranixData.IsHoldingDownSinkerAvailable;
        public bool IsHoldingDownSinkerToControl => _dalranixData.IsHoldingDownSinkerToControl;
        public bool IsHoldingDownSinkerToControlWithVector => _dalranixData.IsHoldingDownSinkerToControlWithVector;
        public int PscType => _dalranixData.PscType;
        public double MaxRackFront => _dalranixData.MaxRackFront;
        public double MaxRackRear => _dalranixData.MaxRackRear;
        public double MaxRackAdditionalBedFront => _dalranixData.MaxRackAdditionalBedFront;
        public double MaxRackAdditionalBedRear => _dalranixData.MaxRackAdditionalBedRear;
        public int SysMiddleRackingType => _dalranixData.SysMiddleRackingType;
        public double SysMiddleRackingMinDistance => _dalranixData.SysMiddleRackingMinDistance;
        public bool HasRRTransferRacking => _dalranixData.HasRRTransferRacking;
        public bool IsValid => _dalranixData != null;

        /// <summary>
        /// A null destination is ignored, and any type other than McAttribNeedleBed makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public void CopyTo(IMcAttribNeedleBed destination)
        {
            if (destination == null) return;
            var destinationObj = (McAttribNeedleBed)destination;
            
            this._dalranixData.CopyTo(destinationObj._dalranixData);
        }
        #region Serialization

        /// <summary>
        /// Holds all fourteen needle bed values so that CopyTo can move them in one call. It has no
        /// lists, so copying overwrites the target instead of adding to it.
        /// </summary>
        internal class DalranixMcData
        {
            public int Count;
            public double Width;
            public bool IsAdditionalBedDivisible;
            public bool IsHoldingDownSinkerAvailable;
            public bool IsHoldingDownSinkerToControl;
            public bool IsHoldingDownSinkerToControlWithVector;
            public int PscType;
            public double MaxRackFront;
            public double MaxRackRear;
            public double MaxRackAdditionalBedFront;
            public double MaxRackAdditionalBedRear;
            public int SysMiddleRackingType;
            public double SysMiddleRackingMinDistance;
            public bool HasRRTransferRacking;

            public void CopyTo(DalranixMcData target)
            {
                target.Count = Count;
                target.Width = Width;
                target.IsAdditionalBedDivisible = IsAdditionalBedDivisible;
                target.IsHoldingDownSinkerAvailable = IsHoldingDownSinkerAvailable;
                target.IsHoldingDownSinkerToControl = IsHoldingDownSinkerToControl;
                target.IsHoldingDownSinkerToControlWithVector = IsHoldingDownSinkerToControlWithVector;
                target.PscType = PscType;
                target.MaxRackFront = MaxRackFront;
                target.MaxRackRear = MaxRackRear;
                target.MaxRackAdditionalBedFront = MaxRackAdditionalBedFront;
                target.MaxRackAdditionalBedRear = MaxRackAdditionalBedRear;
                target.SysMiddleRackingType = SysMiddleRackingType;
                target.SysMiddleRackingMinDistance = SysMiddleRackingMinDistance;
                target.HasRRTransferRacking = HasRRTransferRacking;
            }
        }
        #endregion    
        
        #region Save
        /// <summary>
        /// Ignores the node and reports success, so loading never changes needle bed values.
        /// </summary>
        public bool Load(YElement node)
        {
            return true;
        }
        /// <summary>
        /// Returns null whatever the schema holds, so no node is written for the needle bed.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            return null;
        }

        #endregion
    }
}
