/*
 * Classifies a NeedleActionId by testing bits of its byte value; the checks overlap, so 0xA0
 * counts as both knitting and cast-off loop sinking.
 */
namespace Phx.Components.Data.PatternData.State
{
	public static class NeedleActionIdExtensionInData
	{
        public static bool IsTransfer(this NeedleActionId id)
        {
            return ((byte)id & 0xE0) == 0x40;
        }

        public static bool IsKnitting(this NeedleActionId id)
        { 
            return ((byte)id & 0x80) == 0x80;
        }

		public static bool IsCastOffLoopSinking(this NeedleActionId id)
		{
			return ((byte)id & 0x20) == 0x20;
		}

		public static bool IsEmpty(this NeedleActionId id)
		{
			return ((byte)id & 0xE0) == 0 && ((byte)id & 0x01) == 0;
		}

		/// <summary>
		/// Unlike IsEmpty, this ignores bit 0, so 0x01 passes here but fails IsEmpty.
		/// </summary>
		public static bool IsEmptyOrNANot(this NeedleActionId id)
		{
			return ((byte)id & 0xE0) == 0;
		}
	}
}
