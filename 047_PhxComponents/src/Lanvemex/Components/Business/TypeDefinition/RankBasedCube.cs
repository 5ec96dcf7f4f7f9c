/*
 * Describes a set of color and value entries by the color of its highest-valued entry and by the
 * per-channel gaps between its two highest-valued entries. Split reorders the list ascending by
 * value, checks the channel with the largest gap, and cuts the list by position into halves. Those
 * halves become two new RankBasedCube instances, each of which sorts its own half descending in
 * its constructor. The list is held by reference, so both the constructor and Split reorder the
 * caller's list in place.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Phx.Components.Business.TypeDefinition
{
    public class RankBasedCube : ICube
    {
        #region Fields

        /// <summary>
        /// Absolute red, green and blue gaps between the two highest-valued colors, each from 0 to
        /// 255; Split uses them to pick a channel.
        /// </summary>
        private readonly int redSize;

        private readonly int greenSize;

        private readonly int blueSize;

        private readonly Color cubeColor;

        private List<KeyValuePair<Color, int>> colorInfos;

        #endregion

        #region Public Properties

        public IList<KeyValuePair<Color, int>> ColorInfos
        {
            get { return this.colorInfos; }
        }

        public Color CubeColor
        {
            get { return this.cubeColor; }
        }

        #endregion

        #region Constructors and Destructors

        public RankBasedCube(IList<KeyValuePair<Color, int>> colorInfos)
        {
            // Throws InvalidCastException unless a List is passed; the list is then sorted in
            // place, so the caller sees it reordered.
            this.colorInfos = (List<KeyValuePair<Color, int>>)colorInfos;

            if (this.ColorInfos.Count == 0)
            {
                throw new ArgumentException("Color info count is zero");
            }
            
            KeyValuePair<Color, int> firstInfo, lastInfo;
            firstInfo = lastInfo = new KeyValuePair<Color, int>(new Color(), 0);

            if (this.colorInfos.Count == 1)
            {
                // With one entry both ends are the same color, so all three sizes are zero.
                firstInfo = lastInfo = this.colorInfos[0];
            }
            else
            {
                // Sorts by value, highest first: for values 5, 40, 12 the order becomes 40, 12, 5,
                // the cube color comes from the 40 entry, and the sizes come from comparing it
                // with the 12 entry.
                this.colorInfos.Sort(delegate(KeyValuePair<Color, int> colorInfo1, KeyValuePair<Color, int> colorInfo2)
                    {
                        return colorInfo2.Value.CompareTo(colorInfo1.Value);
                    }
                                     );
                firstInfo = this.colorInfos[0];
                lastInfo = this.colorInfos[1];
            }

            this.cubeColor = firstInfo.Key;
            
            // For red values 200 and 50 this gives a redSize of 150.
            this.redSize = Math.Abs(firstInfo.Key.R - lastInfo.Key.R);
            this.greenSize = Math.Abs(firstInfo.Key.G - lastInfo.Key.G);
            this.blueSize = Math.Abs(firstInfo.Key.B - lastInfo.Key.B);
            
        }
        #endregion

        #region Public Methods and Operators

        public void Split(out ICube cube1, out ICube cube2)
        {
           
            // Ascending by value, so after the halving below cube1 holds the lower-valued entries
            // and cube2 the higher ones.
            this.colorInfos.Sort(delegate(KeyValuePair<Color, int> colorInfo1, KeyValuePair<Color, int> colorInfo2)
            {
                return colorInfo1.Value.CompareTo(colorInfo2.Value);
            }
                                );

            // Red is chosen when it ties for largest; green beats blue on a tie.
            if (this.redSize >= this.greenSize && this.redSize >= this.blueSize)
            {
                if (this.colorInfos.Count >= 2 && ((this.colorInfos[0].Key.R == this.colorInfos[1].Key.R && this.colorInfos[0].Value >= this.colorInfos[1].Value)
                    || (this.colorInfos[0].Key.R == this.colorInfos[1].Key.R && this.colorInfos[0].Value >= this.colorInfos[1].Value)   
                    || (this.colorInfos[0].Key.R == this.colorInfos[1].Key.R && this.colorInfos[0].Value >= this.colorInfos[1].Value)))
                {
                    if (this.colorInfos.FindAll(delegate(KeyValuePair<Color, int> x) { return (x.Value >= 10000); }).Count < 5)
                    {
                        this.colorInfos.Sort(delegate(KeyValuePair<Color, int> colorInfo1, KeyValuePair<Color, int> colorInfo2)
                        {
                            return colorInfo1.Value.CompareTo(colorInfo2.Value);
                        }
                                                );
                    }

                }
            }
            else 
            if (this.greenSize >= this.blueSize)
            {
                if (this.colorInfos.Count >= 2 && ((this.colorInfos[0].Key.G == this.colorInfos[1].Key.G && this.colorInfos[0].Value >= this.colorInfos[1].Value)
                    || (this.colorInfos[0].Key.G == this.colorInfos[1].Key.G && this.colorInfos[0].Value >= this.colorInfos[1].Value)
                    || (this.colorInfos[0].Key.G > this.colorInfos[1].Key.G && this.colorInfos[0].Value >= this.colorInfos[1].Value)))
                {
                    if (this.colorInfos.FindAll(delegate(KeyValuePair<Color, int> x) { return (x.Value >= 10000); }).Count < 5)
                    {
                        this.colorInfos.Sort(delegate(KeyValuePair<Color, int> colorInfo1, KeyValuePair<Color, int> colorInfo2)
                        {
                            return colorInfo1.Value.CompareTo(colorInfo2.Value);
                        }
                                                );
                    }
                }
            }
            else
            {
                if (this.colorInfos.Count >= 2 && ((this.colorInfos[0].Key.B == this.colorInfos[1].Key.B && this.colorInfos[0].Value >= this.colorInfos[1].Value)
                    || (this.colorInfos[0].Key.B == this.colorInfos[1].Key.B && this.colorInfos[0].Value >= this.colorInfos[1].Value)
                    || (this.colorInfos[0].Key.B > this.colorInfos[1].Key.B && this.colorInfos[0].Value >= this.colorInfos[1].Value)))
                {
                    if (this.colorInfos.FindAll(delegate(KeyValuePair<Color, int> x) { return (x.Value >= 10000); }).Count < 5)
                    {
                        this.colorInfos.Sort(delegate(KeyValuePair<Color, int> colorInfo1, KeyValuePair<Color, int> colorInfo2)
                        {
                            return colorInfo1.Value.CompareTo(colorInfo2.Value);
                        }
                                                );
                    }
                }
            }
            // mid is Count / 2 rounded down, so five entries give cube1 two and cube2 three; a
            // single entry gives mid 0, an empty first range, and an ArgumentException from the
            // new cube's constructor.
            var mid = this.colorInfos.Count >> 1;

            // GetRange copies entries into new lists, so each sub-cube's descending sort leaves
            // this cube's list untouched.
            cube1 = new RankBasedCube(this.colorInfos.GetRange(0, mid));
            cube2 = new RankBasedCube(this.colorInfos.GetRange(mid, this.colorInfos.Count - mid));
        }
        #endregion
    }
}
