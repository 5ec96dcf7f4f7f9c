using System.Windows;
using System.Windows.Controls;

using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferMultiSystem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Selectors;

/// <summary>
/// Chooses the ListBoxItem container style from the runtime type of each item; a null item is
/// treated as a separator.
/// </summary>
public class SearchConstraintStyleSelector : StyleSelector
{
	/// <summary>
	/// This <see cref="Style"/> is applied to the ListBoxItem container for each <see cref="ITableItemRowRangeMarkViewModel"/> object that is rendered inside a <see cref="ListBox"/>.
	/// </summary>
	public Style RowRangeMarkContainerStyle { get; set; }

	/// <summary>
	/// This <see cref="Style"/> is applied to the ListBoxItem container for each <see cref="IControlDataItemTransferMultiSystemViewModel"/> object that is rendered inside a <see cref="ListBox"/>.
	/// </summary>
	public Style TransferMultiSystemContainerStyle { get; set; }

	/// <summary>
	/// This <see cref="Style"/> is applied to the ListBoxItem container for each <see cref="ITableItemColorViewModel"/> object that is rendered inside a <see cref="ListBox"/>.
	/// </summary>
	public Style ColorContainerStyle { get; set; }

	/// <summary>
	/// This <see cref="Style"/> is applied to the ListBoxItem container for each separator (a null item) that is rendered inside a <see cref="ListBox"/>.
	/// </summary>
	public Style SeparatorStyle { get; set; }

	/// <summary>
	/// Checks run in order and the first match wins, so an item implementing more than one of these
	/// interfaces gets the style of the earliest check.
	/// </summary>
	public override Style SelectStyle(object item, DependencyObject container)
	{
		// If the item is a TableItemRowRange object, select the TableItemRowRange container style
		if (item is ITableItemRowRangeMarkViewModel)
		{
			return RowRangeMarkContainerStyle;
		}

		// If the item is a ControlDataItemTransferMultiSystem object, select the TransferMultiSystem container style
		if (item is IControlDataItemTransferMultiSystemViewModel)
		{
			return TransferMultiSystemContainerStyle;
		}

		// If the item is a Color object, select the Color container style
		if (item is ITableItemColorViewModel)
		{
			return ColorContainerStyle;
		}

		// If the item is a separator (null), select the Separator style
		if (item == null)
		{
			// The null check comes after the type checks, which is harmless because an "is" test
			// never matches null.
			return SeparatorStyle;
		}

		// Any other item falls back to the base selector, leaving the container with no style
		// chosen here.
		return base.SelectStyle(item, container);
	}
}
