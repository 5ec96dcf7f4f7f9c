/*
 * Adapts one needle range mark symbol from the static symbol repository into a repository item.
 * Its display text, indicator values and brush are forwarded from the wrapped ISymbolItemViewModel
 * on each read. IsUsedInPattern is its only own state and is set by
 * NeedleRangeMarkRepositoryViewModel.UpdateUsedItems.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.Symbol;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using JetBrains.Annotations;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleRangeMark
{
    public class NeedleRangeMarkItemViewModel: BindingBase, IRepositoryItem
    {
        public NeedleRangeMarkItemViewModel(ISymbolItemViewModel symbolItemViewModel)
        {
            InnerSymbolItemViewModel = symbolItemViewModel;
        }

        public ISymbolItemViewModel InnerSymbolItemViewModel { get;  }
        private bool isUsedInPattern;
        public bool IsUsedInPattern 
        {
            get => isUsedInPattern;
            set
            {
                if (IsUsedInPattern != value)
                {
                    isUsedInPattern = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        
        public string DisplayText => InnerSymbolItemViewModel.DisplayText;
        public Color IndicatorColor => InnerSymbolItemViewModel.IndicatorColor;
        public string IndicatorIconResource => InnerSymbolItemViewModel.IndicatorIconResource;
        public string IndicatorText => InnerSymbolItemViewModel.IndicatorText;
        
        /// <summary>
        /// UsedImplicitly tells JetBrains code analysis that SymbolBrush is read without a direct
        /// code reference, such as through a binding.
        /// </summary>
        [UsedImplicitly]
        public Brush SymbolBrush => InnerSymbolItemViewModel.SymbolBrush;

        public void ChangeLanguage()
        {
        }
    }
}
