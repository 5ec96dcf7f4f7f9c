/*
 * Wraps a module arrangement view model as one list entry, exposing its name, dates, validity and
 * selection and drop-line state for binding. The constructor subscribes to the wrapped view
 * model's PropertyChanged, which re-raises every property. When the parent's collection returns a
 * local view model for the arrangement data, it also subscribes to that model's metadata Changed
 * event, which maps each metadata change to targeted notifications. Cleanup removes both
 * subscriptions, looking the local view model up again the same way. A click puts the arrangement
 * into global status, and SetGlobalStatus records this wrapper on the parent list.
 */
using JetBrains.Annotations;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList.Helper;
using Phx.Components.UI.VmControls.Common.Helpers;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

using System;
using System.ComponentModel;
using System.Linq;

using Phx.Components.UI.BasicControls.MouseHandling;

using Dalranix.Motion;


namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.ModuleArrangementList
{
    public class ModuleArrangementItemWrapperViewModel : KnittingElementWrapperViewModelBase, IMultiRenaming
    {
        private bool isSelected;
        private bool isDropLineVisible;

        public ModuleArrangementItemWrapperViewModel(ModuleArrangementListViewModel parentViewModel, IModuleArrangementViewModelBase moduleArrangementViewModelBase)
            : base(moduleArrangementViewModelBase)
        {
            ParentViewModel = parentViewModel;
            ModuleArrangementViewModelBase = moduleArrangementViewModelBase;
            // Any change on the wrapped view model refreshes all bindings of this wrapper; Cleanup
            // removes this handler.
            ModuleArrangementViewModelBase.PropertyChanged += OnKnittingElementItemViewModelPropertyChanged;

            IModuleArrangementData moduleArrangementData = ModuleArrangementViewModelBase.ModuleArrangementData;
            // The lookup may return null, in which case ModuleArrangementLocalViewModel stays null
            // and no metadata handler is attached.
            IModuleArrangementLocalViewModel moduleArrangementLocalViewModel = ParentViewModel.PatternProjectDataViewModel.ModuleArrangementCollectionViewModel.GetModuleArrangementLocalViewModel(moduleArrangementData);

            if (moduleArrangementLocalViewModel != null)
            {
                moduleArrangementLocalViewModel.MetaDataViewModel.Changed += OnLocalKnittingElementChanged;
                ModuleArrangementLocalViewModel = moduleArrangementLocalViewModel;
            }
        }


        /// <summary>
        /// Passes ModuleArrangementLocalViewModel as it is, so it is null when the constructor's
        /// lookup found no local view model.
        /// </summary>
        [UsedImplicitly]
        public void OnClickHandler(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            GlobalStatusHelper.SetModuleArrangementToGlobalStatus(ModuleArrangementLocalViewModel, ParentViewModel.PatternProjectDataViewModel);
        }


        #region IKnittingElementWrapperViewModel Members

        /// <summary>
        /// Firmware arrangements are reported as not renameable.
        /// </summary>
        public bool CanBeRenamed
        {
            get
            {
                return !ModuleArrangementViewModelBase.IsFirmware;
            }
        }
        public IModuleArrangementLocalViewModel ModuleArrangementLocalViewModel { get; }
        /// <summary>
        /// Creation time is the timestamp of the first modification history entry, or
        /// DateTime.MinValue when the history is empty.
        /// </summary>
        public DateTime DateCreated
        {
            get
            {
                if (!ModuleArrangementViewModelBase.ModuleArrangementData.MetaData.ModificationHistory.Any())
                {
                    return DateTime.MinValue;
                }

                return ModuleArrangementViewModelBase.ModuleArrangementData.MetaData.ModificationHistory.First().Timestamp;
            }
        }

        /// <summary>
        /// Any nonzero ValidOfVersion counts as checked, while IsValid needs a positive one: with
        /// -1, IsChecked is true and IsValid is false.
        /// </summary>
        public bool IsChecked => ModuleArrangementViewModelBase.ModuleArrangementData.MetaData.ValidOfVersion != 0;

        public bool IsFirmware => ModuleArrangementViewModelBase.IsFirmware;

        public bool IsDropLineVisible
        {
            get => isDropLineVisible;
            set
            {
                // Notifies only on an actual change, so setting the same value raises nothing.
                if (IsDropLineVisible != value)
                {
                    isDropLineVisible = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsOutOfDate => ModuleArrangementViewModelBase.ModuleArrangementData.MetaData.IsOutOfDate;

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (IsSelected != value)
                {
                    isSelected = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsValid => ModuleArrangementViewModelBase.ModuleArrangementData.MetaData.ValidOfVersion > 0;
        public IModuleArrangementViewModelBase ModuleArrangementViewModelBase { get; }

        /// <summary>
        /// Uses the last history entry, mirroring DateCreated, and returns DateTime.MinValue for an
        /// empty history.
        /// </summary>
        public DateTime LastModifyDateTime
        {
            get
            {
                if (!ModuleArrangementViewModelBase.ModuleArrangementData.MetaData.ModificationHistory.Any())
                {
                    return DateTime.MinValue;
                }

                return ModuleArrangementViewModelBase.ModuleArrangementData.MetaData.ModificationHistory.Last().Timestamp;
            }
        }

        public string Name
        {
            get => ModuleArrangementViewModelBase.Name;
            set
            {
                // Null, empty, whitespace-only and unchanged names are ignored. The value is
                // written to the metadata only for the RepositoryKnittingArrangeElement kind when
                // the wrapped object also implements the local view model interface; the getter
                // then reads it back through the wrapped view model's Name.
                if (Name != value &&
                    !string.IsNullOrWhiteSpace(value))
                {
                    if (ModuleArrangementViewModelBase.KnittingActionKind == KnittingActionKind.RepositoryKnittingArrangeElement)
                    {
                        if (ModuleArrangementViewModelBase is IModuleArrangementLocalViewModel moduleArrangementLocalViewModel)
                        {
                            moduleArrangementLocalViewModel.MetaDataViewModel.Name = value;
                        }
                    }

                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Size is always empty for module arrangements.
        /// </summary>
        public KnittingElementSize ObjectSize => KnittingElementSize.Empty;

        public ModuleArrangementListViewModel ParentViewModel { get; }

        #endregion

        #region IKnittingElementViewModel Members
        /// <summary>
        /// True only for the LocalKnittingArrangeElement kind when the wrapped object implements
        /// the local interface; every other case reports false.
        /// </summary>
        internal bool IsUsed
        {
            get
            {
                if (ModuleArrangementViewModelBase.KnittingActionKind == KnittingActionKind.LocalKnittingArrangeElement)
                {
                    if (ModuleArrangementViewModelBase is IModuleArrangementLocalViewModel moduleArrangementLocalViewModel)
                    {
                        return moduleArrangementLocalViewModel.IsUsed;
                    }
                }

                return false;
            }
        }
        #endregion


        /// <summary>
        /// Gets the group name validator.
        /// </summary>
        public Validator GroupNameValidation
        {
            get
            {
                // A fresh validator is built on each read and rejects empty values.
                var validator = new Validator();
                validator.AddRule(new DenyEmptyValueRule());
                return validator;
            }
        }


        #region IKnittingElementWrapperViewModel Members

        public void Cleanup()
        {
            // The null check lets Cleanup run without failing when no wrapped view model is set.
            if (ModuleArrangementViewModelBase != null)
            {
                ModuleArrangementViewModelBase.PropertyChanged -= OnKnittingElementItemViewModelPropertyChanged;

                IModuleArrangementData moduleArrangementData = ModuleArrangementViewModelBase.ModuleArrangementData;
                // The local view model is resolved from the arrangement data again, as in the
                // constructor, to detach the metadata handler.
                IModuleArrangementLocalViewModel moduleArrangementLocalViewModel = ParentViewModel.PatternProjectDataViewModel.ModuleArrangementCollectionViewModel.GetModuleArrangementLocalViewModel(moduleArrangementData);

                if (moduleArrangementLocalViewModel != null)
                {
                    moduleArrangementLocalViewModel.MetaDataViewModel.Changed -= OnLocalKnittingElementChanged;
                }
            }
        }

        /// <summary>
        /// Re-raises Name and Translation so bound text refreshes after a language switch.
        /// </summary>
        public void ChangeLanguage()
        {
            OnPropertyChanged(() => Name);
            OnPropertyChanged(() => Translation);
        }
        #endregion


        /// <summary>
        /// Stores the flag in the base field and raises IsInGlobalStatus.
        /// </summary>
        public override void SetGlobalStatus(bool value)
        {
            isInGlobalStatus = value;
            OnPropertyChanged(() => IsInGlobalStatus);

            // Only true registers this wrapper on the parent; false leaves the parent's
            // KnittingElementInGlobalStatus as it was.
            if (value)
            {
                ParentViewModel.KnittingElementInGlobalStatus = this;
            }
        }

        #region Private Member


        /// <summary>
        /// An arrangement is referenced if IsUsed holds, or, for a local view model, if the
        /// project's usage information reports its key as used; anything else is unreferenced.
        /// </summary>
        internal bool GetIsReferenced()
        {
            if (IsUsed)
            {
                return true;
            }

            if (ModuleArrangementViewModelBase is IModuleArrangementLocalViewModel moduleArrangementLocalViewModel)
            {
                return ParentViewModel.PatternProjectDataViewModel.PatternProjectData.UsedInformation.IsModuleArrangementUsed(moduleArrangementLocalViewModel.Key);
            }

            return false;          
        }

        /// <summary>
        /// The specific property name is ignored; every property is refreshed.
        /// </summary>
        private void OnKnittingElementItemViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnAllPropertiesChanged();
        }


        private void OnLocalKnittingElementChanged(object sender, EventArgs<ModuleArrangementMetaDataProperties> e)
        {
            // Maps each metadata property to the wrapper properties derived from it; a
            // ValidOfVersion change affects both IsChecked and IsValid, and any other property
            // raises nothing.
            switch (e.Argument)
            {
                case ModuleArrangementMetaDataProperties.Name:
                    OnPropertyChanged(() => Name);
                    break;

                case ModuleArrangementMetaDataProperties.IsOutOfDate:
                    OnPropertyChanged(() => IsOutOfDate);
                    break;

                case ModuleArrangementMetaDataProperties.ValidOfVersion:
                    OnPropertyChanged(() => IsChecked);
                    OnPropertyChanged(() => IsValid);
                    break;

                default:
                    break;
            }
        }
        #endregion
    }
}
