/*
 * Wraps a UnionKeKeyOrId and resolves it through the parent repository collection into one view
 * model: a pattern element, a color arrangement, or a knitting action item. For knitting action
 * items it also looks up the matching mirror kind, knitting technology and layer items from the
 * lists the static factory supplies. Assigning UnionKeKeyOrId is what triggers the lookup. The
 * pattern and color flags therefore have to be set before the key, because the lookup reads them
 * to pick its branch. Each property setter raises a change notification only when the stored value
 * actually changes.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingTechnology;
using Phx.Components.ViewModelFactory.StaticRepositories.KwLayer;
using Phx.Components.ViewModelFactory.StaticRepositories.MirrorKind;
using static Phx.Components.ViewModelFactory.ViewModel;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection
{
    /// <summary>
    /// Erweitert einen "UnionKeKeyOrId" an sich um Informationen zum ViewModel und der jeweiligen ViewModelBase
    /// <para></para>
    /// sollten von durchzuführenden Änderungen Sprachressourcen betroffen sein, folgen Sie bitte den Hinweisen zur Lokalisierung:
    /// <para>"..Entwicklungsrichtlinien/Lokalisierung"</para>
    /// </summary>
    public class KnittingActionIdentifierViewModel : BindingBase, IKnittingActionIdentifierViewModel
    {
        #region Fields

        private UnionKeKeyOrId unionKeKeyOrId;
        private bool isEmpty;
        private IKnittingActionViewModelBase knittingActionViewModelBase;
        private IMirrorKindItemViewModel knittingElementMirrorKindViewModel;
        private IKnittingTechnologyItemViewModel knittingElementKnittingTechnologyViewModel;
        private IKwLayerItemViewModel knittingElementKwLayerViewModel;
        /// <summary>
        /// Together with isColorArrangement this picks the lookup branch in UpdateKnittingAction.
        /// Setting either flag on its own does not re-run the lookup; only a changed UnionKeKeyOrId
        /// or a direct call to UpdateKnittingAction does.
        /// </summary>
        private bool isPatternElement;
        private bool isColorArrangement;

        #endregion Fields

        /// <inheritdoc cref="IKnittingActionIdentifierViewModel"/>
        public bool IsPatternElement
        {
            get
            {
                return isPatternElement;
            }

            set
            {
                if (isPatternElement != value)
                {
                    isPatternElement = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <inheritdoc cref="IKnittingActionIdentifierViewModel"/>
        public bool IsColorArrangement
        {
            get
            {
                return isColorArrangement;
            }

            set
            {
                if (isColorArrangement != value)
                {
                    isColorArrangement = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <inheritdoc cref="IKnittingActionIdentifierViewModel"/>
        public UnionKeKeyOrId UnionKeKeyOrId
        {
            get
            {
                return unionKeKeyOrId;
            }

            set
            {
                // Uses whatever equality UnionKeKeyOrId defines. An equal value skips both the
                // lookup and the notification.
                if (UnionKeKeyOrId != value)
                {
                    unionKeKeyOrId = value;
                    // The lookup runs before this property's own notification. Listeners of
                    // UnionKeKeyOrId therefore already see the new KnittingActionViewModel and
                    // sub-items, whose notifications were raised first.
                    UpdateKnittingAction();
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <inheritdoc cref="IKnittingActionIdentifierViewModel"/>
        public IRepositoryCollectionViewModel RepositoryCollectionViewModel { get; }

        #region Ctor

        /// <summary>
        /// Erstellt eine neue Instanz der Klasse "KnittingActionIdentifierViewModel"
        /// </summary>
        /// <param name="repositoryCollectionViewModel">das übergeordnete ViewModel</param>
        /// <param name="unionKeKeyOrId">zu behandelnde DatanContainer</param>
        /// <param name="isPatternElement">gibt an ob es ein PatternElement ist</param>
        /// <param name="isColorArrangement">gibt an ob es ein ColorArrangement ist</param>
        public KnittingActionIdentifierViewModel(IRepositoryCollectionViewModel repositoryCollectionViewModel, UnionKeKeyOrId unionKeKeyOrId,
            bool isPatternElement = false, bool isColorArrangement = false )
        {
            // Must be assigned before UnionKeKeyOrId below, because the setter's lookup calls into
            // this repository collection.
            RepositoryCollectionViewModel = repositoryCollectionViewModel;
            
            // The flags are set before the key so that the first lookup, triggered on the next
            // lines, takes the right branch.
            IsPatternElement = isPatternElement;
            IsColorArrangement = isColorArrangement;

            // Assigning through the property rather than the field runs UpdateKnittingAction, so
            // the view models are resolved during construction.
            UnionKeKeyOrId = unionKeKeyOrId;
        }
        #endregion Ctor

        #region Methods

        /// <summary>
        /// Takes exactly one path. An empty key clears everything; otherwise IsPatternElement is
        /// checked before IsColorArrangement, and anything else is treated as a knitting action. If
        /// both flags are true, only the pattern element lookup runs.
        /// </summary>
        internal void UpdateKnittingAction()
        {
            // With an empty key all four resolved properties are set to null, so no view model
            // from an earlier key survives.
            if(this.unionKeKeyOrId.IsEmpty)
            {
                // IsEmpty is true on this path, so this assignment sets it to true.
                IsEmpty = this.unionKeKeyOrId.IsEmpty;
                KnittingActionViewModel = null;
                KnittingElementMirrorKindViewModel = null;
                KnittingElementKnittingTechnologyViewModel = null;
                KnittingElementKwLayerViewModel = null;
                return;
            }

            IsEmpty = false;

            if (IsPatternElement)
            {
                // Only knitting action items carry mirror kind, technology and layer, so the three
                // sub-items are cleared in this branch and in the color arrangement branch.
                KnittingActionViewModel = RepositoryCollectionViewModel.GetPatternElementViewModelBase(this.unionKeKeyOrId);

                KnittingElementMirrorKindViewModel = null;
                KnittingElementKnittingTechnologyViewModel = null;
                KnittingElementKwLayerViewModel = null;
            }
            else if(IsColorArrangement)
            {
                KnittingActionViewModel = RepositoryCollectionViewModel.GetColorArrangementItemViewModel(this.unionKeKeyOrId);

                KnittingElementMirrorKindViewModel = null;
                KnittingElementKnittingTechnologyViewModel = null;
                KnittingElementKwLayerViewModel = null;
            }
            else
            {
                KnittingActionViewModel = RepositoryCollectionViewModel.GetKnittingActionItemViewModel(this.unionKeKeyOrId);
                // The sub-items are resolved only when the repository returned a view model.
                // Otherwise they are cleared, even if the key holds mirror kind, technology or
                // layer values.
                if(KnittingActionViewModel!=null)
                {
                    // Each of these three lines works the same way. A null value on the key gives
                    // null; a set value picks the first factory item whose Value equals it. For
                    // example, a key with MirrorKind set and both KnittingTechnology and
                    // KnittingLayer null yields one mirror kind item and two nulls. First throws
                    // InvalidOperationException when a set value matches no item.
                    KnittingElementMirrorKindViewModel = this.unionKeKeyOrId.MirrorKind.HasValue ? MirrorKindItems.First(itm => itm.Value == this.unionKeKeyOrId.MirrorKind): null;
                    KnittingElementKnittingTechnologyViewModel = this.unionKeKeyOrId.KnittingTechnology.HasValue ? KnittingTechnologyItems.First(itm => itm.Value == this.unionKeKeyOrId.KnittingTechnology): null;
                    KnittingElementKwLayerViewModel = this.unionKeKeyOrId.KnittingLayer.HasValue ? KwLayerItems.First(itm => itm.Value == this.unionKeKeyOrId.KnittingLayer) : null;
                }
                else
                {
                    KnittingElementMirrorKindViewModel = null;
                    KnittingElementKnittingTechnologyViewModel =null;
                    KnittingElementKwLayerViewModel = null;
                }
                
            }
        }

        /// <summary>
        /// Asks the static factory for its mirror kind view model on every access and returns its
        /// Items. Nothing is cached here, and the two properties below work the same way.
        /// </summary>
        private IEnumerable<IMirrorKindItemViewModel> MirrorKindItems
        {
            get
            {
                return Phx.Components.ViewModelFactory.ViewModel.Factory.GetMirrorKindViewModel().Items;
            }
        }

        private IEnumerable<IKnittingTechnologyItemViewModel> KnittingTechnologyItems
        {
            get
            {
                return Phx.Components.ViewModelFactory.ViewModel.Factory.GetKnittingTechnologyViewModel().Items;
            }
        }

        private IEnumerable<IKwLayerItemViewModel> KwLayerItems
        {
            get
            {
                return Phx.Components.ViewModelFactory.ViewModel.Factory.GetKwLayerViewModel().Items;
            }
        }


        #endregion Methods
        #region Properties

        /// <inheritdoc cref="IKnittingActionIdentifierViewModel"/>
        public bool IsEmpty
        {
            get
            {
                return isEmpty;
            }

            private set
            {
                // The setter is private, so IsEmpty changes only through UpdateKnittingAction.
                if (IsEmpty != value)
                {
                    isEmpty = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <inheritdoc cref="IKnittingActionIdentifierViewModel"/>
        public IKnittingActionViewModelBase KnittingActionViewModel
        {
            get
            {
                return knittingActionViewModelBase;
            }
            private set
            {
                // These properties are typed as interfaces, so != compares references. A
                // notification is raised only when a different instance is assigned, and assigning
                // null over null stays silent. The three sub-item properties below follow the same
                // rule.
                if (KnittingActionViewModel != value)
                {
                    knittingActionViewModelBase = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <inheritdoc cref="IKnittingActionIdentifierViewModel"/>
        public IMirrorKindItemViewModel KnittingElementMirrorKindViewModel
        {
            get
            {
                return knittingElementMirrorKindViewModel;
            }

            private set
            {
                if (KnittingElementMirrorKindViewModel != value)
                {
                    knittingElementMirrorKindViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <inheritdoc cref="IKnittingActionIdentifierViewModel"/>
        public IKnittingTechnologyItemViewModel KnittingElementKnittingTechnologyViewModel
        {
            get
            {
                return knittingElementKnittingTechnologyViewModel;
            }

            private set
            {
                if (KnittingElementKnittingTechnologyViewModel != value)
                {
                    knittingElementKnittingTechnologyViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <inheritdoc cref="IKnittingActionIdentifierViewModel"/>
        public IKwLayerItemViewModel KnittingElementKwLayerViewModel
        {
            get
            {
                return knittingElementKwLayerViewModel;
            }

            private set
            {
                if (KnittingElementKwLayerViewModel != value)
                {
                    knittingElementKwLayerViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion Properties
    }
}
