using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using System;
using System.Linq.Expressions;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node
{

    /// <seealso cref="Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node.BaseNodeViewModel" />
    /// <seealso cref="Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node.IBindOffRefViewModel" />
    /// <seealso cref="Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node.IFillingKnittingElement" />
    /// <seealso cref="Phx.Components.ViewModelFactory.Base.IRepositoryBindingBase" />
    public class BindOffRefViewModel : BaseNodeViewModel, IBindOffRefViewModel
    {
        /// <summary>
        /// Handlers are kept as weak references, so a subscriber that is never removed can still be
        /// collected. Cleared in Cleanup.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
        private IKnittingActionViewModelBase defaultFillingKnittingActionViewModel;
        private IKnittingActionViewModelBase knittingActionViewModelBase;
        private KnittingActionIdentifierWithInheritanceAndPatternElementViewModel fillingKnittingActionIdentifierWithInheritanceViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="BindOffRefViewModel" /> class.
        /// </summary>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <param name="defaultShapeLineValuesViewModel">The default shape line values view model.</param>
        public BindOffRefViewModel(TableItemShapeLineViewModel parentViewModel, IDefaultShapeLineValuesViewModel defaultShapeLineValuesViewModel)
            : base(parentViewModel, defaultShapeLineValuesViewModel)
        {
            // Both subscriptions are removed again in Cleanup. MainLine is only set for sub lines.
            ParentViewModel.ItemChanged += OnParentViewModelChanged;
            if (MainLine != null)
            {
                MainLine.ItemChanged += OnMainLineChanged;
            }
        }

        /// <inheritdoc />
        public IKnittingActionViewModelBase DefaultFillingKnittingActionViewModel
        {
            get
            {
                // Cached. Must be reset to null whenever the inherited id can change, or a stale
                // action is shown.
                return defaultFillingKnittingActionViewModel ??= RepositoryCollectionViewModel.GetKnittingActionItemViewModel(DefaultFillingUnionKeyOrId);
            }
        }

        /// <inheritdoc />
        public IKnittingActionIdentifierWithInheritanceAndPatternElementViewModel FillingKnittingActionIdentifierWithInheritanceViewModel
        {
            get
            {
                // Created once with the current and default ids. Afterwards the change handlers
                // push new values into it.
                return fillingKnittingActionIdentifierWithInheritanceViewModel ??=
                    new KnittingActionIdentifierWithInheritanceAndPatternElementViewModel(RepositoryCollectionViewModel, FillingUnionKeyOrId, DefaultFillingUnionKeyOrId, null, Key16.Empty);
            }
        }

        /// <summary>
        /// Gets the default filling union key or identifier.
        /// </summary>
        public UnionKeKeyOrId DefaultFillingUnionKeyOrId
        {
            get
            {
                // A sub line inherits only a value set explicitly on its main line. If the main
                // line has no value of its own, the sub line falls back to the line defaults, not
                // to the main line's default.
                if (ParentViewModel.IsSubLine && MainLine?.BindOffViewModel.FillingUnionKeyOrId != null)
                {
                    return MainLine.BindOffViewModel.FillingUnionKeyOrId.Value;
                }
                return DefaultShapeLineValuesViewModel.BindOffKnittingElement;
            }
        }

        /// <summary>
        /// Gets the filling knitting action view model.
        /// </summary>
        public IKnittingActionViewModelBase FillingKnittingActionViewModel
        {
            get
            {
                // Null when nothing is set on this line. Callers use
                // DefaultFillingKnittingActionViewModel in that case.
                if (FillingUnionKeyOrId != null)
                {
                    return knittingActionViewModelBase ??= RepositoryCollectionViewModel.GetKnittingActionItemViewModel(FillingUnionKeyOrId.Value);
                }
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the filling union key or identifier.
        /// </summary>
        public UnionKeKeyOrId? FillingUnionKeyOrId
        {
            get => ParentViewModel.DataItem.BindOffKnittingElement;
            set
            {
                // Setting the same value opens no transaction, so no empty undo step is recorded.
                if (FillingUnionKeyOrId != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.ShapeShadowableModified,
                        () => ParentViewModel.DataItem.BindOffKnittingElement = value);
            }
        }

        public UnionKeyOrId? FillingPatternElementKeyOrId
        {
            get => ParentViewModel.DataItem.FadeOut.FillingPatternElementKeyOrId;
            set
            {
                // Writes into FadeOut, not the bind-off data, and uses the same transaction id as
                // the filling action.
                if (!FillingPatternElementKeyOrId.Equals(value))
                    TransactionManagerHelper.UseTransaction(TransactionId.ShapeShadowableModified,
                        () => ParentViewModel.DataItem.FadeOut.FillingPatternElementKeyOrId = value);
            }
        }

        public UnionKeyOrId DefaultPatternElementKeyOrId
        {
            get
            {
                // Same fallback order as DefaultFillingUnionKeyOrId, but it reads the main line's
                // fade-out view model.
                if (ParentViewModel.IsSubLine && MainLine?.FadeOutViewModel.FillingPatternElementKeyOrId != null)
                {
                    return MainLine.FadeOutViewModel.FillingPatternElementKeyOrId.Value;
                }
                return DefaultShapeLineValuesViewModel.FadeOutFillingPatternElementKeyOrId;
            }
        }

        /// <inheritdoc />
        public event EventHandler<EventArgs<BindOffRefProperties>> ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        /// <inheritdoc />
        public override void Cleanup()
        {
            // Handlers and caches are released so this node no longer keeps lines or repository
            // items alive.
            ParentViewModel.ItemChanged -= OnParentViewModelChanged;
            if (MainLine != null)
            {
                MainLine.ItemChanged -= OnMainLineChanged;
            }

            fillingKnittingActionIdentifierWithInheritanceViewModel = null;
            defaultFillingKnittingActionViewModel = null;
            knittingActionViewModelBase = null;
            itemChangedUiWeakEvent.Clear();
            base.Cleanup();
        }

        /// <inheritdoc />
        internal override void OnDefaultValuesChanged(object sender, EventArgs<DefaultShapeLineValueProperties> e)
        {
            // Reacts only when neither this line nor, for a sub line, its main line sets a value.
            // Otherwise the change in the defaults is hidden, but the default cache is dropped
            // anyway, as it is read while this line sets its own value too.
            if (e.Argument == DefaultShapeLineValueProperties.BindOffKnittingElement)
                defaultFillingKnittingActionViewModel = null;
            if (e.Argument == DefaultShapeLineValueProperties.BindOffKnittingElement &&
                ShouldPropertyChangedByDefaultChanged(m => m.BindOffViewModel.FillingUnionKeyOrId, () => OnPropertyChanged(() => FillingUnionKeyOrId)))
            {
                if (fillingKnittingActionIdentifierWithInheritanceViewModel != null)
                {
                    // Passes the new effective default into the identifier view model without
                    // creating it.
                    fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultUnionKeKeyOrId = DefaultFillingUnionKeyOrId;
                }
                knittingActionViewModelBase = null;
                OnPropertyChanged(() => FillingKnittingActionViewModel);
                OnPropertyChanged(() => DefaultFillingKnittingActionViewModel);
                itemChangedUiWeakEvent.FireEvent(this, new EventArgs<BindOffRefProperties>(BindOffRefProperties.FillingUnionKeyOrId));
            }
        }

        private void OnMainLineChanged(object sender, EventArgs<TableItemShapeLineViewModelProperties> e)
        {
            // Reacts only when this line has no value of its own, since only then does it inherit
            // from the main line. The default cache is dropped in either case.
            if (e.Argument == TableItemShapeLineViewModelProperties.BindOffKnittingElement)
                defaultFillingKnittingActionViewModel = null;
            if (e.Argument == TableItemShapeLineViewModelProperties.BindOffKnittingElement && ShouldPropertyChangedByMainLineChanged(FillingUnionKeyOrId, () => OnPropertyChanged(() => DefaultFillingUnionKeyOrId)))
            {
                if (fillingKnittingActionIdentifierWithInheritanceViewModel != null)
                {
                    fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultUnionKeKeyOrId = DefaultFillingUnionKeyOrId;
                }
                knittingActionViewModelBase = null;
                OnPropertyChanged(() => FillingKnittingActionViewModel);
                OnPropertyChanged(() => DefaultFillingKnittingActionViewModel);
                itemChangedUiWeakEvent.FireEvent(this, new EventArgs<BindOffRefProperties>(BindOffRefProperties.FillingUnionKeyOrId));
            }
        }

        /// <summary>
        /// Fired for this line's own bind-off changes. Only its own value and resolved action
        /// change, so the default cache is kept; the identifier view model takes the default
        /// again, since a default change while this line had its own value did not reach it.
        /// </summary>
        private void OnParentViewModelChanged(object sender, EventArgs<TableItemShapeLineViewModelProperties> e)
        {
            if (e.Argument == TableItemShapeLineViewModelProperties.BindOffKnittingElement)
            {
                if (fillingKnittingActionIdentifierWithInheritanceViewModel != null)
                {
                    fillingKnittingActionIdentifierWithInheritanceViewModel.UnionKeKeyOrId = FillingUnionKeyOrId;
                    fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultUnionKeKeyOrId = DefaultFillingUnionKeyOrId;
                }
                OnPropertyChanged(() => FillingUnionKeyOrId);
                knittingActionViewModelBase = null;
                OnPropertyChanged(() => FillingKnittingActionViewModel);
                itemChangedUiWeakEvent.FireEvent(this, new EventArgs<BindOffRefProperties>(BindOffRefProperties.FillingUnionKeyOrId));
            }
        }

        /// <summary>
        /// Should the property changed be fired, because the DefaultValue changed and the property is not set.
        /// </summary>
        /// <typeparam name="TValueType">The type of the value type.</typeparam>
        /// <param name="getValueFunction">The get value function.</param>
        /// <param name="propertyChanged">The property changed.</param>
        /// <returns></returns>
        private bool ShouldPropertyChangedByDefaultChanged<TValueType>(Func<TableItemShapeLineViewModel, TValueType?> getValueFunction, Action propertyChanged) where TValueType : struct
        {
            if (getValueFunction(ParentViewModel) == null)
            {
                // For a sub line without a main line, this takes the else branch and counts the
                // defaults as the direct source.
                if (ParentViewModel.IsSubLine && MainLine != null)
                {
                    if (getValueFunction(MainLine) == null)
                    {
                        propertyChanged();
                        return true;
                    }
                }
                else
                {
                    propertyChanged();
                    return true;
                }
            }
            return false;
        }
    }
}
