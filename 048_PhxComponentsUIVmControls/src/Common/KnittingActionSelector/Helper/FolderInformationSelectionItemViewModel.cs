/*
 * Wraps a folder as a header entry in the selector list. A repository folder is shown or hidden
 * only by the parent's ShowDataBaseFolder flag. A local folder is shown only when the parent's
 * ShowLocalElements flag is set and at least one currently visible item in the parent's
 * KnittingActionItems belongs to the folder's Elements. That item can be a knitting element, a
 * needle action or a colour arrangement. The result reads other items' IsVisible values at call
 * time, so those items should be updated before the folders.
 */
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper
{
	public class FolderInformationSelectionItemViewModel : KnittingActionSelectionItemViewModel
	{
		public FolderInformationSelectionItemViewModel(KnittingActionSelectorHelper parentViewModel, IKnittingActionFolderViewModel knittingActionFolderViewModel)
			: base(parentViewModel)
		{
			KnittingActionFolderViewModel = knittingActionFolderViewModel;
			// The folder's Id becomes the entry key, so folder entries are keyed by id and not by
			// key.
			KeyOrId = new UnionKeKeyOrId(knittingActionFolderViewModel.Id);
			// This Type makes the combo box template selector choose LocalFolderDataTemplate or
			// DataBaseFolderDataTemplate, and the style selector choose FolderContainerStyle.
			Type = KnittingActionFolderViewModel.IsLocalFolder ? KnittingActionSelectionItemType.LocalFolderInfo : KnittingActionSelectionItemType.RepositryFolderInfo;
		}

		public IKnittingActionFolderViewModel KnittingActionFolderViewModel { get; }

		#region IKnittingActionSelectionItemViewModel Members

		public sealed override System.Nullable<UnionKeKeyOrId> KeyOrId { get; set; }

		public override bool IsLocalElement => KnittingActionFolderViewModel.IsLocalFolder;

		public override void UpdateVisibility()
		{
			var isVisible = false;

			if (!KnittingActionFolderViewModel.IsLocalFolder)
			{
				isVisible = ParentViewModel.ShowDataBaseFolder;
			}
			else
			{
				// Only items that are already visible count, so a folder whose elements are all
				// hidden stays hidden too.
				var visibleKnittingActionItems = ParentViewModel
					.KnittingActionItems
					.Where(itm => itm.IsVisible)
					.ToList();

				// The loop stops at the first visible item found in the folder; items of any other
				// type are passed over.
				foreach (var knittingActionSelectionItemViewModel in visibleKnittingActionItems)
				{
					//set visibility according to selected KnittingAction
					if (knittingActionSelectionItemViewModel is KnittingElementSelectionItemViewModel knittingElementSelectionItemViewModel)
					{
						if (!KnittingActionFolderViewModel.Elements.Contains(knittingElementSelectionItemViewModel.ModuleViewModelBase))
						{
							continue;
						}

						isVisible = true;

						break;
					}

					if (knittingActionSelectionItemViewModel is NeedleActionSelectionItemViewModel needleActionSelectionItemViewModel)
					{
						if (!KnittingActionFolderViewModel.Elements.Contains(needleActionSelectionItemViewModel.NeedleActionRepositoryViewModel))
						{
							continue;
						}

						isVisible = true;

						break;
					}

					if (knittingActionSelectionItemViewModel is ColorArrangementSelectionItemViewModel colorArrangementSelectionItemViewModel
						&& KnittingActionFolderViewModel.Elements.Contains(colorArrangementSelectionItemViewModel.ColorArrangementViewModelBase))
					{
						isVisible = true;

						break;
					}
				}

				// A match is still overridden when local elements are switched off, for example
				// found = true with ShowLocalElements = false gives hidden.
				isVisible &= ParentViewModel.ShowLocalElements;
			}

			IsVisible = isVisible;
		}

		#endregion IKnittingActionSelectionItemViewModel Members
	}
}
