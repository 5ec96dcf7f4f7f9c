/*
 * Builds the YCA message for an existing yarn carrier assignment that had to be ignored. It
 * carries no parameters, only back-reference pins and a fixed development text, and passes false
 * rather than true as the base constructor's third argument.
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
	public sealed class YCA_ExistingYarnCarrierAssignmentHadToBeIgnoredMessage : EvidenceMessage
		{
		/// <summary>
		/// The pin's X and Y go into a tuple whose ControlDataKind is null.
		/// </summary>
		public YCA_ExistingYarnCarrierAssignmentHadToBeIgnoredMessage(Position<uint> pinPosition) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_ExistingYarnCarrierAssignmentHadToBeIgnored, false)
			{
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "The Existing Yarn Carrier Assigment had to be ignored.";
			}
		
		public YCA_ExistingYarnCarrierAssignmentHadToBeIgnoredMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_ExistingYarnCarrierAssignmentHadToBeIgnored, false)
			{
			// Tuples from the sequence are appended unchanged, so their X may be null and their
			// Kind is kept; a null sequence clears the pin list instead of throwing.
			if (pinPositions is not null)
				{
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
				}
			else
				{
				BackReferencePins.PinPositions.Clear();
				}

			DevelopmentMessage = "The Existing Yarn Carrier Assigment had to be ignored.";
			}
		}
	}
