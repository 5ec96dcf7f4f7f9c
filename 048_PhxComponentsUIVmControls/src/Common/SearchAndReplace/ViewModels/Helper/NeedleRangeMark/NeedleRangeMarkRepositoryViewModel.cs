/*
 * Lists the needle range mark symbols offered by an ISymbolViewModel as repository items under a
 * translated name with the Rectangle16 icon, and marks which of them occur in a given state. The
 * constructor wraps each symbol item from GetNeedleRangeMarkSymbolItems. UpdateUsedItems later
 * compares every needle's range mark against each item's NeedleRangeMark.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Localization;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.Symbol;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleRangeMark
{
    public class NeedleRangeMarkRepositoryViewModel: BindingBase, IRepository<NeedleRangeMarkItemViewModel>
    {
        public NeedleRangeMarkRepositoryViewModel(ISymbolViewModel symbolViewModel)
        {
            InternalItems = new ObservableCollection<NeedleRangeMarkItemViewModel>();
            DisplayName = Translation["NeedleRangeMarks_NeedleDataFindReplaceDialog"].ToString();
            IconResource = "Rectangle16";
            // Gives Rectangle16_White as the white variant of the icon.
            IconWhiteResource = IconResource + "_White";
            BackgroundColor = symbolViewModel.BackgroundColor;

            foreach (var needleRangeMarkSymbolItem in symbolViewModel.GetNeedleRangeMarkSymbolItems())
            {
                InternalItems.Add(new NeedleRangeMarkItemViewModel(needleRangeMarkSymbolItem));
            }

            Items = new ReadOnlyObservableCollection<NeedleRangeMarkItemViewModel>(InternalItems);
        }

        public Color BackgroundColor { get; set; }

        public string DisplayName { get; set;}
        public string IconResource { get; set;}
        public string IconWhiteResource { get; set;}

        public ObservableCollection<NeedleRangeMarkItemViewModel> InternalItems { get; }

        public ReadOnlyObservableCollection<NeedleRangeMarkItemViewModel> Items { get; }

        /// <summary>
        /// Reads one range mark per needle from every row, so 2 rows and 3 needles yield 6 entries
        /// before Distinct shrinks them to the marks that differ. An item is then marked as used
        /// when its NeedleRangeMark equals any of them.
        /// </summary>
        public void UpdateUsedItems(IStateDataBase stateData)
        {
            var rows = stateData.Rows.ToList();
            var allNeedleRangeMarks = new List<Phx.Components.Data.PatternData.State.NeedleRangeMark>();
            foreach (var row in rows)
            {
                // Every row must carry NeedleRangeMarks data holding at least NrOfNeedles entries;
                // the ! only silences the compiler's nullable warning and adds no check.
                var needleDatumRangeMarks = 
                    row.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks)!;
                
                for (var i = 0; i < stateData.NrOfNeedles; i++)
                {
                    allNeedleRangeMarks.Add(needleDatumRangeMarks[i]);
                }
            }

            allNeedleRangeMarks = allNeedleRangeMarks.Distinct().ToList();
            foreach (var needleActionItemViewModel in InternalItems)
            {
                needleActionItemViewModel.IsUsedInPattern =
                    allNeedleRangeMarks.Any(itm => itm == needleActionItemViewModel.InnerSymbolItemViewModel.NeedleRangeMark);
            }
        }
    }
}
