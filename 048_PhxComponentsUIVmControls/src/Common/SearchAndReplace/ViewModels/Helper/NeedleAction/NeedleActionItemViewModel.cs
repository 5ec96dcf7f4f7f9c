/*
 * Adapts a needle action entry from the static repository into a selectable item. Its texts, color
 * and icon are read through from the wrapped INeedleActionItemViewModel on every access. Its only
 * own state is IsUsedInPattern, which NeedleActionRepository.UpdateUsedItems sets.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.NeedleAction;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleAction
{
    public class NeedleActionItemViewModel: BindingBase, IRepositoryItem
    {
        public NeedleActionItemViewModel(INeedleActionItemViewModel needleActionItemViewModel)
        {
            InnerNeedleActionItemViewModel = needleActionItemViewModel;
        }

        public INeedleActionItemViewModel InnerNeedleActionItemViewModel { get;  }
        private bool isUsedInPattern;
        public bool IsUsedInPattern 
        {
            get => isUsedInPattern;
            set
            {
                // Notification is raised only for a real change, so repeated scans that find the
                // same result cause no UI updates.
                if (IsUsedInPattern != value)
                {
                    isUsedInPattern = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        
        public string DisplayText => InnerNeedleActionItemViewModel.DisplayText;
        public Color IndicatorColor => InnerNeedleActionItemViewModel.IndicatorColor;
        public string IndicatorIconResource => InnerNeedleActionItemViewModel.IndicatorIconResource;
        public string IndicatorText => InnerNeedleActionItemViewModel.IndicatorText;

        public void ChangeLanguage()
        {
        }
    }
}
