/*
 * Internal flags for problems in assigning yarn carriers to tracks, each on its own bit from 1 to
 * 32768.
 */
namespace Phx.Components.Technic
{
	[System.FlagsAttribute]
	internal enum ProblemKind
	{
		TrackOccupancyWrong              = 1,
		MoreThan3YarnCarriersOnTrack     = 2,
		MoreThan2YarnCarriersOnTrack     = 4,
		MoreThan1YarnCarrierOnTrack      = 8,
		Conflict                         = 16,
		FixedColumneAssignmentNotOK      = 32,
		IgnoredPreferedTrackSideLevel0   = 64,
		IgnoredPreferedTrackSideLevel1   = 128,
		IgnoredPreferedTrackSideLevel2   = 256,
		IgnoredPreferedTrackSideLevel3   = 512,
		IgnoreLockedTracks               = 1024,
		IgnoreZOrder                     = 2048,
		IgnoreZOrderBlockHigh            = 4096,
		IgnoreZOrderBlockLow             = 8192,
		IgnoreMultipartMustBeOnSameTrack = 16384,
		IgnoreQMustBeAloneOnTrack        = 32768,
		/// <summary>
		/// 48 is Conflict (16) plus FixedColumneAssignmentNotOK (32).
		/// </summary>
		FatalProblems                    = 48,
		/// <summary>
		/// 65535 sets all sixteen defined bits, 1 through 32768.
		/// </summary>
		AllProblems                      = 65535,
	}
}
