/*
 * Builds an RSF evidence message saying that a line holds more than one left-right separation
 * symbol. It keeps the line number both as the "Line" text parameter and as a property, along with
 * the pin positions the message points back to, given either as one position or as a sequence of
 * tuples.
 */
using System.Collections.Generic;
using Phx.Extensions;
using Phx.Components.Infrastructure;

namespace Phx.Components.Business.Messages
{
	/// <summary>
	/// This function expects to find one and only one "left-right separation".
	/// </summary>
	public sealed class RSF_LRSeparationMessage : EvidenceMessage
	{
		public RSF_LRSeparationMessage(ushort Line, Phx.Components.Data.Position<uint> pinPosition) :
			base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_LRSeparation, true)
		{
			AddParameter("Line", Line.ToString());
			this.Line = Line;
			// The single position is stored with its X and Y and no control-data kind.
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Line {0}: More than one left-right separation symbol found";
		}
		
		public RSF_LRSeparationMessage(ushort Line, IEnumerable<(uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?)> pinPositions) :
			base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_LRSeparation, true)
		{
			AddParameter("Line", Line.ToString());
			this.Line = Line;
			// A null sequence clears the pin list instead of throwing.
			if (pinPositions != null)
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			else
				BackReferencePins.PinPositions.Clear();
			DevelopmentMessage = "Line {0}: More than one left-right separation symbol found";
		}


		public ushort Line { get; private set; }
	}
}
