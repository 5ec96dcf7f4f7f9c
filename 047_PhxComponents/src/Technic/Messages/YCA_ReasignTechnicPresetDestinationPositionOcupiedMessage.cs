/*
 * Reports, as a YCA message, that a technic preset could not be applied for one technic colour
 * because its destination position is occupied. The colour name is kept both as a named message
 * parameter and in the techColorName property, and the constructors differ only in how the pins
 * are supplied.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
	{
	public sealed class YCA_ReasignTechnicPresetDestinationPositionOcupiedMessage : EvidenceMessage
		{
		public YCA_ReasignTechnicPresetDestinationPositionOcupiedMessage(string techColorName, Position<uint> pinPosition) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_ReasignTechnicPresetDestinationPositionOcupied, true)
			{
			// A null techColorName throws NullReferenceException here, before any pin is recorded.
			AddParameter(nameof(techColorName), techColorName.ToString());
			this.techColorName = techColorName;

			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Anwenden der Technikvorbelegung für Technikfarbe {0} nicht möglich da die Zielposition belegt ist.";
			}

		public YCA_ReasignTechnicPresetDestinationPositionOcupiedMessage(string techColorName, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_ReasignTechnicPresetDestinationPositionOcupied, true)
			{
			AddParameter(nameof(techColorName), techColorName.ToString());
			this.techColorName = techColorName;

			// Null pinPositions clears the pin list; otherwise every tuple is appended with its X
			// and Kind as given.
			if (pinPositions is not null)
				{
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
				}
			else
				{
				BackReferencePins.PinPositions.Clear();
				}

			DevelopmentMessage = "Anwenden der Technikvorbelegung für Technikfarbe {0} nicht möglich da die Zielposition belegt ist.";
			}

		/// <summary>
		/// Only the constructors set this property, so it always matches the value passed to
		/// AddParameter.
		/// </summary>
		public string techColorName { get; private set; }
		}
	}
