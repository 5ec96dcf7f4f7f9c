using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
	/// <summary>
	/// Interface used, when a border should be added to *.NMC files for Plating.
	/// </summary>
	[Guid("5AB7188D-9007-45E1-84F5-23D9DF751A80")]
	public interface IPlatingBorderDesign 
	{
		/// <summary>
		/// true when the direction of the design is set and might be changed in StartExpand.
		/// </summary>
		bool DoSetCarriageDirection { get; set; }

		/// <summary>
		/// Carriage direction for starting the plating design. 
		/// </summary>
		CarriageDirection StartCarriageDirection { get; set; }

	    /// <summary>
		/// DesignState, that should be used as base of the plating border generation.
		/// </summary>
		IDesignStateData StateData { get; set; }

		/// <summary>
		/// Steppingwidth in needles for the left side of the design. 
		/// </summary>
		int StepWidthLeft { get; set; }

		/// <summary>
		/// Steppingwidth in needles for the right side of the design. 
		/// </summary>
		int StepWidthRight { get; set; }

		/// <summary>
		/// Indicates, that only the selection of DesignState should be taken.
		/// </summary>
		bool UseSelection { get; set; }

		/// <summary>
		/// Performs the operation.
		/// </summary>
		/// <returns></returns>
		bool Process();

	}
}
