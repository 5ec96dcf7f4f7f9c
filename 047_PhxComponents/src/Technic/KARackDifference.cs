/*
 * Plain settable holder for three integer rack differences between front, rear and auxiliary.
 */
namespace Phx.Components.Technic;
public class KARackDifference {
	public int RackDifferenceFrontRear { get; set; }
	public int RackDifferenceFrontAuxRear { get; set; }
	public int RackDifferenceRearAuxFront { get; set; }
}
