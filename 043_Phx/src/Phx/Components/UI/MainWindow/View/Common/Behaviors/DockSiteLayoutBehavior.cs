/*
 * Restores and saves a DockSite's docking layout through a provider set on this behaviour. The
 * first Loaded event that finds a layout applies it. After that the provider drives the work
 * through save and reload events, which the property-changed callback moves from the old provider
 * to the new one. Loading and saving share one serializer, and a static flag on the main window
 * view is raised while a layout is being applied.
 */
using System;
using System.Windows;
using System.Windows.Input;

using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;

using Microsoft.Xaml.Behaviors;

using Phx.Components.ViewModelFactory.Option.ViewOption;

namespace Phx.Components.UI.MainWindow.View.Common.Behaviors {
    public class DockSiteLayoutBehavior : Behavior<DockSite> {
        public static readonly DependencyProperty DocumentWindowLayoutStorageProviderProperty = DependencyProperty.Register("DocumentWindowLayoutStorageProvider", typeof(IDocumentWindowLayoutStorageProvider), typeof(DockSiteLayoutBehavior), new PropertyMetadata(null, PropertyChangedCallbackDocumentWindowLayoutStorageProvider));

        /// <summary>
        /// Applying a layout closes document windows that are already open, and tool windows are
        /// created lazily.
        /// </summary>
        private readonly DockSiteLayoutSerializer layoutSerializer = new() {
            SerializationBehavior = DockSiteSerializationBehavior.All,
            ToolWindowDeserializationBehavior = DockingWindowDeserializationBehavior.LazyLoad,
            CanKeepExistingDocumentWindowsOpen = false
        };

        /// <summary>
        /// Stops repeated Loaded events, which can fire when the dock site re-enters the tree, from
        /// reapplying the layout.
        /// </summary>
        private bool isLayoutLoaded;

        public IDocumentWindowLayoutStorageProvider DocumentWindowLayoutStorageProvider {
            get => (IDocumentWindowLayoutStorageProvider)GetValue(DocumentWindowLayoutStorageProviderProperty);
            set => SetValue(DocumentWindowLayoutStorageProviderProperty, value);
        }

        protected override void OnAttached() {
            base.OnAttached();

            AssociatedObject.Loaded += OnDockSiteLoaded;
        }

        protected override void OnDetaching() {
            AssociatedObject.Loaded -= OnDockSiteLoaded;

            base.OnDetaching();
        }

        private void LoadLayout() {
            XmlDockSiteLayout xmlDockSite = DocumentWindowLayoutStorageProvider?.GetDockSiteLayout();
            // With no provider or no layout the method leaves isLayoutLoaded false, so the next
            // Loaded event tries again.
            if (xmlDockSite == null)
                return;

            Cursor defaultCursor = Mouse.OverrideCursor;

            Mouse.OverrideCursor = Cursors.Wait;
            try {
                MainWindow.MainWindowBaseView.IsLoadingLayout = true;
                layoutSerializer.RootNode = xmlDockSite;
                layoutSerializer.ApplyTo(AssociatedObject);
            } catch (Exception) {
                // In seldom cases opening a layout fails, in this case a fallback is still present
            }

            // Reached even after a failed apply, so a bad layout still counts as loaded and the
            // flag and cursor are still reset.
            isLayoutLoaded = true;
            MainWindow.MainWindowBaseView.IsLoadingLayout = false;
            Mouse.OverrideCursor = defaultCursor;
        }

        private void OnDockSiteLoaded(object sender, EventArgs e) {
            if (isLayoutLoaded)
                return;

            LoadLayout();
        }

        /// <summary>
        /// Bypasses the isLayoutLoaded check, so each reload request reapplies the provider's
        /// current layout.
        /// </summary>
        private void OnDocumentWindowLayoutStorageProviderRequestReloadLayout(object sender, EventArgs e) => LoadLayout();

        private static void PropertyChangedCallbackDocumentWindowLayoutStorageProvider(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            // Check if the passed item is the one we handle.
            if (d is not DockSiteLayoutBehavior behavior)
                return;

            // Get a handle on the new value.
            if (e.NewValue is IDocumentWindowLayoutStorageProvider)
            {
                var provider = e.NewValue as IDocumentWindowLayoutStorageProvider;
                provider.RequestSaveLayout += behavior.OnDocumentWindowLayoutStorageProviderRequestSaveLayout;
                provider.RequestReloadLayout += behavior.OnDocumentWindowLayoutStorageProviderRequestReloadLayout;
            }

            // Get a handle on the old value.
            if (e.OldValue is IDocumentWindowLayoutStorageProvider)
            {
                // Detaching the old provider leaves only the current one able to trigger saves and
                // reloads on this behaviour.
                var provider = e.OldValue as IDocumentWindowLayoutStorageProvider;
                provider.RequestSaveLayout -= behavior.OnDocumentWindowLayoutStorageProviderRequestSaveLayout;
                provider.RequestReloadLayout -= behavior.OnDocumentWindowLayoutStorageProviderRequestReloadLayout;
            }


        }

        /// <summary>
        /// Saves by building a root node from the dock site's present state and handing it to the
        /// provider set now, not to the event's sender.
        /// </summary>
        private void OnDocumentWindowLayoutStorageProviderRequestSaveLayout(object sender, EventArgs e) => DocumentWindowLayoutStorageProvider.SetLayout(layoutSerializer.CreateRootNodeFor(AssociatedObject));
    }
}
