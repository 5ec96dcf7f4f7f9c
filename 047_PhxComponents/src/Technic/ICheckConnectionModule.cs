/*
 * Contract over regionized module data supplied through SetModuleData, offering Check,
 * DisplayAllVariants and GetMessages, which yields evidence messages.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;

namespace Phx.Components.Technic
{
	[Guid("5D77EF13-31CB-4C6F-B901-88BB5FA01287")]
	public interface ICheckConnectionModule
	{
		void SetModuleData(IRegionizedModuleData modData);
		void Check();
		void DisplayAllVariants();
		IEnumerable<EvidenceMessage> GetMessages();
	}
}
