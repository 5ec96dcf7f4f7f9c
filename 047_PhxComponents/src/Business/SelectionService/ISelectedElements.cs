/*
 * A generic selection of items that can be read, replaced or cleared, with an event carrying a
 * sequence of items.
 */
using System;
using System.Collections.Generic;

namespace Phx.Components.Business.SelectionService;

public interface ISelectedElements<T>
{
	event EventHandler<EventArgs<IEnumerable<T>>>? SelectedItemsChanged;

	IEnumerable<T> SelectedItems { get; set; }

	void Clear();

	void SetSelectedItems(IEnumerable<T> newItems, string caller = "");
}
