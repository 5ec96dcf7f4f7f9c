using System.Windows;
using System.Windows.Threading;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector;

/// <summary>
/// Interaction logic for KnittingActionSelectorView.xaml
/// </summary>
public partial class KnittingActionSelectorView
{
   public KnittingActionSelectorView()
   {
      InitializeComponent();
      Loaded += OnViewLoaded;
      IsVisibleChanged += OnIsVisibleChanged;
   }

   /// <summary>
   /// Called when [is visible changed].
   /// </summary>
   /// <param name="sender">The sender.</param>
   /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
   private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
   {
      // Showing the view again re-runs initialization, but only when SingleWale or QuadWale
      // sub-types are allowed; other view models initialize once, from Loaded.
      if (e.NewValue is true)
      {
         if (DataContext is KnittingActionSelectorViewModel viewModel)
         {
            if (false /* viewModel.AllowedKnittingElementSubTypes.Contains(ModuleSubTypes.SingleWale): other version, no such sub-type here */
                || false /* viewModel.AllowedKnittingElementSubTypes.Contains(ModuleSubTypes.QuadWale): other version, no such sub-type here */)
            {
               viewModel.OnViewLoaded();
            }
         }
      }
   }

   /// <summary>
   /// Called when [view loaded].
   /// </summary>
   /// <param name="sender">The sender.</param>
   /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
   private void OnViewLoaded(object? sender, RoutedEventArgs? e)
   {
      // loaded once only
      if (DataContext is KnittingActionSelectorViewModel viewModel)
      {
         // Unsubscribing only once a view model is found keeps later Loaded events from
         // initializing again, while an unset DataContext keeps retrying.
         Loaded -= OnViewLoaded;

         // initialize viewModel with viewModel if supported
         Dispatcher.BeginInvoke(DispatcherPriority.Loaded, () => viewModel.OnViewLoaded());

         // link after firing of view loaded
         Dispatcher.BeginInvoke(DispatcherPriority.Loaded, () => viewModel.KnittingActionBreadcrumbViewModel.Breadcrumb = breadcrumb);
         // Both calls are queued at Loaded priority, so initialization runs before the breadcrumb
         // is linked.
         return;
      }

      // data context not yet assigned - retry later
      Dispatcher.BeginInvoke(DispatcherPriority.Loaded, () => OnViewLoaded(null, null));
   }
}
