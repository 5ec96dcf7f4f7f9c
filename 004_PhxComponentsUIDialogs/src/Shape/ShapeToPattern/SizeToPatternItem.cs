/*
 * Wraps one shape or size as a checkable list item and reports each later change of its check
 * state to the owning dialog, so the dialog can recompute its select-all state and Ok
 * availability.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs.Shape.ShapeToPattern
{
    public class SizeToPatternItem :
        BindingBase
    {
        /// <summary>
        /// False while the constructor sets the initial check state, so construction never calls
        /// UpdateCheckedFlags; parentViewModel is assigned only after that.
        /// </summary>
        private readonly bool isInitialized;
        private readonly ISizeToPatternDialog parentViewModel;

        private bool isChecked;
        private object dataObject;
        private string description;

        public SizeToPatternItem(object item, bool isChecked, ISizeToPatternDialog parentViewModel)
        {
            isInitialized = false;
            DataObject = item;
            IsChecked = isChecked;
            this.parentViewModel = parentViewModel;
            isInitialized = true;
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                if (isInitialized)
                {
                    // Notifies the owner before this item raises its own IsChecked notification.
                    parentViewModel.UpdateCheckedFlags();
                }
                OnAutoPropertyChanged(nameof(IsChecked));
            }
        }        

        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnAutoPropertyChanged(nameof(Description));
            }
        }

        public object DataObject
        {
            get { return dataObject; }
            set
            {
                dataObject = value;
                OnAutoPropertyChanged(nameof(DataObject));
            }
        }
    }
}
