/*
 * Presents one fade-out record of a shape line to the UI. Each settable property reads from the
 * record and writes back through a ShapeLineChange transaction, but only when the new value
 * differs from the current one. Effective defaults come from the main line's fade-out view model
 * when this is a sub line, and otherwise from the line's default values view model. Three sources
 * drive notifications: the record's Changed event (OnFadeOutChanged), the main line's ItemChanged
 * event (OnFadeOutMainLineChanged) and default value changes (OnDefaultValuesChanged). Each
 * handler raises PropertyChanged, drops cached knitting action view models and re-raises
 * ItemChanged for subscribers such as sub lines. Cleanup removes the handlers the constructor
 * registered.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using System;
using Phx.Components.Data;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node
{
    /// <summary>
    /// The fade out ref view model.
    /// </summary>
    public class FadeOutRefViewModel : BaseNodeViewModel, IFadeOutRefViewModel
    {
        /// <summary>
        /// Backs the ItemChanged event. OnFadeOutChanged forwards every record change through it,
        /// while the other two handlers fire it only when the changed default or inherited value
        /// actually reaches this instance. Cleanup clears it.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new();


        /// <summary>
        /// The knitting action view model base.
        /// </summary>
        private IKnittingActionViewModelBase defaultFillingKnittingActionViewModel;
        /// <summary>
        /// Cache for FillingKnittingActionViewModel. It is not tied to the key it was built from,
        /// so every change of the filling key or the pattern element key must reset it to null, or
        /// a stale view model would be returned.
        /// </summary>
        private IKnittingActionViewModelBase knittingActionViewModelBase;


        /// <summary>
        /// The knitting action identifier with inheritance and pattern element view model.
        /// </summary>
        private IKnittingActionIdentifierWithInheritanceAndPatternElementViewModel
            fillingKnittingActionIdentifierWithInheritanceViewModel;


        /// <summary>
        /// The default jacquard knitting action item view model.
        /// </summary>
        private IKnittingActionViewModelBase defaultJacquardFillingKnittingActionViewModel;
        /// <summary>
        /// Cache for JacquardFillingKnittingActionViewModel. It is reset whenever the jacquard
        /// filling key changes, for the same reason as the filling cache.
        /// </summary>
        private IKnittingActionViewModelBase jacquardKnittingActionItemViewModel;


        /// <summary>
        /// The default action with inheritance view model.
        /// </summary>
        private IKnittingActionIdentifierWithInheritanceAndPatternElementViewModel
            jacquardFillingKnittingActionIdentifierWithInheritanceViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="FadeOutRefViewModel"/> class.
        /// </summary>
        /// <param name="parentViewModel">
        /// The parent view model.
        /// </param>
        /// <param name="defaultShapeLineValuesViewModel">
        /// The default shape line values view model.
        /// </param>
        /// <param name="fadeOutRef">
        /// The fade out ref.
        /// </param>
        public FadeOutRefViewModel(
            TableItemShapeLineViewModel parentViewModel,
            IDefaultShapeLineValuesViewModel defaultShapeLineValuesViewModel,
            IFadeOutRef? fadeOutRef)
            : base(parentViewModel, defaultShapeLineValuesViewModel)
        {
            // The record must be stored before the next line subscribes to its Changed event. All
            // getters and setters below also read through this property.
            this.FadeOutRef = fadeOutRef!;


            // Register to the changed event to forward them down the hierarchy
            FadeOutRef.Changed += OnFadeOutChanged;

            // Register to the changed event of the main line to react to the changed properties
            if (MainLine != null) MainLine.FadeOutViewModel.ItemChanged += OnFadeOutMainLineChanged;
        }

        /// <inheritdoc />
        public bool CanEdit
        {
            get
            {
                // Completion lines and end-row compensation rows are never editable, whatever else
                // holds.
                var canEdit = !ParentViewModel.IsCompletionLine &&
                              !ParentViewModel.IsEndRowCompensationRow;
                // A sub line whose MainLine is set always ends up not editable. A sub line with no
                // main line keeps the result of the first check.
                if (canEdit && ParentViewModel.IsSubLine)
                {
                    if (MainLine != null)
                    {
                        canEdit =
                            false /* other version: MainLine.ShapeCurveTypeForMainLine == ShapeCurveType.WaveTypeEastWest ||
                            MainLine.ShapeCurveTypeForMainLine == ShapeCurveType.WaveTypeNorthSouth (ShapeCurveType holds no wave curves) */;
                    }
                }

                // A shape element of type Pattern blocks editing as the last step. For example, an
                // ordinary main line of a non-pattern element yields true.
                if (canEdit)
                    canEdit = ParentViewModel.ShapeElementDataViewModel.ShapeElementType !=
                          ShapeElementType.Pattern;
                return canEdit;
            }
        }

        /// <inheritdoc />
        public IKnittingActionIdentifierWithInheritanceAndPatternElementViewModel
            FillingKnittingActionIdentifierWithInheritanceViewModel =>
            fillingKnittingActionIdentifierWithInheritanceViewModel ??=
                new KnittingActionIdentifierWithInheritanceAndPatternElementViewModel(
                    RepositoryCollectionViewModel,
                    FillingUnionKeyOrId,
                    DefaultFillingUnionKeyOrId,
                    FillingPatternElementKeyOrId,
                    DefaultPatternElementKeyOrId);

        /// <inheritdoc />
        public IKnittingActionViewModelBase? DefaultFillingKnittingActionViewModel =>
            defaultFillingKnittingActionViewModel ??=
                DefaultFillingUnionKeyOrId.IsEmpty
                    ? null
                    : RepositoryCollectionViewModel.GetKnittingActionItemViewModel(
                        DefaultFillingUnionKeyOrId);

        /// <inheritdoc />
        public UnionKeKeyOrId DefaultFillingUnionKeyOrId
        {
            // A sub line takes the main line's own explicit key, not the main line's computed
            // default. If the main line has no key of its own, the line default is used, just as
            // for a main line.
            get
            {
                // Sub lines can inherit the value from its main line
                if (ParentViewModel.IsSubLine)
                    if (MainLine?.FadeOutViewModel.FillingUnionKeyOrId.HasValue == true)
                        return MainLine.FadeOutViewModel.FillingUnionKeyOrId.Value;

                return DefaultShapeLineValuesViewModel.FadeOutFillingUnionKeyOrId;
            }
        }

        /// <inheritdoc />
        public ushort DefaultWidth =>
            Width ??
            (MainLine?.FadeOutViewModel?.DefaultWidth ??
             DefaultShapeLineValuesViewModel.FadeOutWidth);

        /// <inheritdoc />
        public IFadeOutRef FadeOutRef { get; }

        /// <inheritdoc />
        public IKnittingActionViewModelBase? FillingKnittingActionViewModel
        {
            get
            {
                // When no own key is set, null is returned and the cache is left untouched. The
                // first read with a key resolves it from the repository collection, and later
                // reads reuse that result until a change handler clears the cache.
                if (FillingUnionKeyOrId is { } unionKeyOrId)
                {
                    return knittingActionViewModelBase ??=
                        RepositoryCollectionViewModel.GetKnittingActionItemViewModel(unionKeyOrId);
                }

                return null;
            }
        }

        /// <inheritdoc />
        public UnionKeKeyOrId? FillingUnionKeyOrId
        {
            // The getter returns only the record's own value; null means "inherit the default".
            // The setter raises no notification itself. Notifications arrive through the record's
            // Changed event, which OnFadeOutChanged handles.
            get => FadeOutRef.FillingKnittingElementKeyOrId;
            set
            {
                // Comparing first avoids opening a transaction for an assignment that would change
                // nothing.
                if (FillingUnionKeyOrId != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.ShapeLineChange,
                        () => FadeOutRef.FillingKnittingElementKeyOrId = value);
            }
        }

        /// <inheritdoc />
        public UnionKeyOrId? FillingPatternElementKeyOrId
        {
            // Same transactional write pattern as the filling key. This key is also passed to the
            // identifier view model together with the filling key.
            get => FadeOutRef.FillingPatternElementKeyOrId;
            set
            {
                if (FillingPatternElementKeyOrId != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.ShapeLineChange,
                        () => FadeOutRef.FillingPatternElementKeyOrId = value);
            }
        }

        /// <inheritdoc />
        public UnionKeyOrId DefaultPatternElementKeyOrId
        {
            // This follows the same inheritance rule as DefaultFillingUnionKeyOrId: a sub line
            // uses the main line's explicit pattern element key if it has one, and the line
            // default otherwise.
            get
            {
                // Sub lines can inherit the value from its main line
                if (ParentViewModel.IsSubLine)
                    if (MainLine?.FadeOutViewModel.FillingPatternElementKeyOrId.HasValue == true)
                        return MainLine.FadeOutViewModel.FillingPatternElementKeyOrId.Value;

                return DefaultShapeLineValuesViewModel.FadeOutFillingPatternElementKeyOrId;
            }
        }

        /// <inheritdoc />
        public bool IsNoFadeOutInJacquards
        {
            // This flag has no default and no inheritance, so a change only notifies this
            // property, through OnFadeOutChanged.
            get => FadeOutRef.IsNoFadeOutInJacquards;
            set
            {
                if (IsNoFadeOutInJacquards != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.ShapeLineChange,
                        () => FadeOutRef.IsNoFadeOutInJacquards = value);
            }
        }

        /// <inheritdoc />
        public bool IsNoOverwriteOfCaColor
        {
            get => FadeOutRef.IsNoOverwriteOfCaColor;
            set
            {
                if (IsNoOverwriteOfCaColor != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.ShapeLineChange,
                        () => FadeOutRef.IsNoOverwriteOfCaColor = value);
            }
        }

        /// <inheritdoc />
        public short KnittingElementOffsetX
        {
            // The offset is a signed short, so negative values are allowed. It has no default or
            // main line inheritance.
            get => FadeOutRef.KnittingElementOffsetX;
            set
            {
                if (KnittingElementOffsetX != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.ShapeLineChange,
                        () => FadeOutRef.KnittingElementOffsetX = value);
            }
        }

        /// <inheritdoc />
        public ushort? Width
        {
            // Null means "no own width". DefaultWidth then falls back to the main line's
            // DefaultWidth and after that to the line's FadeOutWidth. For example, with no own
            // width and a main line width of 4, the result is 4; with neither set and a
            // FadeOutWidth of 6, the result is 6.
            get => FadeOutRef.Width;
            set
            {
                if (Width != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.ShapeLineChange,
                        () => FadeOutRef.Width = value);
            }
        }

        /// <inheritdoc />
        public UnionKeKeyOrId DefaultJacquardFillingUnionKeyOrId
        {
            // Jacquard counterpart of DefaultFillingUnionKeyOrId: a sub line takes the main line's
            // explicit jacquard key if it has one, and the line default otherwise.
            get
            {
                // Sub lines can inherit the value from its main line
                if (ParentViewModel.IsSubLine)
                    if (MainLine?.FadeOutViewModel.JacquardFillingUnionKeyOrId.HasValue == true)
                        return MainLine.FadeOutViewModel.JacquardFillingUnionKeyOrId.Value;

                return DefaultShapeLineValuesViewModel.JacquardFillingUnionKeyOrId;
            }
        }

        /// <inheritdoc />
        public UnionKeKeyOrId? JacquardFillingUnionKeyOrId
        {
            // Writes run through a ShapeLineChange transaction. The refresh of both jacquard
            // caches and of the identifier view model happens in OnFadeOutChanged.
            get => FadeOutRef.JacquardFillingKnittingElementKeyOrId;
            set
            {
                if (JacquardFillingUnionKeyOrId != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.ShapeLineChange,
                        () => FadeOutRef.JacquardFillingKnittingElementKeyOrId = value);
            }
        }

        /// <inheritdoc />
        public IKnittingActionViewModelBase? JacquardFillingKnittingActionViewModel
        {
            get
            {
                // Mirrors FillingKnittingActionViewModel: null without an own key, otherwise a
                // cached lookup that OnFadeOutChanged clears when the jacquard key changes.
                if (JacquardFillingUnionKeyOrId is { } unionKeyOrId)
                {
                    return jacquardKnittingActionItemViewModel ??=
                        RepositoryCollectionViewModel.GetKnittingActionItemViewModel(unionKeyOrId);
                }

                return null;
            }
        }

        /// <inheritdoc />
        public IKnittingActionViewModelBase? DefaultJacquardFillingKnittingActionViewModel =>
            defaultJacquardFillingKnittingActionViewModel ??=
                DefaultJacquardFillingUnionKeyOrId.IsEmpty
                    ? null
                    : RepositoryCollectionViewModel.GetKnittingActionItemViewModel(DefaultJacquardFillingUnionKeyOrId);

        /// <inheritdoc />
        public IKnittingActionIdentifierWithInheritanceAndPatternElementViewModel
            JacquardFillingKnittingActionIdentifierWithInheritanceViewModel =>
            jacquardFillingKnittingActionIdentifierWithInheritanceViewModel ??=
                new KnittingActionIdentifierWithInheritanceAndPatternElementViewModel(RepositoryCollectionViewModel,
                    JacquardFillingUnionKeyOrId, DefaultJacquardFillingUnionKeyOrId,
                    null, (UnionKeyOrId)Key16.Empty);

        /// <inheritdoc />
        public ushort DefaultJacquardWidth =>
            JacquardWidth ??
            (MainLine?.FadeOutViewModel?.DefaultJacquardWidth ??
             DefaultShapeLineValuesViewModel.FadeOutJacquardWidth);

        /// <inheritdoc />
        public ushort? JacquardWidth
        {
            // Null means "inherit". DefaultJacquardWidth resolves own value, then the main line's
            // DefaultJacquardWidth, then the line's FadeOutJacquardWidth, the same way
            // DefaultWidth does.
            get => FadeOutRef.JacquardWidth;
            set
            {
                if (JacquardWidth != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.ShapeLineChange,
                        () => FadeOutRef.JacquardWidth = value);
            }
        }

        /// <inheritdoc />
        public event EventHandler<EventArgs<FadeOutRefProperties>> ItemChanged
        {
            // Handlers are stored in the UiWeakEvent instead of a delegate field, so the class
            // holds no multicast delegate of its own.
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        /// <inheritdoc />
        public override void Cleanup()
        {
            // Unsubscribing from the record and from the main line keeps those objects from
            // calling into this instance after cleanup.
            FadeOutRef.Changed -= OnFadeOutChanged;
            if (MainLine?.FadeOutViewModel != null)
                MainLine.FadeOutViewModel.ItemChanged -= OnFadeOutMainLineChanged;
            // The lazily built view models and cached lookups are dropped, so a read after cleanup
            // would build them again.
            fillingKnittingActionIdentifierWithInheritanceViewModel = null;
            jacquardFillingKnittingActionIdentifierWithInheritanceViewModel = null;

            knittingActionViewModelBase = null;
            defaultFillingKnittingActionViewModel = null;

            // Subscribers are removed before the base cleanup runs, so no ItemChanged reaches them
            // from here on.
            itemChangedUiWeakEvent.Clear();
            base.Cleanup();
        }

        /// <inheritdoc />
        internal override void OnDefaultValuesChanged(object? sender, EventArgs<DefaultShapeLineValueProperties> e)
        {
            // Only fade-out defaults are handled; any other argument falls through the switch
            // without effect. In each case, ShouldPropertyChangedByDefaultChanged decides whether
            // the new line default actually reaches this instance, and it raises the passed
            // notifications only in that case.
            switch (e.Argument)
            {
                case DefaultShapeLineValueProperties.FadeOutJacquardWidth:
                    // Example: a main line with no own jacquard width raises DefaultJacquardWidth
                    // and fires ItemChanged, so sub lines that inherit through it re-read their
                    // own default.
                    if (this.ShouldPropertyChangedByDefaultChanged(m => m.JacquardWidth,
                            () => OnPropertyChanged(() => DefaultJacquardWidth)))
                        itemChangedUiWeakEvent.FireEvent(this,
                            new EventArgs<FadeOutRefProperties>(FadeOutRefProperties.JacquardWidth));

                    break;

                case DefaultShapeLineValueProperties.FadeOutJacquardFillingKnittingElementKeyOrId:
                    // The cache is cleared before the check, regardless of its result, so the next
                    // read resolves against the new default even when no notification is raised.
                    defaultJacquardFillingKnittingActionViewModel = null;
                    if (this.ShouldPropertyChangedByDefaultChanged(m => m.JacquardFillingUnionKeyOrId,
                            () => OnPropertyChanged(() => DefaultJacquardFillingUnionKeyOrId),
                            () => OnPropertyChanged(() => DefaultJacquardFillingKnittingActionViewModel)))
                    {
                        // The identifier view model exists only after its property was first read.
                        // If it was never built, it will pick up the current default when it is
                        // created.
                        if (jacquardFillingKnittingActionIdentifierWithInheritanceViewModel != null)
                            jacquardFillingKnittingActionIdentifierWithInheritanceViewModel.DefaultUnionKeKeyOrId =
                                DefaultJacquardFillingUnionKeyOrId;
                        itemChangedUiWeakEvent.FireEvent(this,
                            new EventArgs<FadeOutRefProperties>(FadeOutRefProperties.JacquardFillingKnittingElementKeyOrId));
                    }

                    break;

                case DefaultShapeLineValueProperties.FadeOutWidth:
                    // Nothing is fired when this line has its own width, or when it inherits a
                    // width from a main line that has one of its own.
                    if (this.ShouldPropertyChangedByDefaultChanged(m => m.Width,
                            () => OnPropertyChanged(() => DefaultWidth)))
                        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<FadeOutRefProperties>(FadeOutRefProperties.Width));
                    break;

                case DefaultShapeLineValueProperties.FadeOutFillingKnittingElementKeyOrId:
                    // Same steps as the jacquard case: clear the default cache, check whether the
                    // default reaches this line, then update the identifier view model and notify
                    // sub lines.
                    defaultFillingKnittingActionViewModel = null;
                    if (this.ShouldPropertyChangedByDefaultChanged(m => m.FillingUnionKeyOrId,
                            () => OnPropertyChanged(() => DefaultFillingUnionKeyOrId),
                            () => OnPropertyChanged(() => DefaultFillingKnittingActionViewModel)))
                    {
                        if (fillingKnittingActionIdentifierWithInheritanceViewModel != null)
                            fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultUnionKeKeyOrId =
                                DefaultFillingUnionKeyOrId;
                        itemChangedUiWeakEvent.FireEvent(this,
                            new EventArgs<FadeOutRefProperties>(FadeOutRefProperties.FillingKnittingElementKeyOrId));
                    }

                    break;

                case DefaultShapeLineValueProperties.FadeOutFillingPatternElementKeyOrId:
                    // The pattern element default has no cached view model, so only the identifier
                    // view model and the notifications are updated.
                    if (this.ShouldPropertyChangedByDefaultChanged(m => m.FillingPatternElementKeyOrId,
                            () => OnPropertyChanged(() => DefaultPatternElementKeyOrId)))
                    {
                        if (fillingKnittingActionIdentifierWithInheritanceViewModel != null)
                            fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultPatternElementKeyOrId =
                                DefaultPatternElementKeyOrId;
                        itemChangedUiWeakEvent.FireEvent(this,
                            new EventArgs<FadeOutRefProperties>(FadeOutRefProperties.FillingPatternElementKeyOrId));
                    }
                    break;
            }
        }

        /// <summary>
        /// Raises property change for the fade out ref.
        /// </summary>
        /// <param name="sender">
        /// The sender object.
        /// </param>
        /// <param name="e">
        /// The properties name.
        /// </param>
        private void OnFadeOutChanged(
            object? sender,
            EventArgs<FadeOutRefProperties> e)
        {
            // Handles changes of this line's own record. Every argument, including ones no case
            // lists, is forwarded to ItemChanged at the end.
            switch (e.Argument)
            {
                case FadeOutRefProperties.JacquardWidth:
                    OnPropertyChanged(() => JacquardWidth);
                    OnPropertyChanged(() => DefaultJacquardWidth);
                    break;

                case FadeOutRefProperties.JacquardFillingKnittingElementKeyOrId:
                    // The identifier view model takes the default again too, since a default
                    // change while the own key was set did not reach it.
                    if (jacquardFillingKnittingActionIdentifierWithInheritanceViewModel != null)
                    {
                        jacquardFillingKnittingActionIdentifierWithInheritanceViewModel.UnionKeKeyOrId =
                            JacquardFillingUnionKeyOrId;
                        jacquardFillingKnittingActionIdentifierWithInheritanceViewModel.DefaultUnionKeKeyOrId =
                            DefaultJacquardFillingUnionKeyOrId;
                    }
                    // Both jacquard caches are cleared because a change of the own key also
                    // changes which of the two values the UI shows.
                    jacquardKnittingActionItemViewModel = null;
                    defaultJacquardFillingKnittingActionViewModel = null;
                    OnPropertyChanged(() => JacquardFillingUnionKeyOrId);
                    OnPropertyChanged(() => JacquardFillingKnittingActionViewModel);
                    OnPropertyChanged(() => DefaultJacquardFillingUnionKeyOrId);
                    OnPropertyChanged(() => DefaultJacquardFillingKnittingActionViewModel);
                    break;

                // The width change also alters DefaultWidth, since that property returns the own
                // width first.
                case FadeOutRefProperties.Width:
                    OnPropertyChanged(() => Width);
                    OnPropertyChanged(() => DefaultWidth);
                    break;

                // The identifier view model combines both keys, so a change of the filling key
                // also raises the pattern element notifications, and the reverse case does the
                // same.
                case FadeOutRefProperties.FillingKnittingElementKeyOrId:
                    if (fillingKnittingActionIdentifierWithInheritanceViewModel != null)
                    {
                        fillingKnittingActionIdentifierWithInheritanceViewModel.UnionKeKeyOrId = FillingUnionKeyOrId;
                        fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultUnionKeKeyOrId =
                            DefaultFillingUnionKeyOrId;
                    }
                    knittingActionViewModelBase = null;
                    defaultFillingKnittingActionViewModel = null;
                    OnPropertyChanged(() => FillingUnionKeyOrId);
                    OnPropertyChanged(() => FillingKnittingActionViewModel);
                    OnPropertyChanged(() => DefaultFillingUnionKeyOrId);
                    OnPropertyChanged(() => DefaultFillingKnittingActionViewModel);
                    OnPropertyChanged(() => FillingPatternElementKeyOrId);
                    OnPropertyChanged(() => DefaultPatternElementKeyOrId);
                    break;

                case FadeOutRefProperties.FillingPatternElementKeyOrId:
                    if (fillingKnittingActionIdentifierWithInheritanceViewModel != null)
                    {
                        fillingKnittingActionIdentifierWithInheritanceViewModel.PatternElementKeyOrId =
                            FillingPatternElementKeyOrId!;
                        fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultPatternElementKeyOrId =
                            DefaultPatternElementKeyOrId;
                    }
                    // A change of the pattern element key also resets the filling knitting action
                    // caches, so the filling lookups resolve again on the next read.
                    knittingActionViewModelBase = null;
                    defaultFillingKnittingActionViewModel = null;
                    OnPropertyChanged(() => FillingPatternElementKeyOrId);
                    OnPropertyChanged(() => DefaultPatternElementKeyOrId);
                    OnPropertyChanged(() => DefaultFillingUnionKeyOrId);
                    OnPropertyChanged(() => DefaultFillingKnittingActionViewModel);
                    OnPropertyChanged(() => FillingUnionKeyOrId);
                    OnPropertyChanged(() => FillingKnittingActionViewModel);
                    break;

                case FadeOutRefProperties.KnittingElementOffsetX:
                    OnPropertyChanged(() => KnittingElementOffsetX);
                    break;

                case FadeOutRefProperties.IsNoFadeOutInJacquards:
                    OnPropertyChanged(() => IsNoFadeOutInJacquards);
                    break;

                case FadeOutRefProperties.IsNoOverwriteOfCaColor:
                    OnPropertyChanged(() => IsNoOverwriteOfCaColor);
                    break;
            }

            // Sub lines subscribed through ItemChanged receive the change here, after this
            // instance has updated its own state.
            itemChangedUiWeakEvent.FireEvent(this, e);
        }

        /// <summary>
        /// Raises property change for the fade out ref of the main line.
        /// </summary>
        /// <param name="sender">
        /// The sender object.
        /// </param>
        /// <param name="e">
        /// The argument of the event.
        /// </param>
        private void OnFadeOutMainLineChanged(object? sender, EventArgs<FadeOutRefProperties> e)
        {
            // Handles changes of the main line's fade-out, which reach only sub lines. In the key
            // and width cases, forwarding happens only when
            // ShouldPropertyChangedByMainLineChanged, given this line's own value, returns true.
            // Offset and flag changes are ignored, because they are not inherited.
            switch (e.Argument)
            {
                case FadeOutRefProperties.JacquardWidth:
                    // In this case both jacquard width notifications are raised without a check,
                    // and ItemChanged is not fired.
                    OnPropertyChanged(() => JacquardWidth);
                    OnPropertyChanged(() => DefaultJacquardWidth);
                    break;

                case FadeOutRefProperties.JacquardFillingKnittingElementKeyOrId:
                    // The default cache is cleared before the check, so the next read follows the
                    // main line's new key.
                    defaultJacquardFillingKnittingActionViewModel = null;
                    if (this.ShouldPropertyChangedByMainLineChanged(JacquardFillingUnionKeyOrId,
                            () => OnPropertyChanged(() => DefaultJacquardFillingUnionKeyOrId),
                            () => OnPropertyChanged(() => DefaultJacquardFillingKnittingActionViewModel)))
                    {
                        if (jacquardFillingKnittingActionIdentifierWithInheritanceViewModel != null)
                            jacquardFillingKnittingActionIdentifierWithInheritanceViewModel
                                    .DefaultUnionKeKeyOrId =
                                DefaultJacquardFillingUnionKeyOrId;
                        itemChangedUiWeakEvent.FireEvent(this, e);
                    }

                    break;

                case FadeOutRefProperties.Width:
                    // The own Width is passed in, so the check can tell whether the main line's
                    // change is hidden by a width set on this line.
                    if (this.ShouldPropertyChangedByMainLineChanged(Width, () => OnPropertyChanged(() => DefaultWidth)))
                        itemChangedUiWeakEvent.FireEvent(this, e);
                    break;

                case FadeOutRefProperties.FillingKnittingElementKeyOrId:
                    defaultFillingKnittingActionViewModel = null;
                    if (this.ShouldPropertyChangedByMainLineChanged(FillingUnionKeyOrId,
                            () => OnPropertyChanged(() => DefaultFillingUnionKeyOrId),
                            () => OnPropertyChanged(() => DefaultFillingKnittingActionViewModel)))
                    {
                        if (fillingKnittingActionIdentifierWithInheritanceViewModel != null)
                            fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultUnionKeKeyOrId =
                                DefaultFillingUnionKeyOrId;
                        itemChangedUiWeakEvent.FireEvent(this, e);
                    }

                    break;

                case FadeOutRefProperties.FillingPatternElementKeyOrId:
                    // The pattern element default is updated on the identifier view model before
                    // the change is forwarded to this line's own subscribers.
                    if (this.ShouldPropertyChangedByMainLineChanged(FillingPatternElementKeyOrId!,
                            () => OnPropertyChanged(() => DefaultPatternElementKeyOrId)))
                    {
                        if (fillingKnittingActionIdentifierWithInheritanceViewModel != null)
                            fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultPatternElementKeyOrId =
                                DefaultPatternElementKeyOrId;
                        itemChangedUiWeakEvent.FireEvent(this, e);
                    }

                    break;
            }
        }

        /// <summary>
        /// Reports whether a changed line default reaches this instance, and raises the given
        /// notifications when it does. The result is true when this line has no own value and it is
        /// either not a sub line, or a sub line without a main line, or a sub line whose main line
        /// also has no own value. Example: a sub line with no own width whose main line has width 5
        /// returns false, because its default stays 5.
        /// </summary>
        private bool ShouldPropertyChangedByDefaultChanged<TValueType>(
            Func<IFadeOutRefViewModel, TValueType?> getValueFunction,
            Action propertyChanged,
            Action? property2Changed = null)
            where TValueType : struct
        {
            // When this line has its own value, the default is hidden by it and nothing is raised.
            if (!getValueFunction(this).HasValue)
            {
                if (ParentViewModel.IsSubLine)
                {
                    if (MainLine != null)
                    {
                        // The same selector is applied to the main line's view model. An own value
                        // there shields this sub line from the line default.
                        if (!getValueFunction(MainLine.FadeOutViewModel).HasValue)
                        {
                            propertyChanged();
                            property2Changed?.Invoke();
                            return true;
                        }
                    }
                    else
                    {
                        // A sub line without a main line falls back to the line defaults directly,
                        // so the change reaches it.
                        propertyChanged();
                        property2Changed?.Invoke();
                        return true;
                    }
                }
                else
                {
                    propertyChanged();
                    property2Changed?.Invoke();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// CanEdit is computed on every read and has no stored value, so bindings pick up changes
        /// of the parent's line kind or element type only when this raises its notification.
        /// </summary>
        internal void UpdateCanEdit()
        {
            OnPropertyChanged(() => CanEdit);
        }
    }
}
