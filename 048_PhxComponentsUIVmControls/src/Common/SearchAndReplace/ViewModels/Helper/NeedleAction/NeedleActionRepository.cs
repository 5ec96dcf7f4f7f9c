/*
 * Builds the list of needle action items for one state and can mark which of them the pattern
 * uses. The constructor copies the display name, icon and background from the source
 * INeedleActionViewModel and wraps each of its items. Unless SupportTransparent is set, it then
 * drops the transparent symbol entry, and Items exposes the result read-only. UpdateUsedItems can
 * be called later with any state data to refresh IsUsedInPattern on every remaining item.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.NeedleAction;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleAction
{
    public class NeedleActionRepository: BindingBase, IRepository<NeedleActionItemViewModel>
    {
        public NeedleActionRepository(INeedleActionViewModel needleActionViewModel,
                                      IStateDataBase sourceState)
        {
            InternalItems = new ObservableCollection<NeedleActionItemViewModel>();
            DisplayName = needleActionViewModel.DisplayName;
            IconResource = needleActionViewModel.IconResource;
            // The white icon name is the normal one with a suffix; an IconResource of Knit16 gives
            // Knit16_White.
            IconWhiteResource = IconResource + "_White";
            BackgroundColor = needleActionViewModel.BackgroundColor;

            SupportTransparent = false;
            switch (sourceState.StateKind)
            {
                // other version: case StateKind.TransparentJacquardBottom:
                // other version: case StateKind.TransparentJacquardTop:
                //     SupportTransparent = true;
                //     break;
                // other version: case StateKind.PlainForegroundJacquarBottom:
                // other version: case StateKind.PlainForegroundJacquarTop:
                // other version: case StateKind.SequenceSelection:
                // other version: case StateKind.MultisystemVariationIndividualYarnStitch:
                //     break;
            }
            
            foreach (var internalItem in needleActionViewModel.Items)
            {
                InternalItems.Add(new NeedleActionItemViewModel(internalItem));
            }

            // Only the first item whose SymbolId is Transparent is removed, since FirstOrDefault
            // stops at one match; when there is no such item the list stays unchanged.
            if (!SupportTransparent)
            {
                var transparentNeedleActionItemViewModel =
                    InternalItems.FirstOrDefault(itm => itm.InnerNeedleActionItemViewModel.NeedleActionIds.SymbolId == SymbolId.Transparent);
                
                if (transparentNeedleActionItemViewModel != null)
                {
                    InternalItems.Remove(transparentNeedleActionItemViewModel);
                }
            }

            Items = new ReadOnlyObservableCollection<NeedleActionItemViewModel>(InternalItems);
        }

        public Boolean SupportTransparent { get; }

        /// <summary>
        /// Gathers the VisualSymbol occurrences of every row, removes duplicates, and marks an item
        /// as used when its SymbolId is in that set. For example, rows with occurrences {A, B} and
        /// {B, C} give {A, B, C}, so an item for C becomes true and an item for D becomes false.
        /// Each row is expected to carry VisualSymbol data.
        /// </summary>
        public void UpdateUsedItems(IStateDataBase stateData)
        {
            var rows = stateData.Rows.ToList();
            var allUsedSymbols = new List<SymbolId>();
            foreach (var row in rows)
            {
                var occurrenceList =
                    row.GetOrDefault<INeedleDataVisualSymbol>(NeedleDataKind.VisualSymbol).Occurrences;
                allUsedSymbols.AddRange(occurrenceList);
            }

            allUsedSymbols = allUsedSymbols.Distinct().ToList();
            foreach (var needleActionItemViewModel in InternalItems)
            {
                needleActionItemViewModel.IsUsedInPattern =
                    allUsedSymbols.Any(itm => itm == needleActionItemViewModel.InnerNeedleActionItemViewModel.NeedleActionIds.SymbolId);
            }
        }

        public Color BackgroundColor { get; set; }

        public string DisplayName { get; set; }
        public string IconResource { get; set; }
        public string IconWhiteResource { get; set; }

        public ObservableCollection<NeedleActionItemViewModel> InternalItems { get; }

        public ReadOnlyObservableCollection<NeedleActionItemViewModel> Items { get; }
    }
}
