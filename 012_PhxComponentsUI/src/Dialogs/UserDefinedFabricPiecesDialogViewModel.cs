/*
 * Backs the fabric-piece selection dialog with a list of checkable rows. The caller passes every
 * fabric piece plus the ones already chosen, and each row wraps one piece with a selection flag.
 * The checked pieces are read back after OK, and OK stays disabled until at least one row is
 * checked.
 */
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Extensions;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs
{
	internal class UserDefinedFabricPiecesDialogViewModel : DialogViewModelBase
	{
		public List<FabricPieceItem> Items { get; set; }

		public class FabricPieceItem : BindingBase
		{
			private bool isSelected;
			private ITableItemFabricPieceViewModel item;

			public FabricPieceItem(ITableItemFabricPieceViewModel item, bool isSelected)
			{
				Item = item;
				IsSelected = isSelected;
			}

			public bool IsSelected
			{
				get => isSelected;
				set
				{
					isSelected = value;
					OnAutoPropertyChanged();
				}
			}

			public ITableItemFabricPieceViewModel Item
			{
				get => item;
				private set
				{
					item = value;
					OnAutoPropertyChanged();
				}
			}

			public string Name => TranslationManager.GetTextByGID(item.Name);
		}

		public UserDefinedFabricPiecesDialogViewModel() => Items = [];

		public void SetFabricPiece(IEnumerable<ITableItemFabricPieceViewModel> allFabricPieces, IEnumerable<ITableItemFabricPieceViewModel> selectedFabricPieces)
		{
			Items.Clear();

			// Selection is matched with Contains, so a piece starts checked only if it equals an
			// entry in selectedFabricPieces; entries of that list missing from allFabricPieces get
			// no row.
			allFabricPieces.ForEach(m => Items.Add(new FabricPieceItem(m, selectedFabricPieces.Contains(m))));
			OnPropertyChanged(() => Items);
		}

		/// <summary>
		/// The query is lazy, so each enumeration reflects the checkboxes as they are at that
		/// moment.
		/// </summary>
		public IEnumerable<ITableItemFabricPieceViewModel> GetSelectedFabricPiece() => Items.Where(item => item.IsSelected).Select(item2 => item2.Item);

		protected override bool OnOk() => true;

		protected override bool OnOkCommandCanExecute(object? obj) => GetSelectedFabricPiece().Any();
	}
}
