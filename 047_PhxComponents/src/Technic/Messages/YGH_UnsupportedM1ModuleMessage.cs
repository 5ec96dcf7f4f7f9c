/*
 * Builds the YGH_UnsupportedM1Module evidence message for a module identified by a Guid, kept as
 * the Substitude property and as parameter "Substitude". Its two constructors differ only in
 * whether the pins come from one Position or from a tuple list.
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

    public sealed class YGH_UnsupportedM1ModuleMessage : EvidenceMessage
    {
        public YGH_UnsupportedM1ModuleMessage(System.Guid Substitude, Position<uint> pinPosition) 
            : base(EvidenceMessageKind.YGH, ProcessUnitYGHomeMessageKind.YGH_UnsupportedM1Module, false)
        {
			// The Guid is converted with ToString(), giving the hyphenated 8-4-4-4-12 hex form.
			AddParameter("Substitude", Substitude.ToString());
			this.Substitude = Substitude;
			this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			this.DevelopmentMessage = "M1plus module {0} not supported";
		}

        public YGH_UnsupportedM1ModuleMessage(System.Guid Substitude, IEnumerable<(uint? x, uint y, ControlDataKind? knitCarrierControlData)> pinPositions) 
            : base(EvidenceMessageKind.YGH, ProcessUnitYGHomeMessageKind.YGH_UnsupportedM1Module, false)
        {
			AddParameter("Substitude", Substitude.ToString());
			this.Substitude = Substitude;
			// Null pin positions clear the collection instead of throwing.
			if (pinPositions != null)
			{
				pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
			}
			else
			{
	            this.BackReferencePins.PinPositions.Clear();
			}
			this.DevelopmentMessage = "M1plus module {0} not supported";
		}

        /// <summary>
        /// Assigned once per constructor and not changeable from outside.
        /// </summary>
        public System.Guid Substitude { get; private set; }
	}
}
