/*
 * List entry for one pattern in the design-to-pattern dialog, holding the pattern, its translated
 * name and a check flag. Each change to the check flag after construction asks the parent view
 * model to recompute whether all patterns are checked.
 */
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.Pattern.DesignToPattern
{
    public class DesignToPatternItem : BindingBase
    {
        private bool isChecked;

        private readonly bool isInitialized;

        private object dataObject;

        private string description;

        private readonly DesignToPatternDialogViewModel parentViewModel;

        public DesignToPatternItem(ISinglePatternData item, bool isChecked, DesignToPatternDialogViewModel parentViewModel)
        {
            // False during construction so the IsChecked assignment below skips the parent
            // callback, because parentViewModel is only assigned afterwards.
            isInitialized = false;
            DataObject = item;
            IsChecked = isChecked;
            // The pattern name is used as a translation ID, and the display text is looked up from
            // it.
            Description = TranslationManager.GetTextByGID(item.Name);
            this.parentViewModel = parentViewModel;
            isInitialized = true;
        }

        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
                // Without this guard the constructor would call through a null parentViewModel.
                if (isInitialized)
                {
                    parentViewModel.UpdateAreAllSinglePatternChecked();
                }

                // The parent recomputes its all-checked state before this entry raises its own
                // change notification.
                OnAutoPropertyChanged();
            }
        }

        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                description = value;
                OnAutoPropertyChanged();
            }
        }

        public object DataObject
        {
            get
            {
                return dataObject;
            }

            set
            {
                dataObject = value;
                OnAutoPropertyChanged();
            }
        }
    }
}
