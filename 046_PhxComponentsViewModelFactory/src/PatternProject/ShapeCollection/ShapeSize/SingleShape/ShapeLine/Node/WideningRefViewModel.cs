/*
 * Exposes one shape-line node's widening settings (increase, width, overlap and filling knitting
 * action) for binding. Each value is either set on the wrapped IWideningRef or inherited: first
 * from the main line's widening view model, then from the shape line's default values. Setters
 * write to WideningRef inside a WideningEdited transaction, and the view model re-raises its own
 * notifications only when WideningRef reports Changed. Changes to the defaults or to the main line
 * are forwarded only when no own or main-line value overrides them. Every forwarded change is
 * re-raised through ItemChanged, which sub lines subscribe to, so edits cascade from main line to
 * sub lines.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node;

using System;
using System.Linq.Expressions;
using Data;
using Data.PatternData;
using Data.PatternData.Shape;
using Data.PatternData.Tables;
using Infrastructure;
using PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

/// <summary>
/// ViewModel for WideningRef
/// </summary>
public class WideningRefViewModel : BaseNodeViewModel, IWideningRefViewModel, IFillingKnittingElement
{
    /// <summary>
    /// Cached result of DefaultFillingKnittingActionViewModel; set to null whenever the default
    /// filling id may have changed, so the next read looks it up again.
    /// </summary>
    private IKnittingActionViewModelBase? defaultFillingKnittingActionViewModel;
    /// <summary>
    /// Cached lookup for FillingKnittingActionViewModel, keyed on the own filling id; cleared when
    /// WideningRef reports a filling change.
    /// </summary>
    private IKnittingActionViewModelBase? knittingActionViewModelBase;
    /// <summary>
    /// Holds ItemChanged subscribers, including sub lines' OnWideningMainLineChanged handlers;
    /// Cleanup clears it.
    /// </summary>
    private readonly UiWeakEvent itemChangedUiWeakEvent = new();
    /// <summary>
    /// Created on first read of FillingKnittingActionIdentifierWithInheritanceViewModel; while
    /// null, the handlers skip pushing new ids into it.
    /// </summary>
    private KnittingActionIdentifierWithInheritanceAndPatternElementViewModel? fillingKnittingActionIdentifierWithInheritanceViewModel;

    /// <summary>
    /// Initializes a new instance of the <see cref="WideningRefViewModel"/> class.
    /// </summary>
    /// <param name="parentViewModel">The parent view model.</param>
    /// <param name="defaultShapeLineValuesViewModel">The default shape line values view model.</param>
    /// <param name="wideningRef">The widening reference.</param>
    public WideningRefViewModel(TableItemShapeLineViewModel parentViewModel, IDefaultShapeLineValuesViewModel defaultShapeLineValuesViewModel, IWideningRef wideningRef)
        : base(parentViewModel, defaultShapeLineValuesViewModel)
    {
        WideningRef = wideningRef;
        // Own-value notifications come only from this subscription, because the property setters
        // raise none themselves.
        WideningRef.Changed += OnWideningChanged;

        if (MainLine != null)
        {
            // Subscribing to the main line's ItemChanged lets inherited defaults update when the
            // main line changes; Cleanup must remove this handler.
            MainLine.WideningViewModel.ItemChanged += OnWideningMainLineChanged;
        }
    }

    /// <summary>
    ///     Gets the default filling knitting action view model.
    /// </summary>
    /// <value>
    ///     The default filling knitting action view model.
    /// </value>
    public IKnittingActionViewModelBase? DefaultFillingKnittingActionViewModel =>
        defaultFillingKnittingActionViewModel ??= RepositoryCollectionViewModel.GetKnittingActionItemViewModel(DefaultFillingUnionKeyOrId);

    /// <summary>
    ///     Gets the filling knitting action identifier with inheritance view model.
    /// </summary>
    /// <value>
    ///     The filling knitting action identifier with inheritance view model.
    /// </value>
    public IKnittingActionIdentifierWithInheritanceAndPatternElementViewModel FillingKnittingActionIdentifierWithInheritanceViewModel =>
        fillingKnittingActionIdentifierWithInheritanceViewModel ??= new KnittingActionIdentifierWithInheritanceAndPatternElementViewModel(
            RepositoryCollectionViewModel,
            FillingUnionKeyOrId,
            DefaultFillingUnionKeyOrId,
            null,
            Key16.Empty);

    /// <inheritdoc cref="WideningRefProperties.FillingUnionKeyOrId"/>
    public UnionKeKeyOrId DefaultFillingUnionKeyOrId
    {
        get
        {
            // Only sub lines inherit the main line's filling, and only when the main line has its
            // own filling set; otherwise the shape line default applies.
            if (ParentViewModel.IsSubLine && MainLine is { WideningViewModel.FillingUnionKeyOrId: not null })
            {
                return MainLine.WideningViewModel.FillingUnionKeyOrId.Value;
            }

            return DefaultShapeLineValuesViewModel.WideningFillingUnionKeyOrId;
        }
    }

    /// <inheritdoc cref="WideningRefProperties.Increase"/>
    public int DefaultIncrease
    {
        // Resolution order is own value, then main line, then shape-line default. Example:
        // Increase null, main line Increase 3 returns 3 through the main line's DefaultIncrease;
        // with no main line, DefaultShapeLineValuesViewModel.WideningIncrease is used.
        get
        {
            if (Increase.HasValue)
            {
                return Increase.Value;
            }

            if (MainLine != null)
            {
                // Uses the main line's resolved default, not its raw value, so an unset main line
                // still falls through to its own defaults.
                return MainLine.WideningViewModel.DefaultIncrease;
            }

            return DefaultShapeLineValuesViewModel.WideningIncrease;
        }
    }

    /// <inheritdoc cref="WideningRefProperties.ShapeOverlapWidthWidening"/>
    public ShapeOverlapWidthWidening DefaultShapeOverlapWidthWidening
    {
        // Same own, main line, shape-line default chain as DefaultIncrease, here consulting
        // MainLine whenever it exists.
        get
        {
            if (ShapeOverlapWidthWidening.HasValue)
            {
                return ShapeOverlapWidthWidening.Value;
            }

            if (MainLine != null)
            {
                return MainLine.WideningViewModel.DefaultShapeOverlapWidthWidening;
            }

            return DefaultShapeLineValuesViewModel.WideningShapeOverlapWidthWidening;
        }
    }

    /// <inheritdoc cref="WideningRefProperties.Width"/>
    public ushort DefaultWidth
    {
        // Example: Width 25 returns 25; Width null with a main line whose Width is null returns
        // that main line's DefaultWidth, which then falls back to WideningWidth.
        get
        {
            if (Width.HasValue)
            {
                return Width.Value;
            }

            if (MainLine != null)
            {
                return MainLine.WideningViewModel.DefaultWidth;
            }

            return DefaultShapeLineValuesViewModel.WideningWidth;
        }
    }

    /// <inheritdoc />
    public IKnittingActionViewModelBase? FillingKnittingActionViewModel
    {
        get
        {
            // With no own filling id this returns null instead of the inherited action; the
            // inherited one is DefaultFillingKnittingActionViewModel.
            if (FillingUnionKeyOrId.HasValue)
            {
                return knittingActionViewModelBase ??= RepositoryCollectionViewModel.GetKnittingActionItemViewModel(FillingUnionKeyOrId.Value);
            }

            return null;
        }
    }

    /// <inheritdoc cref="IsEmptyWideningRefProperties.FillingUnionKeyOrId" />
    public UnionKeKeyOrId? FillingUnionKeyOrId
    {
        get => WideningRef.FillingUnionKeyOrId;
        set
        {
            // Equal values return early, so no transaction is opened and no Changed round trip
            // happens.
            if (FillingUnionKeyOrId == value)
            {
                return;
            }
            // The write goes to WideningRef; the resulting Changed event drives OnWideningChanged,
            // which refreshes caches and notifications.
            TransactionManagerHelper.UseTransaction(TransactionId.WideningEdited, () => WideningRef.FillingUnionKeyOrId = value);
        }
    }

    /// <inheritdoc />
    public UnionKeyOrId? FillingPatternElementKeyOrId
    {
        // Unlike the other values, the pattern element id lives on the parent line's fade-out view
        // model, not on WideningRef.
        get => ParentViewModel.FadeOutViewModel.FillingPatternElementKeyOrId;
        set
        {
            if (FillingPatternElementKeyOrId == value)
            {
                return;
            }
            // The fade-out value is written under the WideningEdited transaction id.
            TransactionManagerHelper.UseTransaction(TransactionId.WideningEdited, () => ParentViewModel.FadeOutViewModel.FillingPatternElementKeyOrId = value);
        }
    }

    /// <inheritdoc />
    public UnionKeyOrId DefaultPatternElementKeyOrId
    {
        get
        {
            // Mirrors DefaultFillingUnionKeyOrId: only a sub line takes the main line's fade-out
            // pattern element, and only when that main line has one set.
            if (ParentViewModel.IsSubLine && MainLine is { FadeOutViewModel.FillingPatternElementKeyOrId: not null })
            {
                return MainLine.FadeOutViewModel.FillingPatternElementKeyOrId.Value;
            }
            return DefaultShapeLineValuesViewModel.FadeOutFillingPatternElementKeyOrId;
        }
    }

    /// <inheritdoc cref="WideningRefProperties.Increase"/>
    public int? Increase
    {
        get => WideningRef.Increase;
        set
        {
            // Comparing nullable ints treats null == null as equal, so clearing an already empty
            // Increase does nothing.
            if (Increase == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.WideningEdited, () => WideningRef.Increase = value);
        }
    }

    /// <inheritdoc cref="WideningRefProperties.ShapeOverlapWidthWidening"/>
    public ShapeOverlapWidthWidening? ShapeOverlapWidthWidening
    {
        get => WideningRef.ShapeOverlapWidthWidening;
        set
        {
            if (ShapeOverlapWidthWidening == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.WideningEdited, () => WideningRef.ShapeOverlapWidthWidening = value);
        }
    }

    /// <summary>
    /// Gets or sets the associated WideningRef object.
    /// </summary>
    public IWideningRef WideningRef { get; set; }

    /// <inheritdoc cref="IsEmptyWideningRefProperties.Width" />
    public ushort? Width
    {
        get => WideningRef.Width;
        set
        {
            if (Width == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.WideningEdited, () => WideningRef.Width = value);
        }
    }

    /// <summary>
    /// Custom accessors route subscriptions into itemChangedUiWeakEvent instead of a
    /// compiler-generated delegate field.
    /// </summary>
    public event EventHandler<EventArgs<WideningRefProperties>> ItemChanged
    {
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    /// <summary>
    /// Release used object.
    /// </summary>
    public override void Cleanup()
    {
        // Unsubscribing from WideningRef and the main line stops both sources from reaching this
        // instance after cleanup.
        WideningRef.Changed -= OnWideningChanged;

        if (MainLine?.WideningViewModel != null)
        {
            MainLine.WideningViewModel.ItemChanged -= OnWideningMainLineChanged;
        }

        // Dropping the cached view models releases references to repository items; a later read
        // would rebuild them.
        fillingKnittingActionIdentifierWithInheritanceViewModel = null;
        knittingActionViewModelBase = null;
        defaultFillingKnittingActionViewModel = null;
        itemChangedUiWeakEvent.Clear();

        base.Cleanup();
    }

    /// <summary>
    /// Receives shape-line default changes. Each case runs only when
    /// ShouldPropertyChangedByDefaultChanged finds no own or main-line value; that check has
    /// already raised the property notifications. Each case then maps the default property to the
    /// matching WideningRefProperties value for ItemChanged.
    /// </summary>
    internal override void OnDefaultValuesChanged(object? sender, EventArgs<DefaultShapeLineValueProperties> e)
    {
        switch (e.Argument)
        {
            // Example: WideningShapeOverlapWidthWidening changes while this node's overlap is null
            // and the main line's is null; DefaultShapeOverlapWidthWidening is notified and
            // ItemChanged carries ShapeOverlapWidthWidening.
            case DefaultShapeLineValueProperties.WideningShapeOverlapWidthWidening when this.ShouldPropertyChangedByDefaultChanged(m => m.ShapeOverlapWidthWidening, () => OnPropertyChanged(() => DefaultShapeOverlapWidthWidening)):
                itemChangedUiWeakEvent.FireEvent(this, new EventArgs<WideningRefProperties>(WideningRefProperties.ShapeOverlapWidthWidening));
                break;
            case DefaultShapeLineValueProperties.WideningWidth when this.ShouldPropertyChangedByDefaultChanged(m => m.Width, () => OnPropertyChanged(() => DefaultWidth)):
                itemChangedUiWeakEvent.FireEvent(this, new EventArgs<WideningRefProperties>(WideningRefProperties.Width));
                break;
            case DefaultShapeLineValueProperties.WideningIncrease when this.ShouldPropertyChangedByDefaultChanged(m => m.Increase, () => OnPropertyChanged(() => DefaultIncrease)):
                itemChangedUiWeakEvent.FireEvent(this, new EventArgs<WideningRefProperties>(WideningRefProperties.Increase));
                break;
            // The extra callback resets the cached default action view model before announcing it,
            // so bindings read the action for the new id.
            case DefaultShapeLineValueProperties.WideningFillingUnionKeyOrId when this.ShouldPropertyChangedByDefaultChanged(m => m.FillingUnionKeyOrId,
                                                                                                                                    () => OnPropertyChanged(() => DefaultFillingUnionKeyOrId),
                                                                                                                                    () =>
                                                                                                                                    {
                                                                                                                                        defaultFillingKnittingActionViewModel = null;
                                                                                                                                        OnPropertyChanged(() => DefaultFillingKnittingActionViewModel);
                                                                                                                                    }):
                if (fillingKnittingActionIdentifierWithInheritanceViewModel != null)
                {
                    // The identifier view model only gets the new default when no own value
                    // overrides it, which this case's guard ensures.
                    fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultUnionKeKeyOrId = DefaultFillingUnionKeyOrId;
                }
                itemChangedUiWeakEvent.FireEvent(this, new EventArgs<WideningRefProperties>(WideningRefProperties.FillingUnionKeyOrId));
                break;
        }
    }

    /// <summary>
    /// Maps each model change to the raw property and its Default counterpart, since a new own
    /// value also changes the resolved default.
    /// </summary>
    private void OnWideningChanged(object? sender, EventArgs<WideningRefProperties> e)
    {
        switch (e.Argument)
        {
            case WideningRefProperties.ShapeOverlapWidthWidening:
                OnPropertyChanged(() => ShapeOverlapWidthWidening);
                OnPropertyChanged(() => DefaultShapeOverlapWidthWidening);
                break;
            case WideningRefProperties.Width:
                OnPropertyChanged(() => Width);
                OnPropertyChanged(() => DefaultWidth);
                break;
            case WideningRefProperties.Increase:
                OnPropertyChanged(() => Increase);
                OnPropertyChanged(() => DefaultIncrease);
                break;
            case WideningRefProperties.FillingUnionKeyOrId:
                if (fillingKnittingActionIdentifierWithInheritanceViewModel != null)
                {
                    // This keeps an already created identifier view model in step with the new own
                    // value and with the default, which a default change while the own value was set
                    // did not reach.
                    fillingKnittingActionIdentifierWithInheritanceViewModel.UnionKeKeyOrId = FillingUnionKeyOrId;
                    fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultUnionKeKeyOrId = DefaultFillingUnionKeyOrId;
                }
                // Both action caches are reset before notifying, so getters run again after a
                // filling change rather than returning the old lookup.
                knittingActionViewModelBase = null;
                defaultFillingKnittingActionViewModel = null;
                OnPropertyChanged(() => FillingUnionKeyOrId);
                OnPropertyChanged(() => FillingKnittingActionViewModel);
                OnPropertyChanged(() => DefaultFillingUnionKeyOrId);
                OnPropertyChanged(() => DefaultFillingKnittingActionViewModel);
                break;
        }

        // Raised for every argument, including ones not listed above, after local notifications,
        // so sub lines see already updated values.
        itemChangedUiWeakEvent.FireEvent(this, e);
    }

    /// <summary>
    /// Handles changes from the main line's widening view model. The
    /// ShouldPropertyChangedByMainLineChanged check receives this node's own value and the
    /// notifications to raise. Each case re-raises the same event args to this node's listeners
    /// only when that check returns true.
    /// </summary>
    private void OnWideningMainLineChanged(object? sender, EventArgs<WideningRefProperties> e)
    {
        switch (e.Argument)
        {
            case WideningRefProperties.ShapeOverlapWidthWidening when this.ShouldPropertyChangedByMainLineChanged(ShapeOverlapWidthWidening, () => OnPropertyChanged(() => DefaultShapeOverlapWidthWidening)):
                itemChangedUiWeakEvent.FireEvent(this, e);
                break;
            case WideningRefProperties.Width when this.ShouldPropertyChangedByMainLineChanged(Width, () => OnPropertyChanged(() => DefaultWidth)):
                itemChangedUiWeakEvent.FireEvent(this, e);
                break;
            case WideningRefProperties.Increase when this.ShouldPropertyChangedByMainLineChanged(Increase, () => OnPropertyChanged(() => DefaultIncrease)):
                itemChangedUiWeakEvent.FireEvent(this, e);
                break;
            // As with defaults, the cached default action is reset and re-announced before the
            // identifier view model gets the new default id.
            case WideningRefProperties.FillingUnionKeyOrId when this.ShouldPropertyChangedByMainLineChanged(FillingUnionKeyOrId, () => OnPropertyChanged(() => DefaultFillingUnionKeyOrId), () =>
                {
                    defaultFillingKnittingActionViewModel = null;
                    OnPropertyChanged(() => DefaultFillingKnittingActionViewModel);
                }):
                if (fillingKnittingActionIdentifierWithInheritanceViewModel != null)
                {
                    fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultUnionKeKeyOrId = DefaultFillingUnionKeyOrId;
                }
                itemChangedUiWeakEvent.FireEvent(this, e);
                break;
        }
    }

    /// <summary>
    ///     Returns a value indicating whether the PropertyChange method must execute.
    /// </summary>
    /// <param name="getValueFunction"> function referring to the nullable property. </param>
    /// <param name="propertyChanged"> Method to execute the  PropertyChanged method. </param>
    /// <param name="property2Changed"> Method to execute the  property2Changed method. </param>
    /// <typeparam name="TValueType"> Type of the Nullable parameter. </typeparam>
    /// <returns> False if this row or the main row has a value. </returns>
    private bool ShouldPropertyChangedByDefaultChanged<TValueType>(Func<IWideningRefViewModel, TValueType?> getValueFunction, Action propertyChanged, Action? property2Changed = null)
        where TValueType : struct
    {
        // A value set on this node overrides any default, so nothing shown changes.
        if (getValueFunction(this).HasValue)
        {
            return false;
        }

        // Only for sub lines can a set main-line value block the update, because that value is
        // what the defaults resolve to there.
        if (ParentViewModel.IsSubLine && MainLine != null)
        {
            if (getValueFunction(MainLine.WideningViewModel).HasValue)
            {
                return false;
            }
        }

        // The main notification runs before the optional second one. In the filling case, the
        // second one resets the cached default action after DefaultFillingUnionKeyOrId is
        // announced.
        propertyChanged();
        property2Changed?.Invoke();
        // True tells the caller to fire ItemChanged so sub lines can re-evaluate in turn.
        return true;
    }
}
