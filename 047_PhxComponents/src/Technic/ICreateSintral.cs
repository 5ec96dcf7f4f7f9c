/*
 * Singleton-marked contract that generates from a technic state with a boolean result, and builds
 * a setup XML document from a pattern collection and setup elements.
 */
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.State;
using System;
using System.Xml.Linq;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Business.Importers;

namespace Phx.Components.Technic
{
	[SingletonAttribute()]
	[Guid("C3E3ABDE-18A0-4236-8013-10ADEC5A9DF3")]
	public interface ICreateSintral
	{
		bool Generate(ITechnicStateData state,  bool isAutoTestActive = false);
		XDocument GenerateSetup(IPatternCollection patternCollection, Setup2Element[] elements);
	}
}
