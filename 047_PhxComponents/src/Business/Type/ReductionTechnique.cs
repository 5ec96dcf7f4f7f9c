/*
 * Lists three reduction techniques with fixed values, each carrying readable text in a Description
 * attribute.
 */
using System.ComponentModel;

namespace Phx.Components.Business.Type;

public enum ReductionTechnique
{
	[Description("Standard Reduction")]
	StandardReduction = 0,
	[Description("Dithered Reduction")]
	DitheredReduction = 1,
	[Description("Colored Areas Reduction")]
	ColoredAreasReduction = 2
}
