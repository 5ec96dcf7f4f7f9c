using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Infrastructure;

namespace Phx.Components.PatternEngine.Checking.DebugChecking
{
	/// <summary>
	/// Diese Meldung gibt es nur in Entwicklerversionen der SW (# define DEVELOPERVERSION) für Testzwecke. Sie kann aufgemacht werden, wenn man einen halbkompilierten Zustand hat, den man aber noch laden will.
	/// </summary>
	public sealed class DBG_FormFlagsCheckMessage : EvidenceMessage
	{
		/// <summary>
		/// The pin position is stored as a back reference, so the message can lead back to that
		/// spot in the pattern.
		/// </summary>
		public DBG_FormFlagsCheckMessage(string processUnit, string description, Position<uint> pinPosition)
			: base(EvidenceMessageKind.DBG, DebugMessageKind.DBG_FormFlagsCheck)
		{
			AddParameter("ProcessUnit", processUnit);
			AddParameter("Description", description);
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			// The raw description is also kept as the developer text, next to the named
			// parameters.
			DevelopmentMessage = description;
		}
	}

	public sealed class DBG_SrcRowSrcNeedleCheckMessage : EvidenceMessage
	{
		/// <summary>
		/// pinPositions and queries are each enumerated once and must not be null. Each pin and
		/// each query is added as a back reference.
		/// </summary>
		public DBG_SrcRowSrcNeedleCheckMessage(string processUnit, string description, IEnumerable<Position<uint>> pinPositions,
					IEnumerable<string> queries)
			: base(EvidenceMessageKind.DBG, DebugMessageKind.DBG_SrcRowSrcNeedleCheck)
		{
			AddParameter("ProcessUnit", processUnit);
			AddParameter("Description", description);
			foreach (var pinPosition in pinPositions)
			{
				BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			}

			foreach (var query in queries)
			{
				BackReferenceStateSelections.SelectionQueries.Add(query);
			}

			DevelopmentMessage = description;
		}
	}
}
