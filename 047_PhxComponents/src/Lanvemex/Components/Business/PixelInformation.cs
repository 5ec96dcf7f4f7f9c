using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Phx.Components.Business {
    /// <summary>
    /// Orders pixels by their colour distance from the centre, so sorting a neighbourhood puts the
    /// closest colours first.
    /// </summary>
    public class PixelInformation: IComparer<PixelInformation>, IComparable<PixelInformation> {
        /// <summary>
        ///     Initializes a new instance of the <see cref="PixelInformation" /> class.
        /// </summary>
        /// <param name="pixel">The pixel.</param>
        /// <param name="difference">The difference.</param>
        public PixelInformation(int pixel,
                                double difference) {
            Pixel = pixel;
            Difference = difference;
        }

        /// <summary>
        ///     Gets the color.
        /// </summary>
        /// <value>The color.</value>
        public Color Color {
            get;
            set;
        }

        /// <summary>
        ///     Gets the pixel.
        /// </summary>
        /// <value>The pixel.</value>
        public int Pixel {
            get;
        }

        /// <summary>
        ///     Gets the difference.
        /// </summary>
        /// <value>The difference.</value>
        public double Difference {
            get;
        }

        /// <summary>
        ///     Euclideans the difference.
        /// </summary>
        /// <param name="color1">The color1.</param>
        /// <param name="color2">The color2.</param>
        /// <returns>System.Double.</returns>
        public static double EuclideanDifference(Color color1,
                                                 Color color2) {
            // Alpha takes part in the distance along with the three colour channels.
            int deltaA = color1.A - color2.A;
            int deltaR = color1.R - color2.R;
            int deltaG = color1.G - color2.G;
            int deltaB = color1.B - color2.B;
            int deltaASquared = deltaA * deltaA;
            int deltaRSquared = deltaR * deltaR;
            int deltaGSquared = deltaG * deltaG;
            int deltaBSquared = deltaB * deltaB;
            // The sum of squares is at most 4 × 255 × 255 = 260100, well inside an int, so the
            // result never passes 510.
            return System.Math.Sqrt((double)(deltaASquared + deltaRSquared + deltaGSquared + deltaBSquared));
        }

        /// <summary>Compares two objects and returns a value indicating whether one is less than, equal to, or greater than the other.</summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>A signed integer that indicates the relative values of <paramref name="x" /> and <paramref name="y" />, as shown in the following table.ValueMeaningLess than zero
        ///     <paramref name="x" /> is less than
        ///     <paramref name="y" />.Zero
        ///     <paramref name="x" /> equals
        ///     <paramref name="y" />.Greater than zero
        ///     <paramref name="x" /> is greater than
        ///     <paramref name="y" />.
        /// </returns>
        public int Compare(PixelInformation x, PixelInformation y) {
            // A null on either side counts as equal to anything.
            if(x == null || y == null) {
                return 0;
            }
            // Equal distances fall back to the pixel number, so sorting gives the same order for
            // the same input each time.
            if(x.Difference.CompareTo(y.Difference) == 0) {
                return x.Pixel.CompareTo(y.Pixel);
            }
            return x.Difference.CompareTo(y.Difference);
        }

        public int CompareTo(PixelInformation other) {
            // Needs a non-null argument; same ordering as Compare.
            if(Difference.CompareTo(other.Difference) == 0) {
                return Pixel.CompareTo(other.Pixel);
            }
            return Difference.CompareTo(other.Difference);
        }
    }
}
