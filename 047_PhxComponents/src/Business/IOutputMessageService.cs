using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.PatternEngine.Checking;

namespace Phx.Components.Business
{
	/// <summary>
	/// Used to manage OuputMessages
	/// </summary>
	[Singleton]
	[Guid("49A0D9A4-A874-4B87-9129-627E9DF92303")]
	public interface IOutputMessageService
	{
		/// <summary>
		/// Read-only view of the messages; use AddOutputMessage and ClearMessages to change them.
		/// </summary>
		IReadOnlyCollection<EvidenceMessageOutput> EvidenceMessageOutputs { get; }

		/// <summary>
		/// Adding a message is expected to raise OutputMessagesChanged.
		/// </summary>
		void AddOutputMessage(EvidenceMessageOutput message);
		void ClearMessages();

		/// <summary>
		/// Event to trigger when Ouput messages changed.
		/// </summary>
		event EventHandler OutputMessagesChanged;
	}
}
