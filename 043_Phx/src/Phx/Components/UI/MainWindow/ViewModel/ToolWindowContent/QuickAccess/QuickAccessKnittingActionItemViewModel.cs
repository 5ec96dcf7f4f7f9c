/*
 * Wraps one knitting element view model as an entry of a quick access list. It exposes repository
 * metadata (author, dates, file schema, size), module type, a selection flag and a global status
 * flag. Each repository-based property takes the repository item of the repository view model,
 * replaces it with the link view model's item when the wrapper is a link, and then switches on the
 * item's repository interface. The constructor subscribes to the wrapped element's PropertyChanged
 * and re-raises it as a change of all properties. Cleanup removes that subscription. A click puts
 * the item into the parent's global status unless its file schema compares as incompatible.
 */
using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.Repository;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList.Helper;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList.StructureElement;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList.TextureElementAndMappingViaPiSnippet;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.QuickAccess
{
    public class QuickAccessKnittingActionItemViewModel : KnittingElementWrapperViewModelBase
    {
        #region Fields

        /// <summary>
        /// Backing field of IsSelected; the setter only writes it and notifies when the value
        /// actually changes.
        /// </summary>
        private bool isSelected;

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Keeps both the parent list and the wrapped element. The repository view is derived from
        /// the wrapped element's type rather than passed separately.
        /// </summary>
        public QuickAccessKnittingActionItemViewModel(
            QuickAccessKnittingActionListViewModel parentViewModel,
            IKnittingElementViewModelBase knittingActionViewModelBase)
            : base(knittingActionViewModelBase)
        {
            ParentViewModel = parentViewModel;
            KnittingElementBaseItemViewModelBase = knittingActionViewModelBase;

            // This handler keeps the wrapped element referencing this wrapper until Cleanup
            // detaches it.
            KnittingElementBaseItemViewModelBase.PropertyChanged += OnKnittingElementItemViewModelPropertyChanged;
            // KnittingActionRepositoryViewModelBase stays null when the wrapped element does not
            // implement the repository interface. Author, the dates, FileSchema, ObjectSize,
            // RepositoryItemType and SortIndex all dereference it.
            if (KnittingElementBaseItemViewModelBase is IKnittingActionRepositoryViewModelBase knittingActionRepositoryViewModelBase)
                KnittingActionRepositoryViewModelBase = knittingActionRepositoryViewModelBase;
        }
        #endregion // Constructors

        #region Properties
        /// <summary>
        /// Falls back to an empty string when the item matches none of the four repository
        /// interfaces, for example a needle action. If an item implements several interfaces, the
        /// first matching case wins.
        /// </summary>
        public string Author
        {
            get
            {
                var repoItem = this.KnittingActionRepositoryViewModelBase.RepositoryItemBase;
                if (this.KnittingActionRepositoryViewModelBase is IKnittingActionRepositoryLinkViewModel linkViewModel)
                    repoItem = linkViewModel.RepositoryItemBase;


                switch (repoItem)
                {
                    case IRepositoryColorArrangement repositoryColorArrangement:
                        return repositoryColorArrangement.Author;
                    case IRepositoryModule repositoryModule:
                        return repositoryModule.Author;
                    case IRepositoryModuleArrangement repositoryModuleArrangement:
                        return repositoryModuleArrangement.Author;
                    case IRepositoryPatternElement repositoryPatternElement:
                        return repositoryPatternElement.Author;
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Returns DateTime.Now when the item matches no case or its DateCreated is null, so for
        /// such items the value differs on every read.
        /// </summary>
        public DateTime DateCreated
        {
            get
            {
                var repoItem = this.KnittingActionRepositoryViewModelBase.RepositoryItemBase;
                if (this.KnittingActionRepositoryViewModelBase is IKnittingActionRepositoryLinkViewModel linkViewModel)
                    repoItem = linkViewModel.RepositoryItemBase;

                DateTime? dateCreated = null;
                switch (repoItem)
                {
                    case IRepositoryColorArrangement repositoryColorArrangement:
                        dateCreated = repositoryColorArrangement.DateCreated;
                        break;
                    case IRepositoryModule repositoryModule:
                        dateCreated = repositoryModule.DateCreated;
                        break;
                    case IRepositoryModuleArrangement repositoryModuleArrangement:
                        dateCreated = repositoryModuleArrangement.DateCreated;
                        break;
                    case IRepositoryPatternElement repositoryPatternElement:
                        dateCreated = repositoryPatternElement.DateCreated;
                        break;
                }

                if (dateCreated != null)
                    return dateCreated.Value;

                return DateTime.Now;
            }
        }

        /// <summary>
        /// The result feeds IsFileVersionIncompatible. An unmatched item yields an empty schema
        /// string.
        /// </summary>
        public string FileSchema
        {
            get
            {
                var repoItem = this.KnittingActionRepositoryViewModelBase.RepositoryItemBase;
                if (this.KnittingActionRepositoryViewModelBase is IKnittingActionRepositoryLinkViewModel linkViewModel)
                    repoItem = linkViewModel.RepositoryItemBase;


                switch (repoItem)
                {
                    case IRepositoryColorArrangement repositoryColorArrangement:
                        return repositoryColorArrangement.FileSchema;
                    case IRepositoryModule repositoryModule:
                        return repositoryModule.FileSchema;
                    case IRepositoryModuleArrangement repositoryModuleArrangement:
                        return repositoryModuleArrangement.FileSchema;
                    case IRepositoryPatternElement repositoryPatternElement:
                        return repositoryPatternElement.FileSchema;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Resolves the storage schema from the dependency injection container on every read. Only
        /// a positive comparison result counts as incompatible; zero or negative is treated as
        /// compatible.
        /// </summary>
        public bool IsFileVersionIncompatible
        {
            get
            {
                return DependencyInjectionFactory.GetInstance<IStorageSchema>().CompareToCurrent(this.FileSchema) > 0;
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                // The comparison suppresses redundant notifications when bindings write back the
                // same value.
                if (this.IsSelected != value)
                {
                    this.isSelected = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }
        public IKnittingActionRepositoryViewModelBase KnittingActionRepositoryViewModelBase { get; }
        public IKnittingElementViewModelBase KnittingElementBaseItemViewModelBase { get; }

        /// <summary>
        /// Read straight from the wrapped element, so it does not depend on the repository view
        /// being set.
        /// </summary>
        public KnittingElementTypes KnittingElementType => this.KnittingElementBaseItemViewModelBase.KnittingElementType;

        /// <summary>
        /// Same pattern and DateTime.Now fallback as DateCreated, but reading DateLastModify.
        /// </summary>
        public DateTime LastModifyDateTime
        {
            get
            {
                var repoItem = this.KnittingActionRepositoryViewModelBase.RepositoryItemBase;
                if (this.KnittingActionRepositoryViewModelBase is IKnittingActionRepositoryLinkViewModel linkViewModel)
                    repoItem = linkViewModel.RepositoryItemBase;

                DateTime? dateLastModify = null;
                switch (repoItem)
                {
                    case IRepositoryColorArrangement repositoryColorArrangement:
                        dateLastModify = repositoryColorArrangement.DateLastModify;
                        break;
                    case IRepositoryModule repositoryModule:
                        dateLastModify = repositoryModule.DateLastModify;
                        break;
                    case IRepositoryModuleArrangement repositoryModuleArrangement:
                        dateLastModify = repositoryModuleArrangement.DateLastModify;
                        break;
                    case IRepositoryPatternElement repositoryPatternElement:
                        dateLastModify = repositoryPatternElement.DateLastModify;
                        break;
                }

                if (dateLastModify != null)
                    return dateLastModify.Value;

                return DateTime.Now;
            }
        }


        /// <summary>
        /// Non-module elements report Undefined instead of failing the type test.
        /// </summary>
        public ModuleSubTypes ModuleSubType
        {
            get
            {
                if (this.KnittingElementBaseItemViewModelBase is IModuleViewModelBase moduleViewModelBase)
                    return moduleViewModelBase.ModuleSubType;
                return ModuleSubTypes.Undefined;
            }
        }

        /// <summary>
        /// Like ModuleSubType, returns Undefined for anything that is not a module view model.
        /// </summary>
        public ModuleTypes ModuleType
        {
            get
            {
                if (this.KnittingElementBaseItemViewModelBase is IModuleViewModelBase moduleViewModelBase)
                    return moduleViewModelBase.ModuleType;
                return ModuleTypes.Undefined;
            }
        }

        /// <summary>
        /// Collects width, height and technic row height from the repository item and packs them
        /// into a KnittingElementSize. Only modules supply a technic row height and use
        /// VisualRowHeight as height. Needle actions are fixed at 1 by 1. Worked example: a module
        /// with Width 10, VisualRowHeight 4 and TechnicRowHeight null gives (10, 4, 0). An
        /// unmatched item gives (0, 0, 0).
        /// </summary>
        public KnittingElementSize ObjectSize
        {
            get
            {
                // The nullable values start at 0, so an unmatched item keeps zeros. Nulls can only
                // come from the repository item's own properties.
                int? width = 0;
                int? height = 0;
                int? technicRowHeight = 0;

                var repoItem = this.KnittingActionRepositoryViewModelBase.RepositoryItemBase;
                if (this.KnittingActionRepositoryViewModelBase is IKnittingActionRepositoryLinkViewModel linkViewModel)
                    repoItem = linkViewModel.RepositoryItemBase;


                switch (repoItem)
                {
                    case IRepositoryColorArrangement repositoryColorArrangement:
                        width = repositoryColorArrangement.Width;
                        height = repositoryColorArrangement.Height;
                        break;
                    case IRepositoryModule repositoryModule:
                        width = repositoryModule.Width;
                        height = repositoryModule.VisualRowHeight;
                        technicRowHeight = repositoryModule.TechnicRowHeight;
                        break;
                    case IRepositoryModuleArrangement repositoryModuleArrangement:
                        width = repositoryModuleArrangement.Width;
                        height = repositoryModuleArrangement.Height;
                        break;
                    case IRepositoryNeedleAction _:
                        width = 1;
                        height = 1;
                        break;
                    case IRepositoryPatternElement repositoryPatternElement:
                        width = repositoryPatternElement.Width;
                        height = repositoryPatternElement.Height;
                        break;
                }

                // Width goes to the first constructor argument, height to the second and technic
                // row height to the third. Each null becomes 0.
                int numberOfTechnicalCourses = 0;
                int numberOfVisualCourses = 0;
                int numberOfArrowFUnits = 0;

                if (width != null)
                    numberOfTechnicalCourses = width.Value;

                if (height != null)
                    numberOfVisualCourses = height.Value;

                if (technicRowHeight != null)
                    numberOfArrowFUnits = technicRowHeight.Value;

                return new KnittingElementSize(
                    numberOfTechnicalCourses,
                    numberOfVisualCourses,
                    numberOfArrowFUnits);
            }
        }

        /// <summary>
        /// The option is checked first, and &amp;&amp; short-circuits, so the thumbnail stream is
        /// not read when the option is off.
        /// </summary>
        public bool ShowFabricThumbnailToolTip
        {
            get
            {
                return this.ParentViewModel.GeneralOptionViewModel.ShowKnittingElementFabricThumbnail && this.KnittingElementBaseItemViewModelBase
                    .ThumbnailViewModel
                    .FabricThumbnailStream != null;
            }
        }

        public QuickAccessKnittingActionListViewModel ParentViewModel { get; }

        /// <summary>
        /// Unlike the properties above, this reads the repository view's own item and ignores a
        /// link's item.
        /// </summary>
        public RepositoryItemType? RepositoryItemType => this.KnittingActionRepositoryViewModelBase.RepositoryItemBase.RepositoryItemType;

        /// <summary>
        /// Also uses the repository view's own item, not the link's. The short value comes from the
        /// item's sort description.
        /// </summary>
        public short SortIndex => this.KnittingActionRepositoryViewModelBase.RepositoryItemBase.SortDescription.SortIndex();

        #endregion // Properties

        #region Methods
        /// <summary>
        /// Detaches the PropertyChanged handler attached in the constructor. Without it, the
        /// wrapped element keeps this wrapper alive and keeps triggering full refreshes.
        /// </summary>
        public void Cleanup()
        {
            KnittingElementBaseItemViewModelBase.PropertyChanged -= OnKnittingElementItemViewModelPropertyChanged;
        }

        /// <summary>
        /// Clicks on items whose file schema is incompatible are ignored. All other clicks are
        /// forwarded to the parent's global status handler with this item.
        /// </summary>
        [UsedImplicitly]
        public void OnClickHandler(object sender, MouseButtonEventArgs e)
        {
            if (!this.IsFileVersionIncompatible)
            {
                this.ParentViewModel.GlobalStatusHandler.SetItemInGlobalStatus(this);
            }
        }
        /// <summary>
        /// Stores the flag and notifies IsInGlobalStatus. Only when the flag is set does it
        /// register itself as the parent's KnittingElementInGlobalStatus. Clearing the flag leaves
        /// the parent's reference unchanged.
        /// </summary>
        public override void SetGlobalStatus(bool value)
        {
            this.isInGlobalStatus = value;
            
            this.OnPropertyChanged(() => this.IsInGlobalStatus);

            if (value)
            {
                this.ParentViewModel.KnittingElementInGlobalStatus = this;
            }
        }

        /// <summary>
        /// Any change on the wrapped element refreshes every property, because most properties here
        /// are computed from it or its repository item.
        /// </summary>
        private void OnKnittingElementItemViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnAllPropertiesChanged();    
        }
        #endregion // Methods
    }
}
