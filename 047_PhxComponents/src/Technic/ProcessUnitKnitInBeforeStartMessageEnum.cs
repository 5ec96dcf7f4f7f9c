/*
 * Message codes of the knit-in-before-start unit. Zero means no error, and errors begin at 100.
 */
namespace Phx.Components.Technic
{
	public enum ProcessUnitKnitInBeforeStartMessageEnum
	{
		KIS_NoError                     = 0,
		KIS_KeNotInDb                   = 100,
		KIS_WrongCarriageDirInKe        = 101,
		KIS_KeCountMarks                = 102,
		KIS_KeNoLeftYc                  = 103,
		KIS_Ke1PiecePattern2Pieces      = 104,
		KIS_Ke2PiecesPattern1Piece      = 105,
		KIS_KeCountYcAutarc             = 106,
		/// <summary>
		/// Codes 107 to 114 run through Left/Right, then In/Out, then Inner/Outer. So Left In Inner
		/// is 107 and Right Out Outer is 114.
		/// </summary>
		KIS_KeNoRowRepeatLeftInInner    = 107,
		KIS_KeNoRowRepeatLeftInOuter    = 108,
		KIS_KeNoRowRepeatLeftOutInner   = 109,
		KIS_KeNoRowRepeatLeftOutOuter   = 110,
		KIS_KeNoRowRepeatRightInInner   = 111,
		KIS_KeNoRowRepeatRightInOuter   = 112,
		KIS_KeNoRowRepeatRightOutInner  = 113,
		KIS_KeNoRowRepeatRightOutOuter  = 114,
	}
}
