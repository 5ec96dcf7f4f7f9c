/*
 * Builds the YCA message signalling that the Z-order requirements of a track assignment were
 * ignored. It attaches the pins concerned and a fixed German development text, and passes false as
 * the base constructor's third argument.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using System.Collections;
using System.Collections.Generic;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
	{
	public sealed class YCA_TrackAssignmentZOrderRequirementsIgnoredMessage : EvidenceMessage
		{
		public YCA_TrackAssignmentZOrderRequirementsIgnoredMessage(Position<uint> pinPosition) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentZOrderRequirementsIgnored, false)
			{
			// A pin built from a plain position has a null Kind.
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Die Anforderungen für die sichere Fadeneinlage mussten ignoriert werden";
			}
		
		public YCA_TrackAssignmentZOrderRequirementsIgnoredMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentZOrderRequirementsIgnored, false)
			{
			// A null sequence clears the inherited pin list; otherwise tuples are appended in
			// enumeration order, with no filtering and no removal of duplicates.
			if(pinPositions is not null)
				{
				pinPositions.ForEach( a => BackReferencePins.PinPositions.Add(a));
				}
			else
				{
				BackReferencePins.PinPositions.Clear();
				}

			DevelopmentMessage = "Die Anforderungen für die sichere Fadeneinlage mussten ignoriert werden";
			}
		}
	}
