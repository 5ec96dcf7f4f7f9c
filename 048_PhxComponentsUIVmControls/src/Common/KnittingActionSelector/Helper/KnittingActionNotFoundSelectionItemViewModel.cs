/*
 * Shows a fixed translated "not found" entry that is always visible. Its key starts empty and is
 * left for callers to set.
 */
using System;
using Phx.Components.Data.PatternData;
namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper
{
	public class KnittingActionNotFoundSelectionItemViewModel : TextSelectionItemViewModel
	{
		public KnittingActionNotFoundSelectionItemViewModel(KnittingActionSelectorHelper parentViewModel)
			: base(parentViewModel)
		{
			Type = KnittingActionSelectionItemType.KnittingElementNotFound;
			// The text is read once here and again on each ChangeLanguage, so it follows the
			// current language.
			Text = Translation["FatKnittingElement_NotFound"].ToString();
		}

		#region language
		public override void ChangeLanguage()
		{
			Text = Translation["FatKnittingElement_NotFound"]
					.ToString();

			base.ChangeLanguage();
		}
		#endregion

		#region IKnittingActionSelectionItemViewModel Members

		public override System.Nullable<UnionKeKeyOrId> KeyOrId { get; set; }

		/// <summary>
		/// Unlike the other entries, this one ignores the parent helper's display flags.
		/// </summary>
		public override void UpdateVisibility() => IsVisible = true;
		#endregion IKnittingActionSelectionItemViewModel Members
	}
}
