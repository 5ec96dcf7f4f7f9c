/*
 * Backs the shape-size selection dialog. SetShapeSizes builds one checkable row per size and marks
 * those found in the selected list, and GetSelectedShapeSizes returns the checked sizes after OK.
 * The OK command is enabled only while at least one row is checked.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Extensions;
using System.Reflection;

namespace Phx.Components.UI.Dialogs
{
	internal class UserDefinedShapeSizesDialogViewModel : DialogViewModelBase
	{
		public List<ShapeSizeItem> Items { get; set; }

		internal class ShapeSizeItem : BindingBase
		{
			private bool isSelected;
			private IShapeSizeData item;

			public ShapeSizeItem(IShapeSizeData item, bool isSelected)
			{
				Item = item;
				IsSelected = isSelected;
			}

			[Obfuscation]
			public bool IsSelected
			{
				get => isSelected;
				set
				{
					isSelected = value;
					OnAutoPropertyChanged();
				}
			}

			[Obfuscation]
			public string Name => item.Name;

			[Obfuscation]
			public IShapeSizeData Item
			{
				get => item;
				private set
				{
					item = value;
					OnAutoPropertyChanged();
					// Name is derived from Item, so replacing Item must also announce Name to the
					// bindings.
					OnPropertyChanged(() => Name);
				}
			}
		}

		public UserDefinedShapeSizesDialogViewModel() => Items = [];

		public void SetShapeSizes(IEnumerable<IShapeSizeData> allShapeSizes, IEnumerable<IShapeSizeData> selectedShapeSizes)
		{
			Items.Clear();

			// A size starts checked only if Contains finds an equal entry in selectedShapeSizes;
			// sizes that appear only there get no row.
			allShapeSizes.ForEach(item => Items.Add(new ShapeSizeItem(item, selectedShapeSizes.Contains(item))));
			OnPropertyChanged(() => Items);
		}

		/// <summary>
		/// The query is lazy and re-evaluated on each enumeration, so it reflects checkbox changes
		/// made after it was obtained.
		/// </summary>
		public IEnumerable<IShapeSizeData> GetSelectedShapeSizes() => Items.Where(item => item.IsSelected).Select(item2 => item2.Item);

		protected override bool OnOk() => true;

		protected override bool OnOkCommandCanExecute(object? obj) => GetSelectedShapeSizes().Any();
	}
}
