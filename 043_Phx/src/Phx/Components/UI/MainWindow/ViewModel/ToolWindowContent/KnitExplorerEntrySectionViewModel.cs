/*
 * Backs the Knit Explorer entry section of a pattern project. One ribbon command starts Knit
 * Explorer through ProcessStarter for the project's kind, and another toggles the favorites open
 * flag. The favorites list is created lazily on the first toggle from the same project data and is
 * then kept. IsKeFavoritesOpen and MasterHeight are bindable state that raise change notifications
 * only when the value really changes.
 */
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.QuickAccess;
using Phx.Components.ViewModelFactory.PatternProject;
using JetBrains.Annotations;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent
{
    public class KnitExplorerEntrySectionViewModel : BasicControls.BaseClasses.ViewModelBase
    {
        /// <summary>
        /// Each instance of this section holds its own favorites list, built from its own
        /// project data.
        /// </summary>
        private QuickAccessKnittingActionListViewModel? favoritesKnittingElementListViewModel;
        /// <summary>
        /// Open state of the favorites list, flipped by the favorites command and exposed through
        /// IsKeFavoritesOpen.
        /// </summary>
        private bool isKeFavoritesOpen;
        /// <summary>
        /// Starts at 300 until something sets MasterHeight.
        /// </summary>
        private double masterHeight = 300;

        public KnitExplorerEntrySectionViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            PatternProjectDataViewModel = patternProjectDataViewModel;

            // The label, tooltip and images are given as translation and image keys. The hotkey is
            // looked up from the hotkey configuration for the KeDb action, registered against
            // IHotkeyConfigurationMainWindowViewModel.
            KeDbCommand = new ActionRibbonCommand(OnKeDbCommandExecute)
                          {
                              LabelTranslationKey = "KnitExplorStartRibbonCommand",
                              ScreenTipDescriptionTranslationKey = "KnitExplorStartRibbonCommandTooltip",
                              ScreenTipHeaderTranslationKey = "KnitExplorStartRibbonCommandTooltipHeader",
                              ImageSourceSmallKey = "KnitExplorerApplication16",
                              ImageSourceLargeKey = "KnitExplorerApplication32",
                              HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.KeDb, typeof(IHotkeyConfigurationMainWindowViewModel))
                          };

            // The favorites command has only tooltip texts and a small icon, with no label or
            // hotkey.
            KeFavoritesCommand = new ActionRibbonCommand(OnKeFavoritesCommandExecute)
                                 {
                                     ScreenTipHeaderTranslationKey = "VmControls_ScreenTipHeader_ButtonKexQuickAccess",
                                     ScreenTipDescriptionTranslationKey = "VmControls_ScreenTipDescription_ButtonKexQuickAccess",
                                     ImageSourceSmallKey = "KnittingElementFavorite16"
                                 };
        }

        [CanBeNull]
        public QuickAccessKnittingActionListViewModel? FavoritesKnittingElementListViewModel
        {
            get => favoritesKnittingElementListViewModel;
            set
            {
                // Compares by reference, so assigning a different but equal list still notifies,
                // while reassigning the same instance does not.
                if (!ReferenceEquals(FavoritesKnittingElementListViewModel, value))
                {
                    favoritesKnittingElementListViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsKeFavoritesOpen
        {
            get => isKeFavoritesOpen;
            set
            {
                if (IsKeFavoritesOpen != value)
                {
                    isKeFavoritesOpen = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public ActionRibbonCommand KeDbCommand { get; }
        public ActionRibbonCommand KeFavoritesCommand { get; }

        public double MasterHeight
        {
            get => masterHeight;
            set
            {
                // Changes under 0.01 count as no change. Going from 300 to 300.005 keeps the old
                // value and raises nothing, while going from 300 to 300.02 stores the new value
                // and notifies.
                if (Math.Abs(MasterHeight - value) < 0.01) return;

                masterHeight = value;
                OnAutoPropertyChanged();
            }
        }

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        private void OnKeDbCommandExecute()
        {
            // The project's kind is passed as its enum name string.
            ProcessStarter.OpenKeExplorer(PatternProjectDataViewModel.PatternProjectData.ProjectKind.ToString());
        }

        private void OnKeFavoritesCommandExecute()
        {
            // The open state is flipped before the null check, so the first press both opens the
            // favorites and creates the list. Later presses only toggle and reuse the same list
            // instance.
            IsKeFavoritesOpen = !IsKeFavoritesOpen;

            if (FavoritesKnittingElementListViewModel == null)
            {
                FavoritesKnittingElementListViewModel = new QuickAccessKnittingActionListViewModel(PatternProjectDataViewModel);
            }
        }
    }
}
