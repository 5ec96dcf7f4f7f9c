/*
 * Builds a knitting action selector view with its image grid hidden, and a view model with the
 * breadcrumb hidden and search-and-replace mode set, then binds them. The first Loaded event
 * triggers the view model's load work exactly once. Cleanup releases the view model and drops the
 * view, after which View returns null. DisplayName, BackgroundColor and both icon properties are
 * never assigned, so they keep default values.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using System.Windows;
using System.Windows.Media;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper
{
    public class SearchAndReplaceKnittingElementSelectorController : BindingBase, IRepositoryBase
    {
        /// <summary>
        /// Nullable because Cleanup clears it.
        /// </summary>
        private KnittingActionSelectorView? view;

        public SearchAndReplaceKnittingElementSelectorController(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            view = new KnittingActionSelectorView()
            {
                ImageGrid =
                {
                    Visibility = Visibility.Collapsed
                }
            };
            ViewModel = new KnittingActionSelectorViewModel(patternProjectDataViewModel)
            {
                IsBreadcrumbVisible = false,
                IsUsedInSearchAndReplace = true
            };
            view.DataContext = ViewModel;
            view.Loaded += OnViewLoaded;
        }

        public KnittingActionSelectorViewModel ViewModel { get; }

        /// <summary>
        /// Read from the view model on every access, so it always reflects the current selection.
        /// </summary>
        public KnittingActionSelectionItemViewModel SelectedKnittingAction => ViewModel.SelectedKnittingActionItemViewModel;

        public FrameworkElement? View => view;

        /// <summary>
        /// Clean up event handler etc..
        /// </summary>
        public void Cleanup()
        {
            ViewModel.Cleanup();
            this.view = null;
        }

        private void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            // If Cleanup ran before the view loaded, view is null and the view model is not told
            // to load.
            if (view is not null)
            {
                // Detached first because Loaded can fire again when the view re-enters the visual
                // tree, and the load work must run only once.
                view.Loaded -= OnViewLoaded;
                ViewModel.OnViewLoaded();
            }
        }

        /// <summary>
        /// These four get-only properties have no initializer, so they stay null or the default
        /// Color.
        /// </summary>
        public string DisplayName { get; }
        public Color BackgroundColor { get; }
        public string IconResource { get; }
        public string IconWhiteResource { get; }
    }
}
