/*
 * Builds the YCA evidence message for a calculation that needed too many areas, and attaches the
 * pin positions it refers back to. The required area count is kept twice: once as a string message
 * parameter and once in the NumAreasNecessary property. The two constructors differ only in how
 * the pins arrive, either as one position or as a sequence of pin tuples.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
	{
	/// <summary>
	///  This message can be used to indicate that the track analysis is not valid
	/// </summary>
	public sealed class YCA_CalculationFailedToManyAreasMessage : EvidenceMessage
		{
		/// <summary>
		/// The single position keeps only its X and Y and is stored with a null ControlDataKind.
		/// </summary>
		public YCA_CalculationFailedToManyAreasMessage(int NumAreasNecessary, Position<uint> pinPosition) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_CalculationFailedToManyAreas, true)
			{
			AddParameter(nameof(NumAreasNecessary), NumAreasNecessary.ToString());
			this.NumAreasNecessary = NumAreasNecessary;
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "To many Areas necessary. Number of Areas: {0}";
			}

		public YCA_CalculationFailedToManyAreasMessage(int NumAreasNecessary, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_CalculationFailedToManyAreas, true)
			{
			AddParameter(nameof(NumAreasNecessary), NumAreasNecessary.ToString());
			this.NumAreasNecessary = NumAreasNecessary;
			// A null sequence does not throw; the pin list is cleared instead, so the message ends
			// up with no back-reference pins.
			if (pinPositions is not null)
				{
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
				}
			else
				{
				BackReferencePins.PinPositions.Clear();
				}

			DevelopmentMessage = "To many Areas necessary. Number of Areas: {0}";
			}

		public int NumAreasNecessary { get; private set; }
		}
	}
