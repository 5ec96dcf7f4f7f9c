using System.Collections.Generic;
using System.Collections.Specialized;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.ViewModels.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.UI.GksViews.Views
{
    /// <summary>
    /// The members of GradingViewViewModel that its own code uses and no piece declared, written
    /// from their callers.
    /// </summary>
    public partial class GradingViewViewModel
    {
        /// <summary>The fabric pieces of the shape collection's fabric piece table (raised after the pieces are rebuilt).</summary>
        public IEnumerable<ITableItemFabricPieceViewModel> TableItemFabricPieceViewModels => ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items;

        /// <summary>
        /// Gives the rebuilt fabric pieces the view settings (and titles) their predecessors of the
        /// same table item had; a piece that was selected is selected again.
        /// </summary>
        private void ApplyFabricPieceViewSettings(List<GksFabricPieceViewModel> gksFabricPieceViewModels,
                                                  Dictionary<ITableItemFabricPieceViewModel, GksFabricPieceViewSettingsViewModel> dictionaryOfFabricPieceViewSettings,
                                                  Dictionary<ITableItemFabricPieceViewModel, string> dictionaryOfFabricPieceNames)
        {
            foreach (GksFabricPieceViewModel gksFabricPieceViewModel in gksFabricPieceViewModels)
            {
                if (dictionaryOfFabricPieceViewSettings.TryGetValue(gksFabricPieceViewModel.TableItemFabricPieceViewModel, out var viewSettings))
                {
                    gksFabricPieceViewModel.GksFabricPieceViewSettings = viewSettings;
                    if (viewSettings.IsSelected)
                    {
                        MixedItemSelectionService.AddToSelection(gksFabricPieceViewModel);
                    }
                }

                if (dictionaryOfFabricPieceNames.TryGetValue(gksFabricPieceViewModel.TableItemFabricPieceViewModel, out var name))
                {
                    gksFabricPieceViewModel.FabricPieceTitle = name;
                }
            }
        }

        /// <summary>
        /// A change of the shown size's background images renews the reference images after the
        /// transaction (as the shape size collection's changes renew the sizes).
        /// </summary>
        private void BackgroundImageItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateKindAfterTransaction |= UpdateKindAfterTransaction.BackgroundImages;
        }
    }
}
