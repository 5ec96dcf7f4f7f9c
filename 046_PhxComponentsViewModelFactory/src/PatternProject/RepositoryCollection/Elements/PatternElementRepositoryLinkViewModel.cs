/*
 * Stands in a repository folder for a pattern element held elsewhere. Color, thumbnail, pattern
 * data, file-version state and the document focus, selection and open flags are all forwarded to
 * the real element. The Set methods also forward, so document state set through the link is stored
 * on the real element. IsReferenced and IsUsed stay false, the element type is always
 * PatternElement, and CompareTo returns 0.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

public class PatternElementRepositoryLinkViewModel : KnittingActionRepositoryLinkViewModel, IPatternElementRepositoryViewModel
{
    public PatternElementRepositoryLinkViewModel(KnittingActionRepositoryFolderViewModel parentFolder, IRepositoryLink repositoryLink, IPatternElementRepositoryViewModel realAction)
        : base(parentFolder, repositoryLink, realAction)
    {
    }

    public override IPatternProjectDataViewModel PatternProjectDataViewModel => RealPatternElement.PatternProjectDataViewModel;

    public IPatternElementRepositoryViewModel? RealPatternElement => RealAction as IPatternElementRepositoryViewModel;

    public DataColor DataColor => RealPatternElement.DataColor;
    public bool IsReferenced => false;
    /// <summary>
    /// Unlike the needle action link, this forwards the real element's file-version check.
    /// </summary>
    public override bool IsFileVersionIncompatible => RealPatternElement.IsFileVersionIncompatible;

    public bool IsUsed => false;

    public KnittingElementTypes KnittingElementType => KnittingElementTypes.PatternElement;

    /// <summary>
    /// StateData and Width are read through PatternElementData. When the real element is a
    /// PatternElementRepositoryViewModel, that read first loads its metadata.
    /// </summary>
    public IStateDataBase StateData => PatternElementData.StateData;

    public IThumbnailViewModel ThumbnailViewModel => RealPatternElement.ThumbnailViewModel;

    /// <summary>
    /// Width is the needle count of the real element's state data. For example, state data with 200
    /// needles gives a width of 200.
    /// </summary>
    public int Width => PatternElementData.StateData.NrOfNeedles;

    public IPatternElementData PatternElementData => RealPatternElement.PatternElementData;
    public IRepositoryPatternElement RepositoryPatternElement => RealPatternElement.RepositoryPatternElement;
    public bool HasDocumentFocus => RealPatternElement.HasDocumentFocus;
    public bool HasDocumentSelection => RealPatternElement.HasDocumentSelection;
    public bool HasDocumentOpen => RealPatternElement.HasDocumentOpen;

    /// <summary>
    /// The link keeps no document flags of its own; each of these calls changes the real element
    /// and raises its notification there.
    /// </summary>
    public void SetDocumentFocus(bool value) => RealPatternElement.SetDocumentFocus(value);

    public void SetDocumentOpen(bool value) => RealPatternElement.SetDocumentOpen(value);

    public void SetDocumentSelection(bool value) => RealPatternElement.SetDocumentSelection(value);

    public override bool IsHidden => RealPatternElement.IsHidden;

    /// <summary>
    /// Returns 0 for every argument, so this overload treats all knitting elements as equal.
    /// </summary>
    public int CompareTo(IKnittingElementViewModelBase other)
    {
        return 0;
    }
}
