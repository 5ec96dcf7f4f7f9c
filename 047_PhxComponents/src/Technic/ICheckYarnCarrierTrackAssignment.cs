/*
 * Takes a single pattern through SetStateData; Run returns a boolean outcome and GetMessages
 * yields evidence messages.
 */
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Technic
{
	[Guid("5AC2D57C-A41F-41C9-9610-477F732DDC2D")]
	public interface ICheckYarnCarrierTrackAssignment
	{
		void SetStateData(ISinglePatternData pattern);
		bool Run();
		IEnumerable<EvidenceMessage> GetMessages();
	}
}
