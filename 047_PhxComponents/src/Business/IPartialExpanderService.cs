using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
	/// <summary>
	/// Handles partial expansion from design to expanded state.
	/// </summary>
	[Guid("607871AD-5DFE-4CF2-B10A-0E1EB338063E")]
	public interface IPartialExpanderService : IDisposable
	{
		/// <summary>
		/// Starts the service with an range given by selection.
		/// </summary>
		/// <param name="designState">
		/// The design state is the base of all operations.
		/// </param>
		/// <returns>
		/// Service is started when true is returned.
		/// </returns>
		Task<bool> StartServiceBySelection([NotNull] IDesignStateData designState);

		/// <summary>
		/// Starts the service with an range given by first and last row Id.
		/// </summary>
		/// <param name="designState">
		/// The design state is the base of all operations.
		/// </param>
		/// <param name="firstRowID"></param>
		/// <param name="lastRowID"></param>
		/// <returns>
		/// Service is started when true is returned.
		/// </returns>
		Task<bool> StartServiceByRange([NotNull] IDesignStateData designState, uint firstRowID, uint lastRowID);

		/// <summary>
		/// Gets really expanded data.
		/// </summary>
		IExpandedStateData ExpandedState { get; }
    }
}
