/*
 * Describes form symbols for one row: left and right border positions and steps, shape stepping
 * and entry directions, a form number, and a list of entries that each carry their own position,
 * width, flags, module types, side, layer and keys.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;
using System.Collections.Generic;

namespace Phx.Components.Technic
{
	public interface IFormSymbols
	{
		IRowData Row { get; set; }

		int BorderPosLeft { get; set; }

		int BorderPosRight { get; set; }

		ShapeSteppingDirection ShapeStepDir { get; set; }

		ShapeEntryDirection EntryDir { get; set; }

		int BorderStepLeft { get; set; }

		int BorderStepRight { get; set; }

		bool IsBorderDockingOrGore { get; set; }

		byte FormNr { get; set; }

		/// <summary>
		/// The list is settable, so callers may replace it as a whole rather than only edit its
		/// entries.
		/// </summary>
		IList<IFormSymbolEntry> ListFormSymbolEntry { get; set; }

		ModuleSubTypes GetKnittingElementSubType();

		/// <summary>
		/// This interface is nested, so code outside refers to it as IFormSymbols.IFormSymbolEntry.
		/// </summary>
		public interface IFormSymbolEntry
		{
			int InsertPos { get; set; }

			int BorderPos { get; set; }

			IRowData Row { get; set; }

			int Width { get; set; }

			FormFlags SymbolFormFlags { get; set; }

			int RackStep { get; set; }

			ShapeSteppingDirection ShapeStepDir { get; set; }

			ShapeEntryDirection EntryDir { get; set; }

			ModuleTypes ModuleType { get; set; }

			ModuleSubTypes ModuleSubType { get; set; }

			AttribSide Side { get; set; }

			int ColumnMark { get; set; }

			KeKey16 MainKey { get; set; }

			KeKey16 FormModulKey { get; set; }

			KwLayer Layer { get; set; }
		}
	}
}
