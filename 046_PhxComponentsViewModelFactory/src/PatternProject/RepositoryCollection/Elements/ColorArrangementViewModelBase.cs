/*
 * Abstract base for color arrangement view models, holding the document state flags for open,
 * focus and selection and the usage flags for used and referenced, all of which bindings observe.
 * Each setter raises a change notification only when the value actually changes, and the Set
 * methods go through those setters so the same rule applies. Subclasses supply the color, width,
 * thumbnail and the color arrangement data from which StateData is read.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

/// <summary>
/// Basisklasse für KnittingElementViewModel
/// </summary>
public abstract class ColorArrangementViewModelBase : KnittingActionViewModelBase, IColorArrangementViewModelBase
{
    public abstract Data.DataColor DataColor { get; }

    private bool isReferenced;

    public bool IsUsed
    {
        get => isUsed;
        set
        {
            // Comparing against the current value keeps repeated sets of the same value from
            // raising redundant notifications.
            if (IsUsed != value)
            {
                isUsed = value;
                OnAutoPropertyChanged(nameof(IsUsed));
            }
        }
    }

    public bool IsReferenced
    {
        get => isReferenced;
        set
        {
            if (IsReferenced != value)
            {
                isReferenced = value;
                OnAutoPropertyChanged(nameof(IsReferenced));
            }
        }
    }

    private bool isUsed;

    public abstract IColorArrangementData ColorArrangementData { get; }


    public abstract int Width { get; }

    public abstract IThumbnailViewModel ThumbnailViewModel { get; }

    public bool HasDocumentFocus
    {
        get => hasDocumentFocus;
        set
        {
            if (HasDocumentFocus != value)
            {
                hasDocumentFocus = value;
                OnAutoPropertyChanged(nameof(HasDocumentFocus));
            }
        }
    }

    public bool HasDocumentSelection
    {
        get => hasDocumentSelection;
        set
        {
            if (HasDocumentSelection != value)
            {
                hasDocumentSelection = value;
                OnAutoPropertyChanged(nameof(HasDocumentSelection));
            }
        }
    }

    public bool HasDocumentOpen
    {
        get => hasDocumentOpen;
        set
        {
            if (HasDocumentOpen != value)
            {
                hasDocumentOpen = value;
                OnAutoPropertyChanged(nameof(HasDocumentOpen));
            }
        }
    }

    public void SetDocumentOpen(bool value)
    {
        HasDocumentOpen = value;
    }

    public void SetDocumentFocus(bool value)
    {
        HasDocumentFocus = value;
    }

    public void SetDocumentSelection(bool value)
    {
        HasDocumentSelection = value;
    }

    public virtual int CompareTo(IColorArrangementViewModelBase other)
    {
        // Ordinal comparison is case-sensitive and culture-independent, e.g. "B" sorts before "a".
        return string.Compare(Name, other.Name, StringComparison.Ordinal);
    }

    private bool hasDocumentFocus;
    private bool hasDocumentSelection;
    private bool hasDocumentOpen;

    /// <summary>
    /// Nothing to release at this level; the repository subclass overrides this to drop its cached
    /// thumbnail.
    /// </summary>
    public override void Cleanup()
    {
    }

    public int CompareTo(IKnittingElementViewModelBase? other)
    {
        // Every pair of knitting elements compares as equal here, so this comparer imposes no
        // order among them.
        return 0;
    }

    public Data.PatternData.KnittingElements.KnittingElementTypes 
        KnittingElementType => KnittingElementTypes.ColorArrangement;

    /// <summary>
    /// In the repository subclass, reading ColorArrangementData loads the metadata first, so
    /// reading StateData can trigger that load.
    /// </summary>
    public IStateDataBase StateData => ColorArrangementData.StateData;
}
