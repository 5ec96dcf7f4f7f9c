/*
 * Builds the navigation tool window's list of top-level repository directories from the provider
 * view model and sends clipboard, delete and rename hot keys to the selected tree node. The
 * constructor fills a private collection and wraps it in a collection view for the UI to bind to.
 * DeleteShare and AddShare edit that same collection, so the view follows share changes without
 * being rebuilt. Cleanup clears the provider reference and the node list.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

using ActiproSoftware.Windows.Extensions;

using KnitExplorer.MainWindow.View.Dialog;
using KnitExplorer.MainWindow.ViewModel.MainWindow;
using KnitExplorer.RepositoryProviderViewModels;
using KnitExplorer.RepositoryProviderViewModels.Items;

using Phx.Components.UI;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;

namespace KnitExplorer.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowNavigationViewModel : ToolWindowItemViewModel, IHotkeyConfigurationKnitExplorer2
    {
        private readonly ObservableCollection<RepositoryDirectoryViewModel> mainNavigationNodes =
            new ObservableCollection<RepositoryDirectoryViewModel>();

        public ToolWindowNavigationViewModel(MainWindowKnitExplorerViewModel mainWindowKnitExplorerViewModel,
            RepositoryProviderViewModel providerViewModel)
            : base(mainWindowKnitExplorerViewModel)
        {
            ProviderViewModel = providerViewModel;

            // The order of these Add calls is the order the nodes appear in the unsorted view:
            // quick access, common, recycle bin, then the optional team and share directories.
            mainNavigationNodes.Add(ProviderViewModel.QuickAccessDirectory);
            mainNavigationNodes.Add(ProviderViewModel.CommonDirectory);
            mainNavigationNodes.Add(ProviderViewModel.RecycleBinDirectory);
            // Team and share directories may be null; null ones are skipped so the list never
            // holds a null node.
            if (ProviderViewModel.TeamDirectory != null) mainNavigationNodes.Add(ProviderViewModel.TeamDirectory);
            if (ProviderViewModel.ShareDirectory != null) mainNavigationNodes.Add(ProviderViewModel.ShareDirectory);
            // The view is built over the live collection, so later additions and removals show up
            // in it directly.
            MainNavigationView = new CollectionViewSource {Source = mainNavigationNodes}.View;

            OpenTeamRepositorySetupDialogCommand = new ActionCommand(OnOpenTeamRepositorySetupDialogCommandExecute, null, true);
        }

        public ActionCommand OpenTeamRepositorySetupDialogCommand {get;}

        public void DeleteShare()
        {
            // Every node whose kind is Share is removed, so more than one share entry would all be
            // taken out.
            mainNavigationNodes.RemoveAll(x => x.UiDirectoryKind == ExplorerDirectoryKind.Share);
        }

        public void AddShare()
        {
            // Adds the provider's current share directory with no check for one already listed; a
            // null share directory leaves the list unchanged.
            if (ProviderViewModel.ShareDirectory != null) mainNavigationNodes.Add(ProviderViewModel.ShareDirectory);
        }

        public override bool HandleHotKey(KeyEventArgs e)
        {
            // The configured action for this key and this window is looked up first, but it is
            // only acted on while the provider has an active directory.
            var action = HotkeyConfiguration.GetHotKeyAction(this, e);

            if (ProviderViewModel.ActiveDirectory != null)
            {
                switch (action)
                {
                    // Each case runs its command only when CanExecute allows it and then reports
                    // the key as handled; otherwise it breaks out to the base call.
                    case HotkeyActions.Copy:
                        if (ProviderViewModel.SelectedTreeViewNode.CopyCommand.CanExecute())
                        {
                            ProviderViewModel.SelectedTreeViewNode.CopyCommand.Execute();
                            return true;
                        }

                        break;
                    case HotkeyActions.Paste:
                        if (ProviderViewModel.KnitExplorerCommands.PasteCommand.CanExecute())
                        {
                            ProviderViewModel.KnitExplorerCommands.PasteCommand.Execute();
                            return true;
                        }

                        break;
                    case HotkeyActions.Cut:
                        if (ProviderViewModel.SelectedTreeViewNode.CutCommand.CanExecute())
                        {
                            ProviderViewModel.SelectedTreeViewNode.CutCommand.Execute();
                            return true;
                        }

                        break;
                    case HotkeyActions.Delete:
                    // Normal and permanent delete both go to the same delete command here.
                    case HotkeyActions.DeletePermanent:
                        if (ProviderViewModel.SelectedTreeViewNode.DeleteSelectedItemCommand.CanExecute())
                        {
                            ProviderViewModel.SelectedTreeViewNode.DeleteSelectedItemCommand.Execute();
                            return true;
                        }

                        break;
                    case HotkeyActions.Rename:
                        if (ProviderViewModel.SelectedTreeViewNode.RenameSelectedItemCommand.CanExecute())
                        {
                            ProviderViewModel.SelectedTreeViewNode.RenameSelectedItemCommand.Execute();
                            return true;
                        }

                        break;
                }
            }

            // Reached for unmatched actions, refused commands or no active directory; the base
            // implementation returns false.
            return base.HandleHotKey(e);
        }

        /// <summary>
        /// The window acts as its own content view model.
        /// </summary>
        public override BindingBase ContentViewModel => this;

        public override void Cleanup()
        {
            ProviderViewModel = null;
            mainNavigationNodes.Clear();
        }

        public ICollectionView MainNavigationView { get; }

        public RepositoryProviderViewModel ProviderViewModel { get; private set; }

        private void OnOpenTeamRepositorySetupDialogCommandExecute()
        {
            var teamRepositorySetupDialog = new TeamRepositorySetupDialog();
            teamRepositorySetupDialog.DoModal(Application.Current.MainWindow, false);
            teamRepositorySetupDialog.Cleanup();
            // Runs after the dialog call returns and the dialog is cleaned up, so the provider
            // reloads the team depot configuration.
            ProviderViewModel.RepositoryProvider.UpdateTeamDepotConfiguration();
        }
    }
}
