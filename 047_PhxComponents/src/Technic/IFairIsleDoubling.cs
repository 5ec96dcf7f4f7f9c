/*
 * Holds a state with its fair isle doubling row infos; Start returns a boolean, and errors and
 * inserted rows are exposed through get-only properties.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.Technic
{
	[Guid("D68A7D89-5B31-4891-8AC6-AB14FA372226")]
	public interface IFairIsleDoubling
	{

		IStateDataBase State { get; set; }

		List<FairIsleDoublingRowInfo> FairIsleDoublingRowsInState { get; set; }

		List<EvidenceMessage> FairIsleDoublingErrorList { get; }

		/// <summary>
		/// Being a HashSet, this collection holds each equal row only once.
		/// </summary>
		HashSet<IRowData> AllInsertedRows { get; }

		bool Start();
	}

}
