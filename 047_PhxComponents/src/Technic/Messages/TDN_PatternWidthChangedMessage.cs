/*
 * Builds the TDN_PatternWidthChanged evidence message, carrying the WmfIndexes text both as a
 * named parameter and as a readable property. Each of the two constructors registers the parameter
 * first, then fills the back-reference pins, and only then sets the development text. The pins
 * come either from one Position or from any number of caller-supplied tuples.
 */
namespace Phx.Components.Technic.Messages
{
    using System;
    using System.Collections.Generic;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;
    using static System.FormattableString;

    public sealed class TDN_PatternWidthChangedMessage : EvidenceMessage
    {
        public TDN_PatternWidthChangedMessage(string WmfIndexes, Position<uint> pinPosition) 
            : base(EvidenceMessageKind.TDN, ProcessUnitTakeDownMessageKind.TDN_PatternWidthChanged, false)
        {
			// WmfIndexes must not be null, because calling ToString on it throws before anything
			// else is set.
			AddParameter("WmfIndexes", WmfIndexes.ToString());
			this.WmfIndexes = WmfIndexes;
			this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			this.DevelopmentMessage = "The pattern width changed. Check and correct the WMN values N min and N max! ({0})";
		}

        public TDN_PatternWidthChangedMessage(string WmfIndexes, IEnumerable<(uint? x, uint y, ControlDataKind? knitCarrierControlData)> pinPositions) 
            : base(EvidenceMessageKind.TDN, ProcessUnitTakeDownMessageKind.TDN_PatternWidthChanged, false)
        {
			AddParameter("WmfIndexes", WmfIndexes.ToString());
			this.WmfIndexes = WmfIndexes;
			// A null pin list empties the pin collection instead of adding to it, while an empty
			// list adds nothing.
			if (pinPositions != null)
			{
				pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
			}
			else
			{
	            this.BackReferencePins.PinPositions.Clear();
			}
			this.DevelopmentMessage = "The pattern width changed. Check and correct the WMN values N min and N max! ({0})";
		}

        public string WmfIndexes { get; private set; }
	}
}
