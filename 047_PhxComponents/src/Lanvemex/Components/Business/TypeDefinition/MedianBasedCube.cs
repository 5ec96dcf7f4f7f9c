/*
 * Reduces a list of colors to at most colorCount representative colors. It starts from one box
 * holding every color and keeps splitting the box with the largest GetColorRange result. It then
 * wraps each final box as a ManualCube colored with that box's GetAverageColor result. All the
 * work happens in the constructor and the outcome is read from Cubes; CubeColor is fixed at black
 * and Split returns nulls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Phx.Components.Business.TypeDefinition
{
    public class MedianBasedCube : ICube
    {
        #region Public Properties

        public IList<KeyValuePair<Color, int>> ColorInfos
        {
            get
            {
                return this.colorInfos;
            }
        }

        public Color CubeColor
        {
            get
            {
                return Color.FromRgb(0, 0, 0);
            }
        }

        public List<ICube> Cubes { get; private set; }
        #endregion

        #region Fields

        private List<KeyValuePair<Color, int>> colorInfos;

        #endregion

        #region Constructors and Destructors

        public MedianBasedCube(IList<KeyValuePair<Color, int>> colorInfos, int colorCount)
        {
            this.colorInfos = (List<KeyValuePair<Color, int>>)colorInfos;

            if (this.ColorInfos.Count == 0)
            {
                throw new ArgumentException("Color info count is zero");
            }

            // Only the colors enter the first box; the int values of the incoming pairs play no
            // further part.
            var firstBox = new ColorBox(colorInfos.Select(kvp => kvp.Key).ToList());

            var boxes = new List<ColorBox>
                            {
                                firstBox
                            };

            while (boxes.Count < colorCount)
            {
                var longestBox = boxes.OrderByDescending(b => b.GetColorRange()).FirstOrDefault();
                // The loop ends early once the box picked holds at most one color, so fewer than
                // colorCount cubes can come out; a colorCount of 1 or less gives a single cube.
                if (longestBox == null || longestBox.Colors.Count <= 1)
                {
                    break;
                }

                boxes.Remove(longestBox);
                var newBoxes = longestBox.Split();
                boxes.AddRange(newBoxes);
            }

            var boxColors = boxes.Select(b => b.GetAverageColor()).ToList();

            this.Cubes = new List<ICube>();

            var index1 = 0;
            foreach (var boxColor in boxColors)
            {
                // The int in each pair is the color's position within its box (0, 1, 2, ...), not
                // any value from the input.
                var boxColorInfos =
                    boxes[index1].Colors.Select((color, index) => new KeyValuePair<Color, int>(color, index)).ToList();
                this.Cubes.Add(new ManualCube(boxColor, boxColorInfos));
                index1++;
            }
        }
        #endregion

        #region Public Methods and Operators

        public void Split(out ICube cube1, out ICube cube2)
        {
            cube1 = null;
            cube2 = null;
        }
        #endregion
    }
}
