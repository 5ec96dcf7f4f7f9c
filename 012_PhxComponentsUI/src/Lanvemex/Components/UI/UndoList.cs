using System.Collections.Generic;
using Phx.Components.UI.UserControls;
using Phx.Components.Data.PatternData.PrintData;
using Phx.Components.Data;

namespace Phx.Components.UI
{
	/// <summary>
	/// Holds the state of one item before and after an edit, together with the panel it belongs to.
	/// </summary>
	internal class UndoItem
	{
		public UndoItem(OutlinesOrderingPanel panel)
		{
			Panel=panel;
		}
		public IPrintItemBase Original { get; set; }
		public IPrintItemBaseRw Changed { get; set; }
		public OutlinesOrderingPanel Panel { get; private set; }
	}
	internal class UndoList:List<UndoItem>
	{
		public UndoList()
		{
			// -1 means no position has been set yet. Current then falls back to the first item.
			CurrentPosition=-1;
		}

		public int CurrentPosition { get; set; }

		public UndoItem Current
		{
			get
			{
				// An empty list yields null. Current does not check that CurrentPosition is below
				// Count.
				if(Count>0)
				{
					return CurrentPosition>=0
						       ? this[CurrentPosition]
						       : this[0];
				}
				return null;
			}
		}
		public void RemoveAllAfterCurrentPosition()
		{
			// Does nothing when the current item is already the last one; at position -1 (every
			// edit undone) all items go.
			if(CurrentPosition<(Count-1))
			{
				RemoveRange((CurrentPosition+1), Count-CurrentPosition-1);
			}
		}
	}
}
