/*
 * Wraps one row range mark key together with its table so a view can show that entry's color, a
 * brush of it and a translated description as a tooltip. Each property looks the entry up again on
 * every read, and ColorBrush returns a new brush every time.
 */
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Translation;

namespace Phx.Components.UI.RasterViews.ViewModels.Options.FilterOptionsForKnittingElement
{
	public class RowRangeMarkFilterItem : BindingBase
	{
		private readonly ITableRefRowRangeMark rowRangeMarkTable;

		public Key16 Key { get; }

		public Color Color => rowRangeMarkTable[Key].ItemColor.Color;

		public Brush ColorBrush => new SolidColorBrush(rowRangeMarkTable[Key].ItemColor.Color);

		public string Tooltip => TranslationManager.GetTextByGID(rowRangeMarkTable[Key].Description);

		public RowRangeMarkFilterItem(Key16 key, ITableRefRowRangeMark rowRangeMarkTable)
		{
			Key = key;
			this.rowRangeMarkTable = rowRangeMarkTable;
		}
	}
}
