/*
 * Byte-sized optimization kind. Value 1 has no member, so the two area splits are 2 and 3.
 */
namespace Phx.Components.Technic
{
	internal enum OptimizationKind : byte
	{
		NoOptimation          = 0,
		DevideAreasLeftFirst  = 2,
		DevideAreasRightFirst = 3,
	}
}
