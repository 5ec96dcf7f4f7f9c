/*
 * Shows a popup with a document tab's pattern data once the mouse has rested over the tab for 800
 * ms. Two attached properties drive it. BottomLeftPosition stores the tab's bottom-left screen
 * point whenever its bound value changes. IsMouseOverAdvancedTabItem starts or cancels a shared
 * WinForms timer. All state is static, so one hovered tab at a time is tracked: the pattern view
 * model, the document view model and the anchor point are shared fields that the timer tick reads
 * later. Cleanup closes the popup, stops the timer and detaches from the document; it runs on
 * mouse leave, when the document passes its close check, or when a tick finds the document no
 * longer open.
 */
using System.Windows;


using ActiproSoftware.Windows.Controls.Docking;

using Phx.Components.UI.MainWindow.View.Resources.PopupWindows.OrderItemsTabHeaderControl;
using Phx.Components.UI.MainWindow.ViewModel;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.FabricView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.StitchNotation;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

using FormsTimer = System.Windows.Forms.Timer;

namespace Phx.Components.UI.MainWindow.View.Common.AttachedProperties;

public static class AdvancedTabItemAttachedProperties
{
    /// <summary>
    /// The callback ignores the stored value itself; each change just reruns it and refreshes
    /// BottomScreenPositionOfParentObject.
    /// </summary>
    public static readonly DependencyProperty BottomLeftPositionProperty =
        DependencyProperty.RegisterAttached("BottomLeftPosition", typeof(object), typeof(AdvancedTabItemAttachedProperties), new PropertyMetadata(null, BottomLeftPositionPropertyChangedCallback));

    public static readonly DependencyProperty IsMouseOverAdvancedTabItemProperty = DependencyProperty.RegisterAttached("IsMouseOverAdvancedTabItem", typeof(bool), typeof(AdvancedTabItemAttachedProperties), new PropertyMetadata(false, IsMouseOverAdvancedTabItemPropertyChangedCallback));

    /// <summary>
    /// A System.Windows.Forms timer raises Tick through the UI thread's message loop, so the tick
    /// handler can open the popup without dispatching.
    /// </summary>
    private static readonly FormsTimer OpenDelayTimer = new FormsTimer();

    /// <summary>
    /// Screen coordinates from PointToScreen, used as the popup anchor on each tick.
    /// </summary>
    public static Point BottomScreenPositionOfParentObject { get; set; }

    public static ISinglePatternDataViewModel SinglePatternDataViewModel { get; set; }

    private static DocumentWindowViewModelBase DocumentWindowViewModel { get; set; }

    /// <summary>
    /// Each guard returns early while the tab is not yet connected to a window and presentation
    /// source, because PointToScreen throws for a visual without a PresentationSource.
    /// </summary>
    private static void BottomLeftPositionPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
        if (dependencyObject is not AdvancedTabItem advancedTabItem)
        {
            return;
        }

        var window = Window.GetWindow(advancedTabItem);
        if (window == null)
        {
            return;
        }

        var presentationSourceOfWindow = PresentationSource.FromVisual(window);
        if (presentationSourceOfWindow == null)
        {
            return;
        }

        var presentationSourceOfdockSite = PresentationSource.FromVisual(advancedTabItem);
        if (presentationSourceOfdockSite == null)
        {
            return;
        }

        var positionOfWindow = window.PointToScreen(default(Point));

        var position = dependencyObject as AdvancedTabItem;
        // (0, RenderSize.Height) in tab-local coordinates is the bottom-left corner; for example,
        // a 24-high tab whose top-left is at screen (100, 50) yields (100, 74) at 96 DPI.
        BottomScreenPositionOfParentObject = position!.PointToScreen(new Point(0, position.RenderSize.Height));
    }
    public static void SetBottomLeftPosition(DependencyObject element, object value)
    {
        element.SetValue(BottomLeftPositionProperty, value);
    }

    public static object GetBottomLeftPosition(DependencyObject element)
    {
        return element.GetValue(BottomLeftPositionProperty);
    }

    public static void SetIsMouseOverAdvancedTabItem(DependencyObject element, bool value)
    {
        element.SetValue(IsMouseOverAdvancedTabItemProperty, value);
    }

    /// <summary>
    /// The pattern data comes from the docking window's view model, and only the fabric, stitch
    /// notation and pattern view types supply it; if several checks match, the last one wins. When
    /// none matches, both entering and leaving do nothing, so Cleanup is not run from here.
    /// </summary>
    private static void IsMouseOverAdvancedTabItemPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
        if (dependencyObject is AdvancedTabItem advancedTabItem)
        {
            if (advancedTabItem.Content is DockingWindow dockingWindow)
            {
                if (dockingWindow.DataContext is DocumentWindowViewModelBase docWindowViewModel)
                {
                    // Cleared first so that a document type without pattern data leaves it null
                    // and skips the timer entirely.
                    SinglePatternDataViewModel = null;
                    if (docWindowViewModel is DocumentWindowFabricViewViewModelBase documentWindowFabricViewViewModelBase)
                    {
                        SinglePatternDataViewModel = documentWindowFabricViewViewModelBase.SinglePatternDataViewModel;
                    }
                    if (docWindowViewModel is DocumentWindowStitchNotationViewViewModelBase documentWindowStitchNotationViewViewModelBase)
                    {
                        SinglePatternDataViewModel = documentWindowStitchNotationViewViewModelBase.SinglePatternDataViewModel;
                    }

                    if (docWindowViewModel is DocumentWindowPatternViewViewModel documentWindowGeometricViewViewModel)
                    {
                        SinglePatternDataViewModel = documentWindowGeometricViewViewModel.SinglePatternDataViewModel;
                    }

                    if (SinglePatternDataViewModel != null)
                    {
                        if ((bool)dependencyPropertyChangedEventArgs.NewValue)
                        {
                            // Hover delay in milliseconds before the first Show.
                            OpenDelayTimer.Interval = 800;
                            OpenDelayTimer.Tick += OpenDelayTimerOnTick;
                            OpenDelayTimer.Start();

                            DocumentWindowViewModel = docWindowViewModel;
                            // Lets Cleanup run if the document passes its close check while the
                            // hover is pending or the popup is open.
                            DocumentWindowViewModel.OnWindowsClosing += DocumentWindowSymbolViewItemViewModelOnOnWindowsClosing;
                        }
                        else
                        {
                            Cleanup();
                        }
                    }
                }
            }
        }
    }

    private static void DocumentWindowSymbolViewItemViewModelOnOnWindowsClosing(object sender, System.EventArgs eventArgs)
    {
        Cleanup();
    }

    /// <summary>
    /// A Forms timer keeps ticking until stopped, so Show is called again every 800 ms for as long
    /// as the hover lasts and the document stays open.
    /// </summary>
    private static void OpenDelayTimerOnTick(object sender, System.EventArgs eventArgs)
    {
        if (!DocumentWindowViewModel.IsOpen)
        {
            Cleanup();
        }
        else
        {
            OrderItemsTabHeaderController.Show(SinglePatternDataViewModel, BottomScreenPositionOfParentObject);
        }
    }

    /// <summary>
    /// Steps run in this order: close the popup, stop and detach the timer, then release the
    /// document and pattern references. Calling it again is harmless, because stopping a stopped
    /// timer and removing an absent handler do nothing, and the null check skips the rest.
    /// </summary>
    private static void Cleanup()
    {
        OrderItemsTabHeaderController.ExternalClose();

        OpenDelayTimer.Stop();
        OpenDelayTimer.Tick -= OpenDelayTimerOnTick;

        if (DocumentWindowViewModel != null)
        {
            DocumentWindowViewModel.OnWindowsClosing -= DocumentWindowSymbolViewItemViewModelOnOnWindowsClosing;
            DocumentWindowViewModel = null;
            SinglePatternDataViewModel = null;
        }
    }
}
