/*
 * Base for pattern element view models. It stores the document focus, selection and open flags and
 * raises a change only when a flag actually changes value. The Set methods go through those
 * properties, so they raise the same notifications. Subclasses supply Id, color, thumbnail and
 * pattern data. StateData and Width are derived from the pattern data, with Width being its needle
 * count. IsReferenced and IsUsed stay false, and CompareTo returns 0.
 */
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

public abstract class PatternElementViewModelBase : KnittingActionViewModelBase, IPatternElementViewModelBase
{
    private bool hasDocumentFocus;
    private bool hasDocumentSelection;
    private bool hasDocumentOpen;

    public abstract Guid Id { get; }

    public abstract DataColor DataColor { get; }

    public bool IsReferenced => false;
    
    public bool IsUsed => false;

    public KnittingElementTypes KnittingElementType => KnittingElementTypes.PatternElement;

    public IStateDataBase StateData => PatternElementData.StateData;

    public bool HasDocumentFocus
    {
        get => hasDocumentFocus;
        set
        {
            // Assigning the current value does nothing, so repeated sets raise no extra
            // notifications. The same guard is used for the selection and open flags.
            if (HasDocumentFocus != value)
            {
                hasDocumentFocus = value;
                OnAutoPropertyChanged();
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
                OnAutoPropertyChanged();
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
                OnAutoPropertyChanged();
            }
        }
    }

    public abstract IThumbnailViewModel ThumbnailViewModel { get; }

    public abstract IPatternElementData PatternElementData { get; }
    
    /// <summary>
    /// These methods are the entry points that link view models call on the real element. Each one
    /// goes through its property, so the change check and the notification still apply.
    /// </summary>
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

    /// <summary>
    /// The option view model is fetched from the factory on every read and is not cached here.
    /// </summary>
    public IGeneralOptionViewModel GeneralOptionViewModel => ViewModel.Factory.GetOptionManagementViewModel().GeneralOptionViewModel;

    /// <summary>
    /// This reads PatternElementData on every access. In the repository subclass, that can load the
    /// item's metadata the first time.
    /// </summary>
    public int Width => PatternElementData.StateData.NrOfNeedles;

    /// <summary>
    /// Returns 0 for any argument, including null, so all knitting elements compare as equal.
    /// </summary>
    public int CompareTo(IKnittingElementViewModelBase? other)
    {
        return 0;
    }
}
