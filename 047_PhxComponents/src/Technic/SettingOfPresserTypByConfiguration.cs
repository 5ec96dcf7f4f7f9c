/*
 * Holds public, mutable fields describing presser foot types separately for front and rear:
 * selected type ids and kinds, integer values keyed by type id, and a conversion object, all set
 * and read by other code.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
	public class SettingOfPresserTypByConfiguration
	{
		public PresserFootTypeId MostUsedTypeFront;
		public PresserFootTypeId MostUsedTypeRear;

		public PresserFootTypeKind MostUsedKind;
		public PresserFootTypeKind MostUsedKindRear;
		public PresserFootTypeKind MostUsedKindFront;

		/// <summary>
		/// Both dictionaries start empty instead of null, so callers can add entries without
		/// creating them first.
		/// </summary>
		public Dictionary<PresserFootTypeId, int> PresserFootExistanceFront = new Dictionary<PresserFootTypeId, int>();
		public Dictionary<PresserFootTypeId, int> PresserFootExistanceRear = new Dictionary<PresserFootTypeId, int>();

		public PresserFootTypeConversion PresserFootTypeConversion = new PresserFootTypeConversion();      
	}
}
