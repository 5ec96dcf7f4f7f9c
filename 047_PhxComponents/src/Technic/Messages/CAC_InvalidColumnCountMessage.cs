using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;


namespace Phx.Components.Technic.Messages
{
	/// <summary>Represents a message that the quantity of columns did not match with the machine specifications.</summary>
	public sealed class CAC_InvalidColumnCountMessage : EvidenceMessage
	{
		/// <summary>Constructs the instance for a message about invalid quantity of columns.</summary>
		/// <param name="pinPosition">The property <see cref="BackReferencePins" /> gets it's initial value from this parameter.</param>
		public CAC_InvalidColumnCountMessage(global::Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidColumnCount, true)
		{
			// The single pin has a non-null column and no data kind.
			BackReferencePins.PinPositions.Add((new uint?(pinPosition.X), pinPosition.Y, null));
			DevelopmentMessage = "Invalid quantity of columns!";
		}

		/// <summary>Constructs the instance for a message about the quantity of columns.</summary>
		/// <param name="pinPositions">The property <see cref="BackReferencePins" /> gets it's initial value from this parameter.</param>
		public CAC_InvalidColumnCountMessage(IEnumerable<(uint? x, uint y, Phx.Components.Data.PatternData.State.ControlDataKind? dataKind)>? pinPositions) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidColumnCount, true)
		{
			// A null sequence leaves the pin list empty, even if it already held entries. An empty
			// sequence adds nothing.
			if (pinPositions != null)
			{
				// Pins are added in the order the sequence yields them.
				pinPositions.ForEach(p => BackReferencePins.PinPositions.Add(p));
			}
			else
			{
				BackReferencePins.PinPositions.Clear();
			}
			DevelopmentMessage = "Invalid quantity of columns!";
		}
	}
}
