/*
 * Produces the YCA_TechnicPresetExistsIfSintralFdfsAreIgnored evidence message. Its fixed
 * development text says the track assignment does not exist because yarn carriers are fixed by a
 * sintral function, and it points at the affected pins without attaching any parameters.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
	{
	public sealed class YCA_TechnicPresetExistsIfSintralFdfsAreIgnoredMessage : EvidenceMessage
		{
		/// <summary>
		/// In the one-pin form, Kind is stored as null.
		/// </summary>
		public YCA_TechnicPresetExistsIfSintralFdfsAreIgnoredMessage(Position<uint> pinPosition) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TechnicPresetExistsIfSintralFdfsAreIgnored, true)
			{
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "The Track assignment does not exist because yarn carries are fixed by a sintral function.";
			}

		public YCA_TechnicPresetExistsIfSintralFdfsAreIgnoredMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TechnicPresetExistsIfSintralFdfsAreIgnored, true)
			{
			// Null input empties BackReferencePins.PinPositions; non-null input appends each tuple
			// in enumeration order.
			if (pinPositions is not null)
				{
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
				}
			else
				{
				BackReferencePins.PinPositions.Clear();
				}

			DevelopmentMessage = "The Track assignment does not exist because yarn carries are fixed by a sintral function.";
			}
		}
	}
