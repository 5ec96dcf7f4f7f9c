/*
 * Wraps a repository link to a color arrangement as a view model that answers almost every
 * color-arrangement query by forwarding it to the real element passed to the constructor. Document
 * focus, open and selection state, size, color, thumbnail and data all come from that element, so
 * the link and the element it points to share one state. Only the element type, IsUsed and
 * IsReferenced are fixed here.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements
{

    public class ColorArrangementRepositoryLinkViewModel : KnittingActionRepositoryLinkViewModel, IColorArrangementRepositoryViewModel
    {
        public ColorArrangementRepositoryLinkViewModel(KnittingActionRepositoryFolderViewModel parentFolder, IRepositoryLink repositoryLink, IColorArrangementRepositoryViewModel realAction)
            : base(parentFolder, repositoryLink, realAction)
        {
        }



        public override IPatternProjectDataViewModel PatternProjectDataViewModel => RealColorArrangeElement!.PatternProjectDataViewModel;
        /// <summary>
        /// The real element is the base class's RealAction cast with as, so it is null whenever
        /// that action is not a color arrangement view model; every forwarding member below reads
        /// through it.
        /// </summary>
        public IColorArrangementRepositoryViewModel RealColorArrangeElement => RealAction as IColorArrangementRepositoryViewModel;
        /// <summary>
        /// IsUsed and IsReferenced are fixed at false for the link, whatever the real element
        /// reports.
        /// </summary>
        public bool IsUsed => false;
        public KnittingElementTypes KnittingElementType => KnittingElementTypes.ColorArrangement;
        /// <summary>
        /// Reads through ColorArrangementData, which is itself forwarded, so this is the real
        /// element's state data.
        /// </summary>
        public IStateDataBase StateData => ColorArrangementData.StateData;
        public bool IsReferenced => false;
#pragma warning disable CA1308 // Normalize-Strings
        public override bool IsFileVersionIncompatible => RealColorArrangeElement.IsFileVersionIncompatible;
#pragma warning restore CA1308 // Normalize-Strings
        public int Width => RealColorArrangeElement.Width;
        public DataColor DataColor => RealColorArrangeElement.DataColor;
        public IThumbnailViewModel ThumbnailViewModel => RealColorArrangeElement.ThumbnailViewModel;
        public IColorArrangementData ColorArrangementData => RealColorArrangeElement.ColorArrangementData;
        public IRepositoryColorArrangement RepositoryColorArrangement => RealColorArrangeElement.RepositoryColorArrangement;
        public bool HasDocumentFocus => RealColorArrangeElement.HasDocumentFocus;
        public bool HasDocumentSelection => RealColorArrangeElement.HasDocumentSelection;
        public bool HasDocumentOpen => RealColorArrangeElement.HasDocumentOpen;

        public int CompareTo(IColorArrangementViewModelBase other)
        {
            return RealColorArrangeElement.CompareTo(other);
        }

        public void SetDocumentFocus(bool value)
        {
            RealColorArrangeElement.SetDocumentFocus(value);
        }

        public void SetDocumentOpen(bool value)
        {
            RealColorArrangeElement.SetDocumentOpen(value);
        }

        public void SetDocumentSelection(bool value)
        {
            RealColorArrangeElement.SetDocumentSelection(value);
        }
        public override bool IsHidden => RealColorArrangeElement.IsHidden;

        /// <summary>
        /// A comparison against any knitting element that is not a color arrangement returns 0,
        /// meaning equal; a color arrangement goes to the typed overload, which defers to the real
        /// element.
        /// </summary>
        public int CompareTo(IKnittingElementViewModelBase other)
        {
            return other is not IColorArrangementViewModelBase cav
                ? 0
                : CompareTo(cav);
        }
    }
}
