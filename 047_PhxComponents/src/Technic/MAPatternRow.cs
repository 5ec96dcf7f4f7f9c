/*
 * Plain holder for one pattern row's uids, definition, reference and connection flags, front and
 * rear NA shifts and its IRowData. Init resets both uids to UInt32.MaxValue, the flags to false,
 * the shifts to 0 and the row data to null.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData;
using Newtonsoft.Json.Linq;

namespace Phx.Components.Technic
{
	public class MAPatternRow
	{
		public uint UidRow { get; set; }
		public uint UidRowReference { get; set; }
		public bool IsDefinitionRow { get; set; }
		public bool IsReferenceRow { get; set; }
		public bool IsConnected { get; set; }
		public int NAShiftRear { get; set; }
		public int NAShiftFront { get; set; }
		public IRowData FormIRowData { get; set; }
		public bool HasUsedAvailableRow { get; set; }

		/// <summary>
		/// Nothing calls Init on construction, so a new instance has both uids at 0 until Init
		/// runs.
		/// </summary>
		public void Init()
		{
			UidRow = UInt32.MaxValue;
			UidRowReference = UInt32.MaxValue;
			IsDefinitionRow = false;
			IsReferenceRow = false;
			IsConnected = false;
			NAShiftRear = 0;
			NAShiftFront = 0;
			FormIRowData = null;
			this.HasUsedAvailableRow = false;
		}
	}
}
