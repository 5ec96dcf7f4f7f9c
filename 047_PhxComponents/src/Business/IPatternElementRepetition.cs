/*
 * Declares the expansion service for repetitions. Init takes either a pattern element or a module
 * with a design flag. The service then reports the repetition type, step size, last factor,
 * drawing size and messages. It builds repeated elements or modules for either an expansion size
 * or a repetition factor.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;

namespace Phx.Components.Business
{
	/// <summary>
	/// Interface to the services that are used for expansion of a module-service.
	/// </summary>
	[Guid("96FD21CD-5FA8-40D7-994F-24EFDD46ADDC")]
	public interface IPatternElementRepetition
	{
		bool HasValidRepetitions { get; }
		Dimension<int> IncreasingStepSize { get; }
		Dimension<int> LastRepetitionFactor { get; }
		IEnumerable<EvidenceMessage> Messages { get; }
		Size RepetitionElementDrawingSize { get; }
		RepetitionType RepetitionType { get; }
		IModuleData SourceModule { get; }
		IPatternElementData SourcePatternElement { get; }

		IModuleData GetKnittingElementWithRepetitions(Dimension<int> expansion);
		IModuleData GetKnittingElementWithRepetitions(Position<int> repetitionFactor);
		/// <summary>
		/// Takes no argument, unlike the other pattern-element builders.
		/// </summary>
		IPatternElementData GetLastPatternElementWithRepetitions();
		IPatternElementData GetPatternElementWithRepetitions(Dimension<int> expansion);
		/// <summary>
		/// Converts a Dimension expansion into the Position factor that the factor-based overloads
		/// accept.
		/// </summary>
		Position<int> GetRepetitionFromExpansion(Dimension<int> expansion);
		IPatternElementData GetPatternElementWithRepetitions(Position<int> repetitionFactor);
		void Init(IPatternElementData data);
		void Init(IModuleData data, bool isDesign);
		void Reset();
		void WriteTimeTraces();
	}
}
