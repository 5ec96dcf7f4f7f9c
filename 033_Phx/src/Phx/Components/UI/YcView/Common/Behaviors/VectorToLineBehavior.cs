/*
 * Sets the end point of a Line so that it runs from the centre of a square of side WorldSize in
 * the direction of the vector (InputValueX, InputValueY), reaching exactly the square's edge
 * radius. Only the two input properties carry a change callback. Changing WorldSize alone does not
 * redraw; the new size takes effect at the next input change. X1 and Y1 are not touched here.
 * Before attachment, with a non-positive WorldSize, or with a zero vector, the line keeps its
 * previous end point.
 */
using Microsoft.Xaml.Behaviors;

using System;
using System.Windows;
using System.Windows.Shapes;

namespace Phx.Components.UI.YcView.Common.Behaviors
{
    internal class VectorToLineBehavior : Behavior<Line>
    {
        #region Dependency properties

        public static readonly DependencyProperty InputValueXProperty =
            DependencyProperty.Register("InputValueX", typeof(double), typeof(VectorToLineBehavior),
                new PropertyMetadata(0.0, OnInputValuePropertyChanged));

        public static readonly DependencyProperty InputValueYProperty =
            DependencyProperty.Register("InputValueY", typeof(double), typeof(VectorToLineBehavior),
                new PropertyMetadata(0.0, OnInputValuePropertyChanged));

        public static readonly DependencyProperty WorldSizeProperty =
            DependencyProperty.Register("WorldSize", typeof(double), typeof(VectorToLineBehavior),
                new PropertyMetadata(0.0));

        #endregion Dependency properties

        #region Custom dependency properties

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

        #endregion Custom dependency properties

        #region Methods

        private static void OnInputValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is VectorToLineBehavior instance)
            {
                instance.SetLineValues();
            }
        }

        private void SetLineValues()
        {
            // Values set before the behavior is attached are not applied later; only a subsequent
            // input change positions the line.
            if (this.AssociatedObject is null) return;
            if (this.WorldSize > 0)
            {
                // Euclidean length, used to normalise the vector so the line length depends only
                // on WorldSize.
                double inputVecLength = Math.Sqrt(this.InputValueX * this.InputValueX + this.InputValueY * this.InputValueY);
                double IVWSize = this.WorldSize;

                if (inputVecLength > 0)
                {
                    // Worked example: WorldSize 100 and input (3, 4) give length 5, norm = 50 / 5
                    // = 10, X2 = 30 + 50 = 80 and Y2 = -40 + 50 = 10.
                    double norm = (IVWSize / 2) / inputVecLength;
                    double wsh = IVWSize / 2;
                    double X2DRC = norm * this.InputValueX + wsh;
                    // Y is negated because the input treats up as positive while the Line's canvas
                    // Y grows downward.
                    double Y2DRC = norm * -this.InputValueY + wsh;

                    // Catches non-finite input: with X = +infinity the length is infinite, norm is
                    // 0, and 0 × infinity gives NaN, so the update is dropped. A NaN input never
                    // gets here, because NaN > 0 is false.
                    if (double.IsInfinity(X2DRC) || double.IsNaN(X2DRC)) return;
                    if (double.IsInfinity(Y2DRC) || double.IsNaN(Y2DRC)) return;

                    this.AssociatedObject.X2 = X2DRC;
                    this.AssociatedObject.Y2 = Y2DRC;
                }
            }
        }
        #endregion Methods
    }
}
