/*
 * Builds the YCA message for a technic preset that had to be ignored, carrying only back-reference
 * pins and a fixed development text. Like the yarn-carrier variant, it passes false rather than
 * true as the base constructor's third argument.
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
	/// This message is used if the preset assings a yarn carrier to a track and if it has to be ignored
	/// </summary>
	public sealed class YCA_TechnicPresetHadToBeIgnoredMessage : EvidenceMessage
		{
		/// <summary>
		/// The single position becomes one pin tuple with a null ControlDataKind.
		/// </summary>
		public YCA_TechnicPresetHadToBeIgnoredMessage(Position<uint> pinPosition) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TechnicPresetHadToBeIgnored, false)
			{
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "The Existing Technic Preset had to be ignored.";
			}
		
		public YCA_TechnicPresetHadToBeIgnoredMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TechnicPresetHadToBeIgnored, false)
			{
			// When no sequence is given, the list is cleared, so the message holds no pins.
			if (pinPositions is not null)
				{
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
				}
			else
				{
				BackReferencePins.PinPositions.Clear();
				}

			DevelopmentMessage = "The Existing Technic Preset had to be ignored.";
			}
		}
	}
