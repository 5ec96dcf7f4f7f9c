/*
 * Common base for knitting action view models in the repository collection, built on
 * RepositoryBindingBase. It declares the shared contract (name, key, kind, parent folder, file and
 * origin flags) as abstract members. It also holds the view state flags for raster view and
 * mouse-over highlight, each raising a change notification only when its value changes. Whether an
 * entry is a repository or a local element is derived from KnittingActionKind alone, and the
 * default ordering is by name.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

/// <summary>
/// Basis-ViewModel für Repository-Eintraege und Pattern-Eintraege
/// </summary>
public abstract class KnittingActionViewModelBase : RepositoryBindingBase, IKnittingActionViewModelBase
{
    public abstract string Name { get; }
    public abstract UnionKeKeyOrId KeyOrId { get; }

    public abstract bool IsFirmware { get; }

    public abstract bool IsFileVersionIncompatible { get; }
    public abstract bool IsFromDb { get; }
    public abstract bool IsJacquardSymbol { get; }

    public abstract IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

    public abstract bool IsHidden { get; }

    public bool IsOpenInRasterView
    {
        get => isOpenInRasterView;
        set
        {
            if (IsOpenInRasterView != value)
            {
                isOpenInRasterView = value;
                OnAutoPropertyChanged(nameof(IsOpenInRasterView));
            }
        }
    }

    public bool IsModifiedInRasterView
    {
        get => this.isModifiedInRasterView;
        set
        {
            if (isModifiedInRasterView != value)
            {
                isModifiedInRasterView = value;
                OnPropertyChanged(() => this.IsModifiedInRasterView);
            }
        }
    }

    private bool isModifiedInRasterView;

    public bool HasHighlightMouseOver
    {
        get => hasHighlight;
        set
        {
            if (HasHighlightMouseOver != value)
            {
                hasHighlight = value;
                OnAutoPropertyChanged(nameof(HasHighlightMouseOver));
            }
        }
    }

    public bool IsLocalElement => !IsRepositoryElement;

    public bool IsRepositoryElement
    {
        get
        {
            // Only the repository color arrangement and repository knitting element kinds count as
            // repository elements; every other kind falls to default and is local. A link takes
            // its kind from its target, so a link to a color arrangement is a repository element
            // as well.
            switch (KnittingActionKind)
            {
                // case KnittingActionKind.Pattern: (other version)
                // case KnittingActionKind.KncFile: (other version)
                // case KnittingActionKind.JcqFile: (other version)
                // case KnittingActionKind.BitmapFile: (other version)
                // case KnittingActionKind.CommittedToRaster: (other version)
                    // return false;
                // case KnittingActionKind.RepositoryRapport: (other version)
                case KnittingActionKind.RepositoryColorArrangement:
                case KnittingActionKind.RepositoryKnittingElement:
                // case KnittingActionKind.RepositoryModuleWithHidden: (other version)
                // case KnittingActionKind.RepositoryModuleWithGaps: (other version)
                // case KnittingActionKind.RepositoryModuleWithHiddenAndGaps: (other version)
                    return true;
                default:
                    return false;
            }
        }
    }

    public void SetHighlightMouseOver(bool value)
    {
        // The flag is not set from the argument directly; it takes whatever the mouse-over counter
        // returns for this call.
        HasHighlightMouseOver = mouseOverCounter.SetHighlightMouseOver(value);
    }

    /// <summary>
    /// Created once per view model, so its state spans all SetHighlightMouseOver calls on this
    /// instance.
    /// </summary>
    private readonly MouseOverCounter mouseOverCounter = new MouseOverCounter();
    private bool hasHighlight;

    public abstract KnittingActionKind KnittingActionKind { get; }
    public abstract IKnittingActionFolderViewModel ParentFolder { get; set; }

    public virtual int CompareTo(IKnittingActionViewModelBase other)
    {
        // Ordinal name comparison; the repository item and link subclasses override it to order
        // repository-backed actions by sort index first.
        return string.Compare(this.Name, other.Name, StringComparison.Ordinal);
    }

    /// <inheritdoc />
    public override void ChangeLanguage() => OnPropertyChanged(() => Translation);

    private bool isOpenInRasterView;
}
