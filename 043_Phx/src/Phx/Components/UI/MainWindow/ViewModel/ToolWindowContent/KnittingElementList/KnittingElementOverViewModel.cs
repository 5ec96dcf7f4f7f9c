/*
 * Tool window content that owns a knitting element list and a global-state view model, both built
 * for the same pattern project. It forwards activation, deactivation and hot keys to the list.
 */
using System.Windows.Input;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList
{
    [HelpTopic(HelpTopicId.KnittingElementsListView)]
    public class KnittingElementOverViewModel : ToolWindowContentViewModelBase
    {
        public KnittingElementOverViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            KnittingElementListViewModel = new KnittingElementListViewModel(this, patternProjectDataViewModel);
            KnittingElementGlobalStateViewModel = new KnittingElementGlobalStateViewModel(patternProjectDataViewModel);
        }

        public override void OnActivated()
        {
            // The list reacts to activation before the base class does.
            KnittingElementListViewModel.OnActivated();
            base.OnActivated();
        }

        public override void OnDeactivated()
        {
            // Deactivation likewise reaches the list before the base class.
            KnittingElementListViewModel.OnDeactivated();
            base.OnDeactivated();
        }

        public KnittingElementGlobalStateViewModel KnittingElementGlobalStateViewModel { get; }

        public KnittingElementListViewModel KnittingElementListViewModel { get; }

        public override bool HandleHotKey(KeyEventArgs e)
        {
            // The list gets the first chance at a key, and the base handler runs only when the
            // list returns false.
            if (KnittingElementListViewModel.HandleHotKey(e))
            {
                return true;
            }

            return base.HandleHotKey(e);
        }
    }
}
