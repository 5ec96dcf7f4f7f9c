/*
 * Contract that takes recolor slim state data, runs on it with a boolean result, and exposes the
 * evidence messages it gathers.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Technic
{
	[Guid("C6E6AB54-E7A4-4F42-8E3D-5CCE09E0D376")]
	public interface IApplyTechnicPreset
	{
		void SetStateData(IRecolorSlimStateData stateData);

		bool Run(bool withoutTransaction = false);
		IEnumerable<EvidenceMessage> GetMessages();

	}
}
