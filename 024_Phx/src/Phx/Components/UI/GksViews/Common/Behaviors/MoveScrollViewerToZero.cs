/*
 * Defines an attached property that names a ScrollViewer on an Actipro ribbon Button. Setting the
 * property hooks the button's Click, so that clicking scrolls the named viewer to offset 10 on
 * both axes.
 */
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;
using Button = ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;

namespace Phx.Components.UI.GksViews.Common.Behaviors
{
    public class MoveScrollViewerToZero
    {
        #region Dependency Properties start
        public static readonly DependencyProperty ScrollViewerToMoveToZeroProperty = DependencyProperty.RegisterAttached(
            "ScrollViewerToMoveToZero", typeof(ScrollViewer), typeof(MoveScrollViewerToZero), new UIPropertyMetadata(null,
                                                                                                                     new PropertyChangedCallback(
                                                                                                                      ScrollViewerToMoveToZeroPropertyChangedCallback)));

        public static void SetScrollViewerToMoveToZero(DependencyObject element, ScrollViewer value)
        {
            element.SetValue(ScrollViewerToMoveToZeroProperty, value);
        }

        public static ScrollViewer GetScrollViewerToMoveToZero(DependencyObject element)
        {
            return (ScrollViewer)element.GetValue(ScrollViewerToMoveToZeroProperty);
        }

        private static void ScrollViewerToMoveToZeroPropertyChangedCallback(DependencyObject dependencyObject,
                                                                            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Only ribbon Buttons are wired up; on any other element, setting the property has no
            // effect.
            if (dependencyObject is not Button button)
            {
                return;
            }

            // Each change of the property adds another Click handler. The handler reads the
            // property when the click happens, so it scrolls whichever viewer is assigned at that
            // time.
            button.Click += (sender, args) =>
            {
                var scrollViewer = GetScrollViewerToMoveToZero(button);
                // Both axes go to 10 rather than exactly 0.
                scrollViewer.ScrollToHorizontalOffset(10);
                scrollViewer.ScrollToVerticalOffset(10);
            };
        }
        #endregion
    }
}
