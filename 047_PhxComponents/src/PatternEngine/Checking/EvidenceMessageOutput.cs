/*
 * Carries either a plain text message or a wrapped EvidenceMessage to event-aggregator
 * subscribers. When a wrapped message is present, its values override the stored text and error
 * flag.
 */
using Phx.Components.Infrastructure;

namespace Phx.Components.PatternEngine.Checking
{
	public sealed class EvidenceMessageOutput : IEventAggregatorMessage
	{
		bool isError;
		bool isWarning;
		string? messageText;

		public EvidenceMessageOutput(string messageText, bool isError = false)
		{
			this.MessageText = messageText;
			this.IsError = isError;
		}

		public EvidenceMessageOutput(EvidenceMessage evidenceMessage)
		{
			this.EvidenceMessage = evidenceMessage;
		}

		public bool IsError
		{
			// A wrapped message decides IsError, so the setter has no effect in that case.
			get => EvidenceMessage?.IsError ?? isError;
			set => isError = value;
		}

		public bool IsWarning { get => isWarning; set => isWarning = value; }

		public string MessageText
		{
			// With a wrapped message, a missing translation gives an empty string rather than the
			// stored text.
			get => EvidenceMessage == null ? messageText! : EvidenceMessage.TranslatedMessage ?? "";
			set => messageText = value;
		}

		public EvidenceMessage? EvidenceMessage { get; }
	}
}
