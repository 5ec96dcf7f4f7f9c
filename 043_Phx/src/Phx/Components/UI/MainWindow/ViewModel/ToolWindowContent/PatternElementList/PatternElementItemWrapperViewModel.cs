/*
 * Wraps one pattern element view model as a list row and adds row-only UI state: selection, rename
 * mode, global status and drop-line visibility. Each of these setters raises a change notification
 * only when the value actually differs. Name reads and writes straight through to the wrapped
 * element's metadata. ShowFabricThumbnailToolTip is computed from a parent option and the
 * element's thumbnail stream, so FireShowFabricThumbnailToolTip must be called whenever either
 * input changes for bindings to refresh. A click forwards the element to GlobalStatusHelper, while
 * SetGlobalStatus sets this row's flag directly.
 */
using JetBrains.Annotations;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.UI.VmControls.Common.Helpers;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using System;
using System.Linq;
using System.Windows.Input;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.PatternElementList
{
    public class PatternElementItemWrapperViewModel : BindingBase, IMultiRenaming
    {
        private IPatternElementLocalViewModel patternElementLocalViewModel;

        private bool isSelected;
        private bool isRenamingMode;
        private bool isInGlobalStatus;
        private bool isDropLineVisible;

        public PatternElementItemWrapperViewModel(PatternElementListViewModel parentViewModel, IPatternElementLocalViewModel patternElementLocalViewModel)
        {
            ParentViewModel = parentViewModel;
            PatternElementLocalViewModel = patternElementLocalViewModel;
        }

        /// <summary>
        /// Forwards the wrapped element, not this wrapper, to GlobalStatusHelper; the sender and
        /// mouse event args are ignored.
        /// </summary>
        [UsedImplicitly]
        public void OnClickHandler(object sender, MouseButtonEventArgs e)
        {
            GlobalStatusHelper.SetPatternElementToGlobalStatus(PatternElementLocalViewModel);
        }

        public PatternElementListViewModel ParentViewModel { get; }

        public IPatternElementLocalViewModel PatternElementLocalViewModel
        {
            get { return patternElementLocalViewModel; }
            set
            {
                if (patternElementLocalViewModel != value)
                {
                    patternElementLocalViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsInGlobalStatus
        {
            get { return isInGlobalStatus; }
            set
            {
                if (IsInGlobalStatus != value)
                {
                    isInGlobalStatus = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsRenamingMode
        {
            get { return isRenamingMode; }
            set
            {
                if (IsRenamingMode != value)
                {
                    isRenamingMode = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsDropLineVisible
        {
            get { return isDropLineVisible; }
            set
            {
                if (IsDropLineVisible != value)
                {
                    isDropLineVisible = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool ShowFabricThumbnailToolTip
        {
            get
            {
                // ParentViewModel.GeneralOptionViewModel and ThumbnailViewModel are dereferenced
                // without null checks; the tooltip shows only when the option is on and a stream
                // exists.
                if (ParentViewModel.GeneralOptionViewModel.ShowKnittingElementFabricThumbnail && PatternElementLocalViewModel.ThumbnailViewModel.FabricThumbnailStream != null)
                    return true;

                return false;
            }
        }

        public void FireShowFabricThumbnailToolTip()
        {
            // The property has no setter, so this explicit notification is the only way bindings
            // learn that its computed value changed.
            OnPropertyChanged(() => ShowFabricThumbnailToolTip);
        }

        /// <summary>
        /// Takes the timestamp of the final history entry; Last() throws InvalidOperationException
        /// if ModificationHistory is empty.
        /// </summary>
        public DateTime LastModifyDateTime => patternElementLocalViewModel.MetaDataViewModel.ModificationHistory.Last().Timestamp;

        public string Name
        {
            get { return PatternElementLocalViewModel.MetaDataViewModel.Name; }
            set
            {
                // Null, empty or whitespace-only names are ignored silently, e.g. assigning "  "
                // keeps the old name and raises no notification.
                if (Name != value && !string.IsNullOrWhiteSpace(value))
                {
                    PatternElementLocalViewModel.MetaDataViewModel.Name = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsFirmware => PatternElementLocalViewModel.IsFirmware;

        public Validator GroupNameValidation
        {
            get
            {
                // A fresh Validator is built on every read, so rules never accumulate across gets.
                var validator = new Validator();
                validator.AddRule(new DenyEmptyValueRule());
                return validator;
            }
        }

        public void SetGlobalStatus(bool value)
        {
            // Writes the field directly, so unlike the IsInGlobalStatus setter this notifies even
            // when the value is unchanged.
            isInGlobalStatus = value;

            OnPropertyChanged(() => IsInGlobalStatus);
        }
    }
}
