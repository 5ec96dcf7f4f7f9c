/*
 * Wraps one color arrangement view model as a list item, adding selection, drop-line and
 * global-status state and exposing its metadata as bindable properties. For local arrangements,
 * the constructor subscribes to the metadata Changed event, and Cleanup must be called to remove
 * that handler. OnLocalKnittingElementChanged then turns metadata changes into property-change
 * notifications. Renaming writes through to the local metadata. Reference checks ask the wrapped
 * item first and then the parent's pattern project usage data.
 */
using System;
using System.Linq;
using System.Windows.Input;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.UI.VmControls.Common.Helpers;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.ColorArrangementList
{
    /// <summary>
    /// Wrapper for IColorArrangementViewModelBase
    /// </summary>
    public class ColorArrangementItemWrapperViewModel : KnittingElementWrapperViewModelBase, IMultiRenaming
    {
        private bool isSelected;
        private bool isDropLineVisible;
        public IColorArrangementViewModelBase ColorArrangementViewModelBase { get; }
        public IColorArrangementLocalViewModel ColorArrangementLocalViewModel { get; }

        /// <summary>
        /// ColorArrangementLocalViewModel stays null unless the wrapped item is a local view model;
        /// the handler attached here is only removed by Cleanup.
        /// </summary>
        public ColorArrangementItemWrapperViewModel(ColorArrangementListViewModel parentViewModel, IColorArrangementViewModelBase colorArrangementViewModelBase)
            : base(colorArrangementViewModelBase)
        {
            ParentViewModel = parentViewModel;
            ColorArrangementViewModelBase = colorArrangementViewModelBase;
            if (ColorArrangementViewModelBase is IColorArrangementLocalViewModel localViewModel)
            {
                localViewModel.MetaDataViewModel.Changed += OnLocalKnittingElementChanged;
                ColorArrangementLocalViewModel = localViewModel;
            }
        }

        [UsedImplicitly]
        public void OnClickHandler(object sender, MouseButtonEventArgs e)
        {
            // Clicking an item pushes the wrapped arrangement into the global status through the
            // parent's pattern project.
            GlobalStatusHelper.SetColorArrangementToGlobalStatus(ColorArrangementViewModelBase, ParentViewModel.PatternProjectDataViewModel);
        }

        public bool CanBeRenamed => !ColorArrangementViewModelBase.IsFirmware;
        /// <summary>
        /// IsChecked tests for any nonzero ValidOfVersion, while IsValid needs a positive one, so a
        /// value of -1 is checked but not valid.
        /// </summary>
        public bool IsChecked => ColorArrangementViewModelBase.ColorArrangementData.MetaData.ValidOfVersion != 0;
        public bool IsFirmware => ColorArrangementViewModelBase.IsFirmware;

        public bool IsDropLineVisible
        {
            get => isDropLineVisible;
            set
            {
                if (IsDropLineVisible != value)
                {
                    isDropLineVisible = value;
                    OnAutoPropertyChanged(nameof(IsDropLineVisible));
                }
            }
        }

        public bool IsOutOfDate => ColorArrangementViewModelBase.ColorArrangementData.MetaData.IsOutOfDate;

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (IsSelected != value)
                {
                    isSelected = value;
                    OnAutoPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public bool IsValid => ColorArrangementViewModelBase.ColorArrangementData.MetaData.ValidOfVersion > 0;
        /// <summary>
        /// The timestamp of the last history entry is used, or DateTime.MinValue when the history
        /// is empty.
        /// </summary>
        public DateTime LastModifyDateTime => ColorArrangementViewModelBase.ColorArrangementData.MetaData.ModificationHistory.Any() ? ColorArrangementViewModelBase.ColorArrangementData.MetaData.ModificationHistory.Last().Timestamp : DateTime.MinValue;

        public string Name
        {
            get => ColorArrangementViewModelBase.Name;

            set
            {
                // Unchanged, null and whitespace-only names are ignored.
                if (Name != value && !string.IsNullOrWhiteSpace(value))
                {
                    // Only local elements that are local view models get the new name; for any
                    // other element the notification below is still raised while Name keeps its
                    // old value.
                    if (ColorArrangementViewModelBase.IsLocalElement)
                    {
                        if (ColorArrangementViewModelBase is IColorArrangementLocalViewModel localViewModel)
                        {
                            localViewModel.MetaDataViewModel.Name = value;
                        }
                    }
                    OnAutoPropertyChanged(nameof(Name));
                }
            }
        }

        public ColorArrangementListViewModel ParentViewModel { get; }

        internal bool IsUsed
        {
            get
            {
                // Non-local wrappers always report false.
                return ColorArrangementViewModelBase is IColorArrangementLocalViewModel localViewModel && localViewModel.IsUsed;
            }
        }

        /// <summary>
        /// A new validator that rejects empty values is built on every read of this property.
        /// </summary>
        public Validator GroupNameValidation
        {
            get
            {
                var validator = new Validator();
                validator.AddRule(new DenyEmptyValueRule());
                return validator;
            }
        }

        public void Cleanup()
        {
            if (ColorArrangementViewModelBase is IColorArrangementLocalViewModel localViewModel)
            {
                localViewModel.MetaDataViewModel.Changed -= OnLocalKnittingElementChanged;
            }
        }

        /// <summary>
        /// Refreshes the text bindings after a language switch.
        /// </summary>
        public void ChangeLanguage()
        {
            OnPropertyChanged(() => Name);
            OnPropertyChanged(() => Translation);
        }

        public override void SetGlobalStatus(bool value)
        {
            isInGlobalStatus = value;
            OnPropertyChanged(() => IsInGlobalStatus);
            if (value)
            {
                // The parent is only told when the status is set; setting false does not clear the
                // parent's KnittingElementInGlobalStatus.
                ParentViewModel.KnittingElementInGlobalStatus = this;
            }
        }

        /// <summary>
        /// True if the local view model reports itself as used, or if the project's usage data
        /// lists its key; non-local arrangements are never referenced.
        /// </summary>
        internal bool GetIsReferenced()
        {
            if (IsUsed)
            {
                return true;
            }
            if (ColorArrangementViewModelBase is IColorArrangementLocalViewModel localViewModel)
            {
                return ParentViewModel.PatternProjectDataViewModel.PatternProjectData.UsedInformation.IsColorArrangementUsed(localViewModel.Key);
            }
            return false;
        }

        private void OnLocalKnittingElementChanged(object sender, EventArgs<ColorArrangementMetaDataProperties> e)
        {
            // Each metadata property maps to the bindable properties derived from it;
            // ValidOfVersion feeds both IsChecked and IsValid, and any other value is ignored.
            switch (e.Argument)
            {
                case ColorArrangementMetaDataProperties.Name:
                    OnPropertyChanged(() => Name);
                    break;
                case ColorArrangementMetaDataProperties.IsOutOfDate:
                    OnPropertyChanged(() => IsOutOfDate);
                    break;
                case ColorArrangementMetaDataProperties.ValidOfVersion:
                    OnPropertyChanged(() => IsChecked);
                    OnPropertyChanged(() => IsValid);
                    break;
            }
        }
    }
}
