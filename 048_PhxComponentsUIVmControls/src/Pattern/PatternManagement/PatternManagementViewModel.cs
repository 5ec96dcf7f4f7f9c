/*
 * Coordinates two panes of a tool window, group management and single-pattern (order) management,
 * both built over the same pattern collection and handed this view model. Whether groups and
 * orders are in use is held by the group-management child in IsWorkingWithGroups and
 * IsWorkingWithOrders. The commands here toggle those flags and then pick which pane is shown.
 * IsGroupManagementShown and IsOrderManagementShown never become true together through their
 * setters. When both modes are on, the pane chosen with the show commands is stored in
 * InterProcessData and restored on the next construction.
 */
using System.Linq;
using System.Windows.Input;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Pattern.SinglePatternGroupManagement;
using Phx.Components.UI.VmControls.Pattern.SinglePatternManagement;

namespace Phx.Components.UI.VmControls.Pattern.PatternManagement
{
    [HelpTopic( HelpTopicId.PatternManagement )]
    public class PatternManagementViewModel : ToolWindowContentViewModelBase, IHotkeyConfigurationOrderManagementViewModel
    {
        private bool isGroupManagementShown;
        private bool isOrderManagementShown;

        /// <summary>
        /// Order matters here. The children must exist before CreateFirstGroupIfNecessary and
        /// InitViewOptions read their mode flags. InitViewOptions runs last so that it overrides
        /// the default of the group pane being shown.
        /// </summary>
        public PatternManagementViewModel( IPatternCollectionViewModel patternCollectionViewModel )
        {
            PatternCollectionViewModel = patternCollectionViewModel;
            SinglePatternGroupManagementViewModel = new SinglePatternGroupManagementViewModel( PatternCollectionViewModel, this );
            SinglePatternManagementViewModel = new SinglePatternManagementViewModel( PatternCollectionViewModel, this );
            ChangeGroupVisibilityCommand = new ActionRibbonCommand( OnChangeGroupVisibilityCommandExecute );
            ChangeOrderVisibilityCommand = new ActionRibbonCommand( OnChangeOrderVisibilityCommandExecute );
            ChangeGroupShownCommand = new ActionRibbonCommand( OnShowGroupManagementCommandExecute );
            ChangeOrderShownCommand = new ActionRibbonCommand( OnShowOrderManagementCommandExecute );

            IsOrderManagementShown = false;
            IsGroupManagementShown = true;

            CreateFirstGroupIfNecessary();

            InitViewOptions();
        }

        public override void OnActivated()
        {
            SinglePatternManagementViewModel.OnActivated();
            SinglePatternGroupManagementViewModel.OnActivated();
        }

        /// <summary>
        /// Besides forwarding deactivation, this clears the selection in both panes.
        /// DeactivateGroupSelection and DeactivateOrderSelection clear it only when orders are in
        /// use.
        /// </summary>
        public override void OnDeactivated()
        {
            SinglePatternManagementViewModel.OnDeactivated();
            SinglePatternGroupManagementViewModel.OnDeactivated();
            SinglePatternManagementViewModel.SetIsUnselected();
            SinglePatternGroupManagementViewModel.SetIsUnselected();
        }

        public ActionRibbonCommand ChangeGroupVisibilityCommand { get; }

        public ActionRibbonCommand ChangeOrderVisibilityCommand { get; }

        public ActionRibbonCommand ChangeGroupShownCommand { get; }

        public ActionRibbonCommand ChangeOrderShownCommand { get; }

        public IPatternCollectionViewModel PatternCollectionViewModel { get; }

        public SinglePatternGroupManagementViewModel SinglePatternGroupManagementViewModel { get; }

        public SinglePatternManagementViewModel SinglePatternManagementViewModel { get; }

        public bool IsGroupManagementShown
        {
            get => isGroupManagementShown;
            set
            {
                // Setting true first sets the order flag to false. That nested call passes false,
                // so it never sets this property back, and the recursion ends after one step.
                if ( IsGroupManagementShown == value )
                {
                    return;
                }
                if ( value )
                {
                    IsOrderManagementShown = false;
                }
                isGroupManagementShown = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsOrderManagementShown
        {
            get => isOrderManagementShown;
            set
            {
                // Mirrors IsGroupManagementShown: setting true hides the group pane first, and an
                // equal value returns without raising a change.
                if ( IsOrderManagementShown == value )
                {
                    return;
                }
                if ( value )
                {
                    IsGroupManagementShown = false;
                }
                isOrderManagementShown = value;
                OnAutoPropertyChanged();
            }
        }

        public void SynchronizeVisibility()
        {
            SinglePatternGroupManagementViewModel.SynchronizeVisibility();
            SinglePatternManagementViewModel.SynchronizeVisibility();
        }

        /// <summary>
        /// Always deactivates the group pane, but removes its selection only when orders are in
        /// use.
        /// </summary>
        public void DeactivateGroupSelection()
        {
            SinglePatternGroupManagementViewModel.OnDeactivated();

            if ( SinglePatternGroupManagementViewModel.IsWorkingWithOrders )
            {
                SinglePatternGroupManagementViewModel.SetIsUnselected();
            }
        }

        public void DeactivateOrderSelection()
        {
            SinglePatternManagementViewModel.OnDeactivated();

            // The check reads the orders flag from the group-management child, where both mode
            // flags are kept.
            if ( SinglePatternGroupManagementViewModel.IsWorkingWithOrders )
            {
                SinglePatternManagementViewModel.SetIsUnselected();
            }
        }

        public override bool HandleHotKey( KeyEventArgs e )
        {
            // With neither groups nor orders, or with groups only, the group pane alone handles
            // keys. Otherwise the order pane gets the key first, and the group pane gets it only
            // if the order pane did not handle it.
            if ( SinglePatternGroupManagementViewModel.IsWorkingWithoutGroupsAndOrders || ( SinglePatternGroupManagementViewModel.IsWorkingWithGroups && !SinglePatternGroupManagementViewModel.IsWorkingWithOrders ) )
            {
                return SinglePatternGroupManagementViewModel.HandleHotKey( e );
            }
            return SinglePatternManagementViewModel.HandleHotKey( e ) || SinglePatternGroupManagementViewModel.HandleHotKey( e );
        }

        /// <summary>
        /// Toggles group mode. Turning groups on may create a first group. Turning them off while
        /// orders are on switches to the order pane and activates it.
        /// </summary>
        private void OnChangeGroupVisibilityCommandExecute()
        {
            SinglePatternGroupManagementViewModel.IsWorkingWithGroups = !SinglePatternGroupManagementViewModel.IsWorkingWithGroups;
            CreateFirstGroupIfNecessary();
            if ( !SinglePatternGroupManagementViewModel.IsWorkingWithGroups && SinglePatternGroupManagementViewModel.IsWorkingWithOrders )
            {
                IsOrderManagementShown = true;
                SinglePatternManagementViewModel.OnActivated();
                IsGroupManagementShown = false;
                SinglePatternGroupManagementViewModel.OnDeactivated();
            }
        }

        /// <summary>
        /// Toggles order mode. With orders on and groups off, the order pane is shown and
        /// activated. With orders off, the group pane is shown and activated. With orders on and
        /// groups on, the shown pane stays as it was.
        /// </summary>
        private void OnChangeOrderVisibilityCommandExecute()
        {
            SinglePatternGroupManagementViewModel.IsWorkingWithOrders = !SinglePatternGroupManagementViewModel.IsWorkingWithOrders;
            if ( SinglePatternGroupManagementViewModel.IsWorkingWithOrders && !SinglePatternGroupManagementViewModel.IsWorkingWithGroups )
            {
                IsOrderManagementShown = true;
                SinglePatternManagementViewModel.OnActivated();
                IsGroupManagementShown = false;
                SinglePatternGroupManagementViewModel.OnDeactivated();
            }
            else if ( !SinglePatternGroupManagementViewModel.IsWorkingWithOrders )
            {
                IsOrderManagementShown = false;
                SinglePatternManagementViewModel.OnDeactivated();
                IsGroupManagementShown = true;
                SinglePatternGroupManagementViewModel.OnActivated();
            }
        }

        private void OnShowGroupManagementCommandExecute()
        {
            IsGroupManagementShown = true;
            // Only these show commands persist the choice; the toggle commands and InitViewOptions
            // do not write it.
            SaveViewOptions( false );
            IsOrderManagementShown = false;
        }

        private void OnShowOrderManagementCommandExecute()
        {
            IsOrderManagementShown = true;
            SaveViewOptions( true );
            IsGroupManagementShown = false;
        }

        /// <summary>
        /// Creates a group only when group mode is on and no group item has a key other than
        /// Key16.Empty. Items with the empty key are not counted as groups.
        /// </summary>
        private void CreateFirstGroupIfNecessary()
        {
            if ( SinglePatternGroupManagementViewModel.IsWorkingWithGroups && !SinglePatternGroupManagementViewModel.GroupItems.Any( x => x.TableItemSinglePatternGroupViewModel.Key.Key != Data.Key16.Empty.Key ) )
            {
                SinglePatternGroupManagementViewModel.CreateGroup();
            }
        }

        /// <summary>
        /// With both modes on, this restores the stored choice; for example, a stored true shows
        /// orders and hides groups. With orders only, the order pane is shown. In every other case,
        /// including groups only or neither mode, the group pane is shown.
        /// </summary>
        private void InitViewOptions()
        {
            if ( SinglePatternGroupManagementViewModel.IsWorkingWithOrders && SinglePatternGroupManagementViewModel.IsWorkingWithGroups )
            {
                var isOrderVisible = InterProcessData.GetPatternManagementLastValueWasOrderVisible();
                IsOrderManagementShown = isOrderVisible;
                IsGroupManagementShown = !IsOrderManagementShown;
            }
            else if ( SinglePatternGroupManagementViewModel.IsWorkingWithOrders && !SinglePatternGroupManagementViewModel.IsWorkingWithGroups )
            {
                IsGroupManagementShown = false;
                IsOrderManagementShown = true;
            }
            else
            {
                IsGroupManagementShown = true;
                IsOrderManagementShown = false;
            }
        }

        private void SaveViewOptions( bool isOrderVisible )
        {
            InterProcessData.SetPatternManagementLastValueWasOrderVisible( isOrderVisible );
        }
    }
}
