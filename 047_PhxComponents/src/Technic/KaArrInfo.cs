/*
 * Negative members mark states, and the non-negative ones give row counts or row indices. The
 * values 1 and 2 each carry two names, so a comparison by value cannot tell eOnlyOneRow from
 * eIndexRepeatKaRow.
 */
namespace Phx.Components.Technic
{
	public enum KaArrInfo
	{
		eHasIncluding       = -4,
		eUnnecessary        = -3,
		eIncluding          = -2,
		eUndefined          = -1,
		eOnlyOneRow         = 1,
		eAtLeastTwoRows     = 2,
		eIndexFirstKaRow    = 3,
		eIndexSearchKaRow   = 2,
		eIndexRepeatKaRow   = 1,
		eIndexAttributKaRow = 0,
	}
}
