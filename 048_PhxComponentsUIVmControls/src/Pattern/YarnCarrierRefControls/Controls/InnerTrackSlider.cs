/*
 * A slider limited to whole steps from 0 to 4. Snapping is switched off while the thumb is dragged
 * and switched back on when the drag ends, when the value is rounded to a whole step.
 * CanMovePosition decides whether a drag moves the thumb at all.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls
{
    public class InnerTrackSlider : Slider
    {
        /// <summary>
        /// Tick frequency 1 with snapping gives only the values 0, 1, 2, 3 and 4.
        /// </summary>
        public InnerTrackSlider()
        {
            TickFrequency = 1;
            IsSnapToTickEnabled = true;
            IsSelectionRangeEnabled = false;
            Minimum = 0;
            Maximum = 4;
        }

        /// <summary>
        /// Defaults to false, so dragging the thumb does nothing until this is set to true.
        /// </summary>
        public static readonly DependencyProperty CanMovePositionProperty =
            DependencyProperty.Register(nameof(CanMovePosition), typeof(bool), typeof(InnerTrackSlider),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty UseSmallVisualizationProperty = DependencyProperty.Register(
            "UseSmallVisualization", typeof(bool), typeof(InnerTrackSlider), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowNavigationButtonsProperty = DependencyProperty.Register(
            "ShowNavigationButtons", typeof(bool), typeof(InnerTrackSlider), new PropertyMetadata(true));

        public bool UseSmallVisualization
        {
            get { return (bool)GetValue(UseSmallVisualizationProperty); }
            set { SetValue(UseSmallVisualizationProperty, value); }
        }

        public bool ShowNavigationButtons
        {
            get { return (bool)GetValue(ShowNavigationButtonsProperty); }
            set { SetValue(ShowNavigationButtonsProperty, value); }
        }

        public bool CanMovePosition
        {
            get { return (bool)GetValue(CanMovePositionProperty); }
            set { SetValue(CanMovePositionProperty, value); }
        }

        /// <summary>
        /// Math.Round without a mode rounds halves to the even number: 2.6 gives 3, but 2.5 gives 2
        /// and 3.5 gives 4. Snapping is turned back on before the base call, so later changes land
        /// on whole steps again.
        /// </summary>
        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            Value = Math.Round(Value, 0);
            IsSnapToTickEnabled = true;
            base.OnThumbDragCompleted(e);
        }

        protected override void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            // The base delta handler is never called here, so the value stays put. The synthetic
            // cancelled completion still runs the rounding and turns snapping back on, undoing the
            // change made when the drag started.
            if (!CanMovePosition)
            {
                OnThumbDragCompleted(new DragCompletedEventArgs(0, 0, true));
                return;
            }

            base.OnThumbDragDelta(e);
        }

        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            // Without this, snapping would make the thumb jump between steps while dragging.
            // Rounding happens when the drag completes.
            IsSnapToTickEnabled = false;
            base.OnThumbDragStarted(e);
        }
    }
}
