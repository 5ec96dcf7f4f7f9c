/*
 * Chooses the combo box template for a selection item from its Type. Each type can have one
 * template for the closed box, which shows the selected item, and one for the list entries. The
 * caller can fix which form is used through UseOnlyDropDownTemplates. Otherwise the form depends
 * on whether the container has a ComboBox among its visual ancestors.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper
{
	/// <summary>
	/// Class KnittingActionComboBoxDataTemplateSelector - Selector for the DataTemplates.
	/// </summary>
	public class KnittingActionComboBoxDataTemplateSelector : DataTemplateSelector
	{
		#region public properties

		public DataTemplate ChangeDirectoryDropDownItemDataTemplate { get; set; }
		public DataTemplate ChangeDirectorySelectedItemDataTemplate { get; set; }
		/// <summary>
		/// Used only as the drop-down template for repository folder entries; no selected-item form
		/// exists, so that form yields null for these items.
		/// </summary>
		public DataTemplate DataBaseFolderDataTemplate { get; set; }
		public DataTemplate DefaultDropDownItemDataTemplate { get; set; }
		public DataTemplate DefaultSelectedItemDataTemplate { get; set; }
		public DataTemplate EmptyDropDownItemDataTemplate { get; set; }
		public DataTemplate EmptySelectedItemDataTemplate { get; set; }
		public DataTemplate KnittingElementDropDownItemDataTemplate { get; set; }
		public DataTemplate KnittingElementNotFoundDropDownDataTemplate { get; set; }
		public DataTemplate KnittingElementNotFoundSelectedDataTemplate { get; set; }
		public DataTemplate KnittingElementSelectedItemDataTemplate { get; set; }
		public DataTemplate PatternElementSelectedItemDataTemplate { get; set; }
		public DataTemplate PatternElementDropDownItemDataTemplate { get; set; }
		public DataTemplate ColorArrangementSelectedItemDataTemplate { get; set; }
		public DataTemplate ColorArrangementDropDownItemDataTemplate { get; set; }
		/// <summary>
		/// Used only as the drop-down template for local folder entries; like the repository folder
		/// template, it has no selected-item counterpart.
		/// </summary>
		public DataTemplate LocalFolderDataTemplate { get; set; }
		public DataTemplate NeedleActionDropDownItemDataTemplate { get; set; }
		public DataTemplate NeedleActionSelectedItemDataTemplate { get; set; }

		/// <summary>
		/// True if use only drop down templates, false if only use selected item templates, null if automatic decide.
		/// </summary>
		public bool? UseOnlyDropDownTemplates { get; set; } = null;
		#endregion public properties

		#region public methods

		public override DataTemplate SelectTemplate(object? item, DependencyObject? container)
		{
			// Both start as null, so an item that is not a selection item, or has an unlisted
			// type, gets a null template.
			DataTemplate? selectedItemDataTemplate = null, dropDownItemDataTemplate = null;

			if(item is KnittingActionSelectionItemViewModel itemViewModel)
			{
				switch(itemViewModel.Type)
				{
					case KnittingActionSelectionItemType.Default:
						selectedItemDataTemplate = DefaultSelectedItemDataTemplate;
						dropDownItemDataTemplate = DefaultDropDownItemDataTemplate;
						break;
					case KnittingActionSelectionItemType.KnittingElementNotFound:
						selectedItemDataTemplate = KnittingElementNotFoundSelectedDataTemplate;
						dropDownItemDataTemplate = KnittingElementNotFoundDropDownDataTemplate;
						break;
					case KnittingActionSelectionItemType.Empty:
						selectedItemDataTemplate = EmptySelectedItemDataTemplate;
						dropDownItemDataTemplate = EmptyDropDownItemDataTemplate;
						break;
					case KnittingActionSelectionItemType.NeedleAction:
						selectedItemDataTemplate = NeedleActionSelectedItemDataTemplate;
						dropDownItemDataTemplate = NeedleActionDropDownItemDataTemplate;
						break;
					case KnittingActionSelectionItemType.KnittingElement:
						selectedItemDataTemplate = KnittingElementSelectedItemDataTemplate;
						dropDownItemDataTemplate = KnittingElementDropDownItemDataTemplate;
						break;
					case KnittingActionSelectionItemType.PatternElement:
						selectedItemDataTemplate = PatternElementSelectedItemDataTemplate;
						dropDownItemDataTemplate = PatternElementDropDownItemDataTemplate;
						break;
					case KnittingActionSelectionItemType.ColorArrangement:
						selectedItemDataTemplate = ColorArrangementSelectedItemDataTemplate;
						dropDownItemDataTemplate = ColorArrangementDropDownItemDataTemplate;
						break;
					case KnittingActionSelectionItemType.ChangeDirectory:
						selectedItemDataTemplate = ChangeDirectorySelectedItemDataTemplate;
						dropDownItemDataTemplate = ChangeDirectoryDropDownItemDataTemplate;
						break;
					// Folder entries set only the drop-down template, so a closed box showing a
					// folder would get no template.
					case KnittingActionSelectionItemType.LocalFolderInfo:
						dropDownItemDataTemplate = LocalFolderDataTemplate;
						break;
					case KnittingActionSelectionItemType.RepositryFolderInfo:
						dropDownItemDataTemplate = DataBaseFolderDataTemplate;
						break;
				}
			}

			if (UseOnlyDropDownTemplates.HasValue)
			{
				// True always picks the drop-down form and false always picks the selected-item
				// form, even where that form is null.
				return UseOnlyDropDownTemplates.Value ? dropDownItemDataTemplate : selectedItemDataTemplate;
			}
			else
			{
				// A container with a ComboBox visual ancestor is treated as the closed box's
				// selected-item area; any other container gets the list entry template.
				return FindAncestor<System.Windows.Controls.ComboBox>(container) == null ? dropDownItemDataTemplate : selectedItemDataTemplate;
			}
		}

		#endregion public methods
		/// <summary>
		/// Climbs VisualTreeHelper parents from the element itself upward and returns the first
		/// ancestor of type T. It returns null once the top of the tree is reached without a match.
		/// </summary>
		private T? FindAncestor<T>(DependencyObject kind) where T : DependencyObject
		{
			var candidate = VisualTreeHelper.GetParent(kind);
			while (candidate is not null && candidate is not T)
			{
				candidate = VisualTreeHelper.GetParent(candidate);
			}

			return (T)candidate;
		}
	}
}
