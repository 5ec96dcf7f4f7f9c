/*
 * Builds the WYF_KeCheckFailed evidence message for a named module, with the name stored as
 * parameter "keName" and as the keName property. Unlike the TDN message and several of the YGH
 * messages here, both constructors pass true as the base's third argument.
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

    public sealed class WYF_KeCheckFailedMessage : EvidenceMessage
    {
        public WYF_KeCheckFailedMessage(string keName, Position<uint> pinPosition) 
            : base(EvidenceMessageKind.WYF, ProcessUnitWeftYarnFixationMessageKind.WYF_KeCheckFailed, true)
        {
			// A null keName makes ToString throw, so neither constructor can finish without a
			// name.
			AddParameter("keName", keName.ToString());
			this.keName = keName;
			this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			this.DevelopmentMessage = "The ke check of module {0} was not successfull";
		}

        public WYF_KeCheckFailedMessage(string keName, IEnumerable<(uint? x, uint y, ControlDataKind? knitCarrierControlData)> pinPositions) 
            : base(EvidenceMessageKind.WYF, ProcessUnitWeftYarnFixationMessageKind.WYF_KeCheckFailed, true)
        {
			AddParameter("keName", keName.ToString());
			this.keName = keName;
			// Null pin positions clear the collection; otherwise each tuple is appended as given,
			// including one with a null x.
			if (pinPositions != null)
			{
				pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
			}
			else
			{
	            this.BackReferencePins.PinPositions.Clear();
			}
			this.DevelopmentMessage = "The ke check of module {0} was not successfull";
		}

        public string keName { get; private set; }
	}
}
