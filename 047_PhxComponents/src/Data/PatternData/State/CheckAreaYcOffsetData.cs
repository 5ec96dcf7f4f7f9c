/*
 * Holds a check-area Yc offset kind with a needle offset count from 0 to 255; the constructor sets
 * both, and either can change later.
 */
namespace Phx.Components.Data.PatternData.State;

public struct CheckAreaYcOffsetData
    {
     
        public CheckAreaYcOffsetData(IControlDataEnums.CheckAreaYcOffsetKind value, byte offsetNeedles)
        {
            this.CheckAreaYcOffsetKind = value;
            this.OffsetNeedles = offsetNeedles;
        }
        public IControlDataEnums.CheckAreaYcOffsetKind CheckAreaYcOffsetKind { get; set; }
        public byte OffsetNeedles { get; set; }

    }
