/*
 * Represents the non-selectable separator entry in the selector list, taking its text, key and
 * visibility from settings on the parent helper. On a language change the text is recomputed
 * before the base class raises its change notification.
 */
using System;
using Phx.Components.Data.PatternData;
namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper
{
	/// <summary>
	/// item (not selectable) in the combobox to show the seperation between knitting elements from the database and knitting elements for the current pattern..
	/// </summary>
	public class EmptySelectionItemViewModel : TextSelectionItemViewModel
	{
		public EmptySelectionItemViewModel(KnittingActionSelectorHelper parentViewModel)
			: base(parentViewModel)
		{
			Type = KnittingActionSelectionItemType.Empty;
			UpdateText();
			// The key comes from the parent helper, so it is the helper that decides which key
			// stands for the separator entry.
			KeyOrId = ParentViewModel.EmptyEntryKeyOrId;
		}

		/// <summary>
		/// The separator is always treated as a non-local entry, whatever the parent helper's
		/// settings are.
		/// </summary>
		public override bool IsLocalElement { get => false; }

		#region language
		public override void ChangeLanguage()
		{
			// An empty or null resource name gives empty text rather than a translation lookup
			// with an empty key.
			if (string.IsNullOrEmpty(ParentViewModel.EmptyEntryTextResource))
			{
				Text = string.Empty;
			}
			else
			{
				Text = Translation[ParentViewModel.EmptyEntryTextResource].ToString();
			}

			base.ChangeLanguage();
		}
		#endregion

		#region IKnittingActionSelectionItemViewModel Members

		/// <summary>
		/// Visibility follows only the parent's ShowEmptyEntry flag and is refreshed only when this
		/// method is called.
		/// </summary>
		public override void UpdateVisibility() => IsVisible = ParentViewModel.ShowEmptyEntry;

		public sealed override UnionKeKeyOrId? KeyOrId { get; set; }

		#endregion IKnittingActionSelectionItemViewModel Members

		#region Implementation
		internal void UpdateText() => Text = string.IsNullOrEmpty(ParentViewModel.EmptyEntryTextResource)
				? string.Empty : Translation[ParentViewModel.EmptyEntryTextResource].ToString();
		#endregion Implementation
	}
}
