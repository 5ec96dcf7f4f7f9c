/*
 * Base positions, with Left and Right at 1 and 2 and LLLL to RRRR at 3 to 10. Aliases such as
 * NotSet and B03 to B10 reuse those same numbers.
 */
namespace Phx.Components.Data.PatternData.Tables;

[M1PlusImport]
public enum BasePosition
{
    Undefined = 0,
    Left = 1,
    Right = 2,
	LLLL = 3,
	LLL = 4,
	LL = 5,
	L = 6,
	R = 7,
	RR = 8,
	RRR = 9,
	RRRR = 10,
    NOT_SET = Undefined,
    None = Undefined,
    NotSet = Undefined,
    Zero = Undefined,
    B03 = LLLL,
    B04 = LLL,
    B05 = LL,
    B06 = L,
    B07 = R,
    B08 = RR,
    B09 = RRR,
    B10 = RRRR,
}
