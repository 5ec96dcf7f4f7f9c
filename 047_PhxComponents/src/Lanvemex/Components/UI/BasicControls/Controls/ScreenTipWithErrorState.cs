/*
 * A ribbon screen tip whose visibility and colours switch between a normal tooltip and an error
 * display. While tooltips are suppressed, it is hidden and drawn white on dark red, and only
 * IsErrorState makes it visible then. Reset clears its text and closes it.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using System.Windows;
using System.Windows.Media;

namespace Phx.Components.UI.BasicControls.Controls
{
    public class ScreenTipWithErrorState : ScreenTip
    {
        private bool isErrorState;

        /// <summary>
        /// Gets a value indicating whether to display tooltip to indicate an error state
        /// </summary>
        public bool IsErrorState
        {
            get => isErrorState;
            set
            {
                // An unchanged value returns early, so visibility is only touched on a real
                // change.
                if (isErrorState == value)
                {
                    return;
                }

                isErrorState = value;
                if (isErrorState && IsToolTipSuppressed)
                {
                    Visibility = Visibility.Visible; // for displaying error in screentips
                    return;
                }

                // Clearing the error while suppressed collapses the tip; when not suppressed,
                // visibility is left as IsToolTipSuppressed set it.
                if (IsToolTipSuppressed)
                {
                    Visibility = Visibility.Collapsed;
                }
            }
        }

        private bool isToolTipSuppressed;

        public bool IsToolTipSuppressed
        {
            get => isToolTipSuppressed;
            set
            {
                isToolTipSuppressed = value;
                // Sets visibility and colours together on every assignment, even an unchanged one,
                // so it overrides any visibility IsErrorState set earlier.
                Visibility = isToolTipSuppressed ? Visibility.Hidden : Visibility.Visible;
                if (isToolTipSuppressed) 
                {
                    Background = Brushes.DarkRed;
                    Foreground = Brushes.White;
                }

                else 
                {
                    Background = new SolidColorBrush(Color.FromArgb(255, 241, 242, 247));
                    Foreground = Brushes.Black;
                }
            }
        }

        public void Reset()
        {
            Description = null;
            Header = null;
            IsOpen = false;
        }
    }
}
