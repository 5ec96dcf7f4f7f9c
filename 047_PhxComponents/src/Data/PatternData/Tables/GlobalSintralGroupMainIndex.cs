/*
 * Main indices of global Sintral groups: fixed indices 1 to 6 and 100, while ImportedFromM1Plus
 * uses 550.
 */
namespace Phx.Components.Data.PatternData.Tables;

[M1PlusImport]
public enum GlobalSintralGroupMainIndex
{	
	BeforeStart				=   1,
	CombThread				=   2,
	CombThread2Pieces		=   3,
	Transfer				=   4,
	KnittingPieceTransition =   5,
	KnittingPieceTransition2Pieces = 6,
	AdditionalFunctionToLoad = 100,
	//indices of imported program elements
	ImportedFromM1Plus		= 550
}
