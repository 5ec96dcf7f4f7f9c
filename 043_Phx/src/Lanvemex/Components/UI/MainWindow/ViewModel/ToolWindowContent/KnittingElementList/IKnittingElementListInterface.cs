using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using System.Collections.Generic;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList
{
    /// <summary>
    /// Interface to expose services to the KnittingActionList
    /// </summary>
    internal interface IKnittingElementListInterface
    {
        /// <summary>
        /// Checks if a KnittingActionWrapperViewModel exists for the given KnittingAction on Current MainWindow
        /// </summary>
        /// <param name="elementData">The KnittingAction to find</param>
        /// <returns>the KnittingActionWrapperViewModel that wraps the KnittingAction using the appropriate SubViewModel Wrapper type</returns>
        KnittingElementWrapperViewModelBase GetKnittingElementForKeData(IRegionizedModuleData elementData);
        /// <summary>
        /// Switches the selected KnittingActionGroup in the ProjectTree of KnittingActionList ToolWindow
        /// </summary>
        /// <param name="elementKnittingActionItemViewModel">the ElementGroupWrapper to set IsSelected and expand to show a KnittingAction</param>
        void SwitchSelectedGroup(IKnittingElementViewModelBase elementKnittingActionItemViewModel);

        /// <summary>
        /// Returns the wrapper view models listed in the knitting element tool window, so callers
        /// can search them without going through the tree.
        /// </summary>
        IEnumerable<KnittingElementWrapperViewModelBase> GetKnittingElementWrapperViewModelItems();
    }
}
