namespace Phx.Components.Technic
{
	/// <summary>
	/// Result of recoloring. Two members, 0 and 3, carry OK names, and the others carry failure
	/// names.
	/// </summary>
	public enum RecolorStatus
	{
		Ok                               = 0,
		FailedEnableEdit                 = 1,
		FailedDisableEdit                = 2,
		OKExpandedEqualToYc              = 3,
		FailedNoRecolorSlimStateCreated  = 4,
	}
}
