/*
 * Builds an RSF evidence message saying that a line's key was not found in the NP table. It stores
 * the line number both as the "Line" text parameter and as a property, plus the pin positions the
 * message points back to.
 */
using System.Collections.Generic;
using Phx.Extensions;
using Phx.Components.Infrastructure;

namespace Phx.Components.Business.Messages
{
	public sealed class RSF_NPKeyNotFoundMessage : EvidenceMessage
	{
		public RSF_NPKeyNotFoundMessage(ushort Line, Phx.Components.Data.Position<uint> pinPosition) :
			base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_NPKeyNotFound, true)
		{
			AddParameter("Line", Line.ToString());
			this.Line = Line;
			// X and Y are copied in, and the third tuple slot is left null.
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Line {0}: Key not found in NP table";
		}
		
		public RSF_NPKeyNotFoundMessage(ushort Line, IEnumerable<(uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?)> pinPositions) :
			base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_NPKeyNotFound, true)
		{
			AddParameter("Line", Line.ToString());
			this.Line = Line;
			// Each tuple is added in order; a null sequence empties the pin list instead.
			if (pinPositions != null)
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			else
				BackReferencePins.PinPositions.Clear();
			DevelopmentMessage = "Line {0}: Key not found in NP table";
		}


		public ushort Line { get; private set; }
	}
}
