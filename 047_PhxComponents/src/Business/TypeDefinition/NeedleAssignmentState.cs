/*
 * Three needle assignment states with fixed values, each labelled by a Description attribute.
 */
using System.ComponentModel;

namespace Phx.Components.Business.TypeDefinition;

public enum NeedleAssignmentState
{
	[Description("Normal")]
	Normal = 0,
	[Description("Transparent")]
	Transparent = 1,
	[Description("NoAction")]
	NoAction = 2
}
