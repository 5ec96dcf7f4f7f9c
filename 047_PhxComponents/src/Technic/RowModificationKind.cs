namespace Phx.Components.Technic
{
	/// <summary>
	/// Internal uint flags for changes to a row, one bit each: clamps, racking taken from the
	/// previous or following stroke row, reverse run, SEN border and presser foot data.
	/// </summary>
	[System.FlagsAttribute]
	internal enum RowModificationKind : uint
	{
		RemoveClamp                     = 1u,
		CreateClamp                     = 2u,
		UseRackingOfPreviousStrokeRow   = 4u,
		CreateReverseRun                = 8u,
		CreateSenBorder                 = 16u,
		CreateSenBorderAtLastUsage      = 32u,
		SetPresserFootDataW             = 64u,
		SetPresserFootDataE             = 128u,
		UseRackingOfFollowingStrokeRow  = 256u,
	}
}
