/*
 * Link entry for a module arrangement that presents a repository link but forwards nearly all data
 * and document state to the module arrangement it points at. Width, color, thumbnail, arrangement
 * data, the hidden and file-version flags, the document flags and the Set calls are all read from
 * or passed to RealKnittingArrangeElement. IsUsed and IsReferenced are fixed to false for the link
 * itself.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

public class ModuleArrangementRepositoryLinkViewModel : KnittingActionRepositoryLinkViewModel, IModuleArrangementRepositoryViewModel,
    IDocumentContentInformation
{
    public ModuleArrangementRepositoryLinkViewModel(KnittingActionRepositoryFolderViewModel parentFolder,
        IRepositoryLink repositoryLink, IModuleArrangementRepositoryViewModel realAction) : base(parentFolder, repositoryLink, realAction)
    {
    }

    /// <inheritdoc />
    public override IPatternProjectDataViewModel PatternProjectDataViewModel =>
        RealKnittingArrangeElement.PatternProjectDataViewModel;

    /// <summary>
    /// The forwarded members require the real action to implement
    /// IModuleArrangementRepositoryViewModel; for any other type the as-cast yields null.
    /// </summary>
    public IModuleArrangementRepositoryViewModel RealKnittingArrangeElement => RealAction as IModuleArrangementRepositoryViewModel;

    public bool IsUsed => false;

    public KnittingElementTypes KnittingElementType => KnittingElementTypes.ModuleArrangement;

    /// <summary>
    /// State data comes from the target's arrangement data, not from the link.
    /// </summary>
    public IStateDataBase StateData => ModuleArrangementData.StateData;

    public bool IsReferenced => false;

    public override bool IsFileVersionIncompatible => RealKnittingArrangeElement.IsFileVersionIncompatible;

    public int Width => RealKnittingArrangeElement.Width;

    public DataColor DataColor => RealKnittingArrangeElement.DataColor;

    public IThumbnailViewModel ThumbnailViewModel => RealKnittingArrangeElement.ThumbnailViewModel;

    public IModuleArrangementData ModuleArrangementData =>
        RealKnittingArrangeElement.ModuleArrangementData;

    public IRepositoryModuleArrangement RepositoryModuleArrangement =>
        RealKnittingArrangeElement.RepositoryModuleArrangement;

    /// <summary>
    /// The document flags are the target's, so opening or focusing the target shows on every link
    /// to it, and the Set methods below change the target's state.
    /// </summary>
    public bool HasDocumentFocus => RealKnittingArrangeElement.HasDocumentFocus;

    public bool HasDocumentSelection => RealKnittingArrangeElement.HasDocumentSelection;

    public bool HasDocumentOpen => RealKnittingArrangeElement.HasDocumentOpen;


    public int CompareTo(IModuleArrangementViewModelBase? other)
    {
        return RealKnittingArrangeElement.CompareTo(other);
    }

    public void SetDocumentFocus(bool value)
    {
        RealKnittingArrangeElement.SetDocumentFocus(value);
    }

    public void SetDocumentOpen(bool value)
    {
        RealKnittingArrangeElement.SetDocumentOpen(value);
    }

    public void SetDocumentSelection(bool value)
    {
        RealKnittingArrangeElement.SetDocumentSelection(value);
    }

    public override bool IsHidden => RealKnittingArrangeElement.IsHidden;

    public int CompareTo(IKnittingElementViewModelBase? other)
    {
        // Module arrangements are ordered by the target's comparison; any other element kind
        // compares as equal.
        if (other is IModuleArrangementViewModelBase otherModuleArrangement)
            return CompareTo(otherModuleArrangement);

        return 0;
    }
}
