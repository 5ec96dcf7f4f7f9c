/*
 * Creates the YCA_FoundInvalidColor evidence message, which records where the offending pins lie
 * and attaches no message parameters.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
	{
	public sealed class YCA_FoundInvalidColorMessage : EvidenceMessage
		{
		public YCA_FoundInvalidColorMessage(Position<uint> pinPosition) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_FoundInvalidColor, true)
			{
			// Only X and Y of the position are used, and Kind is stored as null.
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Eine Garnfarbe oder eine Magazinfarbe ist im Muster vorhanden";
			}

		/// <summary>
		/// Each supplied tuple is appended as given, and passing null empties the pin list rather
		/// than leaving it untouched.
		/// </summary>
		public YCA_FoundInvalidColorMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_FoundInvalidColor, true)
			{
			if (pinPositions is not null)
				{
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
				}
			else
				{
				BackReferencePins.PinPositions.Clear();
				}

			DevelopmentMessage = "Eine Garnfarbe oder eine Magazinfarbe ist im Muster vorhanden";
			}
		}
	}
