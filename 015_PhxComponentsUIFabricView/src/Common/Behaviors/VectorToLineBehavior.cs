/*
 * Points a Line along the vector (InputValueX, InputValueY) by setting its end point to the centre
 * of a WorldSize square plus the vector scaled to a length of WorldSize / 2. The line is
 * recomputed only when X or Y changes; a new WorldSize takes effect at the next input change. Only
 * X2 and Y2 are written, and the start point is left as it is.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Shapes;
using Microsoft.Xaml.Behaviors;



namespace Phx.Components.UI.FabricView.Common.Behaviors
{
    

    public class VectorToLineBehavior : Behavior<Line>
    {

        #region Public Fields

        public static readonly DependencyProperty InputValueXProperty  = DependencyProperty.Register("InputValueX", typeof(double), typeof(VectorToLineBehavior), new PropertyMetadata(0.0, OnInputValuePropertyChanged));
        public static readonly DependencyProperty InputValueYProperty  = DependencyProperty.Register("InputValueY", typeof(double), typeof(VectorToLineBehavior), new PropertyMetadata(0.0, OnInputValuePropertyChanged));
        /// <summary>
        /// Has no change callback, so changing it alone does not move the line.
        /// </summary>
        public static readonly DependencyProperty WorldSizeProperty    = DependencyProperty.Register("WorldSize", typeof(double), typeof(VectorToLineBehavior), new PropertyMetadata(0.0));
        #endregion

        #region Public Properties

        public double WorldSize
        {
            get => (double)GetValue(WorldSizeProperty);
            set => SetValue(WorldSizeProperty, value);
        }

        public double InputValueX
        {
            get => (double)GetValue(InputValueXProperty);
            set => SetValue(InputValueXProperty, value);
        }

        public double InputValueY
        {
            get => (double)GetValue(InputValueYProperty);
            set => SetValue(InputValueYProperty, value);
        }

        #endregion

        #region Private Methods

        private static void OnInputValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is VectorToLineBehavior behavior)
            {
                behavior.SetLineValues();
            }
        }

        private void SetLineValues()
        {
            // Changes that arrive before attaching are dropped, and nothing in this class
            // recalculates on attach.
            if (AssociatedObject == null)
            {
                return;
            }

            if (WorldSize > 0)
            {
                // Length of the input vector.
                var x = Math.Sqrt(InputValueX * InputValueX + InputValueY * InputValueY);
                var y = WorldSize;
                // A zero vector has no direction, so the line keeps its previous end point.
                if (x > 0.0)
                {
                    // Scales the vector to half of WorldSize. Example: WorldSize 100 and input
                    // (3,4) give length 5, factor 10 and half 50, so X2 = 80 and Y2 = -40 + 50 =
                    // 10.
                    var factor = y / 2.0 / x;
                    var half   = y / 2.0;
                    var xEnd   = factor * InputValueX + half;
                    // Y is negated because screen Y grows downward, so a positive InputValueY
                    // points the line upward.
                    var yEnd   = factor * -InputValueY + half;
                    // Catches infinite or NaN results, for example from infinite inputs; the line
                    // then keeps its previous end point.
                    if (double.IsInfinity(xEnd) || double.IsNaN(xEnd))
                    {
                        Debug.WriteLine($"{nameof(VectorToLineBehavior)} warning: Could not set X2: ({xEnd})");
                        return;
                    }

                    if (double.IsInfinity(yEnd) || double.IsNaN(yEnd))
                    {
                        Debug.WriteLine($"{nameof(VectorToLineBehavior)} warning: Could not set Y2: ({yEnd})");
                        return;
                    }

                    AssociatedObject.X2 = xEnd;
                    AssociatedObject.Y2 = yEnd;
                }
            }
            else
            {
                // A WorldSize of zero or below only logs a message and leaves the line unchanged.
                Debug.WriteLine($"{nameof(VectorToLineBehavior)} warning: WorldSize is set to ({WorldSize.ToString(CultureInfo.InvariantCulture)}), hence the Line X2/Y2 cannot be calculated.");
            }
        }

        #endregion
    }
}
