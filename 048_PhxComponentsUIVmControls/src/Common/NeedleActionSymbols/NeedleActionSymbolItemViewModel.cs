/*
 * Wraps a needle action item view model for use in a symbol list and adds a selection flag to it.
 * IsSelected raises a change notification only when its value really changes, so setting the same
 * value twice notifies bindings only once.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.StaticRepositories.NeedleAction;

namespace Phx.Components.UI.VmControls.Common.NeedleActionSymbols
{
    public class NeedleActionSymbolItemViewModel : ViewModelBase
    {
        #region Non-public members
        private bool isSelected;
        #endregion
        #region Con-/Destructors
        public NeedleActionSymbolItemViewModel(INeedleActionItemViewModel needleActionItemViewModel)
        {
            NeedleActionItemViewModel = needleActionItemViewModel;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Can be replaced after construction, but this setter raises no change notification, so
        /// bindings do not see a new item.
        /// </summary>
        public INeedleActionItemViewModel NeedleActionItemViewModel { get; set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value)
                {
                    return;
                }
                isSelected = value;
                OnAutoPropertyChanged();
            }
        }
        #endregion
    }
}
