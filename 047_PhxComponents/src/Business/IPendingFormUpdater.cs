using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.Business
{
	/// <summary>
	/// Updates pending form data of pattern data.
	/// </summary>
	[Guid("88FB2444-B430-4546-A421-9075E7F256F2")]
	public interface IPendingFormUpdater 
	{
		/// <summary>
		/// Performs update with one state only. The state is prepared by single pattern data.
		/// </summary>
		/// <param name="state"></param>
		/// <param name="useOverlay"></param>
		/// <param name="useForms"></param>
		/// <returns></returns>
		[NotNull]
		IStateDataBase DoUpdate([NotNull]ISinglePatternStateDataBase state, bool useOverlay, bool useForms);

		/// <summary>
		/// Performs update with one state only, the state is not prepared for update by pattern data.
		/// </summary>
		/// <param name="state"></param>
		/// <param name="pattern"></param>
		/// <param name="useOverlay"></param>
		/// <param name="useForms"></param>
		/// <returns></returns>
		[NotNull]
		IStateDataBase DoUpdate([NotNull]IPatternElementStateData state, [NotNull]ISinglePatternData pattern, bool useOverlay = true, bool useForms = true);


		/// <summary>
		/// Error messages of last update call.
		/// </summary>
		[NotNull]
		IReadOnlyList<EvidenceMessage> Errors { get; }
	}
}
