/*
 * Base for module arrangement view models that holds five document and usage flags and leaves
 * color, width, arrangement data and thumbnail to derived classes. Each flag setter raises a
 * change notification only when the value differs, and the Set methods go through those same
 * setters.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements
{
    using System;
    using Data;
    using Data.PatternData;
    using Data.PatternData.KnittingElements;
    using Data.PatternData.State;
    using PatternCollection.Order.SinglePattern.Thumbnail;

    public abstract class ModuleArrangementViewModelBase : KnittingActionViewModelBase, IModuleArrangementViewModelBase
    {
        private bool hasDocumentFocus;
        private bool hasDocumentSelection;
        private bool hasDocumentOpen;
        private bool isReferenced;
        private bool isUsed;

        public abstract DataColor DataColor { get; }

        public abstract IModuleArrangementData ModuleArrangementData { get; }

        public abstract int Width { get; }

        /// <summary>
        /// Setting the current value again raises no notification; the four flags below follow the
        /// same pattern.
        /// </summary>
        public bool IsUsed
        {
            get => this.isUsed;

            set
            {
                if (this.IsUsed != value)
                {
                    this.isUsed = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool IsReferenced
        {
            get => this.isReferenced;

            set
            {
                if (this.IsReferenced != value)
                {
                    this.isReferenced = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool HasDocumentFocus
        {
            get => this.hasDocumentFocus;

            set
            {
                if (this.HasDocumentFocus != value)
                {
                    this.hasDocumentFocus = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool HasDocumentSelection
        {
            get => this.hasDocumentSelection;

            set
            {
                if (this.HasDocumentSelection != value)
                {
                    this.hasDocumentSelection = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool HasDocumentOpen
        {
            get => this.hasDocumentOpen;

            set
            {
                if (this.HasDocumentOpen != value)
                {
                    this.hasDocumentOpen = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public void SetDocumentOpen(bool value)
        {
            this.HasDocumentOpen = value;
        }

        public void SetDocumentFocus(bool value)
        {
            this.HasDocumentFocus = value;
        }

        public void SetDocumentSelection(bool value)
        {
            this.HasDocumentSelection = value;
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison by name: "B" sorts before "a" because 'B' has code 66
        /// and 'a' has code 97.
        /// </summary>
        public virtual int CompareTo(IModuleArrangementViewModelBase other)
        {
            return string.Compare(this.Name, other.Name, StringComparison.Ordinal);
        }

        /// <summary>
        /// Nothing to release here; derived classes override this.
        /// </summary>
        public override void Cleanup()
        {
        }

        /// <summary>
        /// Always 0, so any two elements compare as equal through this interface and no order is
        /// imposed.
        /// </summary>
        public int CompareTo(IKnittingElementViewModelBase other)
        {
            return 0;
        }

        public abstract IThumbnailViewModel ThumbnailViewModel { get; }

        public KnittingElementTypes KnittingElementType => KnittingElementTypes.ModuleArrangement;

        /// <summary>
        /// Reads ModuleArrangementData on every access, so in a derived class that loads metadata
        /// on demand this may trigger that load.
        /// </summary>
        public IStateDataBase StateData => ModuleArrangementData.StateData;
    }
}
